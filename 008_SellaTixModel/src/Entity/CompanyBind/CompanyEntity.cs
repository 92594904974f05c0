/*
 * Binding request for an external account set, serialized to XML through the XmlElement attributes
 * under lowercase element names (companyName, password, product, pversion, pluginproduct). It
 * carries Carpa Required and MaxLength limits for validation, and CompanyName and PVersion are its
 * two Required members.
 */
using System;
using System.Xml.Serialization;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.CompanyBind
{
    /// <summary>
    /// 外部接口账号绑定接口实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class CompanyEntity
    {
        /// <summary>
        /// 外部帐套
        /// </summary>
        [XmlElement("companyName", typeof(string))]
        [MaxLength(2000)]
        [Required]
        public string CompanyName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [XmlElement("password", typeof(string))]
        [MaxLength(50)]
        public string Password { get; set; }
        /// <summary>
        /// 电商平台
        /// </summary>
        [XmlElement("product", typeof(string))]
        [MaxLength(50)]
        public string Product { get; set; }
        /// <summary>
        /// 接口版本
        /// </summary>
        private string pVersion = string.Empty;
        /// <summary>
        /// 接口版本
        /// </summary>
        [XmlElement("pversion", typeof(string))]
        [MaxLength(20)]
        [Required]
        public string PVersion
        {
            // pVersion starts as string.Empty, so a new instance reads an empty string rather than
            // null until a value is assigned.
            get
            {
                return pVersion;
            }
            set
            {
                pVersion = value;
            }
        }

        /// <summary>
        /// 插件产品
        /// </summary>
        [XmlElement("pluginproduct", typeof(string))]
        [MaxLength(100)]
        public string PlugInProduct { get; set; }
    }
}
