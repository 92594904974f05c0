/*
 * Turns WMS stock-count and stock-movement data into draft ERP bills, each built as one SQL batch
 * run through a shared DbHelper after its named parameters are added. CreateBill writes a Dlyndx
 * header and BakDly lines for one warehouse group, then fills batch and cost fields from
 * GoodsStocks. CreateMoveBill writes a BillIndex header and MoveBill lines for a transfer between
 * two mapped warehouses. Both first record the order code and bill type in Plu_InventoryOrderCode,
 * the table CheckBillCreated counts, and both return the new header identity from the batch's last
 * SELECT.
 */
using SellaTix.Model;
using SellaTix.Model.Api.WMS;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using System;
using System.Linq;

namespace SellaTix.DAL.Wms.OrderInventory
{
    public class OrderInventoryDAL
    {
        /// <summary>
        /// Parameters accumulate here until the next execute call, so names within one call must be
        /// distinct, which is why per-item names carry an index.
        /// </summary>
        Carpa.Web.Script.DbHelper db;
        public OrderInventoryDAL(Carpa.Web.Script.DbHelper db)
        {
            this.db = db;
        }

        /// <summary>
        /// Any row for this order code and bill type gives true, including rows written by either
        /// create method; zero rows gives false.
        /// </summary>
        public bool CheckBillCreated(int billtype, string wmsOrderCode)
        {
            db.AddParameter("@WmsOrderCode", wmsOrderCode);
            db.AddParameter("@BillType", billtype);
            return db.ExecuteIntSQL(@"SELECT COUNT(1) FROM dbo.Plu_InventoryOrderCode WHERE InventoryOrderCode=@WmsOrderCode AND BillType=@BillType") > 0;
        }

        /// <summary>
        /// Writes the header as a draft (draft=1) for warehouse gItems.Key, numbered by
        /// p_hh_GetVchNumber and f_getbillnumber; if no identity comes back, RETURN ends the batch
        /// before any line is written.
        /// </summary>
        public long CreateBill(int billType, InventoryOrder data, IGrouping<string, InventoryOrderItem> gItems)
        {
            string sql = @"INSERT INTO dbo.Plu_InventoryOrderCode( InventoryOrderCode ,BillType ,BillTime,CreateTime)VALUES(@WmsOrderCode ,@BillType ,@BillTime,@OperateTime)
                        DECLARE @vchNumber INT=0,@VchCode BIGINT=0,@BillCode VarChar(100)=''
                        EXEC dbo.p_hh_GetVchNumber 2,0,0,@BillType, @BillDate,'',@vchNumber OUT,''
                        SELECT @BillCode = dbo.f_getbillnumber(@BillType, @BillDate, @vchNumber, '')
                        INSERT INTO dbo.Dlyndx( Date , Number ,VchType ,summary,btypeid,etypeid,ktypeid ,draft ,Total,lsRetail,InputNo,PostNo,ifcheck)
                            VALUES( @BillDate,@BillCode,@BillType,@Summary,'','',@WhsERPID,1,0,0,@OperatorID,@OperatorID,'')
                        SELECT @VchCode=SCOPE_IDENTITY()
                        IF ISNULL(@VchCode,0)=0 RETURN
                        ";
            // i suffixes each item's parameter names, e.g. the third item binds @GoodsID2 and
            // @Qty2.
            int i = 0;
            foreach (InventoryOrderItem ii in gItems)
            {
                // Only the text before the first underscore is the goods ID, e.g. "123_4" binds
                // "123"; a value with no underscore is used whole.
                db.AddParameter($"@GoodsID{i}", ii.GoodsErpID.Split('_')[0]);
                // The sign is dropped, so DiffQty -5 and 5 both store 5 in qty and AssQty;
                // direction is carried only by billType.
                db.AddParameter($"@Qty{i}", Math.Abs(ii.DiffQty));
                db.AddParameter($"@BlockNo{i}", ii.BatchNo);
                db.AddParameter($"@ProDate{i}", ii.ManufactureDate);
                db.AddParameter($"@UsefulEndDate{i}", ii.ValidityTerm);
                sql += $@"INSERT INTO dbo.BakDly( Vchcode ,date,atypeid,ptypeid,ktypeid ,total,qty,AssQty,price,usedtype ,Vchtype,unit,BlockNo,ProDate,UsefulEndDate)
	                            VALUES(@Vchcode,@BillDate,'0000100001',@GoodsID{i},@WhsERPID,0,@Qty{i},@Qty{i},0,1,@BillType,0,@BlockNo{i},@ProDate{i},@UsefulEndDate{i})
                        ";
                i++;
            }
            // Overwrites batch, dates, GoodsBatchID and cost price on this voucher's lines from
            // GoodsStocks rows matching goods, warehouse, production date, batch number and expiry
            // date. RANK ordered by GoodsOrder keeps the lowest GoodsOrder per line; lines without
            // a match stay as inserted because of the inner join.
            sql += @"UPDATE d SET BlockNo=ISNULL(JobNumber,''),GoodsNo=ISNULL(GoodsOrder,0),ProDate=ISNULL(a.OutFactoryDate,''),UsefulEndDate=ISNULL(a.UsefulEndDate,''),GoodsBatchID=ISNULL(a.GoodsBatchID,''),costprice=ISNULL(a.costprice,0) FROM BakDly 
                    d INNER JOIN
                    (
                    SELECT dlyorder,JobNumber,GoodsOrder,g.UsefulEndDate,g.GoodsBatchID,g.OutFactoryDate,g.Price costprice,RANK()OVER(PARTITION BY d.dlyorder ORDER BY GoodsOrder)RID
                    FROM BakDly d
                    INNER JOIN GoodsStocks g ON d.PtypeID=g.PTypeID AND d.KTypeID=g.KtypeID AND d.ProDate=g.OutFactoryDate AND d.BlockNo=g.JobNumber AND d.UsefulEndDate=g.UsefulEndDate 
                    WHERE Vchcode=@vchCode
                    )a ON d.dlyorder=a.dlyorder AND Rid=1 
            SELECT @VchCode";
            // billType 9 selects the first label in the summary; any other value selects the
            // second.
            db.AddParameter("@Summary", "由WMS盘点单[" + data.WmsOrderCode + $"]生成的{(billType == 9 ? "报损" : "报溢")}单");
            db.AddParameter("@WmsOrderCode", data.WmsOrderCode);
            db.AddParameter("@Comment", data.Remark ?? string.Empty);
            db.AddParameter("@BillType", billType);
            db.AddParameter("@WhsERPID", gItems.Key);
            db.AddParameter("@BillDate", DateTime.Now.Date.ToString("yyyy-MM-dd"));
            db.AddParameter("@OperatorID", "00000");
            db.AddParameter("@OperateTime", DateTime.Now);
            // BillTime joins data.Date and data.Time with one space, while BillDate is today's
            // date as yyyy-MM-dd.
            db.AddParameter("@BillTime", data.Date + " " + data.Time);
            // The first column of the returned row is the voucher code from SELECT @VchCode.
            var r = db.ExecuteFirstRowSQL(sql);
            return Convert.ToInt64(r[0]);
        }

        /// <summary>
        /// Only lines with positive Quantity become MoveBill rows; the first negative line only
        /// supplies the other warehouse code. ElementAt(0) throws unless at least one positive and
        /// one negative line exist.
        /// </summary>
        public long CreateMoveBill(FXBillType billType,IGrouping<string, StockChangeReportParam.MItem> moveItem)
        {
            var srcItems = moveItem.Where(ii => ii.Quantity > 0);
            // This positive-line warehouse is bound below as @InWhsCode, which the batch writes to
            // ktypeid2.
            var OutWhsTypeID = srcItems.ElementAt(0).WarehouseCode;
            // This negative-line warehouse is bound below as @OutWhsCode, which the batch writes
            // to ktypeid.
            var InWhsTypeID = moveItem.Where(ii => ii.Quantity < 0).ElementAt(0).WarehouseCode;
            // A table variable holds the moved lines so one INSERT can join them to PType and the
            // default unit.
            string sql1 = @"DECLARE @MoveItem TABLE(GoodsID BIGINT,ItemID INT,ItemType INT,Qty DECIMAL(20,8))
		                        INSERT INTO @MoveItem( GoodsID, ItemID, ItemType, Qty )VALUES";
            double q=0;
            for (int i = 0; i < srcItems.Count(); i++)
            {
                StockChangeReportParam.MItem ii = srcItems.ElementAt(i);
                // A code with exactly four underscore-separated parts gives ItemType from the
                // second and ItemID from the third, e.g. "100_2_35_x" gives goods 100, type 2,
                // item 35; other shapes keep both at 0.
                var v = ii.ItemCode.Split('_');
                int itemId = 0, itemType = 0;
                if (v.Length == 4)
                {
                    itemId = Convert.ToInt32(v[2]);
                    itemType = Convert.ToInt32(v[1]);
                }
                db.AddParameter($"@GoodsID{i}", v[0]);
                db.AddParameter($"@ItemID{i}", itemId);
                db.AddParameter($"@ItemType{i}", itemType);
                db.AddParameter($"@Qty{i}", Math.Abs(ii.Quantity));
                sql1 += $@"(@GoodsID{i}, @ItemID{i}, @ItemType{i}, @Qty{i}){(i == srcItems.Count() - 1 ? string.Empty : ",")}
                                ";
                // q sums only positive quantities and becomes @TotalQty on the header.
                q += ii.Quantity;
            }
            sql1 = sql1.TrimEnd(',');
            // Goods with no matching PType.Pid or no default unit produce no row because of the
            // inner joins; each row uses unit rate 1 and zero price.
            sql1 += $@"INSERT  INTO MoveBill( BillNumberId,Stypeid,KTypeId,KTypeId2,InCargoID,OutCargoID,PtypeId,Qty,Price,UnitID,MQty,MPrice,MUnitID,MUnitRate, total,IsCombined ,ItemID)
                        SELECT @BillNumberId,@Stypeid,@OutWhsTypeID,@InWhsTypeID,@InCargoID,@OutCargoID,P.typeId,i.Qty,0,u.UnitsId,Qty,0,u.UnitsId,1, 0,i.ItemType ,i.ItemID
                        FROM @MoveItem i INNER JOIN PType p ON i.GoodsID=p.Pid
                        INNER JOIN dbo.PType_Units_Ext u ON p.typeId=u.PtypeID
                        WHERE u.IsDefaultUnit=1
                        ";
            // Both warehouses are looked up through Plu_WMSWhs; if either is missing, RAISERROR at
            // severity 16 names it and the batch stops. The employee is the first by UserCode
            // under the ktypeid2 warehouse's StypeID. The sql1 lines and the code-seed save run
            // only once BillIndex yields a positive identity.
            string sql = $@"INSERT INTO dbo.Plu_InventoryOrderCode( InventoryOrderCode ,BillType ,BillTime,CreateTime)VALUES(@OrderCode ,@BillType ,@OperateTime,@OperateTime)
                        DECLARE  @BillCode VARCHAR(200)='',@ETypeID VARCHAR(50)='',@DeptID VARCHAR(50)='',@StypeID VARCHAR(50)='',@InWhsTypeID VARCHAR(50)='',@OutWhsTypeID VARCHAR(50)=''
                        ,@EFullName VARCHAR(200)='',@DFullName VARCHAR(200)='',@KFullName VARCHAR(200)='',@K2FullName VARCHAR(200)='',@BillNumberId BIGINT=0,@Explain VARCHAR(max)=''
                        ,@cid INT=1,@Period INT=1,@InCargoID INT=0,@OutCargoID INT=0,@Message VARCHAR(MAX)=''
                        SELECT TOP 1 @InWhsTypeID=typeId,@StypeID=StypeID,@K2FullName=FullName FROM dbo.Plu_WMSWhs wms INNER JOIN dbo.Stock s ON wms.WhsERPID=s.Kid WHERE WMSWhsCode=@InWhsCode
                        SELECT TOP 1 @OutWhsTypeID=typeId,@KFullName=FullName FROM dbo.Plu_WMSWhs wms INNER JOIN dbo.Stock s ON wms.WhsERPID=s.Kid WHERE WMSWhsCode=@OutWhsCode
                        SELECT TOP 1 @ETypeID=typeId,@DeptID=DtypeID,@EFullName=FullName FROM dbo.employee WHERE stypeid=@StypeID AND sonnum=0 AND deleted=0 ORDER BY UserCode
                        SELECT @InCargoID=CargoID FROM dbo.CargoType WHERE KtypeID=@InWhsTypeID AND IsDefault=1
                        SELECT @OutCargoID=CargoID FROM dbo.CargoType WHERE KtypeID=@OutWhsTypeID AND IsDefault=1
                        IF @InWhsTypeID=''
	                        SET @Message+='入库仓库不存在'
                        IF @OutWhsTypeID=''
	                        SET @Message+='出库仓库不存在'
                        IF @Message<>''
                        BEGIN
	                        RAISERROR(@Message,16,1)
	                        RETURN
                        END
                        IF EXISTS(SELECT TOP 1 1 FROM CodeConfig WHERE BillType=@BillType)
                        BEGIN
                            SELECT @DFullName=FullName FROM Department WHERE typeid=@DeptID
                            EXEC Gp_GetBillCode @BCode=@BillCode output,@BType=@BillType,@Month=@EFullName,@Day=@KFullName,@DFullName=@DFullName,@CEFullName=@OperatorName,@BillDate=@BillDate,@BillFlag=@BillFlag,@STypeid=@STypeid,@BillNumberId=NULL
                        END 
                        ELSE EXEC Gp_GetBillCode @BCode=@BillCode output,@BType=@BillType,@Month=N'',@Day=N'',@BillDate=@BillDate,@BillFlag=@BillFlag,@STypeid=@STypeid,@BillNumberId=NULL
                        SET @Explain='调拨货到【'+@K2FullName+'】：'+@EFullName
                        SELECT @cid=CId FROM dbo.Ac_Currency WHERE Sysrow=1	
                        SET @Period = (SELECT SubValue  FROM sysdata WHERE SubName='period' )
                        INSERT INTO	BillIndex ( BillDate,BillCode,BillType,explain,Comment,btypeid,DealBTypeID,etypeid,ktypeid,ifcheck,checke,cid,rate,OtherInOutType
		                            ,atypeid,ATYPEID1,totalmoney,ntotalmoney,draft,DTypeId,Stypeid,checkTime,period,Audit_explain,tax,Assessor,waybillcode,TEL
		                            ,NPreferenceMoney,PreferenceMoney,ktypeid2,ktypeid3,vipCZMoney,AssetBusinessTypeId ,BillTime,ptypeid,TotalQty) 
                            VALUES (@BillDate,@BillCode,@BillType,@Summary,@Explain,'','',@ETypeID, @OutWhsTypeID,'f',@OperatorID,@cid,1,-1
		                            ,'','',0,0,1,@DeptID,@Stypeid,CONVERT(VARCHAR(100), GETDATE(), 25),@period,@OrderCode,0,'wdshop','',''
		                            ,0,0,@InWhsTypeID,'',0,0 ,CONVERT(varchar(100), GETDATE(), 8),'',@TotalQty)
                        SELECT @BillNumberId=SCOPE_IDENTITY()
                        IF ISNULL(@BillNumberId,0)>0 
                        BEGIN
                            {sql1}
                            EXEC GP_SaveBillCode_Seed @BillNumberId,@BillDate,@BillType,@BillCode
                        END
                        SELECT @BillNumberId";
            db.AddParameter("@Summary", $"由库存异动单{moveItem.Key}生成的同价调拨单");
            db.AddParameter("@OrderCode", moveItem.Key);
            db.AddParameter("@BillType", (int)billType);
            // BillFlag is the display text EnumDescription.GetFieldDisplay gives for billType,
            // passed to Gp_GetBillCode.
            db.AddParameter("@BillFlag", EnumDescription.GetFieldDisplay(billType));
            db.AddParameter("@InWhsCode", OutWhsTypeID);
            db.AddParameter("@OutWhsCode", InWhsTypeID);
            db.AddParameter("@BillDate", DateTime.Now.Date.ToString("yyyy-MM-dd"));
            db.AddParameter("@OperatorID", "00001");
            db.AddParameter("@OperatorName", "超级用户");
            db.AddParameter("@OperateTime", DateTime.Now);
            db.AddParameter("@TotalQty", q);
            var r = db.ExecuteFirstRowSQL(sql);
            return Convert.ToInt64(r[0]);
        }
    }
}
