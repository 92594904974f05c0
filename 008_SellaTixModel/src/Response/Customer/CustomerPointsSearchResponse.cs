using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Customer
{
    /// <summary>
    /// 会员积分查询,判断是否积分成功
    /// </summary>
    [Serializable]
    public class CustomerPointsSearchResponse : ApiResponse
    {
        /// <summary>
        /// total
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Null until assigned, so check it before enumerating.
        /// </summary>
        public List<EShopCustomerPointsModel> ReturnList { get; set; }
    }

    /// <summary>
    /// One points log entry. Amount and Total are strings and must be parsed before arithmetic.
    /// Description defaults to empty rather than null.
    /// </summary>
    [Serializable]
    public class EShopCustomerPointsModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public int LogID { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public string Amount { get; set; }


        /// <summary>
        /// 余额
        /// </summary>
        public string Total { get; set; }

        /// <summary>
        /// 积分时间
        /// </summary>
        public string CreatedTime { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; } = string.Empty;
    }
}
