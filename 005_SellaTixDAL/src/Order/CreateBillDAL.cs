/*
 * Tracks e-shop order bills through draft deletion, renumbering and posting by running batched SQL
 * against Plu_EShopOrderBill and the two relation tables that link a bill to its ledger bill
 * number (LCBillNO). The lookup methods inline the given BillIDs into an IN clause, so callers
 * pass a non-empty list of numbers. The three status methods turn a list of OrderMessage items
 * into a VALUES list for a table variable. Each batch then updates the bill, writes a
 * Plu_EShopOrderLog row and adjusts rows in Plu_EShopBillRelation, and does the same for
 * Plu_EShopStockBillRelation only if a matching stock row exists. Each batch reads @OperateTime,
 * which is added to Db just before it runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.ERPMessage.Order;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Order;
using SellaTix.Utils;
using SellaTix.Model.Enumeration;

namespace SellaTix.DAL.Order
{
    /// <summary>
    /// Works through the Db helper inherited from DALParent; the DbHelper constructor lets several
    /// DAL objects run on one existing helper.
    /// </summary>
    public class CreateBillDAL : DALParent
    {
        #region 构造
        /// <summary>
        /// 生成单据DAL
        /// </summary>
        public CreateBillDAL()
            : base()
        { }

        public CreateBillDAL(DbHelper db)
            : base(db)
        { }
        #endregion

        #region 生成单据
        /// <summary>
        /// Filters the given BillIDs down to those still at OrderStatus 0. For example, input 5,7,9
        /// where bill 7 has status 2 yields 5 and 9, in the order the query returns them; IDs with
        /// no row are dropped as well.
        /// </summary>
        public List<long> GetNotCreatedBills(List<long> billIDs)
        {
            List<long> notCreateList = new List<long>();
            string sql = string.Format("SELECT BillID FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderStatus=0 AND BillID IN({0})", string.Join(",", billIDs));
            DataTable dtNotCreate = Db.ExecuteSQL(sql);
            foreach (DataRow dr in dtNotCreate.Rows)
            {
                notCreateList.Add(Convert.ToInt64(dr[0]));
            }
            return notCreateList;
        }

        /// <summary>
        /// Returns one row per existing BillID with the shop, warehouse, BType, bill date and order
        /// code columns; unknown IDs give no row.
        /// </summary>
        public DataTable GetBillInfo(List<long> billIDs)
        {
            string strSql = string.Format("SELECT BillID,EShopID,WhsID,BTypeID,BillDate,OrderCode FROM Plu_EShopOrderBill WHERE BillID IN({0})", string.Join(",", billIDs));
            DataTable dtBill = Db.ExecuteSQL(strSql);
            return dtBill;
        }

        /// <summary>
        /// Returns each listed bill's BillID with its OrderType, one row per existing bill.
        /// </summary>
        public DataTable GetBillType(List<long> billIDs)
        {
            string strSql = string.Format("SELECT BillID,OrderType FROM Plu_EShopOrderBill WHERE BillID IN({0})", string.Join(",", billIDs));
            DataTable dtBill = Db.ExecuteSQL(strSql);
            return dtBill;
        }

        /// <summary>
        /// Stamps every listed bill with one fixed error message and leaves OrderStatus unchanged.
        /// </summary>
        public void WriteCreateError(List<long> billIDs)
        {
            string strSql = string.Format("UPDATE Plu_EShopOrderBill SET ErrMsg='生成单据错误：订单网店没有进行单据生成配置' WHERE BillID IN({0})", string.Join(",", billIDs));
            Db.ExecuteNonQuerySQL(strSql);
        }
        #endregion

        #region 更新草稿状态
        /// <summary>
        /// Each message becomes an "(ID,BType)" tuple, so ID 1001 with BType 11 gives "(1001,11)".
        /// The trailing comma is trimmed before the list goes after VALUES, so at least one message
        /// is required.
        /// </summary>
        public void UpdateOrderDeleteDraftStatus(List<OrderMessage> deletedDraftIDs)
        {
            StringBuilder vauleStr = new StringBuilder();
            deletedDraftIDs.ForEach(d =>
            {
                vauleStr.Append(string.Format("({0},{1}),", d.ID, d.BType));
            });
            // A BillType of 0 in the table variable matches any LCBillType. The status reset and
            // the log insert both join through the relation rows, so they must run before the
            // DELETE that removes those rows. RETURN ends the batch when no stock relation
            // matches, which skips only the stock part.
            string strSql = @"DECLARE @DraftIDList TABLE(billNO BIGINT,BillType INT) INSERT INTO @DraftIDList VALUES{0}
                            UPDATE e SET OrderStatus=0,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = e.BillID 
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'删除草稿' FROM dbo.Plu_EShopBillRelation r
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            DELETE R FROM Plu_EShopBillRelation R INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            --财贸实仓单据
                            IF NOT EXISTS(SELECT 1 FROM Plu_EShopStockBillRelation r INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType))
                                RETURN
                            UPDATE e SET StockOrderStatus=0 FROM Plu_EShopOrderBill e INNER JOIN dbo.Plu_EShopStockBillRelation r ON r.BillID = e.BillID 
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'删除实仓草稿' FROM dbo.Plu_EShopStockBillRelation r
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            DELETE R FROM Plu_EShopStockBillRelation R INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)";

            // Registers the parameter read by both log inserts in the batch.
            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(strSql, vauleStr.ToString().TrimEnd(',')));
        }

        /// <summary>
        /// 更改单据的单据ID
        /// </summary>
        /// <param name="modifyDraftIDs"></param>
        public void UpdateOrderDraftID(List<OrderMessage> modifyDraftIDs)
        {
            StringBuilder vauleStr = new StringBuilder();
            // Entries missing either number cannot be matched or renumbered. They are removed from
            // the caller's own list, not from a copy.
            modifyDraftIDs.RemoveAll(d => d.ID == 0 || d.OldID == 0);
            modifyDraftIDs.ForEach(d =>
            {
                vauleStr.Append(string.Format("({0},{1},{2}),", d.ID, d.OldID, d.BType));
            });
            // Relation rows still pointing at OldBillNO move to the new number. The log insert
            // then joins on the new number, so it finds the renumbered rows and also logs entries
            // whose number did not change. The stock check looks up OldBillNO, so the stock
            // renumbering is skipped when no stock row carries the old number.
            string strSql = @"DECLARE @DraftIDList TABLE(billNO BIGINT,OldBillNO BIGINT,BillType INT) INSERT INTO @DraftIDList VALUES{0}
                            UPDATE r SET LCBillNO=billNO FROM dbo.Plu_EShopBillRelation r  
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.OldBillNO AND(l.BillType=0 OR LCBillType=l.BillType) WHERE billNO<>OldBillNO
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'修改单据ID' FROM dbo.Plu_EShopBillRelation r
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)

                            --财贸实仓单据
                            IF NOT EXISTS(SELECT 1 FROM Plu_EShopStockBillRelation r INNER JOIN @DraftIDList l ON r.LCBillNO=l.OldBillNO AND(l.BillType=0 OR LCBillType=l.BillType))
                                RETURN
                            UPDATE r SET LCBillNO=billNO FROM dbo.Plu_EShopStockBillRelation r  
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.OldBillNO AND(l.BillType=0 OR LCBillType=l.BillType) WHERE billNO<>OldBillNO
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'修改实仓单据ID' FROM dbo.Plu_EShopStockBillRelation r
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)";

            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(strSql, vauleStr.ToString().TrimEnd(',')));
        }

        /// <summary>
        /// 更改单据的订单状态为过账
        /// </summary>
        /// <param name="postedDraftIDs"></param>
        public void UpdateOrderPostStatus(List<OrderMessage> postedDraftIDs)
        {
            // Only entries without a new number are dropped. OldID may stay 0, and the SQL then
            // skips renumbering for that entry through OldBillNO<>0.
            postedDraftIDs.RemoveAll(d => d.ID == 0);
            StringBuilder vauleStr = new StringBuilder();
            postedDraftIDs.ForEach(d =>
            {
                vauleStr.Append(string.Format("({0},{1},{2}),", d.ID, d.OldID, d.BType));
            });
            // Renumbering runs first, so the status update to 2 and the log insert, which join on
            // the new billNO, also find rows that still carried the old number. The stock
            // existence test accepts either number because the stock rows are not yet renumbered
            // at that point.
            string strSql = @"DECLARE @DraftIDList TABLE(billNO BIGINT,OldBillNO BIGINT,BillType INT) INSERT INTO @DraftIDList VALUES{0}
                            UPDATE r SET LCBillNO=billNO FROM dbo.Plu_EShopBillRelation r  
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.OldBillNO AND(l.BillType=0 OR LCBillType=l.BillType) WHERE OldBillNO<>0 AND billNO<>OldBillNO
                            UPDATE e SET OrderStatus=2,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = e.BillID 
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND (l.BillType=0 OR LCBillType=l.BillType)
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'单据过账' FROM dbo.Plu_EShopBillRelation r
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            --财贸实仓单据
                            IF NOT EXISTS(SELECT 1 FROM Plu_EShopStockBillRelation r INNER JOIN @DraftIDList l ON r.LCBillNO IN(l.OldBillNO,l.billNO) AND(l.BillType=0 OR LCBillType=l.BillType))
                                RETURN
                            UPDATE r SET LCBillNO=billNO FROM dbo.Plu_EShopStockBillRelation r  
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.OldBillNO AND(l.BillType=0 OR LCBillType=l.BillType) WHERE OldBillNO<>0 AND billNO<>OldBillNO
                            UPDATE e SET StockOrderStatus=2,ErrMsg='' FROM Plu_EShopOrderBill e INNER JOIN dbo.Plu_EShopStockBillRelation r ON r.BillID = e.BillID 
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND (l.BillType=0 OR LCBillType=l.BillType)
                            INSERT INTO dbo.Plu_EShopOrderLog( BillID, LogTime, Content )
                            SELECT billID,@OperateTime,'实仓单据过账' FROM dbo.Plu_EShopStockBillRelation r
                            INNER JOIN @DraftIDList l ON r.LCBillNO=l.billNO AND(l.BillType=0 OR LCBillType=l.BillType)
                            ";
            Db.AddParameter("@OperateTime", DateTime.Now);
            Db.ExecuteNonQuerySQL(string.Format(strSql, vauleStr.ToString().TrimEnd(',')));
            #region 业务逻辑 删除渠道单草稿
            // For the KM26 and KM26V180 products only, the draft under the old number is also
            // removed through a stored procedure. This runs once per remaining entry that has both
            // an old number and a bill type.
            if (SellaTix.Utils.DefaultSetting.Product == Model.Enumeration.ERPProduct.KM26 || SellaTix.Utils.DefaultSetting.Product== ERPProduct.KM26V180)
            {
                string sql = @"EXEC P_Inf_QQDInterface_DeleteDraft_25821 @nVchcode=@Vchcode,@nVchType=@VchType";
                foreach (OrderMessage item in postedDraftIDs)
                {
                    if (item.OldID != 0 && item.BType != 0)
                    {
                        // Parameters are added for each call; the procedure receives the old
                        // number as the voucher code and BType as the voucher type.
                        Db.AddParameter("@Vchcode",item.OldID);
                        Db.AddParameter("@VchType", item.BType);
                        // A failing call is swallowed so one draft that cannot be deleted does not
                        // stop the rest; the status batch above has already run by then.
                        try
                        {
                        Db.ExecuteNonQuerySQL(sql);
                        }
                        catch 
                        {
                            continue;
                        }
                        
                    }
                }
            }
            #endregion

        }
        #endregion
    }
}
