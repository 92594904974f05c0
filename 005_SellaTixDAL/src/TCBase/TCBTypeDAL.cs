/*
 * Lists leaf BType records (bsonnum = 0) that are neither stopped nor deleted, as BTypeID,
 * BTypeName and BTypeCode. An optional contains filter on name or user code is bound through the
 * inherited Db helper.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCBTypeDAL : DALParent, Interface.TCBase.ITCBTypeDAL
    {
        public virtual System.Data.DataTable GetBTypeList(TCBTypeModel model)
        {
            const string sql =
                @"SELECT BTypeID,bfullname AS BTypeName,busercode AS BTypeCode FROM BType WHERE IsStop = 0 AND Deleted = 0 AND bsonnum = 0 {0}";

            // If both search strings are set, the ExactSearchStr clause replaces the SearchStr
            // clause; either value is wrapped as %text% for a contains match.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where = @" AND ( bfullname like @SearchStr OR busercode like @SearchStr ) ";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where = @" AND ( bfullname like @ExactSearchStr OR busercode like @ExactSearchStr ) ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }
    }
}
