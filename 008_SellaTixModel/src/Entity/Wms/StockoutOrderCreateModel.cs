using SellaTix.Model.Entity.Wms;
using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;
using SellaTix.Model.Enumeration.WMS;
namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 售货出库请求实体
    /// </summary>
    public class StockoutOrderCreateModel : DBModel
    {
        /// <summary>
        /// 	下单时间(统一格式 yyyy-MM-dd HH:mm:ss)
        /// </summary>
        public string CreateTime { set; get; }

        /// <summary>
        /// 发货单单据流水编号,一般由ERP系统生成
        /// </summary>
        public string DeliveryOrderCode { set; get; }

        /// <summary>
        /// 	发货人姓名
        /// </summary>
        public string Sender { set; get; }

        /// <summary>
        /// Sender mobile number; it has no default and is null when unset.
        /// </summary>
        public string SenderMobile { set; get; }

        /// <summary>
        /// 	发货人省
        /// </summary>
        public string SenderProvince { set; get; }

        /// <summary>
        /// 	发货人市
        /// </summary>
        public string SenderCity { set; get; }

        /// <summary>
        /// 发货人详细地址
        /// </summary>
        public string SenderDetailAddress { set; get; }

        /// <summary>
        /// Identifier on the warehouse side of this stock-out order. It has no default.
        /// </summary>
        public string WmsWhsCode { set; get; }

        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string Receiver { set; get; }

        /// <summary>
        /// 	收货人手机
        /// </summary>
        public string ReceiverMobile { set; get; }

        /// <summary>
        /// 	收货人省
        /// </summary>
        public string ReceiverProvince { set; get; }

        /// <summary>
        /// 收货人市
        /// </summary>
        public string ReceiverCity { set; get; }

        /// <summary>
        /// 收货人详细地址
        /// </summary>
        public string ReceiverDetailAddress { set; get; }

        /// <summary>
        /// 订单商品项(可多个)，如果指定到SKU级则 
        /// </summary>
        public List<StockoutItem> Items { set; get; }
        /// <summary>
        /// 快递公司编码，用于回传运单号
        /// </summary>
        public string ShipperCode { get; set; }
        /// <summary>
        /// 发货单单据流水编号,一般由ERP系统生成
        /// 202202020005
        /// 默认为ERP系统生成的编码时，则此时需要回传给ERP编码
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 单据编号
        /// WMS系统自行生成的前置订单（预配单）（PSD202202040001）
        /// 三方品牌店渠道标识+日期+4位数字 
        /// 例如 YS202208210000001
        /// 线下OMS根据需求生成前置，
        /// 第三个劵，线上单店铺拆分前置+日期+店铺+4位数字 
        /// 例如 WY202208211000001 
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// wms服务平台分配的UserID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// WMS类型
        /// </summary>
        public WMSType WmsType { get; set; }

        /// <summary>
        /// 	WMS的商城店铺ID
        /// </summary>
        public object WhsID { get; set; }

        /// <summary>
        /// 订单类型枚举值
        /// </summary>
        public WMSOrderType OrderType { get; set; }

        /// <summary>
        /// VchType
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 	物流公司编码（通达达，申通，EMS，等等）
        /// </summary>
        public string LogisticsCode { get; set; }

        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string LogisticsName { get; set; }

        /// <summary>
        /// 收货人区
        /// </summary>
        public string ReceiverArea { get; set; }

        /// <summary>
        /// 销售出库单
        /// </summary>
        public string DeliveryOrderId { get; set; }

        /// <summary>
        /// 三方前置
        /// </summary>
        public WMSVendor WMSVendor { get; set; }

        /// <summary>
        /// WhsErpID
        /// </summary>
        public string WhsErpID { get; set; }

        /// <summary>
        /// BuTypeErpID
        /// </summary>
        public string BTypeErpID { get; set; }

        /// <summary>
        /// 	订单总金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 是否WMS单据单据编号归总
        /// </summary>
        public  int WMSToBillNoSummary { get; set; }

        /// <summary>
        /// The string fields from here on default to "", so they are never null unless explicitly
        /// cleared.
        /// </summary>
        public string CompanyName { get; set; } = string.Empty;

        /// <summary>
        /// 买家备注
        /// </summary>
        public string WMSBuyerRemark { get; set; } = string.Empty;

        /// <summary>
        /// 卖家备注
        /// </summary>
        public string WMSSalerRemark { get; set; } = string.Empty;

        /// <summary>
        /// 供应商
        /// </summary>
        public string Supplier { get; set; } = string.Empty;
    }

    /// <summary>
    /// 批发零售单据请求商品实体
    /// </summary>
    public class StockoutItem
    {
        /// <summary>
        /// Quantities here are strings, while the prices and totals are decimals, which default to
        /// 0 when absent.
        /// </summary>
        public string GoodsErpID { get; set; }//    商家商品ID
        public string ItemCode { get; set; }//商品编码
        public string ItemID { get; set; }//    商品编码对应的唯一ID，既可以作为入参也可以作为返回值
        public string ItemName { get; set; }//  商品名称
        public string OrderLineNo { get; set; }//    订单行号
        public string PlanQty { get; set; }//    商品数量
        public string Blockno { get; set; }//商品批号
        public string ProDate { get; set; }//   商品批次
        public string UsefulEndDate { get; set; }//商品过期日期
        public string Remark { get; set; }//备注
        public string Type { get; set; }//商品类型
        public string PTypeID { get; set; }
        public decimal PriceInTax { get; set; }//商品含税成交价
        public decimal TotalInTax { get; set; }//商品含税成交金额
        /// <summary>
        /// The comment on PriceInDiscount and TotalInDiscount repeats the tax-inclusive wording
        /// used above. They are separate fields, so a value in one does not set the other.
        /// </summary>
        public decimal PriceInDiscount { get; set; }//商品含税成交价
        public decimal TotalInDiscount { get; set; }//商品含税成交金额
        /// <summary>
        /// Decimal defaulting to 0, so a missing discount cannot be told apart from a zero
        /// discount.
        /// </summary>
        public decimal Discount { get; set; }// 折扣ERP=4时的重要参数
        public decimal CostPrice { get; set; }// 成本价(重要参数)
        public decimal CostTotal { get; set; } // 成本价总额(重要参数)
        public string KWTypeID { get; set; }// 包装类型
        public string ColorID { get; set; }
        public string SizeID { get; set; }
        /// <summary>
        /// Defaults to 0 when not supplied.
        /// </summary>
        public int FXItemID { get; set; }
        //b 1-合单商品
        //c 2-组合商品
        public int IsCombined { get; set; }//是否合单
        /// <summary>
        /// Defaults to false, so items are treated as carrying no price unless the caller sets this
        /// flag.
        /// </summary>
        public bool IsContainPrice { get; set; }//是否单据体中存在价格

    }

}
