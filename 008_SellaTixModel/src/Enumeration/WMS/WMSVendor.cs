namespace SellaTix.Model.Enumeration.WMS
{
    /// <summary>
    /// WMS枚举
    /// </summary>
    public enum WMSVendor
    {
        /// <summary>
        /// 易坤仓储
        /// </summary>
        [Model.EnumDescription("易坤仓储", "1", 1)]
        YKCC = 1,

        /// <summary>
        /// 巨沃仓储
        /// </summary>
        [Model.EnumDescription("巨沃仓储", "1", 1)]
        JWCC = 2,

        /// <summary>
        /// 综合信兴物流
        /// </summary>
        [Model.EnumDescription("综合信兴物流", "1", 1)]
        ISH = 3,

        /// <summary>
        /// 百世云仓
        /// </summary>
        [Model.EnumDescription("百世云仓", "1", 1)]
        BSYC = 4,

        /// <summary>
        /// 神农
        /// </summary>
        [Model.EnumDescription("神农", "1", 1)]
        SN = 5,

        /// <summary>
        /// 通天晓
        /// </summary>
        [Model.EnumDescription("通天晓", "1", 1)]
        TTX = 6,

        /// <summary>
        /// 韵达联合仓
        /// </summary>
        [Model.EnumDescription("韵达联合仓", "1", 1)]
        YUNDALHC = 7,

        /// <summary>
        /// 怡亚通
        /// </summary>
        [Model.EnumDescription("怡亚通", "1", 1)]
        YYT = 8,

        /// <summary>
        /// 赢路
        /// </summary>
        [Model.EnumDescription("赢路", "1", 1)]
        EROAD = 9,

        /// <summary>
        /// 菜鸟WMS
        /// </summary>
        [Model.EnumDescription("菜鸟WMS", "1", 1)]
        CNWMS = 10,

        /// <summary>
        /// 菜鸟面单
        /// </summary>
        [Model.EnumDescription("菜鸟面单", "1", 1)]
        CNMD = 11,

        /// <summary>
        /// 旺店通
        /// </summary>
        [Model.EnumDescription("旺店通", "1", 1)]
        WDT = 12,

        /// <summary>
        /// 日日顺
        /// </summary>
        [Model.EnumDescription("日日顺", "1", 1)]
        RRS = 13,

        /// <summary>
        /// 仓卫士一号
        /// </summary>
        [Model.EnumDescription("仓卫士一号", "1", 1)]
        CWSYH = 14,

        /// <summary>
        /// 顺丰云仓
        /// </summary>
        [Model.EnumDescription("顺丰云仓", "1", 1)]
        SFYC = 15,

        /// <summary>
        /// 吉客云wms
        /// </summary>
        [Model.EnumDescription("吉客云WMS", "1", 1)]
        JKYWMS = 16,

        /// <summary>
        /// 爱邮云仓
        /// </summary>
        [Model.EnumDescription("爱邮云仓", "1", 1)]
        AYYC = 17,

        /// <summary>
        /// 驼铃网仓
        /// </summary>
        [Model.EnumDescription("驼铃网仓", "1", 1)]
        TLWC = 18,

        /// <summary>
        /// 发网仓配
        /// </summary>
        [Model.EnumDescription("发网仓配", "1", 1)]
        FWCP = 19,

        /// <summary>
        /// 圣特尔WMS
        /// </summary>
        [Model.EnumDescription("圣特尔WMS", "1", 1)]
        STERWMS = 20,

        /// <summary>
        /// 九曳仓储
        /// </summary>
        [Model.EnumDescription("九曳仓储", "1", 1)]
        JYCC = 21,

        /// <summary>
        /// 柚可wms
        /// </summary>
        [Model.EnumDescription("柚可WMS", "1", 1)]
        YKWMS = 22,
        /// <summary>
        /// 金库WMS
        /// </summary>
        [Model.EnumDescription("金库WMS", "1", 1)]
        JKWMS = 23,
        /// <summary>
        /// 越海WMS
        /// </summary>
        [Model.EnumDescription("越海WMS", "1", 1)]
        YHWMS = 24,
        /// <summary>
        /// 中仓物流通
        /// </summary>
        [Model.EnumDescription("中仓物流通", "1", 1)]
        ZCWLT = 25,
        /// <summary>
        /// FLUXWMS仓
        /// </summary>
        [Model.EnumDescription("FLUXWMS仓", "1", 1)]
        FLUXWMS = 26,
        /// <summary>
        /// 景天WMS
        /// </summary>
        [Model.EnumDescription("景天WMS", "1", 1)]
        JTWMS = 27,

        /// <summary>
        /// 心怡电商仓库管理系统
        /// </summary>
        [Model.EnumDescription("心怡电商仓库管理系统", "1", 1)]
        XYWMS = 28,

        /// <summary>
        /// 京东云物流
        /// </summary>
        [Model.EnumDescription("京东云物流", "3", 1)]
        JDCloud = 60,

        /// <summary>
        /// 京东沧海
        /// </summary>
        [Model.EnumDescription("京东沧海", "6", 1)]
        JDCH = 70,

        /// <summary>
        /// 锐特
        /// </summary>
        [Model.EnumDescription("锐特", "4", 1)]
        RuiTe = 99,

        /// <summary>
        /// 合汇世纪
        /// </summary>
        [Model.EnumDescription("合汇世纪", "5", 1)]
        HHSJ = 100,

        /// <summary>
        /// 回传特殊定制
        /// </summary>
        [Model.EnumDescription("回传特殊定制", "1", 1)]
        TSDZ = 101,
        贰拾叁云 = 102
    }
}
