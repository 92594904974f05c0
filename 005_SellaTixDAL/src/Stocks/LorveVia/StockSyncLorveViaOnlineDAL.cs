/*
 * Reads ERP stock for sync like the LorveVia edition, but splits every stock row by sltypeid,
 * returned as WhsPtErpID and used as an extra grouping key. GetErpGoodsStockImpl first checks
 * whether the PJobGoodsStocks table exists and splices in one of two stock subqueries.
 * QueryErpStock gathers stock rows into a table variable, then sums them per warehouse, goods,
 * sltypeid and location for keys changed since LastTimestamp. GetWhsPtConfig reads a syscon
 * setting, and GetWhsList also returns usesl as UseWhsPt.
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
    /// The container resolves this class only when the "HHOnline" plugin name is requested.
    /// </summary>
    [StructureMap.Pluggable("HHOnline")]
    public class StockSyncLorveViaOnlineDAL : StockSyncDAL
    {
        /// <summary>
        /// An empty vcCodes array returns an empty sequence before the stock SQL runs, though the
        /// table-existence check has already been executed by then.
        /// </summary>
        protected override IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType)
        {
            // Decides which Stocks subquery is used. With PJobGoodsStocks, the quantity falls back
            // from GoodsStocksSL to PJobGoodsStocks to GoodsStocks and then 0, and the goods order
            // id comes from PJobGoodsStocks when it has one. Without that table, the GoodsStocksSL
            // quantity is used only when its sltypeid is non-empty.
            bool existsPJobGoodsStocks = IsExistsPJobGoodsStocks();
            // Binds each code as @VcVode0, @VcVode1 and so on. ToArray forces the lazy Select so
            // the parameters exist before the query is built.
            var codeParam = vcCodes.Select((x, i) =>
            {
                Db.AddParameter(string.Format("@VcVode{0}", i), x);
                return string.Format("(@VcVode{0})", i);
            }).ToArray();

            // No codes would leave the VALUES list empty and the INSERT invalid.
            if (!codeParam.Any())
            {
                return Enumerable.Empty<MStockSyncRequst>();
            }

            // Whs pairs each warehouse that has ksonnum 0, UpFlag 1 and is not deleted with each
            // of its SlType rows that has UpFlag 1, or with '' when it has none. Stocks must match
            // goods, warehouse and sltypeid. Location detail must also match sltypeid and goods
            // order id, and its total is scaled to the sltypeid quantity.
            var sql = @"
DECLARE @VCCodes TABLE (vscode bigint)
INSERT INTO @VCCodes(vscode) VALUES " + string.Join(",", codeParam) + @"
SELECT T.GoodsErpID, T.WhsErpID, T.ErpQty,T.SKUErpID,T.WhsPtErpID
	FROM
		(
      SELECT /*r.ID, r.BillID, r.LCBillNO, r.LCBillType,*/ DISTINCT s.PtypeId AS PtypeId, s.ktypeid
			FROM @VCCODES v
			INNER JOIN dbo.Plu_EShopBillRelation r ON v.vscode = r.LCBillNo
			INNER JOIN dbo.DlySale s ON r.LCBillNo = s.Vchcode
            LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON s.kwtypeid = kw.Ptypeid
			WHERE (r.LCBillType = 11 OR LCBillType = 45)
		) V
	INNER JOIN
(

SELECT GoodsErpID,WhsErpID,SUM(ErpQty)AS ErpQty,SKUErpID,WhsPtErpID,MAX(Unit1)as BaseUnitName FROM(
SELECT
isnull(Whs.ktypeid,'') AS WhsErpID,
isnull(kw.sltypeid,isnull(Stocks.sltypeid,'')) AS WhsPtErpID,
CASE WHEN isnull(kw.Kwtypeid,'') = '' THEN Stocks.Qty ELSE kw.Qty END AS ErpQty,
Goods.ptypeid GoodsErpID,
Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS SKUErpID,
pu.Unit1
FROM
dbo.ptype AS Goods
CROSS JOIN (
  SELECT s.ktypeid,ISNULL(sl.sltypeid, '') sltypeid -- ,ksonnum,UpFlag,deleted
  FROM dbo.Stock s 
  LEFT JOIN dbo.SlType sl 
  ON s.ktypeid=sl.ktypeid WHERE ksonnum = 0 AND s.UpFlag = 1 And (sl.sltypeid IS NULL or sl.UpFlag = 1) AND s.deleted = 0
)
AS Whs
LEFT JOIN (
" + (existsPJobGoodsStocks ? @"     SELECT gs.ptypeid,gs.ktypeid,isnull(gssl.sltypeid,'') sltypeid,
         ISNULL(ISNULL(gssl.qty, ISNULL(pjob.qty, gs.qty)), 0) qty,
         btypeid,BuyDate ,gs.Version,
         ISNULL(pjob.PJGOODSORDERID, gs.GOODSORDERID) AS GOODSORDERID,gs.GOODSORDERID AS GO1,pjob.PJGOODSORDERID AS PGO1
	 FROM dbo.GoodsStocks gs 
	 LEFT JOIN [dbo].[PJobGoodsStocks] pjob ON gs.GOODSORDERID = pjob.GOODSORDERID
	 LEFT JOIN GoodsStocksSL gssl 
	 ON ((ISNULL(pjob.PJGOODSORDERID, '')='' AND gs.GOODSORDERID = gssl.GOODSORDERID) OR (ISNULL(pjob.PJGOODSORDERID, '')<>'' AND pjob.PJGOODSORDERID = gssl.GOODSORDERID ))
	 AND gssl.ptypeid = gs.ptypeID AND gssl.ktypeid = gs.ktypeid" : @"  SELECT gs.ptypeid,gs.ktypeid,isnull(gsde.sltypeid,'') sltypeid,
	   case when isnull(gsde.sltypeid,'') = '' then gs.qty ELSE gsde.qty END qty,	 
		 gs.GOODSORDERID,btypeid,BuyDate 
	 FROM dbo.GoodsStocks gs LEFT JOIN GoodsStocksSL gsde ON gs.GOODSORDERID = gsde.GOODSORDERID") + @"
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
WHERE Goods.leveal<>0 AND Goods.deleted=0 AND /*Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND*/ Goods.Ptypetype = 0
)T 
GROUP BY GoodsErpID,SKUErpID,WhsErpID,WhsPtErpID

)T
ON V.PtypeId = T.GoodsErpID	AND V.ktypeid = T.WhsErpID
";
            var data = Db.ExecuteSQL(sql);

            // A null conversion result still reaches callers as an empty sequence.
            var result = SellaTix.Utils.ConvertUtils.DataTableToList<MStockSyncRequst>(data);
            return result ?? Enumerable.Empty<MStockSyncRequst>();
        }

        public override DataTable GetWhsList(WhsSyncModel model)
        {
            // Same leaf-warehouse list as the other edition, plus usesl returned as UseWhsPt.
            var sql = new System.Text.StringBuilder(" SELECT 0 Mult ,kfullname AS WhsName,kusercode AS WhsCode,UpFlag,ktypeid AS WhsID ,usesl AS UseWhsPt FROM dbo.Stock k WHERE ktypeid <> '00000' AND soncount = 0 AND deleted = 0 ");
            if (model.ShowUpload)
            {
                sql.AppendLine("AND k.UpFlag = 1 ");
            }
            return Db.ExecuteSQL(sql.ToString());
        }

        /// <summary>
        /// True only when the first syscon row with ORDER 108 has Value "1"; a missing row, an
        /// empty row or any other value gives false.
        /// </summary>
        public override bool GetWhsPtConfig()
        {
            var useWhsPt = false;

            var dt = Db.SelectFirstRow(" SELECT STATS AS Value FROM dbo.syscon WHERE[ORDER] = 108 ");
            if (dt!=null && dt.Count > 0 && dt["Value"].ToString() == "1")
            {
                useWhsPt = true;
            }

            return useWhsPt;
        }

        public bool IsExistsPJobGoodsStocks()
        {
            // Checks sys.objects for a user table (type 'U') named PJobGoodsStocks.
            var sql = @"SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[PJobGoodsStocks]') AND type in (N'U')";
            var dr = Db.ExecuteScalerSQL(sql);
            // No row comes back when the table is absent, so only a returned 1 gives true.
            return dr != null && dr.ToString() == "1";
        }

        /// <summary>
        /// There is no StockType 2 branch here; every call runs the table-variable query below.
        /// </summary>
        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            // Stripping '%' lets the parameters below wrap the value exactly once, so "%abc%" is
            // bound as "%abc%", not "%%abc%%".
            var goodsErpName = queryParams?.GoodsErpName?.Trim('%');
            // The name and code LIKE tests attach to the ON clause of a ptype join that is added
            // when either value is non-empty. For example, name "abc" with no code gives "INNER
            // JOIN dbo.ptype AS Goods ON goods.ptypeid = A.ptypeid AND Goods.pfullname LIKE
            // @GoodsErpName".
            var goodsErpCode = queryParams?.GoodsErpCode?.Trim('%');

            // The first INSERT reads GoodsStocks for warehouses without SlType rows, and the
            // second reads GoodsStocksSL for warehouses with them, so each warehouse enters
            // through one path only. Quantity prefers KWGoodsStocksSL, then GoodsStocksKwDetail,
            // then the base row, then 0. Keys come from @stockTemp and T_GoodsStocksGlide and are
            // filtered by Version only when LastTimestamp is above 0. @stockTemp is then joined
            // back without that filter, so every batch of a changed key is summed. A key found
            // only in T_GoodsStocksGlide gets ErpQty 0.
            var sql = @"
DECLARE @stockTemp TABLE(KtypeId varchar(500),PtypeId varchar(500),SLtypeid varchar(500),Kwtypeid varchar(500),Qty int,[Version] bigint) -- ,[TID] int IDENTITY (1,1)
-- 没有货位的[BEGIN]
INSERT INTO @stockTemp (KtypeId,PtypeId,SLtypeid,Kwtypeid,Qty,[Version])
SELECT
gs.KtypeId,
gs.PtypeId,
ISNULL(gskwsl.SLtypeid, '') AS SLtypeid,
ISNULL(gskwd.Kwtypeid, '') AS Kwtypeid,
ISNULL(ISNULL(ISNULL(gskwsl.Qty, gskwd.Qty), gs.Qty), 0) AS Qty,
gs.[Version]
FROM
dbo.GoodsStocks AS gs
INNER JOIN dbo.Stock s ON gs.ktypeid = s.ktypeid AND s.ktypeid NOT IN(SELECT sl.ktypeid FROM dbo.SlType sl)
LEFT JOIN dbo.GoodsStocksKwDetail AS gskwd ON gskwd.GOODSORDERID = gs.GOODSORDERID AND gskwd.Ptypeid = gs.PtypeId AND gskwd.Ktypeid = gs.KtypeId
LEFT JOIN dbo.KWGoodsStocksSL AS gskwsl ON gskwsl.KWGOODSORDERID = gskwd.KWGOODSORDERID AND gskwsl.Ktypeid = gskwd.Ktypeid AND gskwsl.Ptypeid = gskwd.Ptypeid
-- 没有货位的[END]

-- 有货位的[BEGIN]
INSERT INTO @stockTemp (KtypeId,PtypeId,SLtypeid,Kwtypeid,Qty,[Version])
SELECT
gssl.Ktypeid,
gssl.Ptypeid,
ISNULL(ISNULL(gskwsl.SLtypeid, gssl.SLtypeid), '') AS SLtypeid,
ISNULL(gskwd.Kwtypeid, '') AS Kwtypeid,
ISNULL(ISNULL(ISNULL(gskwsl.Qty, gskwd.Qty), gssl.Qty), 0) AS Qty,
gssl.[Version]
FROM
dbo.GoodsStocksSL AS gssl
INNER JOIN dbo.Stock s ON gssl.ktypeid = s.ktypeid AND s.ktypeid IN(SELECT sl.ktypeid FROM dbo.SlType sl)
LEFT JOIN dbo.GoodsStocksKwDetail AS gskwd ON gskwd.GOODSORDERID = gssl.GOODSORDERID AND gskwd.Ptypeid = gssl.Ptypeid AND gskwd.Ktypeid = gssl.Ktypeid
LEFT JOIN dbo.KWGoodsStocksSL AS gskwsl ON gskwsl.KWGOODSORDERID = gskwd.KWGOODSORDERID AND gskwsl.SLtypeid = gssl.SLtypeid AND gskwsl.Ptypeid = gssl.Ptypeid AND gskwsl.Ktypeid = gssl.Ktypeid AND gskwsl.Ktypeid = gskwd.Ktypeid AND gskwsl.Ptypeid = gskwd.Ptypeid
-- 有货位的[END]
-- 不用 WHERE [Version]过滤 能把多批次都查出来
-- SELECT * FROM @stockTemp

SELECT A.KtypeId AS WhsErpID,A.PtypeId AS GoodsErpID,A.SLtypeid AS WhsPtErpID,A.PtypeId+'_0_'+isnull(A.Kwtypeid,'') AS SKUErpID,ISNULL(SUM(T.Qty),0) AS ErpQty,MAX(pu.Unit1)as BaseUnitName
FROM(
SELECT KtypeId,PtypeId,SLtypeid,Kwtypeid FROM @stockTemp 
" + (!queryParams.LastTimestamp.HasValue || queryParams.LastTimestamp.Value <= 0L ? string.Empty : " WHERE [Version] > @LastTimestamp ") + @"
UNION
SELECT sg.ktypeid,sg.ptypeid,sg.sltypeid,sg.Kwtypeid FROM T_GoodsStocksGlide sg 
" + (!queryParams.LastTimestamp.HasValue || queryParams.LastTimestamp.Value <= 0L ? string.Empty : " WHERE sg.[Version] > @LastTimestamp ") + @"
)A
" + (string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : "INNER JOIN dbo.Stock AS Whs ON Whs.ktypeid=A.ktypeid AND Whs.ktypeid = @WhsErpID ") + @"
" + (string.IsNullOrWhiteSpace(goodsErpName + goodsErpCode) ? string.Empty : "INNER JOIN dbo.ptype AS Goods ON goods.ptypeid = A.ptypeid") + @"
" + (string.IsNullOrWhiteSpace(goodsErpName) ? string.Empty : " AND Goods.pfullname LIKE @GoodsErpName ") + @"
" + (string.IsNullOrWhiteSpace(goodsErpCode) ? string.Empty : " AND Goods.pusercode LIKE @GoodsErpCode ") + @"
LEFT JOIN @stockTemp AS T ON A.KtypeId=T.KtypeId AND A.PtypeId=T.PtypeId AND A.SLtypeid=T.SLtypeid AND A.Kwtypeid=T.Kwtypeid -- 能关联出多批次
LEFT JOIN dbo.xw_PtypeUnit AS pu ON pu.PTypeId = A.ptypeid AND pu.IsBase = 1
GROUP BY A.KtypeId,A.PtypeId,A.SLtypeid,A.Kwtypeid";
            // All four parameters are bound even when their clauses were not appended.
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            Db.AddParameter("@GoodsErpName", "%" + goodsErpName + "%");
            Db.AddParameter("@GoodsErpCode", "%" + goodsErpCode + "%");
            Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);
            var dt = Db.ExecuteSQL(sql);

            // partQty counts joined goods and warehouse rows with only the warehouse filter,
            // independent of the timestamp, name and code filters and of the grouped rows
            // returned.
            var countsql = @"SELECT
COUNT(1)
FROM
dbo.ptype AS Goods
CROSS JOIN dbo.Stock AS Whs
LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId
LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0
" + (string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND Whs.ktypeid = @WhsErpID ") + @";";
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            partQty = Convert.ToInt32(Db.ExecuteScalerSQL(countsql));
            return SellaTix.Utils.ConvertUtils.DataTableToList<MErpStock>(dt);
        }

        /// <summary>
        /// No per-bill lookup in this edition either; every call yields an empty sequence.
        /// </summary>
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids, int btype)
        {
            return Enumerable.Empty<MStockSyncRequst>();
        }
    }
}
