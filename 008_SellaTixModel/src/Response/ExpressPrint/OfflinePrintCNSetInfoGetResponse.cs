/*
 * Response carrying two authorization URLs, one for the merchant account and one for the shop;
 * both stay null until filled, and the constructor sets nothing.
 */
using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.ExpressPrint
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OfflinePrintCNSetInfoGetResponse : ApiResponse
    {
        #region Fields
        #endregion

        #region Constructors

        public OfflinePrintCNSetInfoGetResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 商家授权引用地址
        /// </summary>
        public string AccountAuthUrl { get; set; }

        /// <summary>
        /// 业务授权引用地址
        /// </summary>
        public string EShopAuthUrl { get; set; }
        #endregion
    }
}
