/*
 * Declares the bill work that each product supplies. Four creators each turn a BillCreateModel
 * into a ResultData, and two posting calls report success as a bool. The delivery calls read or
 * update state by lists of long bill IDs.
 */
using System.Collections.Generic;
using SellaTix.Model.Api.Callara;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Model;

namespace SellaTix.Interface
{
    /// <summary>
    /// Per-product bill creation and posting, resolved by the product name.
    /// </summary>
    public interface IBillHandle
    {
        ResultData CreateSaleOrderBill(BillCreateModel createModel);

        ResultData CreateSaleBill(BillCreateModel createModel);

        ResultData CreateSaleBackBill(BillCreateModel createModel);

        ResultData CreateExpenseBill(BillCreateModel createModel);

        bool Post(BillPostData billPostData);

        bool WMSPost(BillPostData billPostData);

        void UpdateOrderDeliveryStatus(List<long> successBillIDs);

        List<OrderBatchInfo> GetDeliveryInfo(List<long> bills, int type);

        List<long> GetDeliveryBills();

        ResultData CreateSaleOrder(List<Stock> stocks);
    }
}
