/*
 * Serves the goods list for a paged grid and as a DataTable. Both paths run GetGoodsList inside
 * CreateDbHelper, on an ITCGoodsDAL made by DataAccessFactory, and pass only the query model.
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
    [Pluggable("TCGoods")]
    [AutoCreateDAL]
    public class TCGoodsBLL : DbReportBLLParent<TCGoodsDAL, TCGoodsModel>
    {
        public override void QueryListData(TCGoodsModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(TCGoodsModel queryParams)
        {
            return new GridDbPagerSource<TCGoodsModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(TCGoodsModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            CreateDbHelper<ITCGoodsDAL>((dbHelper, dal) =>
            {
                // No user ID is set here, so only the model's own fields decide which rows come
                // back. The dal argument comes from the factory lambda rather than from the DAL
                // property.
                re.Data = dal.GetGoodsList(queryParams);
            },
                                        () => DataAccessFactory.CreateDAL<ITCGoodsDAL>());
            return re;
        }

        public DataTable QueryData(TCGoodsModel queryParams)
        {
            var dt = new DataTable();
            CreateDbHelper<ITCGoodsDAL>((db, dal) =>
                                            {
                                                // This is the same query as QueryListData; the
                                                // results differ only in wrapping, a ResultData
                                                // there and the bare DataTable here.
                                                dt = dal.GetGoodsList(queryParams);
                                            },
                                        () => DataAccessFactory.CreateDAL<ITCGoodsDAL>());
            return dt;
        }
    }
}
