/*
 * Response to a self-extract order query: ApiResponse plus a list of SelfExtractOrderQueryResult
 * entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Order
{
    /// <summary>
    /// Same attributes as AccountInfo, unlike the send response.
    /// </summary>
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class SelfExtractOrderQueryResponse : ApiResponse
    {
        /// <summary>
        /// 訂單列表
        /// </summary>
        public List<SelfExtractOrderQueryResult> OrderList { get; set; }
    }
}
