/*
 * Reads warehouses, goods and stock quantities from the ERP tables (ptype, Stock, GoodsStocks,
 * factgoods, Position) for stock sync. Most queries have two forms: stock type 3 works per storage
 * position through factgoods and Position, and other types use totals per warehouse and goods from
 * GoodsStocks. Each method builds a SQL string, adds named parameters to the shared base Db, then
 * runs the SQL. The resulting DataTable is mapped to model lists with ConvertUtils. Parameters are
 * added before the ExecuteSQL call that uses them.
 */
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Stocks.CaiMao
{
    public abstract class StockSyncCaiMaoAbstractDAL : StockSyncDAL
    {
        protected override IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType)
        {
            // Each voucher code gets its own parameter. For example, codes {101, 205} give
            // @VcVode0 and @VcVode1 and the value list "(@VcVode0),(@VcVode1)", which fills the
            // table variable in the SQL below.
            var containWhere = vcCodes.Select((x, i) =>
            {
                base.Db.AddParameter(String.Format("@VcVode{0}", i), x);
                return String.Format("(@VcVode{0})", i);
            }).ToArray();
            // An empty code array would produce an INSERT with no VALUES rows, so the method
            // returns early without querying.
            if (!containWhere.Any())
            {
                return Enumerable.Empty<MStockSyncRequst>();
            }
            string sql = null;
            if (stockType != 3)
            {
                // Non-position stock: goods are crossed with warehouses, but only pairs that
                // appear on the sale-detail rows of the given vouchers are kept. The summed
                // GoodsStocks quantity is then attached, and the LEFT JOIN leaves ErpQty null
                // where no stock row exists.
                sql = $@"
DECLARE @VCCodes TABLE ( vscode bigint )
INSERT INTO @VCCodes (vscode) VALUES " + string.Join(",", containWhere) + @"

SELECT
	0 Mult,
	s.Rec AS WhsErpID,
	p.UserCode AS GoodsCode,
	p.FullName AS GoodsName,
	p.Rec AS GoodsErpID,
	p.Unit1 AS BaseUnitName,
	p.Rec AS SKUErpID,
	'' AS WhsPtErpID,
	gs.Qty AS ErpQty,
	'' AS WhsPtName 
FROM
	dbo.ptype p 
	CROSS JOIN dbo.Stock s 
	INNER JOIN ( SELECT DISTINCT a.KtypeId, a.PtypeId FROM @VCCodes v INNER JOIN DlySale a ON a.vchcode = v.vscode ) T 
        ON t.KtypeId = s.typeid AND T.PtypeId= p.typeId 	
	LEFT JOIN (SELECT SUM (Qty) AS Qty,KtypeId,PtypeId,MAX (Version) AS Version FROM [dbo].[GoodsStocks] GROUP BY KtypeId,PtypeId) gs 
        ON s.typeid = gs.KtypeId AND gs.PtypeId = p.typeId
WHERE
	/*s.bPosition = 0 
	AND*/ s.UpFlag = 1 
	AND p.UpFlag = 1
";
            }
            else
            {
                // Position stock: pairs come from the stock-detail rows together with their
                // position. Quantities are summed per goods, warehouse and position from
                // factgoods, and the Position record supplies WhsPtErpID.
                sql = $@"
DECLARE @VCCodes TABLE ( vscode bigint )
INSERT INTO @VCCodes (vscode) VALUES " + string.Join(",", containWhere) + @"

SELECT
	0 Mult,
	s.Rec AS WhsErpID,
	p.UserCode AS GoodsCode,
	p.FullName AS GoodsName,
	p.Rec AS GoodsErpID,
	p.Unit1 AS BaseUnitName,
	p.Rec AS SKUErpID,
	pt.[Rec] AS WhsPtErpID,
	gs.Qty AS ErpQty,
	'' AS WhsPtName 
FROM
	dbo.ptype p 
	CROSS JOIN dbo.Stock s 
	INNER JOIN ( SELECT DISTINCT a.KtypeId, a.PtypeId,a.[Position] FROM @VCCodes v INNER JOIN Dlystock a ON a.vchcode = v.vscode ) T 
        ON t.KtypeId = s.typeid AND T.PtypeId= p.typeId
	LEFT JOIN (SELECT SUM (Qty) AS Qty,KtypeId,PtypeId,[Position] FROM [dbo].[factgoods] GROUP BY PtypeId,KtypeId,[Position]) gs 
        ON s.typeid = gs.KtypeId AND gs.PtypeId = p.typeId AND gs.Position = t.[Position]
	LEFT JOIN dbo.Position pt ON pt.KtypeID = s.typeId AND pt.TypeId = t.[Position]
WHERE
	/*s.bPosition = 0 
	AND*/ s.UpFlag = 1 
	AND p.UpFlag = 1
";
            }
            var dt = base.Db.ExecuteSQL(sql);
            var goodsStock = ConvertUtils.DataTableToList<MStockSyncRequst>(dt);
            // A null result from the converter becomes an empty sequence, so callers can enumerate
            // it directly.
            return goodsStock ?? Enumerable.Empty<MStockSyncRequst>();
        }

        public override DataTable GetWhsList(WhsSyncModel model)
        {
            // Returns only leaf warehouses: not at the root (parid '0'), with no children and not
            // deleted. bPosition is returned so callers can see whether a warehouse tracks
            // positions.
            string sql = @"SELECT 
dbo.Stock.Rec AS WhsID,dbo.Stock.FullName AS WhsName,dbo.Stock.Name,dbo.Stock.UserCode ,bPosition
FROM [dbo].[Stock] 
WHERE 
dbo.Stock.parid <> '0' AND SonNum=0 AND deleted=0 ";
            return this.Db.ExecuteSQL(sql);
        }

        public override bool GetWhsPtConfig()
        {
            bool isEnable = false;
            // The query always returns one row whose Value is 1 if any warehouse has bPosition =
            // 1, else 0. The method therefore returns true when at least one warehouse uses
            // positions.
            var dict = this.Db.SelectFirstRow(" IF EXISTS (SELECT Top(1) 1 [Value] FROM [dbo].[Stock] WHERE bPosition = 1) BEGIN SELECT 1 AS [Value] END ELSE BEGIN SELECT 0 [Value] END ");
            if (dict != null && dict.Count > 0 && dict["Value"].ToString() == "1")
            {
                isEnable = true;
            }
            return isEnable;
        }

        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            // Surrounding % signs are stripped here and added back at the parameter, so "%abc%"
            // and "abc" both search as "%abc%".
            string goodsName = queryParams?.GoodsErpName?.Trim('%');
            string goodsCode = queryParams?.GoodsErpCode?.Trim('%');
            string sql = null;
            // queryParams is dereferenced here without the null-conditional used above.
            if (queryParams.StockType == 3)
            {
                // Rows are aggregated per goods, warehouse and position, and only
                // position-tracking warehouses and active positions qualify. With a positive
                // LastTimestamp, only groups that have some factgoods row with a higher Version
                // are kept.
                sql = $@"SELECT 0 Mult,s.Rec AS WhsErpID,MAX(p.UserCode) AS GoodsCode,MAX(p.FullName) AS GoodsName,p.Rec AS GoodsErpID,MAX(p.Unit1) AS BaseUnitName,p.Rec AS SKUErpID,Convert(varchar(20),pt.Rec) AS WhsPtErpID,
                                    SUM(gs.Qty) AS ErpQty,MAX(pt.FullName) AS WhsPtName FROM 
                                dbo.ptype p 
                                CROSS JOIN dbo.Stock s
                                INNER JOIN dbo.Position pt ON pt.KtypeID = s.typeId 
                                LEFT JOIN factgoods gs ON gs.PtypeId = p.typeId AND s.typeid = gs.KtypeId AND gs.Position = pt.TypeId
                                WHERE s.bPosition = 1 AND s.UpFlag = 1 AND p.UpFlag = 1 AND pt.UpFlag = 1 
{(queryParams.LastTimestamp.HasValue && queryParams.LastTimestamp.Value > 0 ?
        " AND gs.factgid IN (SELECT DISTINCT gs2.factgid FROM factgoods gs2 INNER JOIN factgoods gs3 ON gs2.PtypeId=gs3.PtypeId AND gs2.KtypeId=gs3.KtypeId AND gs2.Position=gs3.Position AND gs3.Version>@LastTimestamp) " : string.Empty )}
{(string.IsNullOrWhiteSpace(queryParams.WhsErpID)  ? string.Empty : " AND s.rec = @WhsErpID ")}
{(string.IsNullOrWhiteSpace(goodsName) ? string.Empty : " AND p.FullName LIKE @GoodsErpName ")}
{(string.IsNullOrWhiteSpace(goodsCode) ? string.Empty : " AND p.UserCode LIKE @GoodsErpCode ")}
{(string.IsNullOrWhiteSpace(queryParams.MessageGoodsID) ? string.Empty : " AND p.Rec = @MessageGoodsID ")}                           
                    GROUP BY p.Rec,s.Rec,pt.Rec";
            }
            else
            {
                // With a positive LastTimestamp, rows whose highest GoodsStocks Version is not
                // newer are dropped. Pairs with no stock row are dropped too, because gs.Version
                // is null for them.
                sql = $@"SELECT 0 Mult,s.Rec AS WhsErpID,p.UserCode AS GoodsCode,p.FullName AS GoodsName,p.Rec AS GoodsErpID,p.Unit1 AS BaseUnitName,p.Rec AS SKUErpID,'' AS WhsPtErpID,
                                    gs.Qty AS ErpQty,'' AS WhsPtName FROM 
                                    dbo.ptype p 
                                    CROSS JOIN dbo.Stock s 
                                    LEFT JOIN	(SELECT SUM (Qty) AS Qty,KtypeId,PtypeId,MAX (Version) AS Version FROM [dbo].[GoodsStocks] GROUP BY KtypeId,PtypeId) gs
                                    ON gs.PtypeId = p.typeId AND s.typeid = gs.KtypeId
                                    WHERE /* s.bPosition = 0 AND */ s.UpFlag = 1 AND p.UpFlag = 1 
{(queryParams.LastTimestamp.HasValue && queryParams.LastTimestamp.Value > 0 ?
                    " AND gs.Version > @LastTimestamp " : string.Empty)}
{(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND s.rec = @WhsErpID ")}
{(string.IsNullOrWhiteSpace(goodsName) ? string.Empty : " AND p.FullName LIKE @GoodsErpName ")}
{(string.IsNullOrWhiteSpace(goodsCode) ? string.Empty : " AND p.UserCode LIKE @GoodsErpCode ")}
{(string.IsNullOrWhiteSpace(queryParams.MessageGoodsID) ? string.Empty : " AND p.Rec = @MessageGoodsID ")}
                    ";
            }

            // Every parameter is added whether or not its condition appears in the SQL. When no
            // filter text is given, the LIKE patterns become "%%".
            this.Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            this.Db.AddParameter("@MessageGoodsID", queryParams.MessageGoodsID);
            this.Db.AddParameter("@MessageWhsID", queryParams.MessageWhsID);
            this.Db.AddParameter("@GoodsErpName", $"%{goodsName}%");
            this.Db.AddParameter("@GoodsErpCode", $"%{goodsCode}%");
            this.Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);
            var dt = this.Db.ExecuteSQL(sql);

            LogUtils.Info("查库存SQL" + sql);
            // Counts GoodsStocks rows joined to active warehouses and goods, optionally limited to
            // one warehouse, and sums them into one number for partQty. It ignores the name, code,
            // goods and timestamp filters of the main query.
            string sql2 = @"SELECT SUM (QTY)
FROM
	(
/*SELECT COUNT (1) QTY
FROM
	factgoods gs
	INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId " + (string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND s.rec = @WhsErpID ") + @"
	INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
	INNER JOIN dbo.Position pt ON pt.KtypeID = s.typeId 
	AND gs.Position = pt.TypeId 
WHERE
	s.bPosition =1 AND s.UpFlag =1 AND p.UpFlag =1 AND pt.UpFlag =1 
UNION ALL*/
SELECT COUNT (1) QTY
FROM
	dbo.GoodsStocks gs
	INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId " + (string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND s.rec = @WhsErpID ") + @"
	INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId 
WHERE
	/*s.bPosition =0 AND*/ s.UpFlag =1 AND p.UpFlag =1
	)T";
            this.Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            partQty = Convert.ToInt32(Db.ExecuteScalerSQL(sql2));

            return ConvertUtils.DataTableToList<MErpStock>(dt);
        }

        /// <summary>
        /// Bill-based lookup returns an empty sequence here.
        /// </summary>
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids, int btype)
        {
            return Enumerable.Empty<MStockSyncRequst>();
        }
    }
}
