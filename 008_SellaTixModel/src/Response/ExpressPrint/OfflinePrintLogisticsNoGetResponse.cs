/*
 * Splits a number request batch into successData and errorData lists of print types; neither list
 * is created by the empty constructor, so both are null until filled and need a check before
 * iterating.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.ExpressPrint
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OfflinePrintLogisticsNoGetResponse : ApiResponse
    {
        #region Fields

        #endregion

        #region Constructors

        public OfflinePrintLogisticsNoGetResponse()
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
