/*
 * S-edition stock access for the ValviLix ERP, which excludes a fixed set of warehouse type ids
 * wherever warehouses are read. The warehouse list, the stock grid, the count and the base class's
 * bill-based query all apply the same exclusion. The bill-based query gets it through
 * StockCondition. QueryErpStock builds a full product-color-size-warehouse grid and attaches
 * summed stock, so combinations without stock still appear with quantity 0. QueryErpStockByBill
 * maps rows from the same stored procedure that the Net edition calls.
 */
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Stocks.ValviLix
{
    /// <summary>
    /// Resolved by StructureMap under the name "ValviLixS".
    /// </summary>
    [PluggableAttribute("ValviLixS")]
    public class StockSyncValviLixSDAL : StockSyncAbstractDAL
    {
        #region 获取仓库列表
        /// <summary>
        /// Returns non-deleted leaf warehouses (SonNum = 0) whose parid is not '0', minus the
        /// excluded type ids and prefixes. The model argument is not used.
        /// </summary>
        public override DataTable GetWhsList(WhsSyncModel model)
        {
            string strSql =
            $@"SELECT 
dbo.Stock.Rec AS WhsID,dbo.Stock.FullName AS WhsName,dbo.Stock.Name,dbo.Stock.UserCode 
FROM [dbo].[Stock] 
WHERE 
dbo.Stock.parid <> '0' AND SonNum=0 AND deleted=0 
AND typeid NOT IN ('00000','00001','00003','00007','99999') 
AND LEFT (TypeID,5)<> '00004' AND LEFT (TypeID,5)<> '00003' /*AND UpFlag =1*/";

            DataTable dt = Db.ExecuteSQL(strSql);

            return dt;
        }
        #endregion

        #region 查询库存
        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            // Trimming % before wrapping below keeps a single pair of wildcards, so "%abc%" stays
            // "%abc%".
            string erpName = queryParams?.GoodsErpName?.Trim('%');

            string erpCode = queryParams?.GoodsErpCode?.Trim('%');

            // The CROSS JOIN pairs every product with every warehouse, then expands by that
            // product's colors and sizes. For example, one product with 2 colors and 3 sizes
            // across 4 warehouses gives 24 rows before filters. Stock is summed per product,
            // warehouse, size and color and defaults to 0. StockType is not consulted here. When
            // LastTimestamp is above 0, only combinations with DlyData lines of a higher Version
            // remain. MessageWhsID and MessageGoodsID are matched against typeid, not rec.
            string sqlCommandText = $@"
SELECT 
c.rec AS GoodsErpID,
e.rec  AS WhsErpID,
isnull(s.qty,0) AS ErpQty,
c.unit1 AS BaseUnitName,
cast(c.rec as varchar(50))+'-'+cast(g.colorid as varchar(50))+'-'+cast(h.sizeid as varchar(50)) as SKUErpID,
e.typeid AS ktypeid,c.typeid AS ptypeid,g.colorid,h.sizeid,isnull(s.qty,0) AS qty
FROM ptype as c
CROSS join stock as e
inner join ptypecolor as g on c.typeid = g.ptypeid
inner join ptypesize as h on c.typeid = h.ptypeid
{(queryParams.LastTimestamp.HasValue && queryParams.LastTimestamp.Value > 0 ? @"INNER JOIN 
(
	SELECT DISTINCT d.PtypeId,d.KtypeId,dd.Colorid,dd.SizeID FROM Ptype p INNER JOIN DlyData d ON p.typeid =d.PtypeId INNER JOIN DlyDataDetail dd ON d.DlyOrder =dd.DlyOrder AND d.[Version] > @LastTimestamp
) dly ON c.typeid = dly.ptypeid AND e.typeid = dly.ktypeId AND g.colorid =dly.Colorid AND h.sizeid = dly.SizeID" : string.Empty)}
LEFT JOIN
(
    SELECT s.ktypeid,s.ptypeid,b.[SizeId],b.ColorId,isnull(SUM(b.qty),0) AS qty 
    FROM GoodsStocks s
    INNER JOIN GoodsStockdetail b ON b.orderid = s.orderid 
    GROUP BY s.ptypeid,s.ktypeid,b.[SizeId],b.ColorId
) s ON c.typeid =s.ptypeId AND e.typeid = s.ktypeId AND s.SizeId=h.sizeid AND s.ColorId=g.colorid
WHERE e.deleted= 0 AND e.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (e.TypeID,5)<> '00004' AND LEFT (e.TypeID,5)<> '00003'
{(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND e.rec = @WhsErpID ")}
{(string.IsNullOrWhiteSpace(erpName) ? string.Empty : " AND c.FullName LIKE @GoodsErpName ")}
{(string.IsNullOrWhiteSpace(erpCode) ? string.Empty : " AND c.UserCode LIKE @GoodsErpCode ")}
{(string.IsNullOrWhiteSpace(queryParams.MessageWhsID) ? string.Empty : " AND e.typeid = @MessageWhsID ")}
{(string.IsNullOrWhiteSpace(queryParams.MessageGoodsID) ? string.Empty : " AND c.typeid = @MessageGoodsID ")} ";
            // All six parameters are added whether or not their clauses were included above.
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            Db.AddParameter("@MessageGoodsID", queryParams.MessageGoodsID);
            Db.AddParameter("@MessageWhsID", queryParams.MessageWhsID);
            Db.AddParameter("@GoodsErpName", $"%{erpName}%");
            Db.AddParameter("@GoodsErpCode", $"%{erpCode}%");
            Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);

            DataTable dt = Db.ExecuteSQL(sqlCommandText);

            // partQty counts GoodsStocks rows joined to their details under the same warehouse
            // exclusions and WhsErpID filter, not rows of the grid above.
            var sqlRowCommandText = $@"SELECT COUNT(1)	from  GoodsStocks s
	inner join ptype as c on s.ptypeid=c.typeid
	inner join ptypecolor as g on c.typeid = g.ptypeid
	inner join ptypesize as h on c.typeid = h.ptypeid
	inner join stock as e on s.ktypeid = e.typeid and  e.deleted= 0 AND e.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (e.TypeID,5)<> '00004' AND LEFT (e.TypeID,5)<> '00003'
	LEFT join GoodsStockdetail as b on b.orderid = s.orderid and b.sizeid = h.sizeid and b.colorid =  g.colorid
	WHERE 1=1 {(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND e.rec = @WhsErpID ")};";
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);

            partQty = Convert.ToInt32(Db.ExecuteScalerSQL(sqlRowCommandText));

            return dt.DataTableToList<MErpStock>();
        }
        #endregion

        #region 根据单据Id同步ERP库存
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids, int btype)
        {
            Db.AddParameter("@vchcodes", string.Join(",", ids));
            Db.AddParameter("@vchType", btype);
            DataTable dt = Db.ExecuteProcedure("UP_UpdateStockByBill");
            // A null table yields an empty sequence. Otherwise qty fills both ErpQty and Qty, and
            // rows are mapped lazily on enumeration.
            return dt == null ? Enumerable.Empty<MStockSyncRequst>() : dt.AsEnumerable().Select(x => new MStockSyncRequst
            {
                ErpQty = Convert.ToDecimal(x["qty"]),
                GoodsErpID = Convert.ToString(x["PRec"]),
                WhsErpID = Convert.ToString(x["KRec"]),
                Qty = Convert.ToDecimal(x["qty"]),
                SKUErpID = Convert.ToString(x["sku"])
            });
        }
        #endregion

        /// <summary>
        /// Leading and trailing spaces and the opening AND let this text append directly to the
        /// stock join's ON clause in the base query.
        /// </summary>
        protected override string StockCondition()
        {
            return " AND e.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (e.TypeID,5)<> '00004' AND LEFT (e.TypeID,5)<> '00003' ";
        }


    }
}
