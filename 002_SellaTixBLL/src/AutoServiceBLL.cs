/*
 * Settles pending delivery bills in batches. It fetches the pending bill ids from OrderDeliveryBLL
 * and passes them back to Delivery in groups of at most 100. Any failure is logged and not
 * rethrown.
 */
using Carpa.Logging;
using SellaTix.BLL.Order;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SellaTix.BLL
{
    /// <summary>
    /// 自动服务
    /// </summary>
    public class AutoServiceBLL
    {

        /// <summary>
        /// 自动结算
        /// </summary>
        public void AutoDeliveryBill()
        {
            try
            {
                OrderDeliveryBLL orderDeliveryBLL = new OrderDeliveryBLL();
                List<long> List = orderDeliveryBLL.GetDeliveryBills();
                if (List.Count == 0)
                {
                    return;
                }
                // For example, 250 ids lead to three calls, with 100, 100 and 50 ids.
                for (int i = 0; i < List.Count; i += 100)
                {
                    orderDeliveryBLL.Delivery(List.Skip(i).Take(100).ToList());
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining batches, but batches already passed to Delivery
                // are not undone here.
                Log.ErrorFormat("自动结存单失败：{0}", ex.Message);
            }
        }

    }
}
