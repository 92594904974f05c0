using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员积分上传查询
    /// </summary>
    [Serializable]
    public class MemberIntegralUploadModel : DbQueryParams
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? StopTime { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 0 未同步 1 已同步 2 全部
        /// </summary>
        public int IsSync { get; set; }
    }
}
