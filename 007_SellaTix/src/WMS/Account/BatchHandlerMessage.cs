/*
 * Rebuilds the dataSource page parameter as a typed list of account sync errors by serializing it
 * to JSON and reading it back, so the page can show it.
 */
using SellaTix.Model.WMS.Account;
using SellaTix.Utils;
using System.Collections.Generic;

namespace SellaTix.WMS.Account
{
    public class BatchHandlerMessage : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["dataSource"] = StringHelper.DeserializeJson<List<WMSAccountSyncError>>(StringHelper.SerializeJson(((IDictionary<string, object>)pageParams)["dataSource"]));
        }
    }
}
