/*
 * Holds two response shapes: per-item errors from a BType sync, with a subtype adding the ERP id,
 * and a logistics list query whose entries give channel id, code, name and starting number.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.BType
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class BTypeSyncResponse : ApiResponse
    {
        #region Fields
        /// <summary>
        /// Starts empty, so BTypes is non-null unless null is assigned.
        /// </summary>
        private List<BTypeError> btypes = new List<BTypeError>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public List<BTypeError> BTypes
        {
            get
            {
                return btypes;
            }

            set
            {
                btypes = value;
            }
        }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class BTypeError
    {
        #region Properties

        public string BTypeCode { get; set; }

        public string BTypeName { get; set; }

        public string Message { get; set; }

        #endregion
    }

    /// <summary>
    /// Adds ErpID to the error; unlike its base it carries no attributes of its own.
    /// </summary>
    public class BTypeErrorErpID : BTypeError
    {
        #region Properties

        public string ErpID { get; set; }

        #endregion
    }
    /// <summary>
    /// Logists has no initializer, so it is null until filled.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class LogistGetResponse : ApiResponse
    {
        #region Properties

        /// <summary>
        /// 物流结果集
        /// </summary>
        public List<LogistInfo> Logists { get; set; }
        #endregion
    }

    /// <summary>
    /// StartCode defaults to "100000000" and is a string, so leading zeros and length are kept as
    /// given.
    /// </summary>
    public class LogistInfo
    {
        #region Properties

        /// <summary>
        /// LogistBTypeID
        /// </summary>
        public int LogistBTypeID { get; set; }

        /// <summary>
        /// 物流编码
        /// </summary>
        public string LogistBTypeCode { get; set; }

        /// <summary>
        /// 物流名称
        /// </summary>
        public string LogistBTypeName { get; set; }

        /// <summary>
        /// 物流渠道起始单号
        /// </summary>
        public string StartCode { get; set; } = "100000000";

        #endregion
    }
}
