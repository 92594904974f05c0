/*
 * Splits a confirm batch into successData and errorData lists of print types; the empty
 * constructor creates neither list, so both stay null until filled and need a null check before
 * use.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.ExpressPrint
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OfflinePrintLogisticsNoConfirmResponse : ApiResponse
    {
        #region Fields

        #endregion

        #region Constructors

        public OfflinePrintLogisticsNoConfirmResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 成功的数据
        /// </summary>
        public List<SellaTix.Model.ExpressPrint.PrintData> successData { get; set; }

        /// <summary>
        /// 失败的数据
        /// </summary>
        public List<SellaTix.Model.ExpressPrint.PrintError> errorData { get; set; }

        #endregion
    }


}
