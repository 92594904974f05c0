using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员服务配置列表查询
    /// </summary>
    [Serializable]
    public class MemberShipCfgGridModel : DbQueryParams
    {
    }
}
