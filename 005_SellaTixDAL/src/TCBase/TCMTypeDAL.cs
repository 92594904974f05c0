/*
 * Lists leaf, undeleted Mtype categories as ItemID, MTypeName and MTypeCode, leaving out the row
 * whose Typeid is '00000'. Each optional search string appends a contains filter on name or user
 * code, bound on the inherited Db helper.
 */
using Carpa.Web.Script;
using SellaTix.Model.Base;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCMTypeDAL : DALParent
    {
        /// <summary>
        /// 获取商品货品类别数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public System.Data.DataTable GetMTypeList(TCMTypeModel model)
        {
            const string sql =
                @"SELECT Typeid AS ItemID,FullName AS MTypeName,UserCode AS MTypeCode FROM Mtype WHERE sonnum = 0 and deleted = 0 AND Typeid<>'00000' {0}";

            // Clauses are appended with +=, so with SearchStr "a" and ExactSearchStr "b", a row
            // must have "a" in its name or code and also "b" in its name or code.
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                where += @" AND ( FullName like @SearchStr OR UserCode like @SearchStr ) ";
                Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                where += @" AND ( FullName like @ExactSearchStr OR UserCode like @ExactSearchStr ) ";
                Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }
    }
}
