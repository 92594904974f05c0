/*
 * Reads ValviLixS price types of type S or R through the price range list. It appends a fixed
 * 'EShopPrice' row labelled by spci when the search allows it.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    using System;
    /// <summary>
    /// 服装鼎高
    /// </summary>
    [Pluggable("ValviLixS")]
    public class ValvilixSTCPriceTypeDAL : TCPriceTypeDAL
    {
        /// <summary>
        /// Price types for ValviLixS, limited to the price list returned for '00000' plus LSSJ1,
        /// with ZDSJ always excluded.
        /// </summary>
        public override DataTable GetList(TCPriceTypeModel model)
        {
            // The search clause fills {0} before the final AND, so it combines with every other
            // condition rather than with the IN list alone.
            const string sqlFormat = @"Select PriceTypeID AS PRTypeID,DisplayName AS PRDisName
                        from PriceType R
                        where R.Type in('S','R') and R.PriceTypeid <> 'ZDSJ' {0}
                        and R.pricetypeid in (select PriceTypeid from FZGetPowerRangePriceList('00000','S') union select 'LSSJ1') ";

            string strWhere = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere = " AND DisplayName like @SearchStr";
            }

            // ExactSearchStr replaces the SearchStr clause when both are set, while both
            // parameters are still added.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere = " AND DisplayName like @ExactSearchStr ";
            }
            DataTable dt = Db.ExecuteSQL(string.Format(sqlFormat, strWhere));

            string spci = "网店商品单价";
            // The fixed row is appended after the query results, whether or not any database row
            // matched, when no term is given or a given term is a substring of spci.
            if (string.IsNullOrWhiteSpace(model.ExactSearchStr) && string.IsNullOrWhiteSpace(model.SearchStr) ||
                !string.IsNullOrWhiteSpace(model.ExactSearchStr) && spci.IndexOf(model.ExactSearchStr) >= 0
                || !string.IsNullOrWhiteSpace(model.SearchStr) && spci.IndexOf(model.SearchStr) >= 0)
            {
                DataRow dr = dt.NewRow();
                dr["PRTypeID"] = "EShopPrice";
                dr["PRDisName"] = spci;
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
