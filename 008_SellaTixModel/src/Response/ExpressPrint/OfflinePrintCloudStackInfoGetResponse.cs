/*
 * Response listing cloud stack sites and logistics product types, plus an Index int; both lists
 * have no initializer and stay null until assigned, and Index defaults to 0.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.ExpressPrint
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OfflinePrintCloudStackInfoGetResponse : ApiResponse
    {
        #region Fields
        #endregion

        #region Constructors

        public OfflinePrintCloudStackInfoGetResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 云栈站点列表
        /// </summary>
        public List<SellaTix.Model.ExpressPrint.CloudStackSite> cloudList { get; set; }

        /// <summary>
        /// 云栈产品列表
        /// </summary>
        public List<SellaTix.Model.ExpressPrint.LogProductType> logProductList { get; set; }
        public int Index { get; set; }
        #endregion
    }
}
