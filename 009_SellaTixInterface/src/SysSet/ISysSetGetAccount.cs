using System.Data;

namespace SellaTix.Interface.SysSet
{
    /// <summary>
    /// Settings data access that also lists the accounts (FenXiao).
    /// </summary>
    public interface ISysSetGetAccount
    {
        DataTable GetAccountList();
    }
}
