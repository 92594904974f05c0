/*
 * Exposes TCMen rows through the report base class, fetching the list straight from DAL.GetList
 * with the query model.
 */
using Carpa.Web;
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.TCBase;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using StructureMap;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCMen")]
    [AutoCreateDAL]
    public class TCMenBLL : DbReportBLLParent<TCMenDAL, TCMenModel>
    {
        /// <summary>
        /// 是否需要首次查询 本身就需要选中需要为false
        /// </summary>
        /// <returns></returns>
        public override bool IsFirstQuery()
        {
            // Answers true unconditionally, whatever the query model holds.
            return true;
        }

        public override void QueryListData(TCMenModel queryParams, ResultData result)
        {
            result.Data = this.DAL.GetList(queryParams);
        }
    }
}
