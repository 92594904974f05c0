/*
 * Supplies price-type lists to the grid pager and as a DataTable; the void QueryListData override
 * is left empty. Both real queries use the generic CreateDbHelper. Its second lambda supplies an
 * ITCPriceTypeDAL from DataAccessFactory, and its first receives that DAL together with the helper
 * and runs GetList with the query parameters.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.TCBase;
using SellaTix.Interface.TCBase;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using StructureMap;
using System.Data;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCPriceType")]
    [AutoCreateDAL]
    public class TCPriceTypeBLL : DbReportBLLParent<TCPriceTypeDAL, TCPriceTypeModel>
    {
        public override void QueryListData(TCPriceTypeModel queryParams, ResultData result)
        {

        }

        public override IPagerDataSource PageDataSource(TCPriceTypeModel queryParams)
        {
            return new GridDbPagerSource<TCPriceTypeModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// The db argument is ignored; the generic CreateDbHelper opens its own helper for the DAL.
        /// </summary>
        public override ResultData QueryListData(TCPriceTypeModel queryParams, DbHelper db)
        {
            ResultData re = new ResultData();
            CreateDbHelper<ITCPriceTypeDAL>(
                (dbHelper, dal) =>
                {
                    re.Data = dal.GetList(queryParams);
                },
                () =>
                {
                    return DataAccessFactory.CreateDAL<ITCPriceTypeDAL>();
                }
            );

            return re;
        }

        public DataTable QueryData(TCPriceTypeModel queryParams)
        {
            DataTable dt = new DataTable();
            CreateDbHelper<ITCPriceTypeDAL>(
                (db, dal) =>
                {
                   dt = dal.GetList(queryParams);
                },
                () =>
                {
                    return DataAccessFactory.CreateDAL<ITCPriceTypeDAL>();
                }
            );
            return dt;
        }
    }
}
