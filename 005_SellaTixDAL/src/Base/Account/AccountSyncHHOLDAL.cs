/*
 * Reuses AccountSyncDAL unchanged, registered under the StructureMap key "HHOnline".
 */
using SellaTix.Model.Base.Account;
using StructureMap;

namespace SellaTix.DAL.Base.Account
{
    [Pluggable("HHOnline")]
    public class AccountSyncHHOLDAL: AccountSyncDAL
    {

    }
}
