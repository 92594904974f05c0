/*
 * Reads the current goods stock of one warehouse from whichever ERP database schema
 * DefaultSetting.Product selects, so the rows can be synced by warehouse code. GetGoodsStockData
 * picks a hand-written SQL text by product and, for some products, by queryParams.StockType. It
 * binds queryParams.WhsCode as @WhsCode on the DbHelper the caller passes and returns what
 * ExecuteSQL gives back. The branches return columns with the same names, such as Mult (always 0),
 * ktypeid, GoodsErpID, Sku_ErpID, Position_ErpID, Qty and WhsPtName, so one reader can handle any
 * product's rows. GetCrvConfig and GetWhsPtConfig use the inherited Db instead and report two
 * per-product flags, either read from settings tables or fixed in code.
 */
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using Carpa.Web.Script;
using System;
using System.Linq;
using System.Data;

namespace SellaTix.DAL.Base.Whs
{
    /// <summary>
    /// Declares no fields. The two config methods read the Db property inherited from DALParent,
    /// while GetGoodsStockData uses the helper passed to it, so one instance can serve several
    /// connections for stock reads.
    /// </summary>
    public class WhsGoodsStockSyncDAL : DALParent
    {
        /// <summary>
        /// Adds nothing to the base class's parameterless setup. GetCrvConfig and GetWhsPtConfig
        /// dereference Db, so an instance built this way needs a usable Db before either method is
        /// called.
        /// </summary>
        public WhsGoodsStockSyncDAL()
        {

        }
        /// <summary>
        /// Passes the connection string to DALParent and then builds a helper of its own from the
        /// same string.
        /// </summary>
        public WhsGoodsStockSyncDAL(string connectionString)
            : base(connectionString)
        {
            // Assigns Db explicitly, which is the helper GetCrvConfig and GetWhsPtConfig query.
            // GetGoodsStockData ignores it and uses its db argument.
            this.Db = new DbHelper(connectionString);
        }
        /// <summary>
        /// Hands an existing helper to the base class. This constructor sets nothing else.
        /// </summary>
        public WhsGoodsStockSyncDAL(DbHelper dbHelper)
            : base(dbHelper)
        {
        }

        public DataTable GetGoodsStockData(WhsSyncModel queryParams, DbHelper db)
        {
            // Stays empty unless a product branch below fills it. Each branch replaces the whole
            // text instead of appending to it.
            string sqlstring = string.Empty;

            // The first product branch has two variants. StockType 2 goes through a stored
            // procedure and a temp table, and every other StockType reads stock tables directly.
            if (DefaultSetting.Product == ERPProduct.LorveVia)
            {
                // The stored procedure's result is captured with INSERT ... EXEC, so the temp
                // table's column count and order must match the procedure's output exactly. SQL
                // Server maps the columns by position, not by name.
                if (queryParams.StockType == 2)
                {
                    // Creates a session-scoped #TempVStockTable, fills it from
                    // r_GetOrderStockBYQQD, then sums xyqty per warehouse and goods for the
                    // requested warehouse's listed goods (UpFlag = 1), skipping rows with a NULL
                    // ktypeid. Sku_ErpID is the goods id plus '_0_', so goods 'A1' becomes 'A1_0_'
                    // with no position part. The closing DROP matters: creating the same #table
                    // again on the same connection fails while it still exists.
                    sqlstring = $@"
                            create table #TempVStockTable(
	                                ptypeid varchar(100),
								ktypeid varchar(100),
	                                qty numeric(29,8),
	                                total numeric(29,8),
	                                jqty numeric(29,8),
	                                jtoqty numeric(29,8),
	                                jexistqty numeric(29,8),
	                                xqty numeric(29,8),
	                                xtoqty numeric(29,8),
	                                Xexistqty numeric(29,8),
	                                bakqty numeric(29,8),
	                                travelqty numeric(29,8),
	                                xyqty numeric(29,8),
	                                xysideqty varchar(100),
	                                OrdQty numeric(29,8),
                                );
                                declare @p1 numeric(29,8)
                                set @p1=NULL
                                insert into #TempVStockTable exec r_GetOrderStockBYQQD @sumqty=@p1 output,@fiktypeid=N'00000',@fiptypeid=N'00000',@ptypeid=N'00000',@operatorid=N'00000',@cmode=N'L'
                                select  0 AS Mult, a.ptypeid AS GoodsErpID,a.ktypeid,p.pFullName AS GoodsName,p.pusercode AS GoodsCode,SUM(xyqty)AS Qty,a.PtypeId+'_0_' AS Sku_ErpID,'' AS Position_ErpID,'' AS WhsPtName from (select * from #TempVStockTable  where ktypeid is not null) as a
                                inner join ptype p on a.ptypeid = p.ptypeid
                                inner join Stock whs on a.ktypeid = whs.ktypeid
                                where 1=1 AND whs.kusercode = @WhsCode AND p.UpFlag = 1 
                                group by a.ktypeid,a.ptypeid,p.pFullName,p.pusercode
                                drop table #TempVStockTable 
                            ";
                }
                else
                {
                   
                    // When sysdata's TRADEVERSION is 4, each goods row is split by its
                    // GoodsStocksKwDetail lines, and a detail line's Qty replaces the goods total.
                    // Goods 'P1' with Kwtypeid 'K9' gives Sku_ErpID 'P1_0_K9', and without a
                    // detail line it gives 'P1_0_'. The UNION ALL part adds Qty-0 rows taken from
                    // T_GoodsStocksGlide for goods absent from the current stock set of this
                    // warehouse. Otherwise every goods row is cross-joined with every leaf
                    // warehouse (ksonnum = 0) and left-joined to its stock, so goods with no stock
                    // row still appear and a NULL quantity becomes 0 before SUM.
                    sqlstring = $@"
                             IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
	                            select 0 Mult ,ktypeid,GoodsCode,GoodsName,GoodsErpID,Sku_ErpID,CrvName,Position_ErpID,SUM(Qty) AS Qty,WhsPtName from (
                                    SELECT s.ktypeid,p.pusercode  AS GoodsCode,
                                    p.pfullname AS GoodsName,gs.ptypeid AS GoodsErpID,gs.PtypeId+'_0_'+ isnull(gskd.Kwtypeid,'') AS Sku_ErpID,
                                    kw.kwfullname AS CrvName,'' AS Position_ErpID,CASE WHEN gskd.Kwtypeid IS NOT NULL THEN gskd.Qty ELSE gs.Qty END AS Qty,
                                    '' AS WhsPtName FROM dbo.GoodsStocks gs 
	                                    LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID 
                                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.KtypeId 
	                                    INNER JOIN dbo.ptype p ON p.ptypeid = gs.PtypeId 
                                        LEFT JOIN kwtype kw ON gskd.Kwtypeid = kw.kwtypeid 
	                                        WHERE s.kusercode = @WhsCode AND p.UpFlag = 1
                                ) t group by ktypeid,GoodsCode,GoodsName,GoodsErpID,Sku_ErpID,CrvName,Position_ErpID,WhsPtName

                                UNION ALL 
					            SELECT distinct 0 Mult ,Whs.ktypeid,p.pusercode  AS GoodsCode,p.pfullname AS GoodsName,gs.ptypeid AS GoodsErpID,
                                    gs.PtypeId+'_0_'+ isnull(gskd.Kwtypeid,'') AS Sku_ErpID,kw.kwfullname AS CrvName,
                                    '' AS Position_ErpID, 0 AS Qty ,'' AS WhsPtName
                                     FROM dbo.T_GoodsStocksGlide gs 
											INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
		                                    LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
		                                    INNER JOIN dbo.ptype p ON p.ptypeid = gs.PtypeId 
		                                    LEFT JOIN kwtype kw ON gs.Kwtypeid = kw.kwtypeid
		                                    Where Whs.kusercode = @WhsCode and gs.ptypeid not in (
											SELECT gs.ptypeid  FROM dbo.GoodsStocks gs 
	                                LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID 
                                    INNER JOIN dbo.Stock s ON s.ktypeid = gs.KtypeId 
	                                INNER JOIN dbo.ptype p ON p.ptypeid = gs.PtypeId 
                                    LEFT JOIN kwtype kw ON gskd.Kwtypeid = kw.kwtypeid 
	                                    WHERE s.kusercode = @WhsCode AND p.UpFlag = 1)
                             ELSE
                             BEGIN
	                            SELECT 0 AS Mult, GoodsErpID,ktypeid,GoodsName,GoodsCode,SUM(Qty)AS Qty,Sku_ErpID,'' AS Position_ErpID,'' AS WhsPtName FROM(
                                    SELECT
                                    Goods.pusercode AS GoodsCode,Goods.pfullname AS GoodsName,
                                    CASE WHEN kw.Kwtypeid IS NULL THEN Whs.ktypeid ELSE WhsKw.ktypeid END AS ktypeid,
                                    CASE WHEN ( CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) IS NULL THEN 0 ELSE (CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) END AS Qty,
                                    Goods.ptypeid GoodsErpID,
                                    Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS Sku_ErpID
                                    FROM
                                    dbo.ptype AS Goods
                                    CROSS JOIN dbo.Stock AS Whs
                                    LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
                                    LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND kw.goodsorderID= Stocks.goodsorderid AND kw.Kwtypeid<>'' AND kw.Kwtypeid<>' '
                                    LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
                                    WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.psonnum = 0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0 AND whs.kusercode = @WhsCode) T
                                    GROUP BY GoodsErpID,Sku_ErpID,ktypeid,GoodsName,GoodsCode
                             END  
                           ";
                }

                // Every text in this branch refers to @WhsCode, so the parameter must be on db
                // before ExecuteSQL runs at the end of the method.
                db.AddParameter("@WhsCode", queryParams.WhsCode);
            }
            else if (DefaultSetting.Product == ERPProduct.标准版)
            {
                // In TRADEVERSION 4 mode, quantity and position are taken in this order: location
                // plus storage-position detail, then location only (position NULL), then storage
                // position only, then the plain goods row. The pt.deleted = 0 test in the WHERE
                // clause applies only to rows that have a storage position. In the other mode
                // the query has two halves. The first covers warehouse/position pairs with a
                // non-empty sltypeid and reads GoodsStocksSL. The second covers warehouses with no
                // position and reads GoodsStocks, using '' as sltypeid so that the equality join
                // on whs.sltypeid still matches. The Whs subquery turns a missing position into
                // '', which is what separates the two halves. The results are grouped per SKU and
                // position, and a NULL Qty counts as 0.
                sqlstring = $@"
                             IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
	                            SELECT 0 Mult ,s.ktypeid,p.pusercode  AS GoodsCode,p.pfullname AS GoodsName,
                                gs.ptypeid AS GoodsErpID,
                                CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS Sku_ErpID,
                                kw.kwfullname AS CrvName,
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN ptkw.sltypeid WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN null
                                WHEN gssl.SLtypeid IS NOT NULL THEN pt.sltypeid ELSE NULL END AS Position_ErpID, 
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN gdkdsl.Qty WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN gskd.Qty
                                WHEN gssl.SLtypeid IS NOT NULL THEN gssl.Qty ELSE gs.Qty END AS Qty ,
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN ptkw.slfullname WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN null
                                WHEN gssl.SLtypeid IS NOT NULL THEN pt.slfullname ELSE NULL END AS WhsPtName
                                FROM dbo.GoodsStocks gs 
                                LEFT JOIN dbo.GoodsStocksSL gssl ON gssl.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID 
                                LEFT JOIN dbo.KWGoodsStocksSL gdkdsl ON gdkdsl.KWGOODSORDERID = gskd.KWGOODSORDERID
                                INNER JOIN dbo.Stock s ON s.ktypeid = gs.KtypeId 
                                INNER JOIN dbo.ptype p ON p.ptypeid = gs.PtypeId 
                                LEFT JOIN sltype pt ON gssl.Sltypeid = pt.sltypeid
                                LEFT JOIN sltype ptkw ON gdkdsl.SLtypeid = ptkw.sltypeid
                                LEFT JOIN kwtype kw ON gskd.Kwtypeid = kw.kwtypeid 
	                                WHERE s.kusercode = @WhsCode AND p.UpFlag = 1 AND (gssl.SLtypeid IS NULL OR pt.deleted = 0) AND p.soncount = 0 
                             ELSE
                             BEGIN
	                            SELECT 0 AS Mult,GoodsErpID,ktypeid,GoodsName,GoodsCode,SUM(isnull(Qty,0))AS Qty,Sku_ErpID,Position_ErpID,WhsPtName FROM(
                                    SELECT 
                                    Goods.pusercode AS GoodsCode,Goods.pfullname AS GoodsName,
                                    isnull(Whs.ktypeid,'') AS ktypeid,
                                    isnull(Whs.sltypeid,'') AS Position_ErpID,
                                    ISNULL(Whs.slfullname,'') AS WhsPtName,
                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN Stocks.Qty ELSE kw.Qty END AS Qty,
		                            Stocks.Qty as aaa,
                                    Goods.ptypeid GoodsErpID,
                                    Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS Sku_ErpID
                                    FROM
                                    dbo.ptype AS Goods
                                    CROSS JOIN (
                                        SELECT s.ktypeid,ISNULL(sl.sltypeid, '') sltypeid,s.kusercode,slfullname -- ,ksonnum,UpFlag,deleted
                                        FROM dbo.Stock s 
                                        LEFT JOIN dbo.SlType sl 
                                        ON s.ktypeid=sl.ktypeid And (sl.sltypeid IS NULL or sl.UpFlag = 1) AND sl.deleted = 0
                                        WHERE s.ksonnum = 0 AND s.UpFlag = 1 AND s.deleted = 0 
                                    )
                                    AS Whs

                                    LEFT  JOIN (
                                        SELECT gsde.ptypeid,gsde.ktypeid,isnull(gsde.sltypeid,'') sltypeid,gsde.GOODSORDERID,
	                                    gsde.qty  
	                                    FROM GoodsStocksSL gsde              
                                    ) AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid AND whs.sltypeid = Stocks.sltypeid 
                                    LEFT JOIN (
                                        SELECT GOODSORDERID,gsd.ptypeid,gsd.ktypeid,kwtypeid,
                                            CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END qty,
                                            gsd.Total/gsd.Qty * CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END total,isnull(gsdl.sltypeid,'') sltypeid 
	                                        FROM GoodsStocksKwDetail gsd
	                                        LEFT JOIN KWGoodsStocksSL gsdl ON gsd.kwGOODSORDERID = gsdl.kwGOODSORDERID 
                                    ) AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND Stocks.sltypeid = kw.sltypeid AND kw.GOODSORDERID = Stocks.GOODSORDERID
                                    LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
                                    LEFT JOIN dbo.xw_PtypeUnit AS pu ON pu.PTypeId = Goods.ptypeid AND pu.IsBase = 1
                                    WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.soncount = 0 AND Goods.Ptypetype = 0 AND isnull(Whs.sltypeid,'') <> '' AND whs.kusercode = @WhsCode  -- AND sltype.deleted = 0 and 
		                            union all 
		                            SELECT 
                                    Goods.pusercode AS GoodsCode,Goods.pfullname AS GoodsName,
                                    isnull(Whs.ktypeid,'') AS ktypeid,
                                    isnull(Whs.sltypeid,'') AS Position_ErpID,
                                    ISNULL(Whs.slfullname,'') AS WhsPtName,
                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN Stocks.Qty ELSE kw.Qty END AS Qty,
		                            Stocks.Qty as aaa,
                                    Goods.ptypeid GoodsErpID,
                                    Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS Sku_ErpID
                                    FROM
                                    dbo.ptype AS Goods
                                    CROSS JOIN (
                                        SELECT s.ktypeid,ISNULL(sl.sltypeid, '') sltypeid,s.kusercode,slfullname -- ,ksonnum,UpFlag,deleted
                                        FROM dbo.Stock s 
                                        LEFT JOIN dbo.SlType sl 
                                        ON s.ktypeid=sl.ktypeid And (sl.sltypeid IS NULL or sl.UpFlag = 1) AND sl.deleted = 0
                                        WHERE s.ksonnum = 0 AND s.UpFlag = 1 AND s.deleted = 0 
                                    )
                                    AS Whs

                                    LEFT  JOIN (
                                        SELECT gsde.ptypeid,gsde.ktypeid,'' sltypeid,gsde.GOODSORDERID,
	                                    gsde.qty  
	                                    FROM GoodsStocks gsde 
                                      
                                    ) AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid AND whs.sltypeid = Stocks.sltypeid 
                                    LEFT JOIN (
                                        SELECT GOODSORDERID,gsd.ptypeid,gsd.ktypeid,kwtypeid,
                                            CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END qty,
                                            gsd.Total/gsd.Qty * CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END total,isnull(gsdl.sltypeid,'') sltypeid 
	                                        FROM GoodsStocksKwDetail gsd
	                                        LEFT JOIN KWGoodsStocksSL gsdl ON gsd.kwGOODSORDERID = gsdl.kwGOODSORDERID 
                                    ) AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND Stocks.sltypeid = kw.sltypeid AND kw.GOODSORDERID = Stocks.GOODSORDERID
                                    LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
                                    LEFT JOIN dbo.xw_PtypeUnit AS pu ON pu.PTypeId = Goods.ptypeid AND pu.IsBase = 1
                                    WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.soncount = 0 AND Goods.Ptypetype = 0 AND isnull(Whs.sltypeid,'') = '' AND whs.kusercode = @WhsCode  -- AND sltype.deleted = 0 and 
                                    )T 
                            GROUP BY GoodsErpID,Sku_ErpID,ktypeid,GoodsName,GoodsCode,Position_ErpID,WhsPtName 
                             END  
                           ";
                // The one @WhsCode value feeds every reference in the 标准版 text: s.kusercode in the
                // TRADEVERSION 4 query, and whs.kusercode in both halves of the other query.
                db.AddParameter("@WhsCode", queryParams.WhsCode);
            }
            else if (DefaultSetting.Product == ERPProduct.一体版)
            {
                // For StockType 2 the quantity is computed inside dynamic SQL, so a per-database
                // expression can replace the default formula. Every other StockType uses the
                // static three-part query below.
                if (queryParams.StockType == 2)
                {
                    // The default virtual quantity is qty + buyorderqty - saleorderqty + rqty -
                    // cqty, with each NULL counted as 0. For example, 10 + 3 - 4 + 1 - 2 = 8. A
                    // non-empty Userconfig 'virtualqtysql' value replaces that text verbatim
                    // inside SUM(). The Data CTE unions four sources, and each one fills one group
                    // of quantity columns while zeroing the rest, so the final SUM adds them per
                    // goods, item, warehouse and cargo position. Net order quantities below 0 are
                    // clamped to 0. LendQty and BorrowQty are only read if an override expression
                    // names them.
                    sqlstring = $@"
                                DECLARE @virtualqtysql VARCHAR(MAX)='isnull(qty,0)+isnull(buyorderqty,0)-isnull(saleorderqty,0)+isnull(rqty,0)-isnull(cqty,0)'
                            IF EXISTS(SELECT 1 FROM dbo.Userconfig WHERE ConfigName='virtualqtysql' AND Value<>'' AND Value IS NOT NULL)
	                            SELECT @virtualqtysql=Value FROM dbo.Userconfig WHERE ConfigName='virtualqtysql'
                            DECLARE @Sql NVARCHAR(MAX)=''
                            ,@WhereSql VARCHAR(MAX)='  and k.usercode = @WhsCode  ' --主要用户仓库筛选  手工同步需要增  k.Typeid IN('111221','124424214241234') 
                            ,@InoutWhereSql VARCHAR(MAX)='' --主要用于出入库明细数据筛选 手工同步 BillDate>=最近半个月还是一周，和辉煌保持一致 
                                                            -- 自动同步inout.Version 时间戳筛选
                            SET @Sql='
                            WITH Data AS(
	                            SELECT	PTypeid,ItemID,IsCombined,KtypeID,CargoID,SUM(Qty) Qty,0 LendQty,0 BorrowQty
			                            ,0 SaleOrderQty,0 BuyOrderQty,0 RQty, 0 CQty
	                            FROM	GOODSSTOCKS_QTY
	                            GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
	                            UNION ALL
	                            SELECT	PTypeId ,ItemID,IsCombined,KtypeID,CargoID,0 Qty,ISNULL(SUM(Lend-LendBack-saleqty),0) LendQty
		                            ,ISNULL(SUM(Borrow-BorrowBack-buyqty),0) BorrowQty,0 SaleOrderQty,0 BuyOrderQty,0 RQty, 0 CQty
	                            FROM	V_LENDStatus
	                            GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
	                            UNION ALL
	                            SELECT 	PTypeId ,ItemID,IsCombined,KtypeID,CargoID,0 Qty,0 LendQty,0 BorrowQty,	
			                            CASE WHEN ISNULL(SUM(SaleOrderQty - LimitSaleQty),0)>=0 THEN ISNULL(SUM(SaleOrderQty - LimitSaleQty),0) ELSE 0 END SaleOrderQty, 
			                            CASE WHEN ISNULL(SUM(BuyOrderQty - LimitBuyQty),0)>=0 THEN ISNULL(SUM(BuyOrderQty - LimitBuyQty),0) ELSE 0 END BuyOrderQty,
			                            0 RQty, 0 CQty
	                            FROM 	dbo.GoodsStocks_Order 
	                            GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
	                            UNION ALL 
	                            SELECT 	PTypeId ,ItemID,IsCombined,KtypeID,	CargoID,0 Qty,0 LendQty,0 BorrowQty,	
		                            0 SaleOrderQty,0 BuyOrderQty,ISNULL(SUM(RQty),0) RQty, ISNULL(SUM(CQty),0) CQty
	                            FROM 	dbo.GoodsStocks_Draft 
	                            GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
                            )
                            SELECT 0 Mult,k.Kid AS ktypeid,PID AS GoodsErpID,p.FullName AS GoodsName,p.UserCode AS GoodsCode,crv.FullName AS CrvName,
	                            pt.FullName AS WhsPtName,
	                            CASE WHEN ItemID=0 THEN CAST(PID AS VARCHAR)
    ELSE CAST(p.Pid AS VARCHAR)+ ''_''+CONVERT(VARCHAR,Data.IsCombined)+ ''_''+ +CONVERT(VARCHAR,ItemID)+ ''_''+ CAST(p.baseUnitId AS VARCHAR) 
  END Sku_ErpID ,
	                            KID AS WhsErpID,Data.CargoID AS Position_ErpID,ISNULL(SUM('+@virtualqtysql+'),0) Qty
                            FROM Data 
                            INNER JOIN PType p ON Data.PTypeID=p.TypeID
                            LEFT JOIN 
	                            (
	                             select DataTypeId AS itemsid,[_Id] AS id,FullName,0 AS Iscombined from xw_SelfData 
	                             WHERE ParTypeId <> ''root''
	                             union all 
	                             select itemsid,id,FullName,1 AS Iscombined from CustomReferenceValue 
	                             ) crv 
	                             ON p.customitemid = crv.itemsid AND ItemID = crv.id AND Data.Iscombined = crv.Iscombined
                            INNER JOIN Stock k ON Data.KTypeID=k.TypeID 
                            LEFT JOIN CargoType pt ON Data.CargoID = pt.CargoID 
                            WHERE p.isservice=0	and p.iscombinationproduct = 0 AND p.WdSyncFlag=1 AND k.WdSyncFlag=1 '+@WhereSql+' 
                            GROUP BY PID,k.Kid,p.FullName,baseUnitId,ItemID,Data.IsCombined,Kid,Data.CargoID,crv.FullName,p.UserCode,pt.FullName
                            UNION ALL
                            SELECT 0 Mult,k.Kid AS ktypeid,PID AS GoodsErpID,p.FullName AS GoodsName,p.UserCode AS GoodsCode,crv.FullName AS CrvName,
	                            pt.FullName AS WhsPtName,
	                            CASE WHEN ItemID=0 THEN CAST(PID AS VARCHAR)
    ELSE CAST(p.Pid AS VARCHAR)+ ''_''+CONVERT(VARCHAR,inout.IsCombined)+ ''_''+ +CONVERT(VARCHAR,ItemID)+ ''_''+ CAST(p.baseUnitId AS VARCHAR) 
  END Sku_ErpID ,
	                            KID AS WhsErpID,inout.CargoID AS Position_ErpID,0 Qty FROM dbo.InOutstocktable inout
                            INNER JOIN PType p ON inout.PTypeID=p.TypeID
                            LEFT JOIN 
	                            (
	                             select DataTypeId AS itemsid,[_Id] AS id,FullName,0 AS Iscombined from xw_SelfData 
	                             WHERE ParTypeId <> ''root''
	                             union all 
	                             select itemsid,id,FullName,1 AS Iscombined from CustomReferenceValue 
	                             ) crv 
	                             ON p.customitemid = crv.itemsid AND ItemID = crv.id AND inout.Iscombined = crv.Iscombined
                            INNER JOIN Stock k ON inout.KTypeID=k.TypeID 
                            LEFT JOIN CargoType pt ON inout.CargoID = pt.CargoID 
                            WHERE p.isservice=0	and p.iscombinationproduct = 0 AND p.WdSyncFlag=1 AND k.WdSyncFlag=1 '+@WhereSql+' 
                             AND NOT EXISTS(SELECT 1 FROM data WHERE data.PTypeid=inout.PTypeid AND data.KtypeID=inout.KtypeID AND data.CargoID=inout.CargoID
	                            AND data.ItemID=inout.ItemID AND data.IsCombined=inout.IsCombined)'+@InoutWhereSql+'
                            GROUP BY PID,k.Kid,p.FullName,baseUnitId,ItemID,inout.IsCombined,Kid,inout.CargoID,crv.FullName,p.UserCode,pt.FullName
                            '
                            EXEC sp_executesql @Sql, N'@WhsCode NVARCHAR(MAX)', @WhsCode 
                            ";
                }
                else
                {
                    // Unions three reads of GOODSSTOCKS_QTY. Combined items (Iscombined = 1)
                    // resolve through CustomReferenceValue, other items through non-root
                    // xw_SelfData rows, and ItemID 0 keeps the plain Pid as Sku_ErpID. Inner joins
                    // drop any item id without a matching reference row. For example, Pid 12,
                    // customitemfrom 1, reference id 5 and base unit 3 give '12_1_5_3'. The
                    // interpolated column is gs.Qty for StockType 0 and Qty minus LockNumber
                    // otherwise, so 10 on hand with 3 locked reports 7.
                    sqlstring = $@" 
                            SELECT 0 Mult,ktypeid,GoodsCode,GoodsName,GoodsErpID,Sku_ErpID,Position_ErpID,
                                SUM(Qty) AS Qty,WhsPtName,CrvName FROM 

                                (SELECT s.Kid AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Pid AS GoodsErpID,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS Sku_ErpID,pt.CargoID AS Position_ErpID,
                                    {(queryParams.StockType == 0 ? "gs.Qty" : "(gs.Qty - gs.LockNumber) AS Qty ")},pt.FullName AS WhsPtName,crv.FullName AS CrvName FROM GOODSSTOCKS_QTY gs
                                     INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                     INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND gs.ItemID = crv.id 
                                     INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                     LEFT JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                     WHERE gs.Iscombined = 1 AND s.UserCode = @WhsCode AND p.WdSyncFlag = 1

                                UNION ALL
                                SELECT s.Kid AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Pid AS GoodsErpID,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS Sku_ErpID,pt.CargoID AS Position_ErpID,
                                                                {(queryParams.StockType == 0 ? "gs.Qty" : "(gs.Qty - gs.LockNumber) AS Qty ")},pt.FullName AS WhsPtName,crv.FullName AS CrvName FROM GOODSSTOCKS_QTY gs
                                                                 INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                                                 INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.[_Id] = gs.ItemID AND crv.ParTypeId <> 'root'
                                                                 INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                                                 LEFT JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                                                 WHERE gs.Iscombined = 0 AND s.UserCode = @WhsCode AND p.WdSyncFlag = 1
                                UNION ALL 
                                SELECT s.Kid AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Pid AS GoodsErpID,CONVERT(VARCHAR,p.Pid) AS Sku_ErpID,pt.CargoID AS Position_ErpID,
                                                                {(queryParams.StockType == 0 ? "gs.Qty" : "(gs.Qty - gs.LockNumber) AS Qty ")},pt.FullName AS WhsPtName,'' AS CrvName FROM GOODSSTOCKS_QTY gs
                                                                 INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId 
                                                                 INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                                                 LEFT JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                                                 WHERE gs.ItemID = 0 AND s.UserCode = @WhsCode AND p.WdSyncFlag = 1 ) T 
                            GROUP BY ktypeid,GoodsCode,GoodsName,GoodsErpID,Sku_ErpID,Position_ErpID,WhsPtName,CrvName
                    ";
                }
                // The same @WhsCode parameter serves both 一体版 texts. In the StockType 2 text it is
                // also passed on through sp_executesql, because the inner dynamic batch cannot see
                // the outer batch's parameters.
                db.AddParameter("@WhsCode", queryParams.WhsCode);

            }
            else if (DefaultSetting.Product == ERPProduct.万顺达版)
            {
                // Stock here is tracked per colour and size in GoodsStockdetail. Sku_ErpID joins
                // the goods rec, colour id and size id with hyphens, so rec 7, colour 2 and size 3
                // give '7-2-3'. Stock rows with the listed type ids, or with ids starting '00003'
                // or '00004', are left out, and deleted stock rows are skipped. The second half
                // adds Qty-0 rows for goods on DlyNdx documents dated within the last 15 days that
                // have no listed goodsstocks row in this warehouse.
                sqlstring = $@"   SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,cast(p.rec as varchar(50))+'-'+cast(gsdetail.colorid as varchar(50))+'-'+cast(gsdetail.sizeid as varchar(50)) AS Sku_ErpID,'' AS Position_ErpID,
                                    isnull(gsdetail.Qty,0) Qty,'' AS WhsPtName,p.FullName + '-' + size.Name + '-' + color.Name AS CrvName FROM goodsstocks gs
	                            inner join ptype as p on gs.ptypeid=p.typeid
		  --inner join ptypecolor as g on p.typeid = g.ptypeid
		  --inner join ptypesize as h on p.typeid = h.ptypeid
		  inner join stock as s on gs.ktypeid = s.typeid and s.deleted= 0 AND s.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (s.TypeID,5)<> '00004' AND LEFT (s.TypeID,5)<> '00003'
		  inner join GoodsStockdetail as gsdetail on gsdetail.orderid = gs.orderid --and gsdetail.sizeid = h.sizeid and gsdetail.colorid =  g.colorid	
	               LEFT JOIN dbo.Size size ON size.SizeId = gsdetail.SizeId
	              LEFT JOIN dbo.Color color ON color.ColorID = gsdetail.ColorId
	                                    WHERE p.UpFlag = 1 AND s.UserCode = @WhsCode 
                    union all 
                    SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,cast(p.rec as varchar(50))+'-'+cast(gsdetail.colorid as varchar(50))+'-'+cast(gsdetail.sizeid as varchar(50)) AS Sku_ErpID,'' AS Position_ErpID,
                                    0 AS Qty,'' AS WhsPtName,p.FullName + '-' + size.Name + '-' + color.Name AS CrvName from  DlyData gs 
                                inner join DlyNdx bill ON gs.vchcode = bill.vchcode 
	                            inner join ptype as p on gs.ptypeid=p.typeid
		  --inner join ptypecolor as g on p.typeid = g.ptypeid
		  --inner join ptypesize as h on p.typeid = h.ptypeid
		  inner join stock as s on gs.ktypeid = s.typeid and s.deleted = 0 AND s.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (s.TypeID,5)<> '00004' AND LEFT (s.TypeID,5)<> '00003'
		  LEFT join DlyDataDetail as gsdetail on gsdetail.DlyOrder = gs.DlyOrder --and gsdetail.sizeid = h.sizeid and gsdetail.colorid =  g.colorid
		  LEFT JOIN dbo.Size size ON size.SizeId = gsdetail.SizeId
	              LEFT JOIN dbo.Color color ON color.ColorID = gsdetail.ColorId
	                                    WHERE bill.date > DATEADD(day, -15, getdate()) AND s.UserCode = @WhsCode  
		  and gs.Ptypeid not in (SELECT gs.ptypeid FROM goodsstocks gs
	                            inner join ptype as p on gs.ptypeid=p.typeid
		  --inner join ptypecolor as g on p.typeid = g.ptypeid
		  --inner join ptypesize as h on p.typeid = h.ptypeid
		  inner join stock as s on gs.ktypeid = s.typeid and s.deleted = 0 AND s.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (s.TypeID,5)<> '00004' AND LEFT (s.TypeID,5)<> '00003'
		  LEFT join GoodsStockdetail as gsdetail on gsdetail.orderid = gs.orderid --and gsdetail.sizeid = h.sizeid and gsdetail.colorid =  g.colorid	
		  LEFT JOIN dbo.Size size ON size.SizeId = gsdetail.SizeId
	              LEFT JOIN dbo.Color color ON color.ColorID = gsdetail.ColorId
	                                    WHERE p.UpFlag = 1 AND s.UserCode = @WhsCode )
                    ";

                // Binds the warehouse code used by both halves of the union and by the NOT IN
                // subquery.
                db.AddParameter("@WhsCode", queryParams.WhsCode);
            }
            else if (DefaultSetting.Product == ERPProduct.台州宏远达版)
            {
                // SqlWhere holds a complete SELECT and is copied into sqlstring after the
                // StockType choice. The three variants differ only in the Qty expression.
                string SqlWhere = string.Empty;
                // StockType 2 reports VirtualQty on its own. Because goodsstockdetail is
                // left-joined, goods without detail rows return NULL quantity and SKU parts.
                if (queryParams.StockType == 2)
                {
                    SqlWhere = $@"   SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113) AS Sku_ErpID,'' AS Position_ErpID,
                                    gsdetail.VirtualQty AS Qty,'' AS WhsPtName,p.FullName + '-' + color.Name + '-' + size.Name AS CrvName FROM goodsstocks gs
	                            LEFT JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
	                            LEFT JOIN dbo.Size size ON size.SizeId = gsdetail.SizeId
	                            LEFT JOIN dbo.Color color ON color.ColorID = gsdetail.ColorId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
	                                    WHERE p.UpFlag = 1 AND s.UserCode = @WhsCode 
                    ";
                }
                else if (queryParams.StockType == 4)
                {
                    // StockType 4 adds the three detail quantities. For example, VirtualQty 5 plus
                    // Qty 10 plus WayQty 2 reports 17.
                    SqlWhere = $@"   SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113) AS Sku_ErpID,'' AS Position_ErpID,
                                    (gsdetail.VirtualQty + gsdetail.Qty + gsdetail.WayQty) AS Qty,'' AS WhsPtName,p.FullName + '-' + color.Name + '-' + size.Name AS CrvName FROM goodsstocks gs
	                            LEFT JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
	                            LEFT JOIN dbo.Size size ON size.SizeId = gsdetail.SizeId
	                            LEFT JOIN dbo.Color color ON color.ColorID = gsdetail.ColorId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
	                                    WHERE p.UpFlag = 1 AND s.UserCode = @WhsCode
                    ";
                }
                else
                {
                    // Any other StockType reports the detail row's Qty alone. The joins, filters
                    // and Sku_ErpID format are the same as in the two variants above.
                    SqlWhere = $@"   SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113) AS Sku_ErpID,'' AS Position_ErpID,
                                    gsdetail.Qty,'' AS WhsPtName,p.FullName + '-' + color.Name + '-' + size.Name AS CrvName FROM goodsstocks gs
	                            LEFT JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
	                            LEFT JOIN dbo.Size size ON size.SizeId = gsdetail.SizeId
	                            LEFT JOIN dbo.Color color ON color.ColorID = gsdetail.ColorId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
	                                    WHERE p.UpFlag = 1 AND s.UserCode = @WhsCode 
                    ";
                }
                // Moves the chosen text into the variable that ExecuteSQL receives at the end of
                // the method.
                sqlstring = SqlWhere;
                // One @WhsCode binding covers whichever of the three variants was chosen.
                db.AddParameter("@WhsCode", queryParams.WhsCode);
            }
            else if (DefaultSetting.Product == ERPProduct.金蝶KIS旗舰版 || DefaultSetting.Product == ERPProduct.金蝶KIS标准版)
            {
                // This branch serves two product values with the same text. StockType 3 reads
                // per-position stock from factgoods, and any other value reads warehouse totals
                // from GoodsStocks.
                string SqlWhere = string.Empty;
                if (queryParams.StockType == 3)
                {
                    // Sums factgoods.Qty per warehouse, goods and Position before joining, so
                    // several rows for one position come back as one row. A Position with no
                    // matching row gives '' for both Position_ErpID and WhsPtName. Sku_ErpID is
                    // the goods Rec, so each goods has exactly one SKU.
                    SqlWhere = $@" SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,p.Rec AS Sku_ErpID,isnull(pt.Rec,'') AS Position_ErpID,
                                    gs.Qty,isnull(pt.FullName,'') AS WhsPtName FROM (SELECT SUM (Qty) AS Qty,KtypeId,PtypeId,Position,MAX (Version) AS Version FROM [dbo].[factgoods] GROUP BY KtypeId,PtypeId,Position) gs
	                            INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                            INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId 
								LEFT JOIN dbo.Position pt ON pt.KtypeID = s.typeId AND gs.Position = pt.TypeId 
	                            WHERE s.UpFlag = 1 AND p.UpFlag = 1 AND s.UserCode = @WhsCode   
                            ";
                }
                else
                {
                    // The -- lines at the top of this text are SQL comments, so the server runs
                    // only the final SELECT. It sums GoodsStocks per warehouse and goods and
                    // reports no position.
                    SqlWhere = $@"  -- SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,p.Rec AS Sku_ErpID,pt.Rec AS Position_ErpID,
                              --      gs.Qty,pt.FullName AS WhsPtName FROM factgoods gs
                              --  INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                          --  INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
	                          --  INNER JOIN dbo.Position pt ON pt.KtypeID = s.typeId AND gs.Position = pt.TypeId
	                         --   WHERE s.bPosition = 1 AND s.UpFlag = 1 AND p.UpFlag = 1 AND pt.UpFlag = 1 AND s.UserCode = @WhsCode
                            --UNION ALL	
                            SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,p.Rec AS Sku_ErpID,'' AS Position_ErpID,
                                    gs.Qty,'' AS WhsPtName FROM (SELECT SUM (Qty) AS Qty,KtypeId,PtypeId,MAX (Version) AS Version FROM [dbo].[GoodsStocks] GROUP BY KtypeId,PtypeId) gs
	                            INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                            INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
	                            WHERE s.UpFlag = 1 AND p.UpFlag = 1 AND s.UserCode = @WhsCode	
                    ";
                }
                // Copies the chosen text into the variable that ExecuteSQL receives.
                sqlstring = SqlWhere;
                // Both StockType variants filter on s.UserCode = @WhsCode.
                db.AddParameter("@WhsCode", queryParams.WhsCode);
            }
            else if (DefaultSetting.Product == ERPProduct.金蝶KIS迷你版)
            {
                // Sums goodsstocks per warehouse, goods and location rec (KRec, PRec, GRec), so
                // each location becomes its own row. Position_ErpID and WhsPtName come straight
                // from the LEFT JOIN to klocation, so they are NULL where GRec matches no row.
                // Deleted goods are left out here in addition to the UpFlag tests.
                sqlstring = $@"  SELECT 0 Mult,s.Rec AS ktypeid,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,p.Rec AS Sku_ErpID,pt.Rec AS Position_ErpID,
                                    gs.Qty,pt.fullname AS WhsPtName FROM (SELECT SUM (Qty) AS Qty,KRec,PRec,GRec FROM goodsstocks GROUP BY KRec,PRec,GRec) gs
	                            INNER JOIN dbo.Stock s ON gs.KRec = s.Rec  
	                            INNER JOIN dbo.ptype p ON gs.PRec = p.Rec
								LEFT JOIN klocation pt ON gs.GRec = pt.Rec
	                            WHERE s.UpFlag = 1 AND p.deleted = 0 AND p.UpFlag = 1 AND s.UserCode = @WhsCode	 
                    ";
                // Binds the warehouse code compared with s.UserCode.
                db.AddParameter("@WhsCode", queryParams.WhsCode);
            }
            

            // Runs the chosen text on the caller's helper, with the @WhsCode parameter added by
            // the branch above, and returns the rows as a DataTable.
            return db.ExecuteSQL(sqlstring);
        }

        /// <summary>
        /// For the first two product values, returns true only when sysdata's TRADEVERSION is "4".
        /// That is the same setting several GetGoodsStockData queries branch on, so the flag
        /// matches the query path that produced the rows. Three product values always return true
        /// and three always return false.
        /// </summary>
        public bool GetCrvConfig()
        {
            // Stays false unless the TRADEVERSION test below succeeds.
            bool value = false;
            // Set only by the branch that queries sysdata. Every other matched branch returns
            // before the value is read.
            IHashObject hashObject = null;
            // These two products keep their setting in sysdata under SubName 'TRADEVERSION'.
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.标准版)
            {
                // Uses the instance's Db, not a helper passed by the caller.
                hashObject = Db.SelectFirstRow($@" SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ");
            }
            else if (DefaultSetting.Product == ERPProduct.一体版 || DefaultSetting.Product == ERPProduct.万顺达版 || DefaultSetting.Product == ERPProduct.台州宏远达版)
            {
                // These products always report the dimension as present, with no database read.
                return true;
            }
            else if (DefaultSetting.Product == ERPProduct.金蝶KIS旗舰版 || DefaultSetting.Product == ERPProduct.金蝶KIS标准版 || DefaultSetting.Product == ERPProduct.金蝶KIS迷你版)
            {
                // These products always report false, with no database read.
                return false;
            }
            // Compares the stored value as text: "4" gives true, and "3" or any other value gives
            // false.
            if (hashObject["SubValue"].ToString() == "4")
            {
                //色码
                value = true;
            }
            // Holds true only when the TRADEVERSION test matched.
            return value;
        }
        /// <summary>
        /// Returns a per-product position flag. 标准版 and 一体版 read it from their settings tables, and
        /// every other listed product has a fixed answer.
        /// </summary>
        public bool GetWhsPtConfig()
        {
            // Stays false unless the settings row is present and its value is "1".
            bool value = false;
            // Filled only by the two branches that query a settings table.
            IHashObject hashObject = null;
            // The first product value always reports false, without reading the database.
            if (DefaultSetting.Product == ERPProduct.LorveVia)
            {
                // Returns before any query runs.
                return false;
            }
            else if (DefaultSetting.Product == ERPProduct.标准版)
            {
                // Aliases STATS as Value so that the shared test at the end can read
                // hashObject["Value"] for both this product and 一体版. The row is the one whose
                // [ORDER] is 108.
                hashObject = Db.SelectFirstRow($@" SELECT STATS AS Value FROM dbo.syscon WHERE[ORDER] = 108 ");
            }
            else if (DefaultSetting.Product == ERPProduct.一体版)
            {
                // Reads the Userconfig entry named 'mngcargospace', whose column is already called
                // Value.
                hashObject = Db.SelectFirstRow($@" SELECT Value FROM dbo.Userconfig WHERE ConfigName = 'mngcargospace' ");
            }
            else if (DefaultSetting.Product == ERPProduct.万顺达版 || DefaultSetting.Product == ERPProduct.台州宏远达版)
            {
                // These two products always report false without a query.
                return false;
            }
            else if (DefaultSetting.Product == ERPProduct.金蝶KIS旗舰版 || DefaultSetting.Product == ERPProduct.金蝶KIS标准版 || DefaultSetting.Product == ERPProduct.金蝶KIS迷你版)
            {
                // These products always report true without a query.
                return true;
            }
                // Only 标准版 and 一体版 reach this point. A missing row or any value other than "1"
                // counts as disabled.
                if (hashObject != null && hashObject["Value"].ToString() == "1")
            {
                // Reached only when the row exists and its value is exactly "1".
                value = true;
            }
            // Returns false for a missing row or any value other than "1".
            return value;
        }
    }
}
