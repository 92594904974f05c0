/*
 * Customer list data access returning a DataTable for a TCBTypeModel query.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.Interface.TCBase
{
    public interface ITCBTypeDAL : IDataAccessDAL
    {
        DataTable GetBTypeList(TCBTypeModel model);
    }
}
