/*
 * Page setup that copies the Total, ServiceTypeName, HandlerType and EShopID request values into
 * Context, using 0 or an empty string when a key is absent, so the client script always finds
 * them.
 */
using System.Collections.Generic;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Utils;
using SellaTix.Model.MemberIntegral;


namespace SellaTix.MemberIntegral
{
    public class BatchHandleIntegralUploadMessage : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Total"] = pageParams.GetValue("Total", 0);
            Context["ServiceTypeName"] = pageParams.GetValue("ServiceTypeName", string.Empty);
            Context["HandlerType"] = pageParams.GetValue("HandlerType", string.Empty);
            Context["EShopID"] = pageParams.GetValue("EShopID", 0);
            // A JSON round trip turns whatever object graph arrived as dataSource into typed error
            // entries; a missing key gives an empty list rather than null.
            Context["dataSource"] = pageParams.ContainsKey("dataSource") ? pageParams["dataSource"].SerializeJson().DeserializeJson<List<SaveVipCardErrorEntity>>() : new List<SaveVipCardErrorEntity>();

        }
    }
}
