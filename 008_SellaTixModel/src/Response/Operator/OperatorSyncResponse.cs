/*
 * Result of an operator sync: a list of per-operator entries, each with ERP id, code, name and
 * message.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Operator
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OperatorSyncResponse : ApiResponse
    {
        #region Fields

        #endregion

        #region Constructors

        public OperatorSyncResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Starts empty, so Operators is non-null unless null is assigned.
        /// </summary>
        public List<OperatorError> Operators { get; set; } = new List<OperatorError>();

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class OperatorError
    {
        #region Properties

        public string ErpId { get; set; }

        public string OperatorCode { get; set; }

        public string OperatorName { get; set; }

        public string Message { get; set; }

        #endregion
    }
}
