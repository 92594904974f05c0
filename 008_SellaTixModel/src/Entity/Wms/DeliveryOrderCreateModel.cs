using SellaTix.Model.Enumeration.WMS;
using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;
namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 售货出库请求实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DeliveryOrderCreateModel : DBModel
    {
        /// <summary>
        /// 发货单号
        /// </summary>
        public string DeliveryOrderCode { get; set; }

        /// <summary>
        /// Identifier on the warehouse side of this sales shipment. It is a plain string with no
        /// default, so it stays null until a caller fills it.
        /// </summary>
        public string WmsWhsCode { get; set; }

        /// <summary>
        /// 订单来源平台（如淘宝、天猫等）
        /// </summary>
        public string SourcePlatformName { get; set; }

        /// <summary>
        /// 	订单创建时间 格式yyyy-mm-dd hh:mm:ss
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 支付时间
        /// 格式yyyy-mm-dd hh:mm:ss
        /// </summary>
        public string PayTime { get; set; }

        /// <summary>
        /// 发货日期
        /// 格式yyyy-mm-dd hh:mm:ss
        /// </summary>
        public string PlaceOrderTime { get; set; }

        /// <summary>
        /// 发货时间
        /// 格式yyyy-mm-dd hh:mm:ss
        /// </summary>
        public string OperateTime { get; set; }

        /// <summary>
        /// 来源平台店铺ID）
        /// </summary>
        public string ShopNick { get; set; }

        /// <summary>
        /// Initialised to an empty string, so a serialized request carries "" rather than null when
        /// no company is set. Receivers that test for null will therefore see a value present.
        /// </summary>
        public string CompanyName { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to an empty string for the same reason as CompanyName: the field is always
        /// present in output even when unset.
        /// </summary>
        public string Supplier { get; set; } = string.Empty;

        /// <summary>
        /// 	订单总金额
        /// </summary>
        public string TotalAmount { get; set; }

        /// <summary>
        /// 	运费
        /// </summary>
        public string Freight { get; set; } 

        /// <summary>
        /// 	物流公司编码（通达达，申通，EMS，等等）
        /// </summary>
        public string LogisticsCode { get; set; }


        /// <summary>
        /// 快递单号
        /// </summary>
        public string ExpressCode { get; set; }

        /// <summary>
        /// 	发货人姓名
        /// </summary>
        public string Sender { get; set; } 

        /// <summary>
        /// 发货人手机
        /// </summary>
        public string SenderMobile { get; set; }

        /// <summary>
        /// 发货人省
        /// </summary>
        public string SenderProvince { get; set; } 

        /// <summary>
        /// 	发货人市
        /// </summary>
        public string SenderCity { get; set; } 

        /// <summary>
        /// 发货人详细地址
        /// </summary>
        public string SenderDetailAddress { get; set; } 

        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string Receiver { get; set; } 

        /// <summary>
        /// 收货人手机
        /// </summary>
        public string ReceiverMobile { get; set; }

        /// <summary>
        /// 收货人省
        /// </summary>
        public string ReceiverProvince { get; set; }

        /// <summary>
        /// 收货人市
        /// </summary>
        public string ReceiverCity { get; set; }

        /// <summary>
        /// 收货人详细地址
        /// </summary>
        public string ReceiverDetailAddress { get; set; }

        /// <summary>
        /// 订单商品项
        /// </summary>
        public List<DelieveryItem> Items { get; set; }

        /// <summary>
        /// 淘宝昵称
        /// </summary>
        public string BuyerNick { get; set; }

        /// <summary>
        /// 配送方式
        /// </summary>
        public string LogisticsName { get; set; }

        /// <summary>
        /// AppKey
        /// </summary>
        public string SourcePlatformCode { get ; set; }
     
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 收货人区
        /// </summary>
        public string ReceiverArea { get; set; }

        /// <summary>
        /// 单据Code
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// WMSVendorID
        /// </summary>
        public string WmsVendorID { get; set; }

        /// <summary>
        /// 收货人固话(原文返回)
        /// </summary>
        public string ReceiverTel { get; set; }

        /// <summary>
        /// 是否货到付款
        /// </summary>
        public bool IsCod { get; set; }

        /// <summary>
        /// 代收货款金额
        /// </summary>
        public string ArAmount { get; set; }

        /// <summary>
        /// BuTypeErpID
        /// </summary>
        public string BTypeErpID { get; set; } 

        /// <summary>
        /// WhsErpID
        /// </summary>
        public string WhsErpID { get; set; } 

        /// <summary>
        /// 入库商品ID
        /// </summary>
        public string DeliveryOrderId { get; set; } 

        /// <summary>
        /// 三方品牌店渠道标识+日期+4位数字 
        /// 例如 YS202208211000001
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// UserID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// WMS类型
        /// </summary>
        public WMSType WmsType { get; set; }

        /// <summary>
        /// 	对方组织的商城店铺ID
        /// </summary>
        public int WhsID { get; set; }

        /// <summary>
        /// 出库类型
        /// </summary>
        public WMSOrderType OrderType { get; set; }

        /// <summary>
        /// VchType
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// 快递公司编码，用于回传运单号
        /// </summary>
        public string ShipperCode { get; set; }

        /// <summary>
        /// 三方仓库类型
        /// </summary>
        public WMSVendor WMSVendor { get; set; }

        /// <summary>
        /// 买家备注
        /// </summary>
        public string WMSBuyerRemark { get; set; } = string.Empty;

        /// <summary>
        /// 卖家备注
        /// </summary>
        public string WMSSalerRemark { get; set; } = string.Empty;
    }

    /// <summary>
    /// 零售出库请求项
    /// </summary>
    public class DelieveryItem
    {

        /// <summary>
        /// 来源平台单据编号
        /// </summary>
        public string EShopBillCode { get; set; } 

        /// <summary>
        /// 来源平台单据项ID
        /// </summary>
        public string EShopDetailCode { get; set; } 

        /// <summary>
        /// OwnerCode
        /// </summary>
        public string OwnerCode { get; set; } 

        /// <summary>
        /// GoodsErpID
        /// </summary>
        public string GoodsErpID { get; set; } 

        /// <summary>
        /// 商品数量
        /// </summary>
        public string PlanQty { get; set; } 

        /// <summary>
        /// 商品Id
        /// </summary>
        public string ItemID { get; set; } 

        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Qty { get; set; } 

        /// <summary>
        /// 商品价格(原始价）
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Total
        /// </summary>
        public string Total { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; } 

        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemCode { get; set; } 

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; } 

        /// <summary>
        /// 订单行号
        /// </summary>
        public string OrderLineNo { get; set; }

        /// <summary>
        /// 商品批号
        /// </summary>
        public string Blockno { get; set; } 

        /// <summary>
        /// 商品批次
        /// </summary>
        public string ProDate { get; set; } 

        /// <summary>
        /// 商品过期日期
        /// </summary>
        public string UsefulEndDate { get; set; }

        /// <summary>
        /// 商品含税成交价
        /// </summary>
        public decimal PriceInTax { get; set; }

        /// <summary>
        /// 商品含税成交金额
        /// </summary>
        public decimal TotalInTax { get; set; }

        /// <summary>
        /// 商品含税成交价
        /// </summary>
        public decimal PriceInDiscount { get; set; }

        /// <summary>
        /// 商品含税成交金额
        /// </summary>
        public decimal TotalInDiscount { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// ColorID
        /// </summary>
        public string ColorID { get; set; }

        /// <summary>
        /// SizeID
        /// </summary>
        public string SizeID { get; set; }

        /// <summary>
        /// FXItemID
        /// </summary>
        public int FXItemID { get; set; }

        /// <summary>
        /// PTypeID
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// KWTypeID
        /// </summary>
        public string KWTypeID { get; set; }

        /// <summary>
        /// 是否合单。空的时候=0。1 合单商品，2 组合商品
        /// </summary>
        public int IsCombined { get; set; }
    }
}
