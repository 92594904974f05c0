/*
 * Carries one Flag: true once printing is complete, false otherwise; an unset Flag reads false,
 * the same as not printed.
 */
using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.ExpressPrint
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OfflinePrintLogisticsSttGetResponse : ApiResponse
    {
        #region Fields
        #endregion

        #region Constructors

        public OfflinePrintLogisticsSttGetResponse()
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// 打印完成 true  未打印  false
        /// </summary>
        public bool Flag { get; set; }
        #endregion
    }
}
