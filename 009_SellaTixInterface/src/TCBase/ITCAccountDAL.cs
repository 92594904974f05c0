/*
 * Account list data access returning a DataTable for a TCAccountModel query.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.Interface.TCBase
{
    public interface ITCAccountDAL : IDataAccessDAL
    {
        DataTable GetAccountList(TCAccountModel model);
    }
}
