using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.ExpressPrint
{
    /// <summary>
    /// 获取云栈信息模型
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OfflinePrintCloudStackInfoGetEntity : DBModel
    {
        /// <summary>
        /// 电商平台ID
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 京东商家ID
        /// </summary>
        public string JDSellerCode { get; set; }

        /// <summary>
        /// 打印插件ID（即打印组件类型标识）
        /// </summary>
        public string PrintVendor { get; set; }
    }
}
