/*
 * Lists ValviLixS goods that are leaves, not deleted and not stopped. The real query runs through
 * sp_executesql, so a reference to QQD_YF is compiled only in the branch where the column can
 * exist.
 */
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
            // When ptype lacks QQD_YF and @SearchFW is 1, the batch returns an empty result with
            // the same three column names instead of failing. strWhere is placed inside the N'...'
            // literal, so its fragments must not contain single quotes.
            string sql = @"
                    IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE OBJECT_ID=OBJECT_ID(N'ptype') AND name='QQD_YF')  AND @SearchFW = 1
                    BEGIN
                        SELECT typeid AS GoodsID,fullname AS GoodsName,usercode AS GoodsCode From ptype WHERE 1=0
                    END
                    ELSE
                    BEGIN
                        EXEC sp_executesql N'SELECT typeid AS GoodsID,fullname AS GoodsName,usercode AS GoodsCode From ptype WHERE sonnum = 0 and deleted = 0 And Stop = 0 {0}' {1}
                    END
                    ";
            string strWhere = string.Empty;
            string paramDecl = string.Empty;
            string paramArgs = string.Empty;

            if (model.SearchFW == true)
            {
                strWhere += " and QQD_YF = 1 ";
            }

            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                this.Db.AddParameter("@SearchStr", "%" + model.SearchStr + "%");
                strWhere += " AND ( fullname like @SearchStr OR usercode like @SearchStr ) ";
                paramDecl += ",@SearchStr nvarchar(max)";
                paramArgs += ",@SearchStr";
            }

            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                this.Db.AddParameter("@ExactSearchStr", "%" + model.ExactSearchStr + "%");
                strWhere += " AND ( fullname like @ExactSearchStr OR usercode like @ExactSearchStr ) ";
                paramDecl += ",@ExactSearchStr nvarchar(max)";
                paramArgs += ",@ExactSearchStr";
            }
            this.Db.AddParameter("@SearchFW", model.SearchFW);
            // Substring(1) drops the leading comma of the declaration list, while paramArgs keeps
            // its own. With only SearchStr set this yields , N'@SearchStr
            // nvarchar(max)',@SearchStr; with no terms, sp_executesql gets the statement alone.
            string execTail = paramDecl.Length == 0 ? string.Empty : string.Format(", N'{0}'{1}", paramDecl.Substring(1), paramArgs);
            return this.Db.ExecuteSQL(string.Format(sql, strWhere, execTail));
        }
    }
}
