/*
 * Result of creating pre-orders: a list of per-order errors, each with order id, pre-order code,
 * message and the goods that failed, named by ERP ids of goods and SKU.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Ali
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class AliPreOrderCreateResponse : ApiResponse
    {
        #region Fields
        /// <summary>
        /// Starts empty, so reading Items never yields null unless null is assigned.
        /// </summary>
        private List<PreOrderError> items = new List<PreOrderError>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public List<PreOrderError> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;
            }
        }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class PreOrderError
    {
        #region Properties

        public string OrderId { get; set; }

        public string PreOrderCode { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// No initializer, so this is null rather than empty when no goods failed or none were
        /// given.
        /// </summary>
        public List<FailGoods> FailGoodsList { get; set; }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class FailGoods
    {
        #region Properties

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsErpID { get; set; }

        /// <summary>
        /// SKU条码
        /// </summary>
        public string SKUErpID { get; set; }

        #endregion
    }
}
