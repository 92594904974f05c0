/*
 * Defines the base response that other types here extend, with a status code and message mapped to
 * "code" and "message" XML elements, plus a bind response that adds the licensed app info.
 * AppInfoModel maps each setting to a lowercase XML element with an explicit type: app key and
 * secret, product type, and permission flags.
 */
using System;
using System.Xml.Serialization;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.CompanyBind
{
    /// <summary>
    /// 公司绑定
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CompanyBindResponse : ApiResponse
    {
        /// <summary>
        /// 软件授权
        /// </summary>
        public AppInfoModel AppInfo { get; set; }
    }


    /// <summary>
    /// 接口返回
    /// </summary>
    [Serializable]
    [XmlRoot("response")]
    [EntityClassAttribute(LowerCaseKey = true)]
    public abstract class ApiResponse
    {
        /// <summary>
        /// Starts at -1, so a response whose code is never filled reads -1 rather than 0.
        /// </summary>
        private int code = -1;

        /// <summary>
        /// The XML element name is fixed as lowercase "code", independent of the property name.
        /// </summary>
        [XmlElement("code")]
        public int Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }

        [XmlElement("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// The "appinfo" root name applies when this type is serialized on its own; bool flags left
    /// unset read false, and ProductType's codes are listed in its summary.
    /// </summary>
    [XmlRoot("appinfo")]
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class AppInfoModel
    {
        /// <summary>
        /// 应用常量
        /// </summary>
        [XmlElement("appkey", typeof(long))]
        public long AppKey { get; set; }

        /// <summary>
        /// 应用密钥
        /// </summary>
        [XmlElement("appsecret", typeof(string))]
        public string AppSecret { get; set; }
        
        /// <summary>
        /// 1：实体版，2：标准版，3：专业版，4：零售通版，5：云版，6：分销版, 7生意圈
        /// </summary>
        [XmlElement("producttype", typeof(int))]
        public int ProductType { get; set; }

        /// <summary>
        /// 是否开通wms版(开通即表示4.5加强版，未开通时此值为默认值FALSE)
        /// </summary>
        [XmlElement("iswms", typeof(bool))]
        public bool IsWMS { get; set; }

        /// <summary>
        /// 5.0实体版是否允许更换电脑次数（,0没         限制 -1不允许）
        /// </summary>
        [XmlElement("wmscount", typeof(int))]
        public int WMSCount { get; set; }

        /// <summary>
        /// 是否有打印权限
        /// </summary>
        [XmlElement("isprint", typeof(bool))]
        public bool IsPrint { get; set; }

        /// <summary>
        /// 是否有ERPAPI的接口权限
        /// </summary>
        [XmlElement("iserpapi", typeof(bool))]
        public bool IsErpApi { get; set; }

        /// <summary>
        /// 会员资料手工同步到IEP接口
        /// </summary>
        [XmlElement("ismembersync", typeof(bool))]
        public bool IsMemberSync { get; set; }
    }
}
