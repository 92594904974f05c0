/*
 * Lists ValviLixNet goods that are leaves, not deleted and not stopped, split by typeflag
 * according to SearchFW and optionally filtered by name or code.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    /// <summary>
    /// 服装鼎高V4
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class ValvilixNeTCGoodsDAL : TCGoodsDAL
    {
        /// <summary>
        /// Goods list for ValviLixNet. Stopped items are excluded.
        /// </summary>
        public override DataTable GetGoodsList(TCGoodsModel model)
        {
            string sql = @"                    
                        SELECT typeid AS GoodsID,fullname AS GoodsName,usercode AS GoodsCode From ptype WHERE sonnum = 0 and deleted = 0 And Stop = 0 {0}
                    ";
            string strWhere = string.Empty;

            // Exactly one typeflag condition is always added: 2 when SearchFW is true, otherwise
            // 0, so rows with any other typeflag value never appear.
            if (model.SearchFW == true)
            {
                strWhere += " and typeflag =2 ";
            }
            else
            {
                strWhere += " and typeflag =0 ";
            }

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere += " AND ( fullname like @SearchStr OR usercode like @SearchStr ) ";
            }

            // Both search conditions are appended, so with both terms set a row must match each
            // one.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere += " AND ( fullname like @ExactSearchStr OR usercode like @ExactSearchStr ) ";
            }
            this.Db.AddParameter("@SearchFW", model.SearchFW);
            return this.Db.ExecuteSQL(string.Format(sql, strWhere));
        }
    }
}
