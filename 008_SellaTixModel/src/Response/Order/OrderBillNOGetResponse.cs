/*
 * Carries the result of a waybill-number lookup: a Total count alongside the list of numbers.
 */
using Carpa.Web.Ajax;
using SellaTix.Model.Model;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// 根据订单日期查询订单对应的物流单号返回数据格式
    /// </summary>
    public class OrderBillNOGetResponse : ApiResponse
    {
        /// <summary>
        /// 运单总数
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 运单号列表
        /// </summary>
        public List<string> BillNOs
        {
            get { return billNOs; }
            set { billNOs = value; }
        }
        /// <summary>
        /// Starts as an empty list, so an unfilled response exposes no numbers rather than null.
        /// </summary>
        private List<string> billNOs = new List<string>();

    }

}
