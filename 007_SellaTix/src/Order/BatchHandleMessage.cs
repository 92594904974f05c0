/*
 * Prepares a batch-processing page. The incoming TypeIDList object array is reduced to distinct
 * values and its count is published as Total. The per-batch limit is 10 when HandlerType equals
 * BillPost and 50 for anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Carpa.Web.Script;

namespace SellaTix.Order
{
    public partial class BatchHandleMessage : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            object[] idList = pageParams["TypeIDList"] as object[];
            IEnumerable<object> distinctId = idList.Distinct();
            Context["TypeIDList"] = distinctId;
            Context["Total"] = distinctId.Count();
            Context["HandlerType"] = pageParams["HandlerType"];
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            Context["BatchHandlerMax"] = pageParams["HandlerType"].Equals("BillPost") 
                ? 10 
                : 50;
        }
    }
}
