namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// 返回码
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Zero means success and every failure is negative. Codes from 0 to -10 cover
        /// request-level and parsing errors.
        /// </summary>
        Suceessed = 0,//'成功'
        Failed = -1,//'内部服务器错误'
        Missing_Required_Arguments = -2,// '缺少必选参数'
        Required_Arguments_Empty = -3,// '参数不允许为空'
        Invalid_Arguments = -4,// '参数无效'
        Invalid_Sign = -5,// 'SIGN无效'
        Invalid_TimeStamp = -6,// 'TIMESTAMP无效'
        Invalid_JsonData = -7,// 'JSON格式错误'
        Invalid_Xml = -8,// 'XML格式错误'
        Invalid_Arguments_ValidateFailed = -9,// '参数验证失败'
        Invalid_CompanyInfo = -10,// '企业信息异常'

        /// <summary>
        /// Codes in the -1000 range are business errors about shops, companies, sessions and
        /// orders. The spelling of member names such as Suceessed must stay as written, because
        /// callers reference those names.
        /// </summary>
        EShop_Not_Exist = -1001,//'网店绑定信息不存在'
        EShop_Is_Stop = -1002,// '网店已停用'
        Company_Not_Exist = -1003,// '企业不存在'
        Company_Repeat = -1004,// '当前用户账号信息在物流API存在多个相同企业信息'
        Profiled_Expired = -1005,// '账户已到期'
        Logistics_Not_Exist = -1006,// '物流公司不存在'
        SellerCid_Not_Exist = -1007,// '卖家物流公司代码不存在'
        Program_Inner_Error = -1008,// '程序内部错误'
        Taobao_Api_Error = -1009,// '淘宝API接口调用报错'
        EshopCount_Invalid = -1010,// '网店数量不符合规范'
        Company_Overdue = -1011,// '企业账户已过期，请联系客户经理'
        Operator_Not_Exist = -1012,// '操作员不存在'
        Base_Limit_Error = -1013,// '资料数量超过系统规定'
        Session_Invalid = -1014,// '授权码已失效，请重新登录'
        Order_Not_Exist = -1015,// '订单不存在'
        Order_Status_Error = -1016,// '订单状态有误，不允许该操作'
        Order_Details_Error = -1017,// '订单信息有误'
        Order_Status_Update_Error = -1018,// '订单状态更新失败'
        Authentication_Failed = -1019,// '鉴权失败'
        Flow_Overrun = -1020,// '您今日流量已超过系统限制'
        API_Close = -1021,// 'API服务关闭'
        Too_Many_Elements = -1022,// '参数请求过大，请求失败'
        NoLimit_Company = -1023,// '需要提供授权方appkey或appSecret，且appkey或appSecret无效'

        /// <summary>
        /// -9999 is set apart from both ranges and marks a temporary busy state that can be
        /// retried.
        /// </summary>
        System_Busy = -9999 // '系统繁忙，请稍候重试'

    }

    
}
