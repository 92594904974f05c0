using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Stocks
{
    /// <summary>
    /// 库存查询
    /// </summary>
    public class StockQueryResponse : ApiResponse
    {
        /// <summary>
        /// 当前页数据总数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 数据总数
        /// </summary>
        public int StockTotalCount { get; set; }
        /// <summary>
        /// 渠道库存集合
        /// </summary>
        public List<StockData> Stocks
        {
            // Total counts only the rows in this page, while StockTotalCount counts every match.
            // For example, 45 matches read 20 per page give Total 5 and StockTotalCount 45 on the
            // third page.
            get { return stocks; }
            set { stocks = value; }
        }
        /// <summary>
        /// Starts empty, so a query without hits returns an empty Stocks list; the setter can still
        /// replace it with null.
        /// </summary>
        private List<StockData> stocks = new List<StockData>();
    }

    /// <summary>
    /// 库存信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockData
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WhsCode { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WhsName { get; set; }

        /// <summary>
        /// erpId
        /// </summary>
        public string WhsErpID { get; set; }

        /// <summary>
        /// 仓位编码
        /// </summary>
        public string WhsPtCode { get; set; }
        /// <summary>
        /// 仓位名称
        /// </summary>
        public string WhsPtName { get; set; }


        /// <summary>
        /// erpId 
        /// </summary>
        public string WhsPtErpID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// erpId 
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// SKU编码
        /// </summary>
        public string SKUCode { get; set; }
        /// <summary>
        /// SKU名称
        /// </summary>
        public string SKUName { get; set; }

        /// <summary>
        /// erpId
        /// </summary>
        public string SKUErpID { get; set; }

        /// <summary>
        /// 在库数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 可用数量
        /// </summary>
        public decimal EnableNum { get; set; }
    }
}
