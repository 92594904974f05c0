/*
 * Reads the area table PLU_Area_Sys, both for a selection tree and for display names. GetTreeData
 * returns either the top levels or one node's children through a helper the caller supplies.
 * GetName and GetParID run single-row lookups on the inherited Db, and GetAreaName chains them to
 * join an area's name with up to two ancestor names.
 */
using System;
using Carpa.Web.Script;
using SellaTix.Model.Base;
using SellaTix.Model.TCBase;

namespace SellaTix.DAL.TCBase
{
    public class TCAreaDAL : DALParent
    {
        /// <summary>
        /// 获取树的数据，用于省市区选择树
        /// </summary>
        /// <param name="qmodel"></param>
        /// <param name="getSon">如果为True，则获取下级节点数据</param>
        /// <returns></returns>
        public System.Data.DataTable GetTreeData(TreeNodeQueryModel qmodel, bool getSon, DbHelper db)
        {
            // Without getSon, levels 0 and 1 are returned whatever qmodel.Lvl says.
            var whereSql = " Lvl <= 1 ";

            if (getSon)
            {
                // Children are the rows whose ParID is the given node and whose level is one
                // deeper; for a node at Lvl 1 the query asks for Lvl 2.
                whereSql = " ParID=@TypeID AND LVL = @Lvl ";
                db.AddParameter("@Lvl", qmodel.Lvl + 1);
                db.AddParameter("@TypeID", qmodel.TypeID);
            }

            var haschildSql = " ,(CASE WHEN SonNum>0  THEN CAST(1 as bit)  else CAST(0 as bit) END) as Haschild ";

            // Haschild is forced false when the returned rows sit at the deepest level to show, so
            // no further expansion is offered. Examples: Lvl 1 with ShowLvl 2, or the top-level
            // load (Lvl 0) with ShowLvl 1.
            if ((qmodel.Lvl == 0 && qmodel.ShowLvl == 1) || qmodel.ShowLvl == qmodel.Lvl + 1)
            {
                haschildSql = " ,CAST(0 as bit) as Haschild ";
            }

            var sql = string.Format(
@" SELECT AreaID AS TypeID,AreaCode AS TypeCode,AreaName AS TypeName,
		                            AreaName+'['+AreaCode+']' AS TypeNameAndCode,ParID,[Path],
		                            SonNum AS Sonnum,Lvl, PostCode,		                            
		                            1 AS LimitTag {0}
		                    FROM PLU_Area_Sys A
		                    WHERE {1} Order By  AreaCode ",
                    haschildSql, whereSql);

            return db.ExecuteSQL(sql);
        }

        public string GetAreaName(int areaID)
        {
            var areaName = GetName(areaID);

            var parID = areaID;

            // Prepends at most two ancestor names and stops early once the parent ID is 1.
            // Example: 50 under 20 under 3 under 1 gives name(3)-name(20)-name(50).
            for (int i = 1; i <= 2; i++)
            {
                parID = GetParID(parID);
                if (parID == 1)
                {
                    break;
                }
                areaName = GetName(parID) + "-" + areaName;
            }

            return areaName;
        }

        /// <summary>
        /// Yields an empty string when no row matches the ID.
        /// </summary>
        private string GetName(int areaID)
        {
            var sql = "SELECT AreaName FROM PLU_Area_Sys WHERE AreaID = @AreaID";
            Db.AddParameter("@AreaID", areaID);
            var hs = Db.SelectFirstRow(sql);
            if (hs == null)
            {
                hs = new HashObject();
            }
            return hs.GetValue<string>("AreaName", string.Empty);
        }

        /// <summary>
        /// 1 is the fallback when no row is found, which also ends GetAreaName's loop.
        /// </summary>
        public int GetParID(int areaID)
        {
            var sql = "SELECT ParID FROM PLU_Area_Sys WHERE AreaID = @AreaID";
            Db.AddParameter("@AreaID", areaID);
            var hs = Db.SelectFirstRow(sql);
            if (hs == null)
            {
                hs = new HashObject();
            }
            return hs.GetValue<int>("ParID", 1);
        }
    }
}
