/*
 * Reads ERP stock quantities straight from the LorveVia database tables for stock sync.
 * GetErpGoodsStockImpl takes bill numbers, finds the goods and warehouse pairs on the linked sale
 * rows, and returns current quantities for just those pairs. QueryErpStock returns the full or
 * incremental stock list with a row count in partQty, or, when StockType is 2, a list summed from
 * a stored procedure. GetWhsList lists leaf warehouses, GetWhsPtConfig always answers false and
 * QueryErpStockByBill always yields nothing.
 */
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.Stocks.LorveVia
{
    /// <summary>
    /// Registered under the plugin name "LorveVia", so the container resolves this class only when
    /// that name is requested; the online edition registers separately.
    /// </summary>
    [StructureMap.Pluggable("LorveVia")]
    public class StockSyncLorveViaDAL : StockSyncDAL
    {
        /// <summary>
        /// Returns quantities only for goods and warehouse pairs that appear on the given bills; an
        /// empty vcCodes array returns an empty sequence without running any SQL.
        /// </summary>
        protected override IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType)
        {
            // Each code becomes its own named parameter and VALUES row: for vcCodes {1001, 1002}
            // this adds @VcVode0=1001 and @VcVode1=1002 and yields "(@VcVode0)" and "(@VcVode1)".
            // ToArray forces the lazy Select, so the parameters are registered here, before the
            // SQL is built and run.
            var codeParam = vcCodes.Select((x, i) =>
            {
                Db.AddParameter(string.Format("@VcVode{0}", i), x);
                return string.Format("(@VcVode{0})", i);
            }).ToArray();

            // With no codes the VALUES list would be empty and the INSERT invalid, so the method
            // stops here.
            if (!codeParam.Any())
            {
                return Enumerable.Empty<MStockSyncRequst>();
            }

            // V holds the distinct goods and warehouse ids from sale rows linked to the bills with
            // LCBillType 11 or 45. T computes stock for each non-deleted goods across each
            // warehouse with ksonnum 0 and UpFlag 1, taking the location quantity when a location
            // row exists and the warehouse quantity otherwise, summed per goods, SKU and
            // warehouse. Only T rows matching a V pair are kept. SKUErpID is PtypeId + '_0_' +
            // location id, so goods P1 gives "P1_0_" without a location and "P1_0_K3" with
            // location K3.
            var sql = @"
DECLARE @VCCodes TABLE (vscode bigint)
INSERT INTO @VCCodes(vscode) VALUES " + string.Join(",", codeParam) + @"
SELECT T.GoodsErpID, T.WhsErpID, T.ErpQty,T.SKUErpID
	FROM
		(
      SELECT /*r.ID, r.BillID, r.LCBillNO, r.LCBillType,*/ DISTINCT s.PtypeId AS PtypeId, s.ktypeid
			FROM @VCCODES v
			INNER JOIN dbo.Plu_EShopBillRelation r ON v.vscode = r.LCBillNo
			INNER JOIN dbo.DlySale s ON r.LCBillNo = s.Vchcode
            LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON s.kwtypeid = kw.Ptypeid
			WHERE (r.LCBillType = 11 OR LCBillType = 45)
		) V
	INNER JOIN (
		SELECT GoodsErpID, WhsErpID, SUM (ErpQty) AS ErpQty,SKUErpID
		FROM
			(
			SELECT
					CASE WHEN kw.Kwtypeid IS NULL THEN Whs.ktypeid ELSE WhsKw.ktypeid END AS WhsErpID,
					CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END AS ErpQty,
					Goods.ptypeid GoodsErpID,
					Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS SKUErpID
			FROM
				dbo.ptype AS Goods
			CROSS JOIN dbo.Stock AS Whs
			LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
			LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND kw.goodsorderID= Stocks.goodsorderid AND kw.Kwtypeid<>'' AND kw.Kwtypeid<>' '
			LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid
			AND WhsKw.deleted = 0
			WHERE
        Goods.leveal <> 0 AND Goods.deleted = 0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1 AND Whs.deleted = 0 AND Goods.Ptypetype = 0
			) T
		GROUP BY
			GoodsErpID,SKUErpID,WhsErpID
	) T ON V.PtypeId = T.GoodsErpID
	AND V.ktypeid = T.WhsErpID
";
            var data = Db.ExecuteSQL(sql);

            // If the conversion gives null, callers still receive an empty sequence rather than
            // null.
            var result = SellaTix.Utils.ConvertUtils.DataTableToList<MStockSyncRequst>(data);
            return result ?? Enumerable.Empty<MStockSyncRequst>();
        }

        /// <summary>
        /// Lists non-deleted warehouses with soncount 0, excluding id '00000'; Mult is 0 on every
        /// row.
        /// </summary>
        public override DataTable GetWhsList(WhsSyncModel model)
        {
            var sql = new System.Text.StringBuilder(" SELECT 0 Mult ,kfullname AS WhsName,kusercode AS WhsCode,UpFlag,ktypeid AS WhsID FROM dbo.Stock k WHERE ktypeid <> '00000' AND soncount = 0 AND deleted = 0 ");
            // ShowUpload narrows the list to UpFlag 1; otherwise warehouses with any flag value
            // are returned.
            if (model.ShowUpload)
            {
                sql.AppendLine("AND k.UpFlag = 1 ");
            }
            return Db.ExecuteSQL(sql.ToString());
        }

        /// <summary>
        /// Fixed to false here, whereas the HHOnline edition reads the answer from syscon.
        /// </summary>
        public override bool GetWhsPtConfig()
        {
            return false;
        }

        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            // StockType 2 takes a separate path that uses none of the warehouse, name, code or
            // timestamp values. It fills a temporary table from r_GetOrderStockBYQQD, called with
            // '00000' for every id argument.
            if (queryParams.StockType == 2)
            {
                // Only rows with a warehouse id, and whose goods and warehouse exist in ptype and
                // Stock, are kept. xyqty is summed per warehouse and goods, Position_ErpID is
                // empty and SKUErpID has no location suffix.
                var partsql = @"  create table #TempVStockTable(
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
                                select a.ktypeid AS WhsErpID,a.ptypeid AS GoodsErpID,a.PtypeId+'_0_' AS SKUErpID,'' AS Position_ErpID,SUM(xyqty) AS ErpQty from (select * from #TempVStockTable where ktypeid is not null) as a
                                inner join ptype p on a.ptypeid = p.ptypeid
                                inner join Stock whs on a.ktypeid = whs.ktypeid
                                where 1=1
                                group by a.ktypeid,a.ptypeid
                                drop table #TempVStockTable 
                           ";
                var partTable = Db.ExecuteSQL(partsql);
                var partresult = SellaTix.Utils.ConvertUtils.DataTableToList<MErpStock>(partTable);
                // In this branch partQty is the number of rows returned, not the result of a count
                // query.
                partQty = partTable.Rows.Count;
                return partresult;
            }
            // Leading and trailing '%' are stripped so the wrapping below does not double them:
            // "%abc%" becomes "abc", then "%abc%" again. A null or blank value leaves its LIKE
            // clause out.
            var goodsErpName = queryParams?.GoodsErpName?.Trim('%');
            var goodsErpCode = queryParams?.GoodsErpCode?.Trim('%');

            // Each row's quantity is the location quantity when a GoodsStocksKwDetail row matched,
            // 0 when the goods has a KWDetail location with no matching detail, and otherwise the
            // warehouse quantity; a null result becomes 0. When LastTimestamp is above 0, an extra
            // inner join keeps only goods, warehouse and location keys whose Version in
            // T_GoodsStocksGlide or GoodsStocks exceeds it. A null or 0 timestamp returns full
            // stock.
            var sql = @"
SELECT GoodsErpID,WhsErpID,SUM(ErpQty)AS ErpQty,SKUErpID,MAX(Unit1) AS BaseUnitName FROM(
SELECT
CASE WHEN kw.Kwtypeid IS NULL THEN Whs.ktypeid ELSE WhsKw.ktypeid END AS WhsErpID,
isnull(CASE WHEN kw.Kwtypeid IS NOT NULL THEN kw.Qty WHEN isnull(kwd.Kwtypeid,'') <> '' THEN 0 ELSE Stocks.Qty END,0) AS ErpQty,
Goods.ptypeid GoodsErpID,
Goods.PtypeId+'_0_'+isnull(kwd.Kwtypeid,'') AS SKUErpID,
pu.Unit1
FROM
dbo.ptype AS Goods
CROSS JOIN dbo.Stock AS Whs
LEFT JOIN KWDetail AS kwd ON kwd.Ptypeid = goods.Ptypeid
" + (!queryParams.LastTimestamp.HasValue || queryParams.LastTimestamp.Value <= 0L ? string.Empty : @" INNER JOIN (
        SELECT DISTINCT ptypeid,KtypeId,Kwtypeid FROM dbo.T_GoodsStocksGlide WHERE [Version] > @LastTimestamp
        UNION 
        SELECT DISTINCT Stocks.ptypeid,Stocks.KtypeId,isnull(kw.Kwtypeid,'') AS Kwtypeid FROM dbo.GoodsStocks AS Stocks
LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND kw.goodsorderID= Stocks.goodsorderid AND kw.Kwtypeid<>'' AND kw.Kwtypeid<>' '
WHERE Stocks.[Version] > @LastTimestamp
) Stocks2 ON Stocks2.ptypeid = Goods.PtypeId AND Stocks2.KtypeId = Whs.ktypeid  AND isnull(Stocks2.Kwtypeid,'') = isnull(kwd.Kwtypeid ,'') ") + @"
LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND isnull(Stocks.KtypeId,'') = isnull(Whs.ktypeid,'') 
LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND kw.goodsorderID= Stocks.goodsorderid AND kw.Kwtypeid<>'' AND kw.Kwtypeid<>' ' AND isnull(kw.Kwtypeid,'') = isnull(kwd.Kwtypeid,'')
LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
LEFT JOIN dbo.xw_PtypeUnit AS pu ON pu.PTypeId = Goods.ptypeid AND pu.IsBase = 1
WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0
" + (string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND Whs.ktypeid = @WhsErpID ") + @"
" + (string.IsNullOrWhiteSpace(goodsErpName) ? string.Empty : " AND Goods.pfullname LIKE @GoodsErpName ") + @"
" + (string.IsNullOrWhiteSpace(goodsErpCode) ? string.Empty : " AND Goods.pusercode LIKE @GoodsErpCode ") + @"
) T
GROUP BY GoodsErpID,SKUErpID,WhsErpID";
            // All four parameters are added whether or not the optional clauses that use them were
            // appended.
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            Db.AddParameter("@GoodsErpName", "%" + goodsErpName + "%");
            Db.AddParameter("@GoodsErpCode", "%" + goodsErpCode + "%");
            Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);
            var dt = Db.ExecuteSQL(sql);
            // partQty counts joined rows before grouping, with only the warehouse filter, so it
            // can differ from the number of rows returned.
            var countsql = @"SELECT
COUNT(1)
FROM
dbo.ptype AS Goods
CROSS JOIN dbo.Stock AS Whs
LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND kw.goodsorderID= Stocks.goodsorderid AND kw.Kwtypeid<>'' AND kw.Kwtypeid<>' '
LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0
" + (string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND Whs.ktypeid = @WhsErpID ") + @";";
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            partQty = Convert.ToInt32(Db.ExecuteScalerSQL(countsql));
            return SellaTix.Utils.ConvertUtils.DataTableToList<MErpStock>(dt);
        }

        /// <summary>
        /// This edition has no per-bill lookup; every call yields an empty sequence.
        /// </summary>
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids, int btype)
        {
            return Enumerable.Empty<MStockSyncRequst>();
        }
    }
}
