/*
 * Returns FenXiao BType tree nodes that have children and are not deleted, leaving out rows whose
 * parid is 'root'.
 */
using StructureMap;
using System.Data;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    [Pluggable("FenXiao")]
    public class FenXiaoBTypeSetAreaDAL : BTypeSetAreaBaseDAL
    {
        public override DataTable GetTreeData()
        {
            // A parid of '00000' is returned as ParID '0'; any other parid passes through
            // unchanged.
            var sqlcmd = @" SELECT (CASE A.parid WHEN '00000' THEN '0' ELSE A.parid END) AS ParID, A.typeid AS BTypeID, fullname AS BTypeName FROM btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1) WHERE A.Sonnum >0 AND A.Deleted = 0  AND A.parid<>'root'";


            return Db.ExecuteSQL(sqlcmd)
                ;
        }
    }
}
