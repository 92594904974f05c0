/*
 * Returns LorveVia BType tree nodes using btype's btypeid, bfullname and BSonnum columns. It keeps
 * non-deleted rows with BSonnum above zero, aliased as ParID, BTypeID and BTypeName.
 */
using StructureMap;
using System.Data;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("LorveVia")]
    public class LorveViaBTypeSetAreaDAL : BTypeSetAreaBaseDAL
    {
        public override DataTable GetTreeData()
        {
            var sqlcmd = @" SELECT parid AS ParID, A.btypeid AS BTypeID, bfullname AS BTypeName FROM btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.Btypeid = B.BTypeID AND  B.type in (0,1) WHERE A.BSonnum >0 AND A.Deleted = 0 ";


            return Db.ExecuteSQL(sqlcmd)
                ;
        }
    }
}
