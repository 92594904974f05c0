using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 订单单据状态查询
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsOrderStatusQueryResponse : ApiResponse
    {
        /// <summary>
        /// 查询结果集
        /// </summary>
        public List<OrderStatus> results { get; set; }
    }


    /// <summary>
    /// 订单状态实体
    /// </summary>
    public class OrderStatus
    {

        /// <summary>
        /// ERP单据编码
        /// </summary>
        public string ErpOrderCode { get; set; }

        /// <summary>
        /// 订单状态 20=已付款 30=已发货 60=交易成功 85=已取消
        /// </summary>
        public int Status { get; set; }


        /// <summary>
        /// 发货时间
        /// </summary>
        public string ConfirmTime { get; set; }


        /// <summary>
        /// 运单号
        /// </summary>
        public List<OrderLogist> LogistInfo { get; set; }

        /// <summary>
        /// 商品明细
        /// </summary>
        public List<OrderDetail> DetailInfo { get; set; }

    }

    /// <summary>
    /// 物流信息集合
    /// </summary>
    public class OrderLogist
    {
        /// <summary>
        /// 运单号
        /// </summary>
        public string LogisticsCode { get; set; }

        /// <summary>
        /// 快递公司编码
        /// </summary>
        public string ExpressCode { get; set; }
    }

    /// <summary>
    /// 订单详情集合
    /// </summary>
    public class OrderDetail
    {
        /// <summary>
        /// 订单行号
        /// </summary>
        public string OrderLineNo { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public int ActualQty { get; set; }
    }
}
