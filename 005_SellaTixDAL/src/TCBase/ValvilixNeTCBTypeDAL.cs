/*
 * Returns ValviLixNet BType rows: non-deleted entries with soncount 0, leveal above 1, UserType 1,
 * 2 or 6 and brandcal not 1. A keyword in fullname or usercode can optionally filter the list.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using System.Data;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("ValviLixNet")]
    public class ValvilixNeTCBTypeDAL : TCBTypeDAL
        , ITCBTypeDAL
    {
        public override DataTable GetBTypeList(TCBTypeModel model)
        {
            // There is no ORDER BY, so row order is left to the server. A NULL brandcal fails the
            // <> 1 test and is excluded.
            string sql = @" SELECT TypeID AS BTypeID,fullname AS BTypeName,usercode AS BTypeCode FROM BType WHERE soncount = 0 and leveal > 1 and deleted = 0 and brandcal<>1 AND UserType IN (1,2,6) {0} "
;
            #region 过滤条件
            string whereIn = string.Empty;
            string keyword = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // ExactSearchStr overrides SearchStr when both are set.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                whereIn = " AND ( fullname like '%'+@Keyword+'%' OR usercode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;

            }
            #endregion
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);

            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }
    }
}
