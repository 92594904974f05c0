/*
 * Lists the bills waiting for delivery and delivers them. Initialize asks OrderDeliveryBLL for
 * their ids and publishes the list and its count. DoDeliveryBill passes the chosen ids to a fresh
 * OrderDeliveryBLL and returns its result.
 */
using System.Collections.Generic;

using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.BLL.Order;

namespace SellaTix.Order
{
    [NeedLogin]
    public partial class DeliveryBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            this.GetDeliveryData();
        }

        private void GetDeliveryData()
        {
            List<long> ids = new OrderDeliveryBLL().GetDeliveryBills();

            Context["TotalCount"] = ids.Count;
            Context["BillData"] = ids;
        }

        [WebMethod]
        public ResultData DoDeliveryBill(List<long> billIDs)
        {
            OrderDeliveryBLL eBLL = new OrderDeliveryBLL();
            return eBLL.Delivery(billIDs);
        }
    }
}
