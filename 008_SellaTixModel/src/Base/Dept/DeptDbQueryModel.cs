using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.Base.Dept
{
    /// <summary>
    /// 部门操作实体
    /// </summary>
    public class DeptDbQueryModel : DbQueryParams
    {
    }
}
