using System;
using System.Collections.Generic;
using SellaTix.Model.Enumeration.WMS;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 采购退货单实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyReturnOrderCreateModel : DBModel
    {
        /// <summary>
        /// 退货单单据流水编号,一般由ERP系统生成
        /// 前置其年月日，再加入序号
        /// 202202020005
        /// 默认为ERP系统生成的编码时，则此时需要回传给ERP编码
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 单据编号,默认为WMS系统生成的编码，此时需要回传给ERP编码
        /// WMS系统自行生成的前置就是采购退货订单（PYD202202020005）
        ///  OMS202202020033
        /// </summary>
        public string Vchcode { get; set; } 

        /// <summary>
        /// 上架单号
        /// </summary>
        public string BuyReturnOrderCode { get; set; } 

        /// <summary>
        /// 快递单号
        /// </summary>
        public string LogisticsCode { get; set; } 

        /// <summary>
        /// 发货时间
        /// 格式yyyy-mm-dd hh:mm:ss
        /// </summary>
        public string OperateTime { get; set; }

        /// <summary>
        /// 退货人姓名
        /// </summary>
        public string Receiver { get; set; } 

        /// <summary>
        /// 退货人市
        /// </summary>
        public string ReceiverCity { get; set; } 

        /// <summary>
        /// 退货人详细地址
        /// </summary>
        public string ReceiverDetailAddress { get; set; } 

        /// <summary>
        /// 退货人手机
        /// </summary>
        public string ReceiverMobile { get; set; } 

        /// <summary>
        /// 退货人省
        /// </summary>
        public string ReceiverProvince { get; set; } 

        /// <summary>
        /// 发货人姓名
        /// </summary>
        public string Sender { get; set; } 

        /// <summary>
        /// 发货人市
        /// </summary>
        public string SenderCity { get; set; } 

        /// <summary>
        /// 发货人详细地址
        /// </summary>
        public string SenderDetailAddress { get; set; } 

        /// <summary>
        /// 发货人手机
        /// </summary>
        public string SenderMobile { get; set; } 

        /// <summary>
        /// 发货人省
        /// </summary>
        public string SenderProvince { get; set; }

        /// <summary>
        /// 对手仓的退货单号
        /// </summary>
        public string WmsWhsCode { get; set;} 

        /// <summary>
        /// 入库项
        /// </summary>
        public List<BuyReturnItem> Items { get; set; }

        /// <summary>
        /// 快递公司编码，用于回传运单号
        /// </summary>
        public string ShipperCode { get; set; }

        /// <summary>
        /// wms服务平台分配的UserID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 	对方组织的商城店铺ID
        /// </summary>
        public int WhsID { get; set; }

        /// <summary>
        /// SupplierCode
        /// </summary>
        public string SupplierCode { get; set; }

        /// <summary>
        /// SupplierName
        /// </summary>
        public string SupplierName { get; set; }


        /// <summary>
        /// WMS类型
        /// </summary>
        public WMSType WmsType { get; set; }


        /// <summary>
        /// OrderType
        /// </summary>
        public WMSOrderType OrderType { get; set; }


        /// <summary>
        /// Remark
        /// </summary>
        public string Remark { get; set; }


        /// <summary>
        /// Def1
        /// </summary>
        public string Def1 { get; set ; } 


        /// <summary>
        /// WMSVendor
        /// </summary>
        public WMSVendor WMSVendor { get ; set; }

        /// <summary>
        /// ReceiverArea
        /// </summary>
        public string ReceiverArea { get ; set ; } 

        /// <summary>
        /// BuyReturnOrderID
        /// </summary>
        public string BuyReturnOrderID { get ; set; } 


        /// <summary>
        /// VchType
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// 是否WMS单据单据编号归总
        /// </summary>
        public int WMSToBillNoSummary { get; set; }
    }


    /// <summary>
    /// Line item of a purchase return order. PlanQty is carried as a string, so the quantity is
    /// sent exactly as written and is never parsed or range-checked in this class. The ID fields
    /// are strings too and pass through without validation. IsCombined is an int and defaults to 0
    /// when the sender omits it.
    /// </summary>
    public class BuyReturnItem : DBModel
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemCode { get; set; }

        /// <summary>
        /// WMS商品ID
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 商家商品ID
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public string PlanQty { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; }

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
        /// PTypeID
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
