/*
 * Abstract family marked with PluginFamily; StructureMap picks one keyed variant supplying
 * GetList, Update and GetDbVersion.
 */
using System.Data;
using System.Collections.Generic;
using SellaTix.Model.Base.Operator;
using StructureMap;

namespace SellaTix.DAL.Base.Operator
{
    [PluginFamily]
    public abstract class OperatorSyncDAL : DALParent
    {
        public abstract DataTable GetList(OperatorDbQueryModel queryParams);
        public abstract int Update(List<string> erpIds, int upFlag);
        public abstract string GetDbVersion();
    }
}
