using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;
    /// <summary>
    /// 服装鼎高
    /// </summary>
    [Pluggable("ValviLixS")]
    public class ValvilixSTCGoodsDAL : TCGoodsDAL
    {
        /// <summary>
        /// Goods list for ValviLixS. Service items are flagged by the QQD_YF column, which may be
        /// absent from ptype.
        /// </summary>
        public override DataTable GetGoodsList(TCGoodsModel model)
        {
            string sql = @"
                    IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE OBJECT_ID=OBJECT_ID(N'ptype') AND name='QQD_YF')  AND @SearchFW = 1
                    BEGIN
                        SELECT typeid AS GoodsID,fullname AS GoodsName,usercode AS GoodsCode From ptype WHERE 1=0
                    END
                    ELSE
                    BEGIN
                        SELECT typeid AS GoodsID,fullname AS GoodsName,usercode AS GoodsCode From ptype WHERE sonnum = 0 and deleted = 0 And Stop = 0 {0}
                    END
                    ";
            string strWhere = string.Empty;

            if (model.SearchFW == true)
            {
                // This text lands inside the ELSE branch only. @SearchFW, added below, is what
                // drives the IF.
                strWhere += " and QQD_YF = 1 ";
            }

            // Search filters are appended, so both must match when both are given.
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere += " AND ( fullname like @SearchStr OR usercode like @SearchStr ) ";
            }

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
