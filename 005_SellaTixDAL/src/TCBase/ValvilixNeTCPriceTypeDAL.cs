/*
 * Reads ValviLixNet price types from PriceType and may append a fixed 'WDJG' row labelled by
 * eShopPriceName as one more choice.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    using System;
    [Pluggable("ValviLixNet")]
    public class ValvilixNeTCPriceTypeDAL : TCPriceTypeDAL
    {
        /// <summary>
        /// Price types for ValviLixNet, restricted to Type R or S.
        /// </summary>
        public override DataTable GetList(TCPriceTypeModel model)
        {
            string sql = @"select pt.pricetypeid AS PRTypeID,pt.DisplayName As PRDisName from PriceType pt where pt.[Type] in ('R','S') {0} ";

            string strWhere = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere = " AND DisplayName like @SearchStr";
            }

            // Assignment replaces the SearchStr clause, so only ExactSearchStr filters the SQL
            // when both are given; both parameters are still sent.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere = " AND DisplayName like @ExactSearchStr ";
            }
            DataTable dt = this.Db.ExecuteSQL(string.Format(sql, strWhere));

            string eShopPriceName = @"网店商品单价";
            // The fixed row goes last. It is added when neither term is set or when either term is
            // a substring of eShopPriceName. It is not checked against the SQL filter, so it can
            // appear even when no database row matches.
            if (((string.IsNullOrWhiteSpace(model.ExactSearchStr) && string.IsNullOrWhiteSpace(model.SearchStr)) || (!string.IsNullOrWhiteSpace(model.ExactSearchStr) && eShopPriceName.IndexOf(model.ExactSearchStr) >= 0) || (!string.IsNullOrWhiteSpace(model.SearchStr) && eShopPriceName.IndexOf(model.SearchStr) >= 0)))
            {
                DataRow dr = dt.NewRow();
                dr["PRTypeID"] = "WDJG";
                dr["PRDisName"] = eShopPriceName;
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
