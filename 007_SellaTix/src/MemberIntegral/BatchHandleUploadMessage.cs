/*
 * Sets up a batch-handling page. The distinct type IDs from the request and their count go into
 * Context, along with the handler, shop and service values, an optional error list and a fixed
 * batch limit of 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Utils;
using SellaTix.Model.MemberIntegral;

namespace SellaTix.MemberIntegral
{
    public class BatchHandleUploadMessage:Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            var list = pageParams["TypeIDList"] as object[];
            // Distinct drops repeated IDs, so Total counts unique ones; for example [5, 5, 7]
            // gives a Total of 2.
            var gropList = list.Distinct().AsEnumerable();
            Context["TypeIDList"] = gropList;
            Context["Total"] = gropList.Count();
            Context["HandlerType"] = pageParams["HandlerType"];
            Context["EShopID"] = pageParams["EShopID"];
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            Context["dataSource"] = pageParams.ContainsKey("dataSource") ? pageParams["dataSource"].SerializeJson().DeserializeJson<List<SaveVipCardErrorEntity>>() : new List<SaveVipCardErrorEntity>();
            Context["BatchHandlerMax"] = 50;
        }


       
    }
}
