/*
 * Backs a batch-progress page for goods sync. Initialize puts the deduplicated goods IDs and their
 * count, the account, the handler type, the service name, BarTypeID and any earlier errors into
 * the page context, along with a fixed batch limit of 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using System.Collections;
using Carpa.Web.Script;
using SellaTix.BLL;
using Carpa.Web.Ajax;
using SellaTix.Model.Model;
using SellaTix.Utils;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.Model.Enumeration;
using SellaTix.Interface;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS.Goods;
namespace SellaTix.WMS.Goods
{
    public class BatchHandleMessage : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            object[] typeIDList = pageParams["TypeIDList"] as object[];

            // Duplicate IDs are dropped before counting, so Total is the number of distinct goods.
            IEnumerable<object> result = typeIDList.Distinct();

            Context["AccountInfo"] = pageParams["AccountInfo"];

            Context["TypeIDList"] = result;

            Context["Total"] = result.Count();

            Context["HandlerType"] = pageParams["HandlerType"];

            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];

            // BarTypeID defaults to 1 when the caller omits it.
            Context["BarTypeID"] = pageParams.GetValue<int>("BarTypeID", 1);

            // Earlier errors come back as GoodsCode/Message pairs through a JSON round trip; an
            // absent dataSource key gives an empty list.
            Context["dataSource"] = pageParams.Keys.Contains("dataSource") ? StringHelper.DeserializeJson<List<ErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"])) : new List<ErrorMessage>();

            Context["BatchHandlerMax"] = 50;
        }


        private IWmsGoodsSyncBLL goodsBll = BusinessManager.CreateInstall<WmsGoodsSyncModel>(BusinessType.WmsGoodsSync) as IWmsGoodsSyncBLL;

        public class ErrorMessage
        {
            public string GoodsCode { get; set; }

            public string Message { get; set; }
        }
      }
}
