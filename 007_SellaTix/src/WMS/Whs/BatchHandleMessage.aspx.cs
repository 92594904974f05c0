/*
 * Backs a batch warehouse-sync dialog. `Initialize` copies the caller's parameters into `Context`:
 * the type IDs with duplicates removed and their count, the account, the handler and service
 * names, any earlier error messages, and a batch limit of 50. `DoWhsSync` passes a list of codes
 * and the account to the warehouse-sync business object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Interface;
using SellaTix.BLL;
using Carpa.Web.Script;
using SellaTix.Model.WMS;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS.Whs;
using SellaTix.Model.Model;
using Carpa.Web.Ajax;
using SellaTix.Utils;

namespace SellaTix.WMS.Whs
{
    public class BatchHandleMessage : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // `TypeIDList` must be present as an object array. If it is not, the cast yields null
            // and `Distinct` throws.
            object[] typeIdList = pageParams["TypeIDList"] as object[];

            var newTypeIdList = typeIdList.Distinct();
            Context["AccountInfo"] = pageParams["AccountInfo"];
            Context["TypeIDList"] = newTypeIdList;
            // `Total` counts distinct IDs. For example, [1, 2, 2] gives 2.
            Context["Total"] = newTypeIdList.Count();
            Context["HandlerType"] = pageParams["HandlerType"];
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            // The JSON round trip converts whatever client object arrives into typed
            // `ErrorMessage` items. A missing key gives an empty list.
            Context["dataSource"] = pageParams.Keys.Contains("dataSource") ? StringHelper.DeserializeJson<List<ErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"])) : new List<ErrorMessage>();
            Context["BatchHandlerMax"] = 50;
        }


        /// <summary>
        /// The business object is created for each page instance, so `DoWhsSync` uses the instance
        /// created for its own request.
        /// </summary>
        private IWmsWhsSyncBLL whsBll = BusinessManager.CreateInstall<WmsWhsSyncModel>(Model.Enumeration.BusinessType.WmsWhsSync) as IWmsWhsSyncBLL;

        [WebMethod]
        public ResultData DoWhsSync(List<string> param, WMSAccountInfo accountInfo)
        {
            return whsBll.DoSync(param, accountInfo);
        }

        public class ErrorMessage
        {
            public string WhsCode { get; set; }

            public string Message { get; set; }
        }
    }
}
