/*
 * Reuses CMAccountSyncDAL unchanged under the StructureMap key "CaiMaoNet".
 */
using StructureMap;

namespace SellaTix.DAL.Base.Account
{
    [Pluggable("CaiMaoNet")]
    public class CMNetAccountSyncDAL : CMAccountSyncDAL
    {

    }
}
