/*
 * Reports deliveries for a batch of orders to a remote service and then updates local delivery
 * status for the orders the service accepted. Bill IDs are first turned into OrderBatchInfo
 * records by an IBillHandle resolved by product name on first use. The records are then posted as
 * JSON, and the response code decides which bills get their status updated.
 */
using SellaTix.Interface;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Order;
using SellaTix.Utils;
using Newtonsoft.Json;
using StructureMap;
using System.Collections.Generic;
using System.Linq;

namespace SellaTix.BLL.Order
{
    public class OrderDeliveryBLL
    {
        private IBillHandle billHandle = null;

        private IBillHandle BillHandle
        {
            get
            {
                if (billHandle == null)
                {
                    // Resolved lazily, once per OrderDeliveryBLL instance, by the current product
                    // name.
                    billHandle = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());
                }
                return billHandle;
            }
        }

        public ResultData Delivery(List<OrderBatchInfo> orderInfos)
        {
            ResultData result = new ResultData();
            List<long> successBillIDs = new List<long>();

            OrderBatchDeliveryEntity postValue = new OrderBatchDeliveryEntity()
            {
                OrderInfos = orderInfos
            };
            OrderBatchDeliveryResponse res = StringHelper.DeserializeJson<OrderBatchDeliveryResponse>(HttpHelper.DoPost(JsonConvert.SerializeObject(postValue), "erp.batchdeliveryorder.post", LoginHelper.GetCompanyInfo(true)));
            // Code 0 accepts every order. Code -1 is a partial failure: res.Orders lists the
            // rejected orders by OrderType and OrderCode, and all others count as successful.
            // Example: posting A, B and C with code -1 and Orders holding B updates A and C,
            // returns IsSuccess false and puts the rejected list in CustomData. Any other code
            // updates nothing.
            if (res.Code == 0)
            {
                result.IsSuccess = true;
                successBillIDs.AddRange(orderInfos.Select(o => o.BillID));
            }
            else
            {
                result.IsSuccess = false;
                if (res.Code == -1)
                {
                    successBillIDs.AddRange(orderInfos.FindAll(o => !res.Orders.Exists(e => e.OrderType == o.OrderType && e.OrderCode == o.OrderCode)).Select(o => o.BillID));
                    result.CustomData = res.Orders;
                }
            }

            if (successBillIDs.Count > 0)
            {
                BillHandle.UpdateOrderDeliveryStatus(successBillIDs);
            }
            return result;
        }


        public ResultData Delivery(List<long> billIDs)
        {
            // Null or empty input returns a fresh ResultData without calling the handler or the
            // service.
            if (billIDs == null || billIDs.Count == 0)
            {
                return new ResultData();
            }
            // Type 0 is passed through unchanged to the handler's GetDeliveryInfo.
            List<OrderBatchInfo> orderInfos = BillHandle.GetDeliveryInfo(billIDs, 0);
            if (orderInfos == null || orderInfos.Count == 0)
            {
                return new ResultData();
            }
            return Delivery(orderInfos);
        }

        public List<long> GetDeliveryBills()
        {
            return BillHandle.GetDeliveryBills();
        }
    }
}
