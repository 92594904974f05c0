/*
 * Numbers inbound and outbound bill types contiguously from None = 0 through 32, with no gaps.
 * Some members use Chinese identifiers, which are valid C# names.
 */
namespace SellaTix.Model.Enumeration.WMS
{
    /// <summary>
    /// 出入库单类型
    /// </summary>
    public enum WMSOrderType
    {
        None = 0,
        JYCK = 1,
        HHCK = 2,
        BFCK = 3,
        PTCK = 4,
        DBCK = 5,
        B2BRK = 6,
        QTCK = 7,
        SCRK = 8,
        LYRK = 9,
        CCRK = 10,
        CGRK = 11,
        DBRK = 12,
        QTRK = 13,
        XTRK = 14,
        THRK = 15,
        HHRK = 16,
        CNJG = 17,
        CGTH = 18,
        B2BCK = 19,
        XSCK = 20,
        TGYSCK = 21,
        BSCK = 22,
        BYRK = 23,
        SFC = 24,
        PFC = 25,
        OTR = 26,
        RTW = 27,
        RTO = 28,
        /// <summary>
        /// From 29 on, members are named in Chinese, and the values continue without gaps.
        /// </summary>
        销售换货订单 = 29,
        生产领料 = 30,
        借货出库 = 31,
        交易借货出库 = 32
    }
}
