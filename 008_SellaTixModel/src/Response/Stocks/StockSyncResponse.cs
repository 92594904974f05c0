using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;


namespace SellaTix.Model.Response.Stocks
{
    /// <summary>
    /// 渠道库存明细同步返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockSyncResponse : ApiResponse
    {
        /// <summary>
        /// 商品明细集合
        /// </summary>
        public List<StockError> Stocks
        {
            get { return stocks; }
            // The setter can replace the list with null.
            set { stocks = value; }
        }
        /// <summary>
        /// Starts empty, so callers can add one StockError per failed goods, SKU and position row
        /// without a null check. Body carries a separate message that is not tied to any row.
        /// </summary>
        private List<StockError> stocks = new List<StockError>();
        /// <summary>
        ///条码错误提示 Message
        /// </summary>
        public string Body { get; set; }
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockError
    {
        /// <summary>
        /// 商品Erp_ID
        /// </summary>
        public string Goods_ErpID { get; set; }
        /// <summary>
        /// SKU Erp_ID
        /// </summary>
        public string Sku_ErpID { get; set; }
        /// <summary>
        /// 仓位Erp_ID
        /// </summary>
        public string Position_ErpID { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
