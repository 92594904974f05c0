/*
 * Backs a batch-progress page for business-partner sync. Initialize copies the caller's
 * deduplicated IDs and their count, the account, the handler type, the service name and any
 * earlier errors into the context. DoBTypeSync forwards a list of IDs and an account to a sync
 * business object, which is built the same way as on the sync grid page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.WMS;
using SellaTix.BLL.Wms.OrderInStock;
using SellaTix.BLL.Wms.OrderOutStock;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.Model.WMS.OrderInStock;
using SellaTix.Utils;

namespace SellaTix.WMS.BType
{
    public class BatchHandleMessage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            object[] typeIDList = pageParams["TypeIDList"] as object[];

            // TypeIDList must arrive as an object array, and Distinct uses default equality, so
            // ["A","B","A"] yields two IDs and a Total of 2.
            IEnumerable<object> result = typeIDList.Distinct();

            Context["AccountInfo"] = pageParams["AccountInfo"];

            Context["TypeIDList"] = result;

            Context["Total"] = result.Count();

            Context["HandlerType"] = pageParams["HandlerType"];

            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];

            // Earlier errors are rebuilt as WhsCode/Message pairs through a JSON round trip;
            // without a dataSource key the error grid starts empty.
            Context["dataSource"] = pageParams.Keys.Contains("dataSource") ? StringHelper.DeserializeJson<List<ErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"])) : new List<ErrorMessage>();

            // A fixed limit of 50 is handed to the page script.
            Context["BatchHandlerMax"] = 50;
        }

        [WebMethod]
        public ResultData DoBTypeSync(List<string> param, WMSAccountInfo accountInfo)
        {
            return bTypeBll.DoSync(param, accountInfo);
        }

        private IWmsBTypeSyncBLL bTypeBll = BusinessManager.CreateInstall<WmsBTypeSyncModel>(BusinessType.WmsBTypeSync) as IWmsBTypeSyncBLL;

        public class ErrorMessage
        {
            public string WhsCode { get; set; }

            public string Message { get; set; }
        }
    }
}
