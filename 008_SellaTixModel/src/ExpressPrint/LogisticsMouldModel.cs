using System;
using Newtonsoft.Json;
using SellaTix.Model.Express.Third.ShowApi.Response;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// The attribute sits above the doc comment but still applies to the class.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 快递模板Model
    /// </summary>
    public class LogisticsMouldModel : DBModel
    {
        /// <summary>
        /// 模板ID
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// 模板名字
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 模板类型
        /// </summary>
        public int TypeID { get; set; }

        /// <summary>
        /// 是否系统
        /// </summary>
        public int IsSys { get; set; }

        /// <summary>
        /// 是否默认模板
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// 物流类型
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 云模板ID
        /// </summary>
        public long CNTemplateID { get; set; }

        /// <summary>
        /// 云模板类型
        /// </summary>
        public int CNTemplateType { get; set; }

        /// <summary>
        /// 默认打印机
        /// </summary>
        public string DefaultPrinter { get; set; }

        /// <summary>
        /// 物流服务：定时
        /// </summary>
        public string TimerDelivery { get; set; }

        /// <summary>
        /// 物流服务：付费方式
        /// </summary>
        public string PaymentType { get; set; }

        /// <summary>
        /// 物流服务：寄件人
        /// </summary>
        public bool CNBuyerAsSender { get; set; }

        /// <summary>
        /// 物流服务：月结卡
        /// </summary>
        public string SFCustomPayID
        {
            // Returns an empty string by default rather than null.
            get
            {
                return sfCustomPayID;
            }
            // Stores whatever is passed, including null, so the empty default only holds until a
            // null is set.
            set
            {
                sfCustomPayID = value;
            }
        }
        /// <summary>
        /// Starts empty so that an unset monthly card number reads as "".
        /// </summary>
        private string sfCustomPayID = string.Empty;

        /// <summary>
        /// 物流服务：物流类型
        /// </summary>
        public int SFExpressType { get; set; }

        /// <summary>
        /// 商家编码
        /// </summary>
        public string CustomNO { get; set; }

        /// <summary>
        /// 校验码
        /// </summary>
        public string CheckPassword { get; set; }

        /// <summary>
        /// 保价额度
        /// </summary>
        public string INSUREValue { get; set; }

        /// <summary>
        /// 保价
        /// </summary>
        public int? IsInSureValue { get; set; }

        /// <summary>
        /// 物品类型
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 是否显示物流公司标志
        /// </summary>
        public int IsShowLogo { get; set; }

        /// <summary>
        /// 764快递物流产品编码
        /// </summary>
        public int PTSelected { get; set; }

        /// <summary>
        /// SAAS账号
        /// </summary>
        public string JDSellerCode { get; set; }

        /// <summary>
        /// 揽件网点
        /// </summary>
        public string BranchCode { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool OnlyForSelectEShop { get; set; }
        /// <summary>
        /// 物流快递公司code
        /// </summary>
        public string BTypeCode { get; set; }

        #region 后台
        /// <summary>
        /// 京东云打印商家编码
        /// </summary>
        public string JDSendWhsCode { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string District { get; set; }
        /// <summary>
        /// 镇
        /// </summary>
        public string Town { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string Detail { get; set; }
        #endregion
    }

    /// <summary>
    /// 快递模板
    /// </summary>
    [Serializable]
    public class LogisticsTemplate : LogisticsMouldModel
    {

        /// <summary>
        /// 模板显示名称
        /// </summary>
        public string TemplateDisplayName { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>

        public bool IsEnable { get; set; }

        /// <summary>
        /// 代收款
        /// </summary>
        public string CODValue { get; set; }
    }

    /// <summary>
    /// 京东快递
    /// </summary>
    [Serializable]
    public class MouldCategory
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 物流编码
        /// </summary>
        public string SuppotBTypeCode { get; set; }
    }
}
