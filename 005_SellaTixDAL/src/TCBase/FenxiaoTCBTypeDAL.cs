/*
 * Returns FenXiao BType rows: non-deleted leaf btype rows as BTypeName, BTypeCode and BTypeID,
 * ordered by UserCode. The list can be narrowed by a keyword matched as a substring of FullName or
 * UserCode.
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
    [Pluggable("FenXiao")]
    public class FenxiaoTCBTypeDAL : TCBTypeDAL
        , ITCBTypeDAL
    {

        public override DataTable GetBTypeList(TCBTypeModel model)
        {
            // {0} receives either an empty string or the keyword clause. The LEFT JOINs add no
            // columns to the result.
            string sql = @" 
                            SELECT  B.FullName AS BTypeName ,
                                    B.UserCode AS BTypeCode ,
                                    B.typeId AS BTypeID
                            FROM    btype B
                                    LEFT JOIN AreaType A ON A.typeId = B.AreaTypeID
                                    LEFT JOIN employee E ON E.typeId = B.etypeid
                                    LEFT JOIN btype c ON B.denominatedid = c.typeId
                            WHERE   B.Deleted = 0
                                    AND B.Sonnum = 0
                                    {0}
                            ORDER BY B.UserCode  ";

            #region 过滤条件

            string whereIn = string.Empty;
            string keyword = string.Empty;
            Db.AddParameter("@UserID", model.UserID);
            Db.AddParameter("@Parid", "00001");
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( B.FullName like '%'+@Keyword+'%' OR B.UserCode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // This check runs after SearchStr, so ExactSearchStr's text wins when both are set;
            // the clause itself is the same.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {

                whereIn = " AND ( B.FullName like '%'+@Keyword+'%' OR B.UserCode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;

            }
            #endregion
            // @Keyword is bound only when the clause that uses it was inserted, so whitespace-only
            // search text leaves the list unfiltered.
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);
            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }

    }
}
