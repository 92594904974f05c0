/*
 * Request for reading one shop's preorders by page: EShopID, Page and PageSize are Required,
 * PageSize carries MaxCount(20), and OrderIDs and MarketName narrow the query.
 */
using Carpa.Web.Ajax;
using SellaTix.Model.Entity.Order;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SellaTix.Model.Entity.Ali
{
    /// <summary>
    /// 查询ali预定单信息实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AliPreOrderGetEntity
    {
        /// <summary>
        /// 网店ID
        /// </summary>
        [Description("网店ID")]
        [Required]
        public int EShopID { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        [Required]
        [Description("页码")]
        public int Page { get; set; }
        /// <summary>
        /// 页大小
        /// </summary>
        [Required]
        [Description("页大小")]
        [MaxCount(20)]
        public int PageSize { get; set; }

        /// <summary>
        /// Optional filter; MaxLength(20) is applied here to a list, not a string.
        /// </summary>
        [MaxLength(20)]
        public List<string> OrderIDs { get; set; }

        [MaxLength(100)]
        public string MarketName { get; set; }

    }
}
