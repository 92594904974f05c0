/*
 * Abstract StructureMap plugin family base declaring one data-access method that returns
 * organization-plus-area tree rows as a DataTable.
 */
using StructureMap;
using System.Data;

namespace SellaTix.DAL.Wms.BTypeUpload
{
    [PluginFamily]
    public abstract class BTypeSetAreaBaseDAL : DALParent
    {
        /// <summary>
        /// 获取组织机构+区域列表
        /// </summary>
        /// <returns></returns>
        public abstract DataTable GetTreeData();

    }
}
