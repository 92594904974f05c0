/*
 * MType list data access returning a DataTable for a TCMTypeModel query.
 */
using System.Data;
using SellaTix.Model.TCBase;

namespace SellaTix.Interface.TCBase
{
    public interface ITCMTypeDAL : IDataAccessDAL
    {
        DataTable GetMTypeList(TCMTypeModel model);
    }
}
