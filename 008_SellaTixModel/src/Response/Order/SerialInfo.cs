using System;
using System.ComponentModel.DataAnnotations;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// 出貨單分配序號
    /// </summary>
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class SerialInfo
    {
        /// <summary>
        /// 存放點代號
        /// </summary>
        public string WhsPt_ErpID { get; set; }
        /// <summary>
        /// 商品代號
        /// </summary>
        public string SKU_ErpID { get; set; }
        /// <summary>
        /// 序號
        /// </summary>
        public string Serial { get; set; }
    }
}
