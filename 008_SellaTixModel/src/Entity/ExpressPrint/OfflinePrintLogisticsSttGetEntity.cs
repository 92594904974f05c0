using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.ExpressPrint
{
    /// <summary>
    /// 获取物流公司的app_Key等的接口获取实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OfflinePrintLogisticsSttGetEntity
    {
        /// <summary>
        /// 物流编码
        /// </summary>
        public int LogistBTypeID { get; set; }
    }
}
