using SellaTix.Model.PageParam;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员上传查询
    /// </summary>
    [Serializable]
    public class MemberUploadModel : DbQueryParams
    {
        /// <summary>
        /// 门店
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 0 未上传 1 已上传 2 全部
        /// </summary>
        public int IsSync { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 持卡人
        /// </summary>
        public string CardHolder { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 卡号列表
        /// </summary>
        public List<string> CardNos { get; set; }

        /// <summary>
        /// 会员ID列表
        /// </summary>
        public List<int> MemberShipIDs { get; set; }

        /// <summary>
        /// 大于0时不限卡状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 取第Start行后的一行；小于0时不分页，返回全部
        /// </summary>
        public int Start { get; set; } = -1;
    }
}
