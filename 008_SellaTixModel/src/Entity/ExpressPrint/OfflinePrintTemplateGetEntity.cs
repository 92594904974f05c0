using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.ExpressPrint
{
    /// <summary>
    /// 获取模板接口获取实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OfflinePrintTemplateGetEntity : DBModel
    {
        /// <summary>
        /// 物流公司ID
        /// </summary>
        public int LogistBTypeID { get; set; }

        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string LogistBTypeCode { get; set; }
    }
}
