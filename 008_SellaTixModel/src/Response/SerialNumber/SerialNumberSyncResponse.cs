using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.SerialNumber
{
    /// <summary>
    /// Reply for the serial-number sync. Each Items entry names the goods, warehouse, SKU and
    /// serial of one row, together with its Message.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SerialNumberSyncResponse : ApiResponse
    {
        /// <summary>
        /// 同步商品序列号列表(用户传值)
        /// </summary>
        public List<ErrorMessage> Items
        {
            get { return items; }
            // The setter can replace the list with null.
            set { items = value; }
        }
        /// <summary>
        /// Starts empty, so a reply with nothing to report carries an empty Items list.
        /// </summary>
        private List<ErrorMessage> items = new List<ErrorMessage>();
    }
    /// <summary>
    /// 反回集合
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class ErrorMessage
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WhsErpID { get; set; }
        /// <summary>
        /// SKU编码
        /// </summary>
        public string SkuErpID { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
