/*
 * Reads ERP stock levels for the goods, colors and sizes that appear on a given set of bills, and
 * serves as the base for the edition-specific stock-sync classes. GetErpGoodsStockImpl loads the
 * bill codes into a SQL table variable and joins them through the bill relation and bill detail
 * tables to the stock tables. It returns one row per SKU and warehouse. Each subclass supplies
 * StockCondition to narrow which warehouses qualify.
 */
using System.Collections.Generic;
using System.Linq;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using System.Data;
using SellaTix.Utils;

namespace SellaTix.DAL.Stocks.ValviLix
{
    public abstract class StockSyncAbstractDAL : StockSyncDAL
    {
        /// <summary>
        /// The returned text is spliced into the ON clause of the stock join in
        /// GetErpGoodsStockImpl, so it must be empty or start with AND.
        /// </summary>
        protected abstract string StockCondition();

        #region 获取ERP最新库存
        protected override IEnumerable<MStockSyncRequst> GetErpGoodsStockImpl(long[] vcCodes, int stockType)
        {

            // A stockType of 2 reads VirtualQty; any other value reads Qty.
            string qtyColumn = stockType == 2 ? "VirtualQty" : "Qty";

            // Each code becomes its own positional parameter, so {1001, 1002} yields @VcVode0 and
            // @VcVode1 and the value list (@VcVode0),(@VcVode1). ToArray forces the lazy Select,
            // which registers the parameters before the SQL runs. A null vcCodes throws here.
            string[] array = vcCodes.Select((x, i) =>
            {
                Db.AddParameter($"@VcVode{i}", x);
                return $"(@VcVode{i})";
            }).ToArray();

            // With no codes the INSERT would have an empty VALUES list, so empty input returns no
            // rows without querying.
            if (!array.Any())
            {
                return Enumerable.Empty<MStockSyncRequst>();
            }

            // Derived table T keeps only the warehouse, product, color and size combinations found
            // on the bills, and it uses KtypeId2 when KtypeId is empty. SKUErpID joins product
            // rec, color and size with hyphens, e.g. 12-3-5.
            string selectSql = $@"
DECLARE @VCCodes TABLE ( vscode bigint )
INSERT INTO @VCCodes ( vscode ) VALUES " + string.Join(",", array) + $@"
	SELECT
					c.typeid ,
				  h.sizeid,
				  g.colorid,
				  isnull(b.{qtyColumn},0) as ErpQty,
				  c.rec as GoodsErpID,
				  e.rec  as WhsErpID,
				  c.unit1 BaseUnitName,
				  cast(c.rec as varchar(50))+'-'+cast(g.colorid as varchar(50))+'-'+cast(h.sizeid as varchar(50)) as SKUErpID
FROM
	GoodsStocks s
	INNER JOIN ptype AS c ON s.ptypeid= c.typeid
	INNER JOIN ptypecolor AS g ON c.typeid = g.ptypeid
	INNER JOIN ptypesize AS h ON c.typeid = h.ptypeid
	INNER JOIN stock AS e ON s.ktypeid = e.typeid
{StockCondition()}
-- AND e.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (e.TypeID,5)<> '00004' AND LEFT (e.TypeID,5)<> '00003'
	AND e.deleted= 0
	INNER JOIN GoodsStockdetail AS b ON b.orderid = s.orderid 
	AND b.sizeid = h.sizeid 
	AND b.colorid = g.colorid
	INNER JOIN (
SELECT DISTINCT
CASE
	a.KtypeId 
	WHEN '' THEN
	a.KtypeId2 ELSE a.KtypeId 
	END AS 'KtypeId',
	b.PtypeId,
	c.ColorID,
	c.SizeID 
FROM
	@VCCodes v
	INNER JOIN dbo.Plu_EShopBillRelation r ON v.vscode = r.LCBillNo
	INNER JOIN dbo.DlyNdx AS a ON r.LCBillNo = a.Vchcode
	INNER JOIN dbo.DlyData AS b ON a.Vchcode = b.Vchcode
	INNER JOIN dbo.Ptype AS p ON b.PtypeId = p.TypeID
	INNER JOIN dbo.DlyDataDetail AS c ON b.DlyOrder = c.DlyOrder 
	) T ON T.KtypeId = e.typeid 
	AND T.PtypeId = c.typeid 
	AND T.ColorID = g.colorid 
	AND T.SizeID = h.sizeid";

            IEnumerable<MStockSyncRequst> queryRu = ConvertUtils.DataTableToList<MStockSyncRequst>(Db.ExecuteSQL(selectSql));

            // A null conversion result becomes an empty sequence.
            return queryRu ?? Enumerable.Empty<MStockSyncRequst>();
        }
        #endregion

        #region 否支持按仓库同步
        /// <summary>
        /// Neither edition overrides this, so both report false.
        /// </summary>
        public override bool GetWhsPtConfig()
        {
            return false;
        }
        #endregion
    }
}
