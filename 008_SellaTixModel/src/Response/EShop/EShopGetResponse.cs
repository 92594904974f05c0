/*
 * Shop list query result: a Total count plus shop entries, each with id, name and type.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.EShop
{
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class EShopGetResponse : ApiResponse
    {
        /// <summary>
        /// Set on its own, so it can differ from EShops.Count.
        /// </summary>
        int total;

        public int Total
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
            }
        }

        #region Fields
        private List<EShopInfo> eshops = new List<EShopInfo>();

        #endregion

        #region Constructors

        #endregion

        #region Properties

        public List<EShopInfo> EShops
        {
            get
            {
                return eshops;
            }

            set
            {
                eshops = value;
            }
        }

        #endregion
    }

    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class EShopInfo
    {
        #region Properties

        public int EShopID { get; set; }
        public string EShopName { get; set; }
        /// <summary>
        /// Shop type is kept as a string here, not as an enum.
        /// </summary>
        public string EShopType { get; set; }

        #endregion
    }

}
