/*
 * Lists leaf goods (sonnum = 0) that are not deleted and are not the '00000' row, ordered by
 * usercode then typeid, optionally filtered by name or code.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    [Pluggable("CaiMao")]
    public class CaimaoTCGoodsDAL : TCGoodsDAL
    {
        public override DataTable GetGoodsList(TCGoodsModel model)
        {
            string sql = @" SELECT ParId,typeid AS GoodsID,FullName AS GoodsName,UserCode AS GoodsCode,leveal,sonnum  FROM ptype WHERE sonnum =0 and typeid<>'00000' AND deleted=0 {0} order by usercode, typeid ";

            string strWhere = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere += " AND ( FullName like @SearchStr OR UserCode like @SearchStr ) ";
            }
            // When both search terms are set, both conditions are appended, so a row must contain
            // both texts in FullName or UserCode.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere += " AND ( FullName like @ExactSearchStr OR UserCode like @ExactSearchStr ) ";
            }
            return this.Db.ExecuteSQL(string.Format(sql, strWhere));
        }
    }
}
