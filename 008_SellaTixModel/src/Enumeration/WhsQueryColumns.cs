/*
 * Warehouse query columns with implicit values 0 and 1; each attribute pairs a label with two
 * column expressions on alias s.
 */
namespace SellaTix.Model.Enumeration
{
    public enum WhsQueryColumns
    {
        /// <summary>
        /// 仓库名称
        /// </summary>
        [Model.EnumDescription("仓库名称", "s.kfullname", "s.FullName")]
        PFullName,

        /// <summary>
        /// 仓库编码
        /// </summary>
        [Model.EnumDescription("仓库编号", "s.UserCode", "s.UserCode")]
        UserCode
    }
}
