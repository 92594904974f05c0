/*
 * Returns the visible price columns of T_JXC_PtypePriceColumn in ColumnOrder, with the display
 * name falling back to FieldName when ShowName is empty. It may also append one fixed row with ID
 * '0000' and the spci label.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    using System;
    /// <summary>
    /// 采猫E店通
    /// </summary>
    [Pluggable("CaiMao")]
    public class CaimaoTCPriceTypeDAL : TCPriceTypeDAL
    {
        public override DataTable GetList(TCPriceTypeModel model)
        {
            const string sqlFormat = @"	SELECT  [DataField] PRTypeID,CASE [ShowName] WHEN '' THEN [FieldName] ELSE [ShowName] END AS PRDisName  
	                        FROM T_JXC_PtypePriceColumn WHERE Visible=1 {0} ORDER BY ColumnOrder  ";

            string strWhere = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere = " AND (ShowName LIKE @SearchStr OR FieldName LIKE @SearchStr )";
            }
            // strWhere is replaced, not extended, so when both terms are set only ExactSearchStr
            // filters the query, though both parameters are still added.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere = " AND (ShowName LIKE @ExactSearchStr OR FieldName LIKE @ExactSearchStr ) ";
            }

            DataTable dt = Db.ExecuteSQL(string.Format(sqlFormat, strWhere));

            string spci = "网店商品单价";

            // The fixed row is added after the query, so it sits last. It is added when no search
            // is given, or when a given term is a substring of spci, whether or not any database
            // row matched.
            if (string.IsNullOrWhiteSpace(model.ExactSearchStr) && string.IsNullOrWhiteSpace(model.SearchStr) ||
                !string.IsNullOrWhiteSpace(model.ExactSearchStr) && spci.IndexOf(model.ExactSearchStr) >= 0
                || !string.IsNullOrWhiteSpace(model.SearchStr) && spci.IndexOf(model.SearchStr) >= 0)
            {
                DataRow dr = dt.NewRow();
                dr["PRTypeID"] = "0000";
                dr["PRDisName"] = spci;
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
