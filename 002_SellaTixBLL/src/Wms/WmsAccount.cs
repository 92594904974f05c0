/*
 * Fetches the WMS accounts that match a query by posting it as JSON to "erp.wms.account.get" with
 * the current company info. It returns an empty sequence when the response carries no account
 * list.
 */
namespace SellaTix.BLL.WMS
{
    using SellaTix.Model.WMS.Account;
    using SellaTix.Utils;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;

    public static class WmsAccount
    {
        /// <summary>
        ///  获取WMS账套信息
        /// </summary>
        public static IEnumerable<WMSAccountInfo> GetWmsAccount(WMSAccountGetEntity qm)
        {
            string result = HttpHelper.DoPost(JsonConvert.SerializeObject(qm), "erp.wms.account.get", LoginHelper.GetCompanyInfo(true));

            var accoutList = JsonConvert.DeserializeObject<WMSAccountGetResponse>(result);

            return accoutList.AccountList ?? Enumerable.Empty<WMSAccountInfo>();
        }
    }
}
