/*
 * Maps service return codes. 0 means success, -1 to -6 are call and transport errors, -1000 is
 * maintenance, and -1002 to -1013 are credential and permission failures. The first attribute
 * string repeats each numeric value.
 */
using SellaTix.Model.Model;

namespace SellaTix.Model.Express.Third.ShowApi.Enumeration
{
    /// <summary>
    /// 返回码 
    /// </summary>
    public enum ShowApiResCode
    {
        /// <summary>
        /// Success is the only non-negative code, so any value below 0 is a failure.
        /// </summary>
        [EnumDescription("0", "成功")]
        Success = 0,

        [EnumDescription("-1", "系统调用错误")]
        SystemCallError = -1,

        [EnumDescription("-2", "可调用次数或金额为0")]
        BalanceWithout = -2,

        [EnumDescription("-3", "读取超时")]
        ReadTimeout = -3,

        [EnumDescription("-4", "服务端返回数据解析错误")]
        DataParsingError = -4,

        [EnumDescription("-5", "后端服务器DNS解析错误")]
        DNSParsingError = -5,

        [EnumDescription("-6", "服务不存在或未上线")]
        ServiceNotExist = -6,

        /// <summary>
        /// -1000 stands alone in its range, and no member has -1001, so the -100x sequence resumes
        /// at -1002.
        /// </summary>
        [EnumDescription("-1000", "系统维护")]
        SystemMaintenance = -1000,

        [EnumDescription("-1002", "showapi_appid字段必传")]
        ShowApi_AppId_Required = -1002,

        [EnumDescription("-1003", "showapi_sign字段必传")]
        ShowApi_Sign_Required = -1003,

        /// <summary>
        /// SignError is -1004 and its attribute string is "-1004". The two must be kept equal when
        /// either one changes.
        /// </summary>
        [EnumDescription("-1004", "签名sign验证有误")]
        SignError = -1004,

        [EnumDescription("-1005", "showapi_timestamp无效")]
        ShowApi_Timestamp_Invalid = -1005,

        [EnumDescription("-1006", "app无权限调用接口")]
        AppUnauthorizedCallApi = -1006,

        [EnumDescription("-1007", "没有订购套餐")]
        NoOrderingPackage = -1007,

        [EnumDescription("-1008", "服务商关闭对您的调用权限")]
        ServiceProviderCloseYourPermission = -1008,

        [EnumDescription("-1009", "调用频率受限")]
        CallFrequencyLimited = -1009,

        [EnumDescription("-1010", "找不到您的应用")]
        AppNotFind = -1010,

        [EnumDescription("-1011", "子授权app_child_id无效")]
        App_Child_Id_Invalid = -1011,

        [EnumDescription("-1012", "子授权已过期或失效")]
        SubauthorizationExpiredOrInvalid = -1012,

        /// <summary>
        /// -1013 is the lowest value and ends the sequence begun at -1002.
        /// </summary>
        [EnumDescription("-1013", "子授权ip受限")]
        SubauthorizationIpAdressLimited = -1013
    }
}
