/*
 * Net-edition stock access for the ValviLix ERP. It lists leaf warehouses, lists stock per SKU and
 * warehouse with optional filters, and reads stock affected by specific bills through a stored
 * procedure. QueryErpStock assembles its SQL from whichever filters are set and returns a separate
 * row count through partQty. QueryErpStockByBill maps the procedure's rows to sync requests. The
 * base class's bill-based query runs here with no extra warehouse condition.
 */
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using StructureMap;
using SellaTix.Model.Entity.Goods;

namespace SellaTix.DAL.Stocks.ValviLix
{
    /// <summary>
    /// Resolved by StructureMap under the name "ValviLixNet"; callers pick the Net edition of the
    /// database by this key.
    /// </summary>
    [PluggableAttribute("ValviLixNet")]
    public class StockSyncValviLixNetDAL : StockSyncAbstractDAL
    {
        #region 获取仓库列表
        /// <summary>
        /// Returns non-deleted warehouses with no children (SonCount = 0), with Mult fixed at 0.
        /// The model argument is not used.
        /// </summary>
        public override DataTable GetWhsList(WhsSyncModel model)
        {
            string strSql= $@"SELECT 0 Mult ,Rec AS WhsID,Fullname AS WhsName,UserCode, UpFlag FROM dbo.Stock k WHERE SonCount = 0 AND deleted = 0 ";

            DataTable dt = Db.ExecuteSQL(strSql);

            return dt;
        }
        #endregion

        #region  获取库存列表
        public override IEnumerable<MErpStock> QueryErpStock(StockSyncQueryModel queryParams, out int partQty)
        {
            // A StockType of 2 reads VirtualQty; any other value reads Qty.
            string qtyColumn = queryParams.StockType == 2 ? "VirtualQty" : "Qty";

            // Surrounding % signs are trimmed so the pattern is wrapped exactly once below: "%abc"
            // and "abc%" both become "%abc%".
            string erpName = queryParams?.GoodsErpName?.Trim('%');

            string erpCode = queryParams?.GoodsErpCode?.Trim('%');

            // Each optional clause is added only when its value is non-blank, but all six
            // parameters are added regardless. When LastTimestamp is above 0, only orders whose
            // product and warehouse pair has some GoodsStocks row with a higher Version are kept.
            // The LEFT join keeps SKUs without detail rows and reports ErpQty as 0.
            string sqlCommandText = $@"
SELECT e.typeid,
				  c.typeid ,
				  h.sizeid,
				  g.colorid,
				  isnull(b.{qtyColumn},0) as ErpQty,
				  c.rec as GoodsErpID,
				  e.rec  as WhsErpID,
				  c.unit1 BaseUnitName,
				  cast(c.rec as varchar(50))+'-'+cast(g.colorid as varchar(50))+'-'+cast(h.sizeid as varchar(50)) as SKUErpID
				from  GoodsStocks s
				  inner join ptype as c on s.ptypeid=c.typeid
				  inner join ptypecolor as g on c.typeid = g.ptypeid
				  inner join ptypesize as h on c.typeid = h.ptypeid
				  inner join stock as e on s.ktypeid = e.typeid and e.deleted= 0 
-- AND e.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (e.TypeID,5)<> '00004' AND LEFT (e.TypeID,5)<> '00003'
{(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND e.rec = @WhsErpID ")}
{(string.IsNullOrWhiteSpace(queryParams.MessageWhsID) ? string.Empty : " AND e.rec = @MessageWhsID ")}
				  LEFT join GoodsStockdetail as b on b.orderid = s.orderid and b.sizeid = h.sizeid and b.colorid =  g.colorid					
					WHERE 1=1 
{(queryParams.LastTimestamp.HasValue && queryParams.LastTimestamp.Value > 0 ? $" AND s.OrderId IN (SELECT DISTINCT s1.OrderId FROM [dbo].[GoodsStocks] s1 INNER JOIN [dbo].[GoodsStocks] s2 ON s1.ptypeid = s2.ptypeid AND s1.ktypeid = s2.ktypeid AND s2.Version >@LastTimestamp) " : string.Empty)}
{(string.IsNullOrWhiteSpace(erpName) ? string.Empty : " AND c.FullName LIKE @GoodsErpName ")}
{(string.IsNullOrWhiteSpace(erpCode) ? string.Empty : " AND c.UserCode LIKE @GoodsErpCode ")}
{(string.IsNullOrWhiteSpace(queryParams.MessageGoodsID) ? string.Empty : " AND c.rec = @MessageGoodsID ")}
					order by c.rec ";
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);
            Db.AddParameter("@MessageGoodsID", queryParams.MessageGoodsID);
            Db.AddParameter("@MessageWhsID", queryParams.MessageWhsID);
            Db.AddParameter("@GoodsErpName", $"%{erpName}%");
            Db.AddParameter("@GoodsErpCode", $"%{erpCode}%");
            Db.AddParameter("@LastTimestamp", queryParams.LastTimestamp);


            DataTable dt = Db.ExecuteSQL(sqlCommandText);

            // partQty comes from this separate count, which applies the WhsErpID filter alone.
            var sqlRowCommandText = $@"SELECT COUNT(1)	from  GoodsStocks s
	inner join ptype as c on s.ptypeid=c.typeid
	inner join ptypecolor as g on c.typeid = g.ptypeid
	inner join ptypesize as h on c.typeid = h.ptypeid
	inner join stock as e on s.ktypeid = e.typeid and  e.deleted= 0 
-- AND e.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (e.TypeID,5)<> '00004' AND LEFT (e.TypeID,5)<> '00003'
	LEFT join GoodsStockdetail as b on b.orderid = s.orderid and b.sizeid = h.sizeid and b.colorid =  g.colorid
	WHERE 1=1 {(string.IsNullOrWhiteSpace(queryParams.WhsErpID) ? string.Empty : " AND e.rec = @WhsErpID ")};";
            Db.AddParameter("@WhsErpID", queryParams.WhsErpID);

            // The scalar result is converted to int for partQty.
            partQty = Convert.ToInt32(Db.ExecuteScalerSQL(sqlRowCommandText));

            return dt.DataTableToList<MErpStock>();
        }
        #endregion

        #region 根据单据id同步ERP库存
        public override IEnumerable<MStockSyncRequst> QueryErpStockByBill(IEnumerable<string> ids,int btype)
        {
            Db.AddParameter("@vchcodes",string.Join(",",ids));
            Db.AddParameter("@vchType", btype);
            DataTable dt = Db.ExecuteProcedure("UP_UpdateStockByBill");
            // A null table yields an empty sequence. Rows are mapped lazily on enumeration. The
            // procedure's qty fills both ErpQty and Qty, and SKUErpID is taken directly from its
            // sku column.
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
        /// An empty condition leaves the base query's stock join filtered only by deleted = 0.
        /// </summary>
        protected override string StockCondition()
        {
            return string.Empty;
        }
    }
}
