/*
 * Returns QianFang BType tree nodes: non-deleted btype rows that have children. Here BTypeID is
 * taken from Rec, which is also the column joined to Plu_BTypeAreaInfo.
 */
using StructureMap;
using System.Data;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("QianFang")]
    public class QianFangBTypeSetAreaDAL : BTypeSetAreaBaseDAL
    {
        public override DataTable GetTreeData()
        {
            var sqlcmd = @" SELECT ParID, A.Rec  AS BTypeID, fullname AS BTypeName FROM btype
A LEFT JOIN Plu_BTypeAreaInfo B ON A.Rec = B.BTypeID AND  B.type in (0,1) WHERE A.Sonnum >0 AND A.Deleted = 0 ";


            return Db.ExecuteSQL(sqlcmd)
                ;
        }
    }
}
