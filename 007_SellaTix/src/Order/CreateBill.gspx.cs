/*
 * Prepares the bill-creation page from page parameters and system settings, then creates bills
 * through a web method. Initialize sets the batch size, a gather limit and a gather flag. When
 * gathering is enabled, ReBuildData may split the first OrderType 1 entry of BillData into several
 * entries before BillData is published to Context. DoCreateBill forwards each batch to a new
 * CreateBillBLL.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.Order;
using SellaTix.BLL.SysSet;

namespace SellaTix.Order
{
    [NeedLogin]
    public partial class CreateBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["TotalCount"] = pageParams["TotalCount"];
            // Batches of 50 apply only when auto split is on and the ReImport handling way is
            // configured; otherwise bills are sent one at a time.
            this.Context["BatchHandlerMax"] = SysConfig.ConfigData.AutoSplit == 1
                && SysConfig.ConfigData.BillCreateHandleWay.Contains(Model.SysSet.BillCreateHandleWay.ReImport)
                ? 50
                : 1;
            this.Context["BillGatherMax"] = 200; //一次最大200，根据反馈的情况。

            var isGather = SysConfig.ConfigData.BillCreateHandleWay.Contains(Model.SysSet.BillCreateHandleWay.BillReport);

            this.Context["IsGather"] = isGather;
            // Must run before BillData is copied into Context below, because it may replace
            // pageParams["BillData"].
            if (isGather) this.ReBuildData();

            this.Context["BillData"] = pageParams["BillData"];
        }

        /// <summary>
        /// 重新组装数据
        /// </summary>
        private void ReBuildData()
        {
            object[] obj = pageParams["BillData"] as object[];
            // Each element of BillData is cast to HashObject. Only the first entry with OrderType
            // 1 is examined; the loop breaks after it.
            foreach (HashObject k in obj)
            {
                if (k.GetValue<int>("OrderType", 0) == 1)
                {
                    var retItems = new CreateBillBLL().DealGatherBillID(k);

                    // The entry is split only when more than one group comes back. For example,
                    // [A(type 1), B] with three groups becomes [g1, g2, g3, B], where each g has
                    // OrderType 1 and one group as BillIDs. With a single group, BillData is left
                    // unchanged.
                    if (retItems.Count > 1)
                    {
                        IHashObjectList retList = new HashObjectList();
                        foreach (var n in retItems)
                        {
                            retList.Add(new HashObject()
                            {
                                ["OrderType"] = 1,
                                ["BillIDs"] = n
                            });
                        }

                        foreach (HashObject m in obj)
                        {
                            // The reference comparison keeps every other original entry, in its
                            // original order, after the new group entries.
                            if (!object.ReferenceEquals(m, k))
                            {
                                retList.Add(m);
                            }
                        }
                        pageParams["BillData"] = retList;
                    }
                    break;
                }
            }
        }

        [WebMethod]
        public Model.Model.ResultData DoCreateBill(int orderType, List<long> billIDs, bool isGather)
        {
            return new CreateBillBLL().CreateBill(orderType, billIDs,  isGather);
        }
    }
}
