/*
 * Result of a department sync: a list of per-department errors, each with code, name and message.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Dept
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class DeptSyncResponse : ApiResponse
    {
        #region Fields
        /// <summary>
        /// Starts empty, so Depts is non-null unless null is assigned.
        /// </summary>
        private List<DeptError> depts = new List<DeptError>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public List<DeptError> Depts
        {
            get
            {
                return depts;
            }

            set
            {
                depts = value;
            }
        }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class DeptError
    {
        #region Properties

        public string DeptCode { get; set; }

        public string DeptName { get; set; }

        public string Message { get; set; }

        #endregion
    }
}
