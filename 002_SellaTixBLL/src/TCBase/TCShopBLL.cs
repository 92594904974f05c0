/*
 * Supplies shop lists to the grid pager and as a DataTable through DAL.GetFZNetShopList. Each
 * query passes the session user id and a newly opened helper; the void QueryListData override is
 * left empty.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.TCBase;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using System.Data;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCShop")]
    [AutoCreateDAL]
    public class TCShopBLL : DbReportBLLParent<TCShopDAL, TCShopModel>
    {
        public override void QueryListData(TCShopModel queryParams, ResultData result)
        {

        }

        public override IPagerDataSource PageDataSource(TCShopModel queryParams)
        {
            return new GridDbPagerSource<TCShopModel>(queryParams , QueryListData);
        }

        /// <summary>
        /// The pager-supplied db1 is not used. A new helper is opened, and it is this helper that
        /// goes to the DAL.
        /// </summary>
        public override ResultData QueryListData(TCShopModel queryParams , DbHelper db1)
        {
            ResultData re = new ResultData();
            CreateDbHelper(db => 
            {
                re.Data = DAL.GetFZNetShopList(queryParams, SessionManager.UserID, db);
            });

            return re;
        }

        public DataTable QueryData(TCShopModel queryParams)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetFZNetShopList(queryParams, SessionManager.UserID, db);
            });
            return dt;
        }
   }
}
