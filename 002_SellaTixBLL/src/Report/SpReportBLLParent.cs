/*
 * Base for stored-procedure reports: PageDataSource gives GridSpPagerSource the parameters plus
 * both QueryListData and QuerySumData, so the pager can fetch rows and totals.
 */
using SellaTix.DAL;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Interface;
using SellaTix.Model.PageParam;

namespace SellaTix.BLL.Report
{
    /// <summary>
    /// 存储过程报表的父类
    /// </summary>
    public abstract class SpReportBLLParent<TDAL, QModel> : ReportBLLParent<TDAL, QModel> where TDAL : DALParent where QModel : SpQueryParams, new()
    {
        public override IPagerDataSource PageDataSource(QModel queryParams)
        {
            return new GridSpPagerSource<QModel>(queryParams, QueryListData, QuerySumData);
        }
    }
}
