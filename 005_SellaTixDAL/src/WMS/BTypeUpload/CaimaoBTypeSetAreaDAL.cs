/*
 * Returns the CaiMao BType tree nodes: non-deleted btype rows that have children, as ParID,
 * BTypeID and BTypeName.
 */
using StructureMap;
using System.Data;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("CaiMao")]
    public class CaimaoBTypeSetAreaDAL : BTypeSetAreaBaseDAL
    {
        public override DataTable GetTreeData()
        {
            // The LEFT JOIN adds no columns, but a btype row repeats once for each matching area
            // row.
            var sqlcmd = @" SELECT ParID, A.typeid AS BTypeID, fullname AS BTypeName FROM btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1) WHERE A.Sonnum >0 AND A.Deleted = 0 ";


            return Db.ExecuteSQL(sqlcmd)
                ;
        }
    }
}
