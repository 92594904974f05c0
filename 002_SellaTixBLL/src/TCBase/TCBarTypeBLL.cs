/*
 * Returns bar-type rows through the report base class. The DbHelper overload wraps the overload
 * that fills a ResultData, which queries FZGoodsSyncDAL.QueryBarType using an instance built by
 * DataAccessFactory.
 */
using Carpa.Web.Script;
using SellaTix.DAL;
using SellaTix.DAL.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using Carpa.Web;
using SellaTix.Interface.TCBase;
using SellaTix.Model.Model;
using SellaTix.BLL.Report;
using StructureMap;
using SellaTix.DAL.Base.Goods;
using SellaTix.Interface.Base;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCBarType")]
    [AutoCreateDAL]
    public class TCBarTypeBLL : DbReportBLLParent<GoodsSyncDAL, TCBarTypeModel>
    {
        public override void QueryListData(TCBarTypeModel queryParams, ResultData result)
        {
            // The DAL used here is the FZGoodsSyncDAL from the factory lambda, not the
            // GoodsSyncDAL named as the base class type argument.
            CreateDbHelper<FZGoodsSyncDAL>((dbHelper, dal) =>
            {
                result.Data = dal.QueryBarType(queryParams);
            },
            () => DataAccessFactory.CreateDAL<FZGoodsSyncDAL>());
        }

        public override ResultData QueryListData(TCBarTypeModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            QueryListData(queryParams, re);
            return re;
        }
    }
}
