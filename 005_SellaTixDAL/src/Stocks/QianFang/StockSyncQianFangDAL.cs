/*
 * Reads stock figures from the QianFang ERP database for syncing, as the StockSyncDAL
 * implementation StructureMap resolves under the name "QianFang". Each stock query starts from
 * every non-deleted product crossed with every non-deleted warehouse, leaving out rows whose
 * parent is 'root'. It narrows that grid to pairs with stock activity, then sums GoodsStocks
 * quantity per product, warehouse and location, reporting a missing location as an empty ID and
 * name. GetErpGoodsStockImpl narrows by sale bills linked to given bill numbers, QueryErpStock by
 * recent changes and optional filters, and GetWhsList returns the warehouses that can be mapped.
 */
using SellaTix.DAL.Stocks.QianFang;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Utils;
using Newtonsoft.Json.Linq;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.Stocks.QianFang
{
    [Pluggable("QianFang")]
    public class StockSyncQianFangDAL : StockSyncDAL
    {
        protected override IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType) {

            var vStr = vcCodes.Select((x,i) => 
            {
                this.Db.AddParameter($"@VcVode{i}", x);
                return $"(@VcVode{i})";
            })
            .ToArray();
            // An empty VALUES list would be invalid SQL, so an empty code array returns before the
            // statement is built.
            if (!vStr.Any()) {
                return Enumerable.Empty<MStockSyncRequst>();
            }
            // The inner B set keeps only product, warehouse and location combinations that appear
            // on sale bills whose BillID is linked through Plu_EShopBillRelation to one of the
            // codes. Both sides turn a missing location into '', so bills without a location still
            // match stock rows without one.
            var sqlstr = @"
DECLARE @VCCodes TABLE ( vscode bigint )
INSERT INTO @VCCodes (vscode) VALUES " + string.Join(",", vStr) + @"

SELECT 
0 Mult,P.KRec WhsErpID,P.UserCode GoodsCode,P.FullName GoodsName,P.PRec GoodsErpID,P.Unit1 AS BaseUnitName,P.PRec SKUErpID
,ISNULL(sum(s.Qty), 0) AS ErpQty
,ISNULL(CAST(l.Rec as varchar), '') WhsPtErpID,ISNULL(l.fullname, '') WhsPtName
FROM 
(
SELECT p.Rec AS PRec,p.UserCode,p.FullName,P.Unit1,s.Rec AS KRec 
FROM ptype p 
CROSS JOIN Stock s 
WHERE p.deleted = 0 AND p.ParId<>'root' AND s.deleted =0 AND s.parid<>'root'
) P
LEFT JOIN GoodsStocks s ON s.PRec = P.PRec AND P.KRec = s.KRec
LEFT JOIN klocation l ON s.GRec = l.Rec AND l.deleted = 0
INNER JOIN 
(
SELECT
DISTINCT sb.PRec,sb.KRec,/*sb.GRec,*/ISNULL(CAST(l.Rec as varchar), '') GRec
FROM
dbo.Plu_EShopBillRelation AS ebr
INNER JOIN dbo.SaleBill AS sb ON ebr.LCBillNo = sb.BillID /*AND ebr.LCBillType IN (11,45)*/ -- AND sb.BillID = 11
INNER JOIN @VCCodes v ON v.vscode = ebr.LCBillNo
LEFT JOIN klocation l ON sb.GRec = l.Rec AND l.deleted = 0
)B
ON B.PRec = P.PRec AND B.KRec=P.KRec AND B.GRec = ISNULL(CAST(l.Rec as varchar), '')
WHERE 1=1
GROUP BY P.PRec,P.UserCode,P.FullName,P.KRec,P.Unit1,l.Rec,l.fullname
";
            
            var dt = this.Db.ExecuteSQL(sqlstr);
            var data = dt.DataTableToList<MStockSyncRequst>();
            // Callers get an empty sequence rather than null when the conversion yields no list.
            return data ?? Enumerable.Empty<MStockSyncRequst>();
        }

        public override DataTable GetWhsList(WhsSyncModel model)
        {
            // Lists only leaf warehouses (sonnum = 0) that are not deleted and not of type 'C';
            // ShowUpload further limits them to rows flagged UpFlag = 1.
            StringBuilder sqlStr = new StringBuilder("SELECT s.Rec AS WhsID,s.FullName AS WhsName,s.Name,s.UserCode FROM dbo.Stock AS s WHERE s.deleted =0 and s.sonnum = 0 and Type <> 'C' ");
            if (model.ShowUpload)
            {
                sqlStr.AppendLine("AND s.UpFlag =1 ");
            }
            return Db.ExecuteSQL(sqlStr.ToString());
        }

        public override bool GetWhsPtConfig()
        {
            return true;
        }

        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            // A null or non-positive timestamp means a full scan: GoodsStocks is not filtered, and
            // movements come from bills dated within the last 30 days. With a timestamp of 500,
            // only GoodsStocks rows with version above 500 and movements with _MD above 500
            // qualify.
            bool hasTimestamp = queryParams.LastTimestamp.HasValue && queryParams.LastTimestamp.Value > 0;

            // Each optional filter becomes an SQL fragment only when its input is non-blank; the
            // parameters are added either way, and unused ones are simply not referenced.
            var sqlContainerConditionORIG = string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND s.Rec = @WhsErpID ";

            // Surrounding % signs are stripped here and re-added with the parameter, so "%abc%"
            // and "abc" both search as "%abc%". Input made only of % signs adds no filter.
            var sqlTempateConditionGOODNAEMSORIG = queryParams?.GoodsErpName?.Trim(new char[] { '%' });
            var sqlContainerConditionGOODNAEMS = string.IsNullOrWhiteSpace(sqlTempateConditionGOODNAEMSORIG) ? string.Empty : " AND p.FullName LIKE @GoodsErpName ";

            var sqlTempateConditionGOODCODESORIG = queryParams?.GoodsErpCode?.Trim(new char[] { '%' });
            var sqlContainerConditionGOODCODES = string.IsNullOrWhiteSpace(sqlTempateConditionGOODCODESORIG) ? string.Empty : " AND P.UserCode LIKE @GoodsErpCode ";

            // S2 limits output to product and warehouse pairs that have a stock row or movement in
            // range. It also supplies the location used for both the quantity join and the
            // location name.
            var sqlstr = $@"
SELECT 
0 Mult,P.KRec WhsErpID,P.UserCode GoodsCode,P.FullName GoodsName,P.PRec GoodsErpID,P.Unit1 AS BaseUnitName,P.PRec SKUErpID
,ISNULL(sum(s.Qty), 0) AS ErpQty
,ISNULL(CAST(l.Rec as varchar), '') WhsPtErpID,ISNULL(l.fullname, '') WhsPtName
FROM 
(
SELECT p.Rec AS PRec,p.UserCode,p.FullName,P.Unit1,s.Rec AS KRec 
FROM ptype p 
CROSS JOIN Stock s 
WHERE p.deleted = 0 AND p.ParId<>'root' AND s.deleted =0 AND s.parid<>'root'
{sqlContainerConditionORIG}
{sqlContainerConditionGOODNAEMS}
{sqlContainerConditionGOODCODES}
) P
INNER JOIN (
SELECT DISTINCT PRec,KRec,GRec from GoodsStocks WHERE  1=1 {(hasTimestamp ? "AND [version] >@LastTimestamp" : string.Empty)}
UNION
SELECT DISTINCT PRec,KRec,GRec from [InOutstocktable] WHERE 1=1 {(hasTimestamp ? "AND [_MD] >@LastTimestamp" : "AND BillDate> DATEADD(dd, -30,GETDATE())")}
) S2 ON p.PRec = S2.PRec AND p.KRec = S2.KRec 

LEFT JOIN GoodsStocks s ON s.PRec = P.PRec AND P.KRec = s.KRec AND s.GRec = S2.GRec 
LEFT JOIN klocation l ON S2.GRec = l.Rec AND l.deleted = 0
WHERE 1=1 
GROUP BY P.PRec,P.UserCode,P.FullName,P.KRec,P.Unit1,l.Rec,l.fullname
";
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            Db.AddParameter("@GoodsErpName",$"%{sqlTempateConditionGOODNAEMSORIG}%");
            Db.AddParameter("@GoodsErpCode", $"%{sqlTempateConditionGOODCODESORIG}%");
            Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);
            DataTable dt = Db.ExecuteSQL(sqlstr);

            // partQty counts product, warehouse and location groups using only the warehouse
            // filter and no change window, so it can differ from the number of rows returned.
            var countsqlstr = $@"
SELECT COUNT(1) FROM (
SELECT 
1 F
FROM 
(
SELECT p.Rec AS PRec,p.UserCode,p.FullName,P.Unit1,s.Rec AS KRec 
FROM ptype p 
CROSS JOIN Stock s 
WHERE p.deleted = 0 AND p.ParId<>'root' AND s.deleted =0 AND s.parid<>'root'
{sqlContainerConditionORIG}
) P
LEFT JOIN GoodsStocks s ON s.PRec = P.PRec AND P.KRec = s.KRec
LEFT JOIN klocation l ON s.GRec = l.Rec AND l.deleted = 0
GROUP BY P.PRec,P.UserCode,P.FullName,P.KRec,P.Unit1,l.Rec,l.fullname) T";

            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            partQty = Convert.ToInt32(Db.ExecuteScalerSQL(countsqlstr));
            var result = dt.DataTableToList<MErpStock>();
            return result ;
        }
        /// <summary>
        /// 查询通过单据出库的库存
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids,int btype)
        {
            return Enumerable.Empty<MStockSyncRequst>();
        }

    }
}
