/*
 * Returns ValviLixS BType rows: non-deleted leaf rows (SonNum 0) with UserType 1 or 2, as BTypeID,
 * BTypeName and BTypeCode. A keyword in fullname or usercode can optionally filter the list.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using StructureMap;
using System.Data;

namespace SellaTix.DAL.TCBase
{
    [Pluggable("ValviLixS")]
    public class ValvilixSTCBTypeDAL : TCBTypeDAL
        , ITCBTypeDAL
    {
        public override DataTable GetBTypeList(TCBTypeModel model)
        {
            // No ORDER BY is given, so the order of rows is left to the server.
            string sql = @" SELECT TypeID AS BTypeID,fullname AS BTypeName,usercode AS BTypeCode FROM BType WHERE SonNum = 0 and DELETED = 0 AND UserType IN (1,2) {0} "
;
            #region 过滤条件
            string whereIn = string.Empty;
            string keyword = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // ExactSearchStr is checked last, so it wins when both are set.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {

                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;
            }
            #endregion
            // @Keyword is bound only when the clause references it.
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);

            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }
    }
}
