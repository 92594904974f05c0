/*
 * Reads warehouses, a configuration flag and stock quantities from the ERP database for stock
 * synchronisation, returning rows keyed by warehouse, storage position, goods and SKU ids.
 * QueryErpStock is the core stock query, and GetErpGoodsStockImpl calls it and then keeps only
 * those rows whose four ids also appear on the sale or sale-return bills it is given. The SQL
 * builds the SKU id either as the goods Pid alone or as Pid, a source or combined flag, an item id
 * and the base unit id joined by underscores. The in-memory join matches only where both queries
 * build the same string. Each query adds its named parameters to Db before calling ExecuteSQL.
 */
using SellaTix.Model.Entity.Stocks;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Base.Whs;
using System.Text;

namespace SellaTix.DAL.Stocks.FenXiao
{
    /// <summary>
    /// Registered with StructureMap under the instance name FenXiao; the overrides below supply the
    /// ERP queries for that variant.
    /// </summary>
    [Pluggable("FenXiao")]
    public class StockSyncFenXiaoDAL : StockSyncDAL
    {
        /// <summary>
        /// 查ERP商品的仓储，按单据
        /// </summary>
        /// <param name="vcCodes">单据ID集合</param>
        /// <returns></returns>
        protected override IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType)
        {
            int guidConSumeQty = 0;
            // Loads the whole stock list for the given stock type with no goods, warehouse or
            // timestamp filter, because the object initializer leaves those unset. The in-memory
            // join at the end narrows it to the bills.
            IEnumerable<MErpStock> list = QueryErpStock(new StockSyncQueryModel { StockType = stockType },
                    out guidConSumeQty);

            // Each bill id becomes its own parameter and row literal; for ids {101, 205} this adds
            // @VcVode0=101 and @VcVode1=205, and the VALUES list reads (@VcVode0),(@VcVode1).
            var voRep = vcCodes.Select((x, i) =>
            {
                Db.AddParameter(String.Format("@VcVode{0}", i), x);
                return String.Format("(@VcVode{0})", i);
            }).ToArray();

            // With no ids the INSERT ... VALUES clause would be empty and the SQL would not parse,
            // so the method returns early.
            if (!voRep.Any())
            {
                return Enumerable.Empty<MStockSyncRequst>();
            }

            // Every branch joins the ids through the table variable. Six SELECTs cover sale bills
            // (relation type 11) and sale-return bills (type 45) in three SKU forms:
            // Pid_source_CustomReferenceValue id_unit, Pid_source_xw_SelfData _Id_unit for
            // non-root entries, and plain Pid. UNION drops duplicate rows, and a row is exactly
            // the four ids, so each key appears at most once.
            string sql = string.Format(@"
DECLARE @VCCodes TABLE (vscode bigint)
 INSERT INTO @VCCodes (vscode) VALUES {0}

SELECT st.Kid AS WhsErpID,p.Pid AS GoodsErpID,[CargoID] AS WhsPtErpID,
CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID 
FROM SaleBill s INNER JOIN dbo.Plu_EShopBillRelation r ON s.BillNumberId = r.LCBillNO AND r.LCBillType=11 INNER JOIN @VCCodes v ON v.vscode = s.BillNumberId
INNER JOIN dbo.ptype p ON s.PtypeId = p.typeId
INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid
INNER JOIN stock AS st ON KtypeId = st.typeId 
UNION
SELECT st.Kid AS WhsErpID,p.Pid AS GoodsErpID,[CargoID] AS WhsPtErpID,
CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID
FROM saleBackBill s INNER JOIN dbo.Plu_EShopBillRelation r ON s.BillNumberId = r.LCBillNO AND r.LCBillType=45 INNER JOIN @VCCodes v ON v.vscode = s.BillNumberId
INNER JOIN dbo.ptype p ON s.PtypeId = p.typeId
INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid
INNER JOIN stock AS st ON KtypeId = st.typeId 
--------------------------------------------------------------------------------------
UNION
SELECT st.Kid AS WhsErpID,p.Pid AS GoodsErpID,[CargoID] AS WhsPtErpID,
CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID 
FROM SaleBill s INNER JOIN dbo.Plu_EShopBillRelation r ON s.BillNumberId = r.LCBillNO AND r.LCBillType=11 INNER JOIN @VCCodes v ON v.vscode = s.BillNumberId
INNER JOIN dbo.ptype p ON s.PtypeId = p.typeId
INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.ParTypeId <> 'root'
INNER JOIN stock AS st ON KtypeId = st.typeId 
UNION
SELECT st.Kid AS WhsErpID,p.Pid AS GoodsErpID,[CargoID] AS WhsPtErpID,
CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID 
FROM saleBackBill s INNER JOIN dbo.Plu_EShopBillRelation r ON s.BillNumberId = r.LCBillNO AND r.LCBillType=45 INNER JOIN @VCCodes v ON v.vscode = s.BillNumberId
INNER JOIN dbo.ptype p ON s.PtypeId = p.typeId
INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.ParTypeId <> 'root'
INNER JOIN stock AS st ON KtypeId = st.typeId 
--------------------------------------------------------------------------------------
UNION
SELECT st.Kid AS WhsErpID,p.Pid AS GoodsErpID,[CargoID] AS WhsPtErpID,
CONVERT(VARCHAR,p.Pid) AS SKUErpID 
FROM SaleBill s INNER JOIN dbo.Plu_EShopBillRelation r ON s.BillNumberId = r.LCBillNO AND r.LCBillType=11 INNER JOIN @VCCodes v ON v.vscode = s.BillNumberId
INNER JOIN dbo.ptype p ON s.PtypeId = p.typeId
INNER JOIN stock AS st ON KtypeId = st.typeId 
UNION
SELECT st.Kid AS WhsErpID,p.Pid AS GoodsErpID,[CargoID] AS WhsPtErpID,
CONVERT(VARCHAR,p.Pid) AS SKUErpID 
FROM saleBackBill s INNER JOIN dbo.Plu_EShopBillRelation r ON s.BillNumberId = r.LCBillNO AND r.LCBillType=45 INNER JOIN @VCCodes v ON v.vscode = s.BillNumberId
INNER JOIN dbo.ptype p ON s.PtypeId = p.typeId
INNER JOIN stock AS st ON KtypeId = st.typeId 
", string.Join(",", voRep));

            // A null result from the conversion counts as no bill rows, so the join below yields
            // nothing.
            var erpStock = ConvertUtils.DataTableToList<MStockSyncRequst>(Db.ExecuteSQL(sql)) ?? Enumerable.Empty<MStockSyncRequst>();

            // This is an inner join on all four ids: a stock row survives only if a bill row has
            // the same warehouse, position, goods and SKU. The bill rows are distinct, so each
            // stock row gives at most one result, and its quantity comes from the stock side.
            return list.Join(erpStock, all => new { all.WhsErpID, all.WhsPtErpID, all.GoodsErpID, all.SKUErpID },
                            li => new { li.WhsErpID, li.WhsPtErpID, li.GoodsErpID, li.SKUErpID },
                            (all, li) => new MStockSyncRequst
            {
                WhsErpID = all.WhsErpID,
                WhsPtErpID = all.WhsPtErpID,
                GoodsErpID = all.GoodsErpID,
                SKUErpID = all.SKUErpID,
                ErpQty = all.ErpQty
            });
        }

        public override DataTable GetWhsList(WhsSyncModel model)
        {
            try
            {
                // Returns every non-deleted warehouse except the root node, exposing FullName as
                // WhsName and Kid as WhsID.
                StringBuilder _strSql = new StringBuilder(@"SELECT
	dbo.Stock.typeId,
	dbo.Stock.parid,
	dbo.Stock.leveal,
	dbo.Stock.sonnum,
	dbo.Stock.soncount,
	dbo.Stock.FullName as WhsName,
	dbo.Stock.Name,
	dbo.Stock.UserCode,
	dbo.Stock.Comment,
	dbo.Stock.deleted,
	dbo.Stock.[Add],
	dbo.Stock.Tel,
	dbo.Stock.LinkMan,
	dbo.Stock.PyCode,
	dbo.Stock.XiWaMaxNumber,
	dbo.Stock.STypeID,
	dbo.Stock.Kid as WhsID,
	dbo.Stock.WdSyncFlag
FROM
	[dbo].[Stock]
WHERE
	dbo.Stock.parid <> 'root'
AND deleted = 0");
                return Db.ExecuteSQL(_strSql.ToString());
            }
            catch (Exception ex)
            {
                // Any failure surfaces as a plain Exception that carries only the original
                // message.
                throw new Exception(ex.Message.ToString());
            }
        }

        /// <summary>
        /// This is the same mngcargospace setting that QueryErpStock tests in SQL to decide whether
        /// position codes and names are filled.
        /// </summary>
        public override bool GetWhsPtConfig()
        {
            bool b = false;
            var obj = Db.SelectFirstRow(" SELECT Value FROM dbo.Userconfig WHERE ConfigName = 'mngcargospace' ");
            // Returns true only when the row exists and its Value reads exactly "1"; a missing
            // row, an empty result or any other value leaves false.
            if (obj != null && obj.Count > 0 && obj["Value"].ToString() == "1")
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Builds one of two SQL scripts chosen by StockType, runs it with the filter parameters,
        /// and maps the rows to MErpStock.
        /// </summary>
        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            string sql = null;
            // Stock types other than 2 read on-hand stock from GOODSSTOCKS_QTY alone. The script's
            // final SELECT splits rows by customitemfrom. NULL gives SKU = Pid. A value of 1 joins
            // CustomReferenceValue on the item id, and 0 joins xw_SelfData on _Id; both give
            // Pid_source_id_baseUnitId. Rows with any other source value, or with no matching
            // reference row, are left out.
            if (queryParams.StockType != 2)
            {
                // The script fills a table variable one of two ways. When mngcargospace is not 1,
                // the position code and name stay blank; when it is 1, they come from CargoType.
                // Type 1 subtracts LockNumber from Qty, and other types take Qty as is. Goods and
                // warehouse both need WdSyncFlag = 1. Each optional filter is appended only when
                // its value is set. A positive LastTimestamp keeps only products with a
                // GOODSSTOCKS_QTY row whose Version is newer.
                sql = $@"
DECLARE @tempInventory TABLE (
	customitemfrom INT,
	freeitemid INT,
	typeid VARCHAR (50),
	baseUnitName VARCHAR (500),
	cargousercode VARCHAR (50),
	cargofullname VARCHAR (500),
	fullname VARCHAR (500),
	validqty NUMERIC (24, 10),
	goods_erpid INT,
	position_erpid VARCHAR (50),
	whs_erpid INT,
	stockusercode VARCHAR (50),
	stockfullname VARCHAR (500),
	goodsusercode VARCHAR (50),
	goodsfullname VARCHAR (500),
	Qty NUMERIC (24, 10),
	wdvalidqty NUMERIC (24, 10),
	wdenvalidqty NUMERIC (24, 10),
	baseUnitId INT
);

IF NOT EXISTS ( SELECT TOP 1 1 FROM dbo.Userconfig WHERE ConfigName = 'mngcargospace' AND [Value] = 1 )
	BEGIN
		INSERT INTO @tempInventory SELECT
			p.customitemfrom,
			gs.ItemID AS freeitemid,
			p.typeid,
			pu.FullName AS baseUnitName,
			'' AS cargousercode,
			'' AS cargofullname,
			pu.FullName,
			SUM (GS.Qty) AS validqty,
			p.Pid AS goods_erpid,
			CT.CargoID AS position_erpid,
			s.Kid AS whs_erpid,
			s.usercode AS stockusercode,
			s.FullName AS stockfullname,
			p.UserCode AS goodsusercode,
			p.FullName AS goodsfullname,
			SUM ({(queryParams.StockType == 1
                    ? "GS.Qty-GS.LockNumber"
                    : "GS.Qty")}) AS Qty,
			0 AS wdvalidqty,
			0 AS wdenvalidqty,
			 p.baseUnitId AS baseUnitId
		FROM
			GOODSSTOCKS_QTY AS gs
		INNER JOIN CargoType CT ON gs.CargoID = CT.CargoID
		INNER JOIN stock AS s ON gs.KtypeId = s.typeId
		INNER JOIN ptype AS p ON gs.PtypeId = p.typeid 
{(queryParams.LastTimestamp > 0 ? " AND p.typeid IN(SELECT DISTINCT gs.PTypeID FROM [dbo].[GOODSSTOCKS_QTY] gs WHERE gs.Version > @LastTimestamp) " : string.Empty)}
		INNER JOIN PType_Units pu ON p.baseUnitId = pu.UnitsId		
		WHERE
			p.WdSyncFlag = 1
		AND s.WdSyncFlag = 1

{(string.IsNullOrWhiteSpace(queryParams.GoodsErpCode) ? string.Empty : " AND (p.usercode like @GoodsErpCode) ")}
{(string.IsNullOrWhiteSpace(queryParams.GoodsErpName) ? string.Empty : " AND (p.fullname like @GoodsErpName) ")}
{(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND (S.KID = @WhsErpID) ")}
		GROUP BY gs.PTypeID, gs.KTypeID, gs.CargoID, gs.ItemID, gs.Iscombined, p.customitemfrom, p.typeId, pu.FullName, P.Pid,p.baseUnitId, S.Kid, S.UserCode, S.FullName, P.UserCode, P.FullName, CT.CargoID
	END
ELSE
	BEGIN
		INSERT INTO @tempInventory SELECT
			p.customitemfrom,
			GQ.ItemID AS freeitemid,
			p.typeid,
			pu.FullName AS baseUnitName,
			CT.UserCode AS cargousercode,
			ct.FullName AS cargofullname,
			pu.FullName,
			SUM (GQ.Qty) AS validqty,
			p.Pid AS goods_erpid,
			CT.CargoID AS position_erpid,
			s.Kid AS whs_erpid,
			s.usercode AS stockusercode,
			s.FullName AS stockfullname,
			p.UserCode AS goodsusercode,
			p.FullName AS goodsfullname,
			SUM ({(queryParams.StockType == 1
                    ? "GQ.Qty-GQ.LockNumber"
                    : "GQ.Qty")}),
			0 AS wdvalidqty,
			0 AS wdenvalidqty,
			p.baseUnitId AS baseUnitId
		FROM
			GOODSSTOCKS_QTY AS GQ
		INNER JOIN PType AS P ON GQ.PTypeID = P.typeId
{(queryParams.LastTimestamp > 0 ? " AND P.typeid IN(SELECT DISTINCT gs.PTypeID FROM [dbo].[GOODSSTOCKS_QTY] gs WHERE gs.Version > @LastTimestamp) " : string.Empty) }
		INNER JOIN STOCK AS S ON GQ.KTypeID = S.typeId
		INNER JOIN CargoType CT ON GQ.CargoID = CT.CargoID
		INNER JOIN PType_Units pu ON p.baseUnitId = pu.UnitsId

		WHERE
			p.WdSyncFlag = 1
		AND s.WdSyncFlag = 1 

{(string.IsNullOrWhiteSpace(queryParams.GoodsErpCode) ? string.Empty : " AND (p.usercode like @GoodsErpCode) ")}
{(string.IsNullOrWhiteSpace(queryParams.GoodsErpName) ? string.Empty : " AND (p.fullname like @GoodsErpName) ")}
{(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND (S.KID = @WhsErpID) ")}
    GROUP BY GQ.PTypeID, GQ.KTypeID, GQ.CargoID, GQ.ItemID, GQ.Iscombined, p.customitemfrom, p.typeId, pu.FullName, P.Pid,p.baseUnitId, S.Kid, S.UserCode, S.FullName, P.UserCode, P.FullName, CT.UserCode, CT.FullName, CT.CargoID
	END 

---------- 查询 ----------
	SELECT
		'' AS Freeitem,
		whs_erpid AS WhsErpID,
		position_erpid as WhsPtErpID,
		goods_erpid AS GoodsErpID,
		CONVERT(VARCHAR,goods_erpid) AS SKUErpID,
        qty AS ErpQty,
		*
	FROM
		@tempInventory
	WHERE customitemfrom IS NULL
UNION ALL
	SELECT
		c.Fullname AS Freeitem,
		T.whs_erpid AS WhsErpID,
		T.position_erpid as WhsPtErpID,
		T.goods_erpid AS GoodsErpID,
		CONVERT(VARCHAR,goods_erpid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,c.Id)+'_'+CONVERT(VARCHAR,T.baseUnitId) AS SKUErpID,
        T.qty AS ErpQty,
		T.*
	FROM
		@tempInventory T
		INNER JOIN CustomReferenceValue AS c ON c.id = T.freeitemid
	WHERE customitemfrom = 1
UNION ALL
	SELECT
		c.FullName AS Freeitem,
		T.whs_erpid AS WhsErpID,
		T.position_erpid as WhsPtErpID,
		T.goods_erpid AS GoodsErpID,
		CONVERT(VARCHAR,goods_erpid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,c._Id)+'_'+CONVERT(VARCHAR,T.baseUnitId) AS SKUErpID,
        T.qty AS ErpQty,
		T.*
	FROM
		@tempInventory T
		INNER JOIN xw_SelfData AS c ON c._Id = T.freeitemid
	WHERE customitemfrom = 0;
";
            }
            else
            {
                #region
                // These filters are for the type 2 script, which aliases the warehouse table as k;
                // each is appended only when its value is set.
                string whereSql = string.Empty;
                if (!string.IsNullOrWhiteSpace(queryParams.GoodsErpCode))
                {
                    whereSql += @" AND(p.usercode like @GoodsErpCode) ";
                }
                if (!string.IsNullOrWhiteSpace(queryParams.GoodsErpName))
                {
                    whereSql += @" AND (p.fullname like @GoodsErpName) ";
                }
                if (!string.IsNullOrWhiteSpace(queryParams.WhsErpID))
                {
                    whereSql += @" AND k.KID = @WhsErpID ";
                }
                string inoutwheresql = string.Empty;
                // In this script the timestamp narrows only the zero-quantity rows taken from
                // InOutstocktable, not the summed stock rows.
                if(queryParams.LastTimestamp>0)
                {
                    inoutwheresql += $@" AND inout.Version>@LastTimestamp ";
                }

                // The default derived quantity is on hand + purchase orders − sale orders + RQty −
                // CQty. For example, 10 on hand, 5 on purchase order, 3 on sale order, RQty 2 and
                // CQty 1 give 13.
                string qtySql = $"isnull(qty,0)+isnull(buyorderqty,0)-isnull(saleorderqty,0)+isnull(rqty,0)-isnull(cqty,0)";
                // SELECT 1 returns 1 only when a non-empty virtualqtysql value exists. That text
                // then replaces the default and is placed verbatim inside SUM(...), so it must be
                // a valid expression over the joined columns such as Qty, LendQty, BorrowQty,
                // SaleOrderQty, BuyOrderQty, RQty and CQty.
                if((Db.ExecuteScalerSQL("SELECT 1 FROM dbo.Userconfig WHERE ConfigName='virtualqtysql' AND Value<>'' AND Value IS NOT NULL"))?.ToString()=="1")
                {
                    qtySql = (Db.ExecuteScalerSQL("SELECT [Value] FROM dbo.Userconfig WHERE ConfigName='virtualqtysql'")).ToString();
                }

                // The Data CTE stacks four sources, each grouped by product, item, combined flag,
                // warehouse and position. Each source fills only its own columns and zeros the
                // rest, so the outer SUM adds them per key. Order quantities net of their limits
                // are floored at zero per group. SKU is Pid when ItemID is 0, else
                // Pid_IsCombined_ItemID_baseUnitId. Service and combination products are excluded,
                // and the second SELECT reports InOutstocktable keys missing from Data with ErpQty
                // 0.
                sql = $@"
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
SELECT PID AS GoodsERPID, 
	CASE WHEN ItemID=0 THEN CAST(PID AS VARCHAR)
		ELSE CAST(p.Pid AS VARCHAR)+ '_'+CONVERT(VARCHAR,IsCombined)+ '_'+ +CONVERT(VARCHAR,ItemID)+ '_'+ CAST(p.baseUnitId AS VARCHAR) 
	END SKUERPID ,
	KID AS WhsERPID,CargoID AS WhsPtErpID,ISNULL(SUM({qtySql}/*'+@virtualqtysql+'*/),0) AS ErpQty
FROM Data
INNER JOIN PType p ON Data.PTypeID=p.TypeID
INNER JOIN Stock k ON Data.KTypeID=k.TypeID
WHERE p.isservice=0	and p.iscombinationproduct = 0 AND p.WdSyncFlag=1 AND k.WdSyncFlag=1 {whereSql} /*'+@WhereSql+'*/
GROUP BY PID,baseUnitId,ItemID,IsCombined,Kid,CargoID
UNION ALL
SELECT PID AS GoodsERPID, 
	CASE WHEN ItemID=0 THEN CAST(PID AS VARCHAR)
		ELSE CAST(p.Pid AS VARCHAR)+ '_'+CONVERT(VARCHAR,IsCombined)+ '_'+ +CONVERT(VARCHAR,ItemID)+ '_'+ CAST(p.baseUnitId AS VARCHAR) 
	END SKUERPID ,
	KID AS WhsERPID,CargoID AS WhsPtErpID,0 AS ErpQty FROM dbo.InOutstocktable inout
INNER JOIN PType p ON inout.PTypeID=p.TypeID
INNER JOIN Stock k ON inout.KTypeID=k.TypeID
WHERE p.isservice=0	and p.iscombinationproduct = 0 AND p.WdSyncFlag=1 AND k.WdSyncFlag=1 {whereSql} /*'+@WhereSql+'*/
 AND NOT EXISTS(SELECT 1 FROM data WHERE data.PTypeid=inout.PTypeid AND data.KtypeID=inout.KtypeID AND data.CargoID=inout.CargoID
	AND data.ItemID=inout.ItemID AND data.IsCombined=inout.IsCombined) {inoutwheresql} /*'+@InoutWhereSql+'*/
GROUP BY PID,baseUnitId,ItemID,IsCombined,Kid,CargoID
";
                #endregion
            }

            // Parameters are added for both scripts whether or not the SQL uses them. Any % the
            // caller typed at either end is stripped and one is restored on each side, so " %ab% "
            // becomes "%ab%"; a null value gives "%%".
            Db.AddParameter("@GoodsErpCode", "%" + queryParams?.GoodsErpCode?.Trim()?.TrimEnd('%')?.TrimStart('%') + "%");
            Db.AddParameter("@GoodsErpName", "%" + queryParams?.GoodsErpName?.Trim()?.TrimEnd('%')?.TrimStart('%') + "%");
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);

            var dt = Db.ExecuteSQL(sql);
            // partQty counts every non-deleted product with WdSyncFlag = 1 in a separate query,
            // and none of the goods, warehouse or timestamp filters apply to it.
            partQty = Convert.ToInt32(Db.ExecuteScalerSQL("SELECT COUNT(1) FROM [ptype] p WHERE p.deleted = 0 AND p.WdSyncFlag=1;"));
            return ConvertUtils.DataTableToList<MErpStock>(dt);
        }

        /// <summary>
        /// Returns an empty sequence for any ids and bill type without running a query.
        /// </summary>
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids,int btype)
        {
            return Enumerable.Empty<MStockSyncRequst>();
        }
    }
}
