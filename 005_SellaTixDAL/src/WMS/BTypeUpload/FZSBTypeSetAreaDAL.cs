using StructureMap;
using System.Data;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("ValviLixS")]
    public class FZSBTypeSetAreaDAL : BTypeSetAreaBaseDAL
    {
        public override DataTable GetTreeData()
        {
            // Same as the ValviLixNet tree but without the brandcal filter, so rows with brandcal
            // = 1 are included.
            var sqlcmd = @" SELECT ParID, A.typeid AS BTypeID, fullname AS BTypeName FROM btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1) WHERE A.Sonnum >0 AND A.Deleted = 0 AND UserType IN (0,1,2) ";


            return Db.ExecuteSQL(sqlcmd)
                ;
        }
    }
}
