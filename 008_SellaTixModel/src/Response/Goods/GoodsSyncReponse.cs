/*
 * Result of a goods sync: a list of per-item entries, each with goods code, name and message.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Goods
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class GoodsSyncResponse : ApiResponse
    {
        #region Constructors

        #endregion

        #region Properties
        /// <summary>
        /// Starts as an empty list, so Items is non-null unless null is assigned.
        /// </summary>
        public List<GoodsInfoResponse> Items { get; set; } = new List<GoodsInfoResponse>();

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class GoodsInfoResponse
    {
        #region Properties
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        public string Message { get; set; }

        #endregion

    }
}
