using System.Collections.Generic;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;

namespace SellaTix.Interface
{
    /// <summary>
    /// WMS customer sync module (BusinessType.WMS客户管理).
    /// </summary>
    public interface IWmsBTypeSyncBLL
    {
        ResultData DoSync(List<string> syncList, WMSAccountInfo accountInfo);
    }
}
