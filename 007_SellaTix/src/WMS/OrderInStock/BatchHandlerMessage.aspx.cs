/*
 * Copies the batch-handling parameters given to the page into the page Context for its client
 * script. Five parameters are copied without a key check. The optional ones become an empty string
 * when their key is absent. Two values are fixed: BatchHandlerMax is always 50 and IsShowButton is
 * always false.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Model;
using System;
using System.Linq;
using System.Web;

namespace SellaTix.WMS.OrderInStock
{
    public partial class BatchHandlerMessage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["TotalBill"] = pageParams["TotalBill"];
            Context["BillNoList"] = pageParams["BillNoList"];
            Context["HandlerType"] = pageParams["HandlerType"];
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            Context["Ely"] = pageParams["Ely"];
            // Keys.Contains is checked first, so a missing optional key yields an empty string
            // rather than a lookup of an absent key.
            Context["popupresult"] = pageParams.Keys.Contains("popupresult") ? pageParams["popupresult"] : string.Empty;
            Context["operationtype"] = pageParams.Keys.Contains("type") ? pageParams["type"] : string.Empty;
            Context["ModifyParam"] = pageParams.Keys.Contains("ModifyParam") ? pageParams["ModifyParam"] : string.Empty;
            Context["cModifyParam"] = pageParams.Keys.Contains("cModifyParam") ? pageParams["cModifyParam"] : string.Empty;
            Context["data"] = pageParams.Keys.Contains("data") ? pageParams["data"] : string.Empty;
            Context["BatchHandlerMax"] = 50;
            Context["IsShowButton"] = false;
        }
    }

}
