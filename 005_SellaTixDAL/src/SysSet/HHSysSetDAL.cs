using StructureMap;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 回恒电脑单系统设置数据操作
    /// </summary>
    [Pluggable("HHOnline")]
    public class HHSysSetDAL : SysSetDAL
    {
    }
}
