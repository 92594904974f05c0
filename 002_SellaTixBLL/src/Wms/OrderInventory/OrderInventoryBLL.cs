/*
 * Turns a WMS stock-count order into ERP bills. Items with a negative count difference become bill
 * type 14 and positive ones bill type 9, with one bill per warehouse ERP ID within each type.
 * Items with zero difference or no warehouse ID are dropped. Each bill is created in its own
 * connection and transaction, then posted through CreateBillBLL when a draft ID comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Model;
using SellaTix.Utils;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Api.WMS;
using SellaTix.DAL.Wms.OrderInventory;
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;

namespace SellaTix.BLL.Wms.OrderInventory
{
    public class OrderInventoryBLL
    {

        /// <summary>
        /// If any bill fails, the exception ends the whole call: groups committed before it stay
        /// committed, and if a type-14 bill fails, the type-9 bills are not tried.
        /// </summary>
        public void DealInventory(SellaTix.Model.Api.WMS.InventoryOrder data)
        {
            if (DefaultSetting.Product != ERPProduct.gylsoft)
                return;
            LogUtils.InfoFormat("接受到盘点单数据{0}", StringHelper.SerializeJson(data));
            if (data != null && data.Items != null)
            {
                // Example: an item at -3 in warehouse A and one at +2 in warehouse B give one
                // type-14 bill for A and one type-9 bill for B.
                List<SellaTix.Model.Api.WMS.InventoryOrderItem> items = data.Items.FindAll(i => i.DiffQty < 0 && !string.IsNullOrEmpty(i.WhsErpID));
                List<SellaTix.Model.Api.WMS.InventoryOrderItem> Ritems = data.Items.FindAll(i => i.DiffQty > 0 && !string.IsNullOrEmpty(i.WhsErpID));
                // The check is by bill type and WMS order code, so it runs once for all warehouse
                // groups of a type: a count already booked is skipped as a whole.
                if (items.Count > 0 && !IsBillCreated(14, data.WmsOrderCode))
                {
                    IEnumerable<IGrouping<string, SellaTix.Model.Api.WMS.InventoryOrderItem>> gResult = items.GroupBy(i => i.WhsErpID);
                    foreach (var gItems in gResult)
                    {
                        //创建盘亏单
                        CreateBill(14, data,gItems);
                    }
                }
                if (Ritems.Count > 0 && !IsBillCreated(9, data.WmsOrderCode))
                {
                    IEnumerable<IGrouping<string, SellaTix.Model.Api.WMS.InventoryOrderItem>> gResult = Ritems.GroupBy(i => i.WhsErpID);
                    foreach (var gItems in gResult)
                    {
                        //创建盘盈单
                        CreateBill(9, data, gItems);
                    }
                }
            }
        }

        private bool IsBillCreated(int billType, string wmsOrderCode)
        {
            // Uses its own connection, so this check is not part of the transaction that later
            // creates the bill.
            using (DbHelper db = new DbHelper(DBManager.ConnectString))
            {
                return new OrderInventoryDAL(db).CheckBillCreated(billType, wmsOrderCode);
            }
        }

        private void CreateBill(int billType, SellaTix.Model.Api.WMS.InventoryOrder data,IGrouping<string, SellaTix.Model.Api.WMS.InventoryOrderItem> gItems)
        {
            using (DbHelper db = new DbHelper(DBManager.ConnectString))
            {
                OrderInventoryDAL dal = new OrderInventoryDAL(db);
                long draftID = 0;
                try
                {
                    // Each warehouse group gets its own transaction, so a failure rolls back only
                    // that group's bill.
                    db.BeginTransaction();
                    draftID = dal.CreateBill(billType, data, gItems);
                    db.CommitTransaction();
                }
                catch (Exception ee)
                {
                    // Rollback runs only if the transaction was begun, since BeginTransaction
                    // itself may be what threw.
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                    throw ee;
                }
                // Posting runs after the commit and outside the transaction, so a posting failure
                // leaves the committed draft in place. A draft ID of 0 skips posting.
                if (draftID > 0)
                {
                    new SellaTix.BLL.Order.CreateBillBLL().WMSPost(new BillPostData()
                    {
                        BillType = billType,
                        DraftID = draftID
                    }, false);
                }
            }
        }

    }
}
