/*
 * Maps tracking states to values from -1 to 10. Each attribute puts the value as a string first
 * and the label second, the reverse of the label-first attributes elsewhere.
 */
using SellaTix.Model.Model;

namespace SellaTix.Model.Express.Third.ShowApi.Enumeration
{
    /// <summary>
    /// 轨迹状态 
    /// </summary>
    public enum ShowApiDeliveryStatus
    {
        /// <summary>
        /// WaitQuerying is -1, so it sorts below QueryException at 0.
        /// </summary>
        [EnumDescription("-1", "待查询")]
        WaitQuerying = -1,

        [EnumDescription("0", "查询异常")]
        QueryException = 0,

        [EnumDescription("1", "暂无记录")]
        NoRecord = 1,

        [EnumDescription("2", "在途中")]
        OnTheWay = 2,

        [EnumDescription("3", "派送中")]
        Dispatch = 3,

        [EnumDescription("4", "已签收")]
        Signed = 4,

        [EnumDescription("5", "用户拒签")]
        UserRejection = 5,

        [EnumDescription("6", "疑难件")]
        DifficultExpress = 6,

        [EnumDescription("7", "无效单")]
        InvalidExpress = 7,

        [EnumDescription("8", "超时单")]
        TimeoutExpress = 8,

        [EnumDescription("9", "签收失败")]
        SignFailed = 9,

        /// <summary>
        /// Return is 10, the highest value; its attribute string "10" has to change along with it.
        /// </summary>
        [EnumDescription("10", "退回")]
        Return = 10
    }
}
