/*
 * Base for reports built on database queries: PageDataSource gives GridDbPagerSource the query
 * parameters, the QueryListData method group and the names from GetSummaryItems.
 */
using SellaTix.DAL;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Interface;
using SellaTix.Model.PageParam;

namespace SellaTix.BLL.Report
{
    /// <summary>
    /// 数据库表链接查询的父类
    /// </summary>
    public abstract class DbReportBLLParent<TDAL, QModel> : ReportBLLParent<TDAL, QModel> where TDAL : DALParent where QModel : DbQueryParams, new()
    {
        public override IPagerDataSource PageDataSource(QModel queryParams)
        {
            return new GridDbPagerSource<QModel>(queryParams, QueryListData, GetSummaryItems());
        }

        /// <summary>
        /// Returns null by default; subclasses override it to pass item names to the pager.
        /// </summary>
        public virtual string[] GetSummaryItems()
        {
            return null;
        }
    }
}
