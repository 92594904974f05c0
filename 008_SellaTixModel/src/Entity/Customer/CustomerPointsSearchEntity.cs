/*
 * Request for the erp.customer.points.search call: shop, account ID and type, shop type, a start
 * and end date as strings, and paging.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System;

namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// 客户积分查询
    /// </summary>
    [Serializable]
    public class CustomerPointsSearchEntity : BaseModel
    {
        /// <summary>
        /// Get-only and JsonIgnore, so the name is fixed and left out of the JSON.
        /// </summary>
        [JsonIgnore]
        public string ApiName { get; } = "erp.customer.points.search";

        public int EShopID { get; set; }
        public string AccountId { get; set; }
        public int AccountType { get; set; }
        public int EShopType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
}
