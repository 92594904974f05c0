using System.Collections.Generic;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员服务配置保存
    /// </summary>
    public class MemberListModel
    {
        /// <summary>
        /// 配置列表
        /// </summary>
        public List<MemberShipCfgModel> MemberShipCfgData { get; set; }
    }
}
