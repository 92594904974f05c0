using System.Collections.Generic;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;

namespace SellaTix.Interface
{
    /// <summary>
    /// WMS warehouse sync module (BusinessType.WmsWhsSync).
    /// </summary>
    public interface IWmsWhsSyncBLL
    {
        ResultData DoSync(List<string> syncList, WMSAccountInfo accountInfo);
    }
}
