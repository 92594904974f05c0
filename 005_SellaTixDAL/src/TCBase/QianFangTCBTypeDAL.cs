/*
 * Lists leaf customers (soncount = 0) that are neither deleted nor stopped for the QianFang back
 * end, returning Rec as BTypeID alongside TypeID, name and code.
 */
using System.Data;

using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;

    [Pluggable("QianFang")]
    public class QianFangTCBTypeDAL : TCBTypeDAL
    {
        public override DataTable GetBTypeList(TCBTypeModel model)
        {
            string sql = @"SELECT Rec AS BTypeID,TypeID,FullName AS BTypeName,UserCode AS BTypeCode FROM BType WHERE Deleted = 0 AND soncount = 0 AND StopSale=0 {0}";
 
            string strWhere = string.Empty;
 
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere = " AND ( FullName like @SearchStr OR UserCode like @SearchStr ) ";
            }
 
            // Assignment replaces the SearchStr condition, so ExactSearchStr alone filters when
            // both are set, though both parameters are still added.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere = " AND ( FullName like @ExactSearchStr OR UserCode like @ExactSearchStr ) ";
            }
 
            return this.Db.ExecuteSQL(string.Format(sql, strWhere));
        }
    }
}
