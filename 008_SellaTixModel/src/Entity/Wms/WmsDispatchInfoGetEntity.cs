using Carpa.Web.Ajax;
using System;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 查询运输信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsDispatchInfoGetEntity : DBModel
    {
        /// <summary>
        /// WMS单号
        /// </summary>
        public string WmsOfflineOrderCode { get; set; }
    }
}
