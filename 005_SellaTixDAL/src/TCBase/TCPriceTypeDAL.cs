/*
 * Returns the visible price types from xw_p_pricetype, optionally filtered by display name. It may
 * then append one fixed entry with PRTypeID "0000" and a name built into the code. That row is
 * added only when no search text is given or when the search text occurs within the fixed name, so
 * the extra entry obeys the same filter as the database rows.
 */
using System;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    /// <summary>
    /// 价区相关操作
    /// </summary>
    public class TCPriceTypeDAL : DALParent, Interface.TCBase.ITCPriceTypeDAL
    {
        /// <summary>
        /// 获取价区数据
        /// </summary>
        /// <returns></returns>
        public virtual System.Data.DataTable GetList(TCPriceTypeModel model)
        {
            const string sql = "select PRTypeID,PRDisName from xw_p_pricetype where isvisible = 1 {0}";

            // When both search strings are set, the ExactSearchStr clause replaces the SearchStr
            // clause.
            var where = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = " AND PRDisName like @SearchStr";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = " AND PRDisName like @ExactSearchStr ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            var dt = Db.ExecuteSQL(string.Format(sql, where));

            var eShopPriceName = "网店商品单价";

            // With both search strings empty, the fixed row is appended after the database rows.
            // With a search string that is not part of the fixed name, it is left out. This
            // IndexOf call is culture-sensitive.
            if ((string.IsNullOrWhiteSpace(model.ExactSearchStr) && string.IsNullOrWhiteSpace(model.SearchStr)) ||
                (!string.IsNullOrWhiteSpace(model.ExactSearchStr) && eShopPriceName.IndexOf(model.ExactSearchStr) >= 0) ||
                (!string.IsNullOrWhiteSpace(model.SearchStr) && eShopPriceName.IndexOf(model.SearchStr) >= 0))
            {
                var row = dt.NewRow();
                row["PRTypeID"] = "0000";
                row["PRDisName"] = eShopPriceName;
                dt.Rows.Add(row);
            }

            return dt;
        }
    }

}
