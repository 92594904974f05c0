/*
 * Returns ValviLixNet BType tree nodes: non-deleted btype rows that have children, with UserType
 * 0, 1 or 2 and brandcal not 1, as ParID, BTypeID and BTypeName.
 */
using StructureMap;
using System.Data;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("ValviLixNet")]
    public class FZBTypeSetAreaDAL : BTypeSetAreaBaseDAL
    {
        public override DataTable GetTreeData()
        {
            var sqlcmd = @" SELECT ParID, A.typeid AS BTypeID, fullname AS BTypeName FROM btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1) WHERE A.Sonnum >0 AND A.Deleted = 0 AND UserType IN (0,1,2) and brandcal <> 1 ";


            return Db.ExecuteSQL(sqlcmd)
                ;
        }
    }
}
