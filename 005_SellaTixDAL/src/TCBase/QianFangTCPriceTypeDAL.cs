/*
 * Returns the user-visible price captions from conQfToXwCustom, deriving each PRTypeID by dropping
 * the first character of DatabaseName. It may also append a fixed row with ID 'EShopPrice'
 * labelled by spci.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    using System;

    [Pluggable("QianFang")]
    public class QianFangTCPriceTypeDAL : TCPriceTypeDAL
    {
        public override DataTable GetList(TCPriceTypeModel model)
        {
            // SUBSTRING from position 2 for Len-1 characters keeps everything after the first
            // character, so a DatabaseName of 'Xabc' yields 'abc'.
            const string sqlFormat = @"SELECT SUBSTRING(DatabaseName,2,Len(DatabaseName)-1) AS PRTypeID,R.DisplayCaption AS PRDisName FROM conQfToXwCustom R WHERE  UserVisible=1 {0} ";

            string strWhere = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere = " AND DisplayCaption like @SearchStr";
            }

            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere = " AND DisplayCaption like @ExactSearchStr ";
            }
            DataTable dt = Db.ExecuteSQL(string.Format(sqlFormat, strWhere));

            string spci = "网店商品单价";
            // The fixed row is appended last when no search term is given or when a given term
            // occurs in spci. Because strWhere is replaced, the SQL filters by ExactSearchStr
            // alone when both are set.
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
