using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// 京东物流客户地址请求
    /// </summary>
    [Serializable]
    public class BuyerSaveModel
    {
        /// <summary>
        /// 单号
        /// </summary>
        public Int64 BillNO { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int VchType { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string Vchcode { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 收货人电话
        /// </summary>
        public string LinkTel { get; set; }
        /// <summary>
        /// 收货人手机
        /// </summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 区域ID
        /// </summary>
        public string AreaID { get; set; }
        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 地区
        /// </summary>
        public string District { get; set; }
    }
    /// <summary>
    /// 京东物流客户地址返回
    /// </summary>

    [Serializable]
    public class CloudStackSite
    {
        /// <summary>
        /// Count fields are Int64 so large site totals fit. Nothing here links Quantity with
        /// AllocatedQuantity, PrintQuantity or CancelQuantity.
        /// </summary>
        public Int64 Quantity { get; set; }

        /// <summary>
        /// Allocated count, kept apart from Quantity. No sum or difference is enforced between
        /// them.
        /// </summary>
        public Int64 AllocatedQuantity { get; set; }
        /// <summary>
        /// Printed count. Nothing here checks it against Quantity.
        /// </summary>
        public Int64 PrintQuantity { get; set; }
        /// <summary>
        /// Cancelled count. Nothing here checks it against Quantity.
        /// </summary>
        public Int64 CancelQuantity { get; set; }

        /// <summary>
        /// Address is kept as one string alongside the split fields Province, City, Area, Town and
        /// AddressDetail, and nothing here keeps the two in step.
        /// </summary>
        public  string Address { get; set; }
        /// <summary>
        /// Branch code for the site. BranchName and BranchStatus describe the same branch.
        /// </summary>
        public string BranchCode { get; set; }
        /// <summary>
        /// Numeric seller id. It is Int64, unlike the string codes around it.
        /// </summary>
        public Int64 SellerId { get; set; }
        /// <summary>
        /// Courier code. CpName and CpType describe the same courier.
        /// </summary>
        public string CpCode { get; set; }
        public string CpName { get; set; }
        /// <summary>
        /// Courier type as Int64. The meaning of each value is not set here.
        /// </summary>
        public Int64 CpType { get; set; }
        public string AddressDetail { get; set; }
        public string Area { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Town { get; set; }
        public string BranchName { get; set; }
        /// <summary>
        /// Branch status as Int64. The meaning of each value is not set here.
        /// </summary>
        public Int64 BranchStatus { get; set; }
        /// <summary>
        /// Settlement code for the site. It stays null until set.
        /// </summary>
        public string SettlementCode { get; set; }
    }
    /// <summary>
    /// 京东602打印模板
    /// </summary>
    [Serializable]
    public class CNPrintTemplate
    {
        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string CpCode { get; set; }

        /// <summary>
        /// 京东的 新增的模板ID
        /// </summary>
        public long StdTemplateId { get; set; }

        /// <summary>
        /// 京东的 新增的模板名称
        /// </summary>
        public string StdTemplateName { get; set; }

        /// <summary>
        /// 京东的 新增的模板URL
        /// </summary>
        public string StdTemplateUrl { get; set; }
    }

    /// <summary>
    /// 京东602打印模板自定义模板
    /// </summary>
    [Serializable]
    public class CNCustomPrintTemplate : CNPrintTemplate
    {
        /// <summary>
        /// 京东602自定义的  新增的模板ID
        /// </summary>
        public long CustomAreaId { get; set; }

        /// <summary>
        /// 京东602自定义的  新增的模板URL
        /// </summary>
        public string CustomAreaUrl { get; set; }

        /// <summary>
        /// 京东602自定义的  新增的自定义区域关键键
        /// </summary>
        public List<string> CustomAreaKeys { get; set; }
    }
}
