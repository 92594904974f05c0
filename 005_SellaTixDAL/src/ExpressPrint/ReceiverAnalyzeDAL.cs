/*
 * Loads one level of the area tree from Plu_Area_Sys for a tree picker. It flags which nodes can
 * expand and, in multi-select mode, which are checked. The query runs on the DbHelper passed in,
 * not on the inherited Db.
 */
using Carpa.Web.Script;
using SellaTix.Model.TCBase;
using System.Data;

namespace SellaTix.DAL.ExpressPrint
{
    /// <summary>
    ///     收件人编码解析模块
    /// </summary>
    public class ReceiverAnalyzeDAL : DALParent
    {
        /// <summary>
        ///     获取下一级区域子树
        /// </summary>
        /// <param name="qmodel"></param>
        /// <param name="getSon"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public DataTable GetAreaData(TreeNodeQueryModel qmodel, bool getSon, DbHelper db)
        {
            // Without getSon, the top of the tree is returned: every area at level 0 or 1.
            var strWhere = " Lvl <= 1 ";
            if (getSon)
            {
                // With getSon, only the children of qmodel.TypeID one level down are returned; for
                // example, Lvl 2 asks for Lvl 3 rows.
                strWhere = " ParID=@TypeID AND LVL = @Lvl ";
                db.AddParameter("@Lvl", qmodel.Lvl + 1);
                db.AddParameter("@TypeID", qmodel.TypeID);
            }
            var strCds = " ,(CASE WHEN SonNum>0  THEN CAST(1 as bit)  else CAST(0 as bit) END) as Haschild ";
            // Expansion stops at ShowLvl. For example, with Lvl 1 and ShowLvl 2 the returned
            // children are leaves, and so is every row of the first load when ShowLvl is 1.
            if ((qmodel.Lvl == 0 && qmodel.ShowLvl == 1) || qmodel.ShowLvl == qmodel.Lvl + 1)
            {
                strCds = " ,CAST(0 as bit) as Haschild ";
            }
            if (qmodel.MulSelect && qmodel.SelectList != null && qmodel.SelectList.Count > 0)
            {
                var ids = string.Empty;
                var index = 0;
                foreach (IHashObject s in qmodel.SelectList)
                {
                    // Each selected AreaID gets its own parameter (@SelAreaID0, @SelAreaID1 and so
                    // on), and only those names go into the IN list.
                    var paramName = "@SelAreaID" + index++;
                    db.AddParameter(paramName, s.GetValue("AreaID", 0));
                    ids += (ids == string.Empty ? string.Empty : ",") + paramName;
                }
                // checkState is 1 when the area itself is selected, and 2 when some selected
                // area's Path begins with this area's Path. It is 0 otherwise.
                strCds += string.Format(
                    @" ,ISNULL(CASE  (SELECT 1 FROM Plu_Area_Sys b WHERE A.AreaID = b.AreaID and b.AreaID IN ({0})) WHEN 1 THEN 1 ELSE
		(CASE (SELECT COUNT(1) FROM Plu_Area_Sys WHERE AreaID IN ({0}) AND Path like A.Path + '%') WHEN 0 THEN 0 ELSE 2 END ) END
		    ,0) AS checkState  ",
                    ids);
            }
            var sql = string.Format(@" SELECT AreaID AS TypeID,AreaCode AS TypeCode,AreaName AS TypeName,
		                            AreaName+'['+AreaCode+']' AS TypeNameAndCode,ParID,[Path],
		                            SonNum AS Sonnum,Lvl, PostCode,
		                            1 AS LimitTag {0}
		                    FROM Plu_Area_Sys A
		                    WHERE {1} Order By  AreaCode ",
                strCds, strWhere);
            var data = db.ExecuteSQL(sql);
            return data;
        }
    }
}
