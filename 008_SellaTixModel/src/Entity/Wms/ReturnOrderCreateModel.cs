using System.Collections.Generic;
using SellaTix.Model.Enumeration.WMS;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 售后出库实体
    /// </summary>
    public class ReturnOrderCreateModel
    {
        /// <summary>
        /// 发货单单据流水编号,一般由ERP系统生成
        /// 前置其年月日，再加入序号
        /// 202202020005
        /// 默认为ERP系统生成的编码时，则此时需要回传给ERP编码
        /// </summary>
        public string Number { get; set; } 

        /// <summary>
        /// 单据编号
        /// WMS系统自行生成的前置订单（售后单）（SHD202202040001）
        /// 三方品牌店渠道标识+日期+4位数字 
        /// 例如 YS202208210000001
        /// 线下OMS根据需求生成前置，
        /// 第三个劵，线上单店铺拆分前置+日期+店铺+4位数字 
        /// 例如 WY202208211000001 
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// 退货单号
        /// </summary>
        public string ReturnOrderCode { get; set; }

        /// <summary>
        /// Identifier on the warehouse side of this after-sales order. It has no default and stays
        /// null until set.
        /// </summary>
        public string WmsWhsCode { get; set; }

        /// <summary>
        /// 快递单号
        /// </summary>
        public string LogisticsCode { get; set; }

        /// <summary>
        /// 	发货人姓名
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// The sender address and phone fields have no defaults, so any part left unset is sent as
        /// null.
        /// </summary>
        public string SenderDetailAddress { get; set; }

        public string SenderCity { get; set; }

        public string SenderMobile { get; set; }

        public string SenderProvince { get; set; }

        /// <summary>
        /// 订单商品项(可多个)，如果指定到SKU级则 
        /// </summary>
        public List<ReturnItem> Items { get; set; }

        /// <summary>
        /// UserID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 快递公司编码，用于回传运单号
        /// </summary>
        public string ShipperCode { get; set; }

        /// <summary>
        /// WMS类型
        /// </summary>
        public WMSType WmsType { get; set; }

        /// <summary>
        /// 	对方组织的商城店铺ID
        /// </summary>
        public int WhsID { get; set; }

        /// <summary>
        /// PreDeliveryOrderId
        /// </summary>
        public string PreDeliveryOrderId { get; set; }

        /// <summary>
        /// BillNO
        /// </summary>
        public string BillNO { get; set; }

        /// <summary>
        /// SHFlag
        /// </summary>
        public int SHFlag { get; set; }

        /// <summary>
        /// VchType
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// PreDeliveryOrderCode
        /// </summary>
        public string PreDeliveryOrderCode { get; set; }

        /// <summary>
        /// 三方仓库类型
        /// </summary>
        public WMSVendor WMSVendor { get; set; }

        /// <summary>
        /// RtwOrderType
        /// </summary>
        public sbyte RtwOrderType { get; set; }

        /// <summary>
        /// 入库商品ID
        /// </summary>
        public string ReturnOrderID { get; set; }

        /// <summary>
        /// WhsErpID
        /// </summary>
        public string WhsErpID { get; set; } 

        /// <summary>
        /// BTypeErpID
        /// </summary>
        public string BTypeErpID { get; set; } 

        /// <summary>
        /// 是否WMS单据单据编号归总
        /// </summary>
        public int WMSToBillNoSummary { get; set; }
    }

    /// <summary>
    /// Line item of an after-sales return. Unlike the other item classes it has no ItemID.
    /// </summary>
    public class ReturnItem
    {
        /// <summary>
        /// 商家商品ID
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemCode { get; set; }


        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Order line number, kept as a string and sent exactly as written.
        /// </summary>
        public string OrderLineNo { get; set; }

        /// <summary>
        /// Typed as object, so the serialized form follows whatever runtime value is assigned. A
        /// number, a string or null will each serialize differently. Readers must not assume a
        /// single type here.
        /// </summary>
        public object PlanQty { get; set; }

        /// <summary>
        /// 商品批号
        /// </summary>
        public string Blockno { get; set; }

        /// <summary>
        /// 商品生产日期
        /// </summary>
        public string ProDate { get; set; }

        /// <summary>
        /// 商品过期日期
        /// </summary>
        public string UsefulEndDate { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// KWTypeID
        /// </summary>
        public string KWTypeID { get; set; }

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
        /// 行是否合单
        /// </summary>
        public int IsCombined { get; set; }
    }
}
