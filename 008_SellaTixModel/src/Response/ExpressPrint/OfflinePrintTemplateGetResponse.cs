/*
 * Returns the list of logistics print templates; the empty constructor leaves TemplateList null
 * until it is assigned.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.ExpressPrint
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OfflinePrintTemplateGetResponse : ApiResponse
    {
        #region Fields
        #endregion

        #region Constructors

        public OfflinePrintTemplateGetResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 打印模板集合
        /// </summary>
        public List<SellaTix.Model.ExpressPrint.LogisticsTemplate> TemplateList { get; set; }

        #endregion
    }
}
