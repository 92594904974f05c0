/*
 * Response holding a list of WebMenu items; the list starts null.
 */
using System.Collections.Generic;

namespace SellaTix.Model.Response.Limit
{
    public class LimitItemsResponse : ApiResponse
    {
        public List<WebMenu> Items { get; set; }
    }
}
