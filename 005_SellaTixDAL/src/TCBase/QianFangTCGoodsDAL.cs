/*
 * Lists QianFang goods that are not stopped and whose Flags value gives 1 from dbo.GetBitValue at
 * bit 25, returning ID, name and code.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    using System;

    [Pluggable("QianFang")]
    public class QianFangTCGoodsDAL : TCGoodsDAL
    {

        public override DataTable GetGoodsList(TCGoodsModel model)
        {
            string sql = @" SELECT typeid AS GoodsID,fullname AS GoodsName,usercode AS GoodsCode FROM ptype WHERE dbo.GetBitValue(Flags,25) =1 AND StopSale=0 {0}";

            string strWhere = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere += " AND ( fullname like @SearchStr OR usercode like @SearchStr ) ";
            }
            // Both search conditions are appended, so with both terms set a row must match each
            // one in fullname or usercode.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere += " AND ( fullname like @ExactSearchStr OR usercode like @ExactSearchStr ) ";
            }

            return this.Db.ExecuteSQL(string.Format(sql, strWhere));
        }
    }
}
