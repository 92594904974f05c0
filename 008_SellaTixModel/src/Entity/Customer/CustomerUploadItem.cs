/*
 * Groups customer transfer models. CustomerUploadItem holds one member's contact data, and
 * CustomerAddLogEntity and CustomerAddLogParam describe a points change log. CustomerDownloadParam
 * is the request for erp.customer.list. Birthday and the creation bounds are plain strings, so
 * nothing here checks their format.
 */
using System;
using Carpa.Web.Ajax;
using Newtonsoft.Json;

namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// One member record to upload; AreaCode is a long, while Birthday and Gender are unchecked
    /// strings.
    /// </summary>
    public class CustomerUploadItem
    {
        public int MemberShipID { get; set; }
        public string Remark { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public string Birthday { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Gender { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public long AreaCode { get; set; }
    }

    /// <summary>
    /// 会员日志参数实体
    /// </summary>
    public class CustomerAddLogEntity
    {
        /// <summary>
        /// 调整会员卡ID。格式"对应金碟卡号,调整积分"。如果有多个卡，需要分号分割，如"00849251340850157030,10;2009512261255191094,10"
        /// </summary>
        public string CardIDs { get; set; }
        /// <summary>
        /// 增加积分数(可以为负数)
        /// </summary>
        public decimal AddIntegral { get; set; }
        /// <summary>
        /// 1日志分类：储蓄经理登记操作、
        //              2记录积分变化经理登记 、
        //              3增加积分业务分类、
        //              4有效账户变化业务分类。
        //           　 5要进行调积分业务。
        /// </summary>
        public int ETypeID { get; set; }
        /// <summary>
        /// 储值经理备注
        /// </summary>
        public string UserComment { get; set; }
        /// <summary>
        /// 网店ID
        /// </summary>
        public int ShopID { get; set; }
        /// <summary>
        /// 1增减积分，2，订单扣积分，3抵扣积分
        /// </summary>
        public int DealType { get; set; }
        /// <summary>
        /// Outcome fields held next to the log inputs, so one object carries both the request and
        /// its log ID.
        /// </summary>
        public bool IsSuccess { get; set; }
        public int LogID { get; set; }
    }
    /// <summary>
    /// 会员日志参数实体
    /// </summary>
    public class CustomerAddLogParam : SellaTix.Model.Response.Customer.EShopCustomerPointsModel
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }
    }

    /// <summary>
    /// 客户信息下载参数类
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class CustomerDownloadParam: BaseModel
    {
        /// <summary>
        /// Fixed API name: get-only, and JsonIgnore keeps it out of the serialized body.
        /// </summary>
        [JsonIgnore]
        public string ApiName { get; } = "erp.customer.list";


        /// <summary>
        /// Shop and shop type select the source. CreatedAtStart and CreatedAtEnd bound creation
        /// time as strings, and PageNo with PageSize pages the list.
        /// </summary>
        public int EShopID { get; set; }
        public EShopType EShopType { get; set; }
        public string CreatedAtEnd { get; set; }
        public string CreatedAtStart { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }

        /// <summary>
        /// 1表示WMS下载会员信息.只有当WMSAccountID!=0的时候才有效。
        /// </summary>
        public int IsMember { get; set; }
    }
}
