using Carpa.Web.Script;

namespace SellaTix.Interface
{
    /// <summary>
    /// Business module that BusinessManager resolves by BusinessType for the grid pages.
    /// </summary>
    public interface IBusiness<QModel>
    {
        /// <summary>
        /// 拿到供Grid组装的分页IPager数据源
        /// </summary>
        IPagerDataSource PageDataSource(QModel queryParams);
    }
}
