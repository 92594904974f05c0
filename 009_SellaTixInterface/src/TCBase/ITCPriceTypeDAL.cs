/*
 * Price type list data access returning a DataTable for a TCPriceTypeModel query.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.Interface.TCBase
{
    public interface ITCPriceTypeDAL : IDataAccessDAL
    {
        DataTable GetList(TCPriceTypeModel model);
    }
}
