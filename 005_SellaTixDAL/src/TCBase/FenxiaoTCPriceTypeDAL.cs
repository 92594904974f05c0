/*
 * Builds the FenXiao price type list in memory from the display descriptions of the PriceType
 * enum, with no database query. Each description that passes the filters becomes one row of
 * PRTypeID and PRDisName, and a null description array yields an empty table.
 */
using System;
using System.Data;
using System.Linq;
using SellaTix.Model.TCBase;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;

    [Pluggable("FenXiao")]
    public class FenxiaoTCPriceTypeDAL : TCPriceTypeDAL
    {
        public override DataTable GetList(TCPriceTypeModel model)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("PRTypeID");
            dt.Columns.Add("PRDisName");
            EnumDescription[] all = EnumDescription.GetAllFields(typeof(PriceType));
            if (!string.IsNullOrEmpty(model.SearchStr))
            {
                // Filters use string.Contains, which is ordinal and case-sensitive, and they apply
                // one after the other, so with both terms set a text must contain both.
                all = all != null ? all.Where(a => a.EnumDisplayText.Contains(model.SearchStr ?? string.Empty)).ToArray() : null;
            }
            if (!string.IsNullOrEmpty(model.ExactSearchStr))
            {
                all = all != null ? all.Where(a => a.EnumDisplayText.Contains(model.ExactSearchStr ?? string.Empty)).ToArray() : null;
            }
            if (all != null)
            {
                foreach (var item in all)
                {
                    DataRow dr = dt.NewRow();
                    dr["PRTypeID"] = item.EnumValue;
                    dr["PRDisName"] = item.EnumDisplayText;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
    }
}
