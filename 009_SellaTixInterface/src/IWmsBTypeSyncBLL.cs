using System.Collections.Generic;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;

namespace SellaTix.Interface
{
    /// <summary>
    /// WMS customer sync module (BusinessType.WmsBTypeSync).
    /// </summary>
    public interface IWmsBTypeSyncBLL
    {
        ResultData DoSync(List<string> syncList, WMSAccountInfo accountInfo);
    }
}
