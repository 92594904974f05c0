/*
 * IsFirstQuery is overridden to return true, and the list query fills result.Data from
 * DAL.GetSTypeList with the given parameters.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.TCBase;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using StructureMap;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCSType")]
    [AutoCreateDAL]
    public class TCSTypeBLL : DbReportBLLParent<TCSTypeDAL, TCSTypeModel>
    {
        public override bool IsFirstQuery()
        {
            return true;
        }

        public override void QueryListData(TCSTypeModel queryParams, ResultData result)
        {
            result.Data = DAL.GetSTypeList(queryParams);
        }
   }
}
