/*
 * Filter for looking up order bill numbers. It holds an optional time range as strings of at most
 * 25 characters, a shop ID or name, and lists of platform or ERP order codes. OrderStatus is its
 * only Required member, and its Valid attribute limits it to all, delivered, return, refund,
 * exchange or aftsaleall. It has the same fields as OrderGetEntity minus paging and BillNOs.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SellaTix.Model.Entity.Order
{
    public class OrderBillNOGetEntity : BaseModel
    {
        /// <summary>
        /// 订单开始时间
        /// </summary>
        [MaxLength(25)]
        public string StartTime { get; set; }

        /// <summary>
        /// 订单结束时间
        /// </summary>
        [MaxLength(25)]
        public string EndTime { get; set; }

        /// <summary>
        /// 电商ID
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 电商名称
        /// </summary>
        [MaxLength(50)]
        public string EShopName { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        [Description("单据状态")]
        [Valid(new string[] { "all", "delivered", "return", "refund", "exchange", "aftsaleall" }, true)]
        [Required]
        public string OrderStatus { get; set; }

        /// <summary>
        /// 电商平台对应的订单号
        /// </summary>
        [MaxLength(100)]
        public List<string> OrderSourceCodes { get; set; }

        /// <summary>
        /// Erp订单号
        /// </summary>
        [MaxLength(100)]
        public List<string> OrderCodes { get; set; }
    }
}
