using SellaTix.Model.SysSet;
using SellaTix.Utils;
using StructureMap;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 网采后台数据访问层
    /// </summary>
    [PluggableAttribute("CaiMaoNet")]
    public class CaimaoNetSysSetDAL : CaimaoSysSetDAL
    {
    }
}
