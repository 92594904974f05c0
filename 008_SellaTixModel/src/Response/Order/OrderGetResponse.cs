using Carpa.Web.Ajax;
using SellaTix.Model.Model;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// 根据条件获取发货单据主表数据格式
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderGetResponse : ApiResponse
    {
        /// <summary>
        /// 当前页数据总数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 数据总数
        /// </summary>
        public int OrderTotalCount { get; set; }

        /// <summary>
        /// 订单列表
        /// </summary>
        public List<OrderInfo> Orders
        {
            // Total here is the number of orders on this page, while OrderTotalCount is every
            // match. For example, 45 matching orders read 20 per page give Total 5 and
            // OrderTotalCount 45 on the third page. OrderInfo.Total is unrelated: it is the
            // decimal order amount.
            get { return orders; }
            // The setter accepts null and replaces the whole list.
            set { orders = value; }
        }
        /// <summary>
        /// Only this list starts empty. OrderInfo.Items, OrderInfo.Accounts, ItemInfo.WhsPts and
        /// ItemInfo.Serials have no initializer and stay null unless assigned, so readers must
        /// check each one before iterating. OrderInfo dates and times (CreateTime, BillDate,
        /// SendDate) are carried as strings and are never parsed here. IsCOD, IsInvoice and IsGift
        /// are int flags, not bool, where IsGift is 0 for no and 1 for yes.
        /// </summary>
        private List<OrderInfo> orders = new List<OrderInfo>();

    }

    /// <summary>
    /// 订单列表主表字段
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderInfo
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNO { get; set; }

        /// <summary>
        /// 订单编码
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 来源平台名称
        /// </summary>
        public string SourcePlatformName { get; set; }

        /// <summary>
        /// 订单来源编码
        /// </summary>
        public string OrderSourceCode { get; set; }

        /// <summary>
        /// 网店ID
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 网店名称
        /// </summary>
        public string EShopName { get; set; }

        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string LogisticsCode { get; set; }

        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string LogisticsName { get; set; }

        /// <summary>
        /// 业务员Erp_ID
        /// </summary>
        public string Clerk_ErpID { get; set; }

        /// <summary>
        /// 仓库Erp_ID
        /// </summary>
        public string Whs_ErpID { get; set; }

        /// <summary>
        /// 往来单位Erp_ID
        /// </summary>
        public string BType_ErpID { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 买家账号
        /// </summary>
        public string BuyerAccount { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 买家留言
        /// </summary>
        public string BuyerMessage { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal Privilege { get; set; }

        /// <summary>
        /// 买家运费
        /// </summary>
        public decimal BuyFreight { get; set; }

        /// <summary>
        /// 运费总额
        /// </summary>
        public decimal FreightTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 收货人
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile { get; set; }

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
        public string Area { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string DetailAddress { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderStatus { get; set; }

        /// <summary>
        /// 买家名称
        /// </summary>
        public string BuyerName { get; set; }

        /// <summary>
        /// 是否货到付款
        /// </summary>
        public int IsCOD { get; set; }

        /// <summary>
        /// 是否开发票
        /// </summary>
        public int IsInvoice { get; set; }

        /// <summary>
        /// 发票抬头
        /// </summary>
        public string InvoiceTitle { get; set; }

        /// <summary>
        /// 发货日期
        /// </summary>
        public string SendDate { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BTypeName { get; set; }

        /// <summary>
        /// 商品总数量
        /// </summary>
        public decimal ItemsQty { get; set; }

        /// <summary>
        /// 商品明细
        /// </summary>
        public List<ItemInfo> Items { get; set; }

        /// <summary>
        /// 账户信息
        /// </summary>
        public List<AccountInfo> Accounts { get; set; }

        /// <summary>
        /// 配送单号
        /// </summary>
        public string DDTMSDeliveryCode { get; set; }
    }

    /// <summary>
    /// 订单列表对应明细表字段
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class ItemInfo
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 渠道商品名称
        /// </summary>
        public string EShopGoodsName { get; set; }

        /// <summary>
        /// 渠道SKU名称
        /// </summary>
        public string EShopSKUName { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 商品单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 是否赠品 否 0 是 1
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// SKU编码
        /// </summary>
        public string Sku_ErpID { get; set; }

        /// <summary>
        /// 商品备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        public string Unit_ErpID { get; set; }

        /// <summary>
        /// 单位数量
        /// </summary>
        public decimal UnitQty { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 仓位
        /// </summary> 
        public List<WhsPtInfo> WhsPts { get; set; }

        /// <summary>
        /// 系列号
        /// </summary>
        public List<SerialInfo> Serials { get; set; }
    }
}
