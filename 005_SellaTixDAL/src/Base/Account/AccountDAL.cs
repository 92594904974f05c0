/*
 * Abstract StructureMap plugin family for account data access: each registered subclass supplies
 * its own SQL for listing accounts, fetching them by id and setting their upload flag.
 */
using SellaTix.Model.Base.Account;
using SellaTix.Model.Entity.Account;
using StructureMap;
using System.Collections.Generic;
using System.Data;

namespace SellaTix.DAL.Base.Account
{
    [PluginFamily]
    public abstract class AccountDAL : DALParent
    {

        public abstract DataTable GetAccountData<T>(List<T> objList, bool isErpMsg);
        public abstract void UpdateAccountData(List<AccountInfo> list, int v);
        public abstract DataTable GetAccountList(AccountSyncModel model);
    }
}
