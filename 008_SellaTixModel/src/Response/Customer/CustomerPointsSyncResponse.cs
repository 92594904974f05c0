/*
 * Sync result adding only an IsSuccess flag to the inherited response fields.
 */
using System;

namespace SellaTix.Model.Response.Customer
{
    [Serializable]
    public class CustomerPointsSyncResponse : ApiResponse
    {
        /// <summary>
        /// 成功是否成功
        /// </summary>
        public Boolean IsSuccess { get; set; }
    }
}
