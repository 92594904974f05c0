using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员积分下载查询
    /// </summary>
    [Serializable]
    public class MemberIntegralDownLoadModel : DbQueryParams
    {
        /// <summary>
        /// 网店ID列表
        /// </summary>
        public int[] EShopID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 0 未同步 1 已同步 2 全部
        /// </summary>
        public int IsSync { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? StopTime { get; set; }
    }
}
