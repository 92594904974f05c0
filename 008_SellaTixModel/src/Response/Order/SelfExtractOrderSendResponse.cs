/*
 * Response to sending self-extract orders; adds the codes of orders created to ApiResponse.
 */
using System.Collections.Generic;

namespace SellaTix.Model.Response.Order
{
    public class SelfExtractOrderSendResponse : ApiResponse
    {
        /// <summary>
        /// 建立成功的自提單號
        /// </summary>
        public List<string> OrderCode { get; set; }
    }
}
