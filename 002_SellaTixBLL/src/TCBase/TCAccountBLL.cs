/*
 * Serves the receiving-account list for the current session user, both to a paged grid and as a
 * plain DataTable. Both the grid path and QueryData take the same steps inside CreateDbHelper:
 * they stamp SessionManager.UserID into the query model, then call GetAccountList on an
 * ITCAccountDAL that DataAccessFactory creates.
 */
using Carpa.Web.Script;
using SellaTix.DAL;
using SellaTix.DAL.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using Carpa.Web;
using SellaTix.Interface.TCBase;
using System.Data;
using SellaTix.Model.Model;
using SellaTix.BLL.Report;
using StructureMap;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCAccount")]
    [AutoCreateDAL]
    public class TCAccountBLL : DbReportBLLParent<TCAccountDAL, TCAccountModel>
    {
        public override void QueryListData(TCAccountModel queryParams, ResultData result)
        {
        }


        public override IPagerDataSource PageDataSource(TCAccountModel queryParams)
        {
            return new GridDbPagerSource<TCAccountModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(TCAccountModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            // The second lambda supplies the ITCAccountDAL handed to the first, so this query goes
            // through the interface that DataAccessFactory builds rather than through the class's
            // DAL property.
            CreateDbHelper<ITCAccountDAL>((dbHelper, dal) =>
                                              {
                                                  // This overwrites any UserID the caller set, and the
                                                  // change stays on the caller's model object, so the
                                                  // list is always scoped to the logged-in user.
                                                  queryParams.UserID = SessionManager.UserID;
                                                  re.Data = dal.GetAccountList(queryParams);
                                              },
                                          () => DataAccessFactory.CreateDAL<ITCAccountDAL>());
            return re;
        }

        /// <summary>
        /// 查询收款账户 
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryData(TCAccountModel queryParams)
        {
            var dt = new DataTable();
            CreateDbHelper<ITCAccountDAL>((db, dal) =>
                                              {
                                                  queryParams.UserID = SessionManager.UserID;
                                                  dt = dal.GetAccountList(queryParams);
                                              },
                                          () => DataAccessFactory.CreateDAL<ITCAccountDAL>());
            return dt;
        }
    }
}
