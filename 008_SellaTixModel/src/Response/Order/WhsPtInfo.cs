using System;
using System.ComponentModel.DataAnnotations;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// 出貨單分配庫存
    /// </summary>
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class WhsPtInfo
    {
        /// <summary>
        /// 存放點代號
        /// </summary>
        public string WhsPt_ErpID { get; set; }
        /// <summary>
        /// 數量
        /// </summary>
        public decimal Qty { get; set; }
    }
}
