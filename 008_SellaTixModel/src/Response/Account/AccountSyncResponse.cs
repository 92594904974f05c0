/*
 * Result of an account sync: a list of per-account errors, each with code, name and message, and a
 * subtype that also carries the ERP id.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Account
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class AccountSyncResponse : ApiResponse
    {
        #region Fields
        /// <summary>
        /// Starts as an empty list, so Accounts is non-null unless a caller or deserializer assigns
        /// null.
        /// </summary>
        private List<AccountError> accounts = new List<AccountError>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public List<AccountError> Accounts
        {
            get
            {
                return accounts;
            }

            set
            {
                accounts = value;
            }
        }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class AccountError
    {
        #region Properties

        public string AccountCode { get; set; }

        public string AccountName { get; set; }

        public string Message { get; set; }

        #endregion
    }

    public class AccountErrorErpID : AccountError
    {
        #region Properties

        public string ErpID { get; set; }

        #endregion
    }
}
