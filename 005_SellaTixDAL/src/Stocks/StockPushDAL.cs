/*
 * Writes locked stock quantities into a placeholder sale order numbered 'STOCKPUSH' in the ERP
 * database, so the ERP counts them as committed to sale orders. CheckSaleOrderExists confirms that
 * order exists and reopens it if it is closed. UpdateSaleOrder routes the stock list by
 * DefaultSetting.Product either to the HuanHu writer, which overwrites one order line per stock,
 * or to the other writer, which merges per-line differences into the order and into the
 * order-quantity table. Both writers identify goods by splitting Stock.SKUID on underscores.
 */
using SellaTix.Model.Api.Callara;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using System;
using System.Collections.Generic;

namespace SellaTix.DAL.Stocks
{
    public class StockPushDAL : DALParent
    {

        /// <summary>
        /// 检测销售订单状态
        /// </summary>
        /// <returns></returns>
        public bool CheckSaleOrderExists()
        {
            var sqlStr = $"";
            // For HuanHu the order is a VchType 8 row in DlyNdxOrder; for QianFang it is a
            // BillType 300 row in OrderIndex. The script yields 1 when the order is open, reopens
            // a closed one by clearing its over flag and then yields 1, and yields 0 when none
            // exists. Any other product returns false without querying.
            if (DefaultSetting.Product == ERPProduct.HuanHu)
            {
                sqlStr = @"IF EXISTS(SELECT 1 FROM dbo.DlyNdxOrder WITH(NOLOCK) WHERE VchType=8 AND Number='STOCKPUSH' AND UserOver=0 )
	                        SELECT 1
                        ELSE IF EXISTS(SELECT 1 FROM dbo.DlyNdxOrder WITH(NOLOCK) WHERE VchType=8 AND Number='STOCKPUSH' AND UserOver=1)
                        BEGIN
	                        UPDATE dbo.DlyNdxOrder SET UserOver=0 WHERE  VchType=8 AND Number='STOCKPUSH'
	                        SELECT 1
                        END
                        ELSE SELECT 0";

            }
            else if (DefaultSetting.Product == ERPProduct.QianFang)
            {

                sqlStr = @"IF EXISTS(SELECT 1 FROM OrderIndex WITH(NOLOCK) WHERE billtype=300 AND Billcode='STOCKPUSH' AND BillOver=0 )
	                        SELECT 1
                        ELSE IF EXISTS(SELECT 1 FROM dbo.OrderIndex WITH(NOLOCK) WHERE Billtype=300 AND Billcode='STOCKPUSH' AND BillOver=1)
                        BEGIN
	                        UPDATE dbo.OrderIndex SET BillOver=0 WHERE  Billtype=300 AND Billcode='STOCKPUSH'
	                        SELECT 1
                        END
                        ELSE SELECT 0";
            }
            else
            {
                return false;
            }
         return    Db.ExecuteIntSQL(sqlStr) > 0;
            
        }


        /// <summary>
        /// 更新销售订单
        /// </summary>
        /// <param name="stocks"></param>
        public void UpdateSaleOrder(List<Stock> stocks)
        {
            // Every product other than HuanHu, not only QianFang, takes the FX path.
            if (DefaultSetting.Product == ERPProduct.HuanHu)
            {
                HHUpdateSaleOrder(stocks);
            }else
            {
                FXUpdateSaleOrder(stocks);
            }
        }

        public void HHUpdateSaleOrder(List<Stock> stocks)
        {

            foreach (Stock stock in stocks)
            {
                // Stocks without a warehouse or SKU are skipped rather than failing the whole
                // batch.
                if (string.IsNullOrEmpty(stock.WhsID) || string.IsNullOrEmpty(stock.SKUID))
                {
                    continue;
                }
                // The first part is the product ID. The third part becomes the location ID only
                // when there are exactly three parts, so "P1_U_K9" gives location "K9" and "P1"
                // gives "".
                var skuInfo = stock.SKUID.Split('_');
                var pid = skuInfo[0];
                var oid = skuInfo.Length == 3 ? skuInfo[2] : string.Empty;

                Db.AddParameter("@PtypeID", pid);
                Db.AddParameter("@KwtypeID", oid);
                Db.AddParameter("@KtypeID", stock.WhsID);
                Db.AddParameter("@Qty", stock.LockQty);
                // The script exits without writing when no STOCKPUSH order exists. Otherwise the
                // matching line's Qty and AssQty are overwritten with LockQty, or a new line is
                // inserted with a fixed atypeid and unit 0. Repeated pushes therefore replace
                // quantities rather than accumulate them.
                string sqlstr = @"DECLARE @VchCode BIGINT=0 SELECT @VchCode=VchCode FROM DlyNdxOrder WHERE VchType=8 AND Number='STOCKPUSH'
                                          IF @VchCode=0 RETURN
                                          IF EXISTS(SELECT 1 FROM BakDlyOrder WHERE Vchcode=@VchCode AND Vchtype=8 AND ptypeid=@PtypeID AND kwtypeid=@KwtypeID AND ktypeid=@KtypeID)
                                            UPDATE BakDlyOrder SET Qty=@Qty,AssQty=@Qty WHERE Vchcode=@VchCode AND Vchtype=8 AND ptypeid=@PtypeID AND kwtypeid=@KwtypeID AND ktypeid=@KtypeID
                                          ELSE
                                            INSERT INTO BakDlyOrder(Vchcode,Vchtype,atypeid,PtypeId,kwtypeid,ktypeid,Qty,Unit,AssQty)VALUES(@VchCode,8,'0000100001',@PtypeID,@KwtypeID,@KtypeID,@Qty,0,@Qty)";

                Db.ExecuteNonQuerySQL(sqlstr);
            }

        }

        public void FXUpdateSaleOrder(List<Stock> stocks)
        {
            // #OrderTemplte is a session temp table, so every later statement here must run on the
            // session that created it; the final script drops it.
            Db.ExecuteNonQuerySQL($"Create Table #OrderTemplte(PtypeID VARCHAR(50),ItemID BIGINT,ItemType TINYINT,KtypeID VARCHAR(50),CargoID INT,Qty DECIMAL(20,8),BillOver BIT)");
            var sqlstr = string.Empty;
            foreach (Stock stock in stocks)
            {
                // FX lines also need a location (WhsPtID), and stocks missing any of the three
                // values are skipped.
                if (string.IsNullOrEmpty(stock.SKUID) || string.IsNullOrEmpty(stock.WhsID) || string.IsNullOrEmpty(stock.WhsPtID))
                {
                    continue;
                }
                var skuInfo = stock.SKUID.Split('_');
                var pid = skuInfo[0];//erp 商品 SKUID 
                // Only a four-part SKUID carries spec and unit: "P1_2_15_x" gives ItemID 15 and
                // ItemType 2, and any other shape gives 0 for both. A non-numeric part makes
                // Convert.ToInt32 throw.
                var oid = skuInfo.Length == 4 ? Convert.ToInt32(skuInfo[2]) : 0; //商品规格ErpID
                var unit = skuInfo.Length == 4 ? Convert.ToInt32(skuInfo[1]) : 0;// 商品单位ID

                Db.AddParameter("@WhsID", stock.WhsID);
                Db.AddParameter("@PtypeID", pid);
                Db.AddParameter("@ItemID", oid);
                Db.AddParameter("@ItemType", unit);
                Db.AddParameter("@CargoID", stock.WhsPtID);
                Db.AddParameter("@Qty", stock.LockQty);
                // ERP IDs are mapped to internal typeIds by joining Stock on Kid and ptype on pid.
                // If either lookup finds no row, nothing is staged for that stock.
                sqlstr = @"INSERT INTO #OrderTemplte( KtypeID,PtypeID,ItemID,ItemType,CargoID,Qty)SELECT  s.typeId,p.typeId,@ItemID,@ItemType,@CargoID,@Qty
                                      FROM dbo.ptype p,dbo.Stock s   WHERE s.Kid=@WhsID AND p.pid=@PtypeID ";
                Db.ExecuteNonQuerySQL(sqlstr);


            }
            // The first MERGE turns each staged quantity into the difference from what the order
            // already holds, and the next two MERGEs apply that difference. Example: the order
            // line holds 5 and LockQty is 8, so the staged value becomes 3, the order line ends at
            // 8, and GoodsStocks_Order.SaleOrderQty rises by 3. New lines are inserted with the
            // full quantity, and new GoodsStocks_Order rows get GoodsCostPrice -1.
            sqlstr = @"DECLARE @BillNumberID BIGINT=0
                    SELECT @BillNumberID=BillNumberID FROM OrderIndex WHERE BillType=300 AND BillCode='STOCKPUSH'
                    MERGE INTO #OrderTemplte AS target
                    USING(SELECT PtypeID,KtypeID,CargoID,ItemID,IsCombined,qty,BillOver FROM dbo.OrderBill WHERE BillNumberID=@BillNumberID ) AS Source
                    ON  target.PtypeId=source.PtypeID AND target.ktypeid=source.ktypeid AND target.CargoID=source.CargoID 
                        AND target.ItemID=source.ItemID  AND target.ItemType=source.IsCombined 
                    WHEN MATCHED THEN UPDATE SET target.Qty-=Source.Qty;

                    MERGE INTO dbo.OrderBill AS target
                    USING #OrderTemplte AS Source
                    ON target.BillNumberID=@BillNumberID AND target.PtypeId=source.PtypeID AND target.ktypeid=source.ktypeid AND target.CargoID=source.CargoID 
                        AND target.ItemID=source.ItemID  AND target.IsCombined=source.ItemType 
                            WHEN MATCHED THEN UPDATE SET target.Qty+=Source.Qty
                    WHEN NOT MATCHED THEN INSERT(BillNumberID,PtypeId,ktypeid,ItemID,IsCombined,CargoID,Qty)VALUES(@BillNumberID,PtypeId,ktypeid,ItemID,ItemType,CargoID,Qty);
                            
                    MERGE INTO GoodsStocks_Order AS target
                    USING #OrderTemplte AS source
                    ON TARGET.ptypeid=SOURCE.ptypeid AND target.KtypeId=source.KTypeID AND target.CargoID=source.CargoID
	                    AND target.ItemID=source.ItemID AND target.IsCombined=source.ItemType
                    WHEN MATCHED THEN UPDATE SET SaleOrderQty+=SOURCE.qty
                    WHEN NOT MATCHED THEN INSERT(ptypeid,KTypeID,CargoID,ItemID,IsCombined,SaleOrderQty,GoodsCostPrice)
                    VALUES(ptypeid,KTypeID,CargoID,ItemID,ItemType,Qty,-1);
                    DROP TABLE #OrderTemplte";
            this.Db.ExecuteNonQuerySQL(sqlstr);
        }
    }
}
