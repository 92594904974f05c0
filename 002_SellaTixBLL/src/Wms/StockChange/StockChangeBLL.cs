/*
 * Turns a stock-change report into move bills, one bill per order code, but only when the running
 * product is Rtx_LorveVia. DealStockChange groups the report items by OrderCode and hands each
 * group to CreateBill. CreateBill opens its own connection, skips codes that already have a move
 * bill, and creates the bill inside a transaction that is rolled back before the error is
 * rethrown.
 */
using SellaTix.DAL.Wms.OrderInventory;
using SellaTix.Model.Api.WMS;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using Carpa.Web.Script;
using System;
using System.Linq;

namespace SellaTix.BLL.Wms.StockChange
{
    public class StockChangeBLL
    {
        public void DealStockChange(StockChangeReportParam data)
        {
            // Only the Rtx_LorveVia product turns stock changes into bills. Every other product
            // ignores the report.
            if (DefaultSetting.Product != ERPProduct.Rtx_LorveVia)
            {
                return;
            }

            // A null report or a null item list is a no-op rather than an error.
            if (data != null && data.Items != null)
            {
                var billList = data.Items.GroupBy(i => i.OrderCode);
                foreach (var moveItem in billList)
                {
                    // Each order code gets its own connection and transaction. An exception on one
                    // code ends the loop, but bills already committed for earlier codes stay in
                    // place.
                    this.CreateBill(moveItem);
                }
            }
        }

        private void CreateBill(IGrouping<string, StockChangeReportParam.MItem> moveItem)
        {
            using (DbHelper db = new DbHelper(DBManager.ConnectString))
            {
                var dal = new OrderInventoryDAL(db);
                long newBillId = 0;
                try
                {
                    // The existence check runs before the transaction starts, so a repeated report
                    // for the same order code creates no second bill.
                    if (dal.CheckBillCreated((int)FXBillType.MoveBill, moveItem.Key))
                    {
                        return;
                    }

                    //开始事务
                    db.BeginTransaction();
                    newBillId = dal.CreateMoveBill(FXBillType.MoveBill, moveItem);
                    //提交事务
                    db.CommitTransaction();
                }
                catch (Exception ex)
                {
                    //回滚事务
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                    throw ex;
                }
            }
        }
    }
}
