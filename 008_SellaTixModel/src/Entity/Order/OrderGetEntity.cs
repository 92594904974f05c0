/*
 * Paged order query plus a reusable validation attribute. OrderGetEntity adds Required Page and
 * PageSize and a BillNOs list to the filter fields used for bill-number lookups. MaxCountAttribute
 * is a DataAnnotations check that rejects a value whose decimal conversion exceeds a fixed bound.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SellaTix.Model.Entity.Order
{
    public class OrderGetEntity : BaseModel
    {
        /// <summary>
        /// 获取第几页数据
        /// </summary>
        [Required]
        [Description("页码")]
        public int Page { get; set; }

        /// <summary>
        /// 每页获取的数量
        /// </summary>
        [Required]
        [Description("页大小")]
        public int PageSize { get; set; }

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

        /// <summary>
        /// Erp订单号
        /// </summary>
        [MaxLength(100)]
        public List<string> BillNOs { get; set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter, AllowMultiple = false)]
    public class MaxCountAttribute : System.ComponentModel.DataAnnotations.ValidationAttribute
    {
        /// <summary>
        /// upper bound.
        /// </summary>
        protected decimal UpperBound { get; private set; }

        /// <summary>
        /// The doubled braces survive string.Format as a literal {0}. For upperBound 5 the message
        /// becomes "{0}字段超过最大允许值或数量5", which leaves {0} for the base class to fill with the field
        /// name.
        /// </summary>
        public MaxCountAttribute(int upperBound)
            : base(string.Format("{{0}}字段超过最大允许值或数量{0}", upperBound))
        {
            this.UpperBound = upperBound;
        }

        public override bool IsValid(object value)
        {
            // Null always passes. Any other value goes through Convert.ToDecimal: against a bound
            // of 5, the value 6 fails and 5 passes. A type that Convert cannot handle, such as a
            // List, throws instead of returning false.
            if (value != null && System.Convert.ToDecimal(value) > this.UpperBound)
            {
                return false;
            }
            return true;
        }
    }

}
