/*
 * Lists the shop platforms for one WMS vendor, each tagged with a Chinese label, a platform code
 * string and a third argument that is either 0 or 1. Values are set explicitly, so declaration
 * order does not decide them and members sit out of numeric order. Checked member by member, the
 * values cover 0 through 38 with no gaps, plus 998, 999 and 1000, so the next free small value is
 * 39. Several members share one code string, so a code alone does not pick out one member.
 */
namespace SellaTix.Model.Enumeration.WMS
{
    /// <summary>
    /// 百世云仓平台，需要显示的枚举类型
    /// </summary>
    public enum WMSEShopType4BSYC
    {
         /// <summary>
        /// 无
        /// </summary>
         [Model.EnumDescription("", "",0)]
        None=0,

        /// <summary>
         /// 淘宝/天猫
        /// </summary>
         [Model.EnumDescription("淘宝/天猫","TAOBAO",1)]
        Taobao = 1,

         /// <summary>
         /// TMallGX is 9 even though it is declared second. It shares code "TM" with TMallGXR (18).
         /// </summary>
         [Model.EnumDescription("天猫供销", "TM",1)]
         TMallGX=9,

        /// <summary>
        /// 阿里巴巴
        /// </summary>
        [Model.EnumDescription("阿里巴巴","1688",1)]
        Ali = 2,

        /// <summary>
        /// AliLST reuses Ali's code "1688", so both resolve to the same code.
        /// </summary>
        [Model.EnumDescription("阿里零售通", "1688", 1)]
        AliLST = 27,

        /// <summary>
        /// AliExpress takes the generic "OTHERS" code rather than "1688".
        /// </summary>
        [Model.EnumDescription("阿里速卖通", "OTHERS", 1)]
        AliExpress = 35,
        
        /// <summary>
        /// 京东(SOP)
        /// </summary>
        [Model.EnumDescription("京东(SOP)","JD",1)]
        JD = 3,

        /// <summary>
        /// 京东全球购
        /// </summary>
        [Model.EnumDescription("京东全球购","JD",1)]
        JDWW=21,

        /// <summary>
        /// JDSUP is one of four members coded "JD": JD 3, JDWW 21, JDSUP 16 and JDSUPDr 26.
        /// </summary>
        [Model.EnumDescription("京东供应商","JD",1)]
        JDSUP = 16,


        /// <summary>
        /// 苏宁
        /// </summary>
        [Model.EnumDescription("苏宁","SN",1)]
        Suning = 4,


        /// <summary>
        /// SNSUP shares code "SN" with Suning (4).
        /// </summary>
        [Model.EnumDescription("苏宁供应商", "SN", 1)]
        SNSUP = 19,


        /// <summary>
        /// 一号店
        /// </summary>
        [Model.EnumDescription("一号店","YHD",0)]
        YHD = 5,
        
        /// <summary>
        /// 亚马逊
        /// </summary>
        [Model.EnumDescription("亚马逊","AMAZON",1)]
        Amazon = 6,

        /// <summary>
        /// 唯品会
        /// </summary>
        [Model.EnumDescription("唯品会","WPH",1)]
        Vip = 7,

        /// <summary>
        /// VipJit and VipMP share code "WPH" with Vip (7).
        /// </summary>
        [Model.EnumDescription("唯品会JIT", "WPH", 1)]
        VipJit = 13,

        [Model.EnumDescription("唯品会MP", "WPH", 1)]
        VipMP = 37,

        /// <summary>
        /// 有赞
        /// </summary>
        [Model.EnumDescription("有赞","OTHERS",1)]
        Youzan = 8,
        /// <summary>
        /// 有赞零售
        /// </summary>
        [Model.EnumDescription("有赞零售", "OTHERS", 1)]
        YZRetail=23,

        /// <summary>
        /// YZRetailChain (36) is, like the other Youzan members, coded "OTHERS".
        /// </summary>
        [Model.EnumDescription("有赞零售连锁版", "OTHERS", 1)]
        YZRetailChain = 36,

        /// <summary>
        /// ZCY is 38, the highest value below the 998–1000 group.
        /// </summary>
        [Model.EnumDescription("政采云", "OTHERS", 1)]
        ZCY = 38,

        /// <summary>
        /// 国美
        /// </summary>
        [Model.EnumDescription("国美","GM",1)]
        GM = 10,

        /// <summary>
        /// 蜜芽
        /// </summary>
        [Model.EnumDescription("蜜芽","OTHERS",1)]
        Miya = 11,

        /// <summary>
        /// 拼多多
        /// </summary>
        [Model.EnumDescription("拼多多","OTHERS",1)]
        PinDD = 12,

        /// <summary>
        /// 微盟
        /// </summary>
        [Model.EnumDescription("微盟","OTHERS",1)]
        WeiM = 14,

        /// <summary>
        /// WMWSC is 30 and sits beside WeiM (14) only by declaration.
        /// </summary>
        [Model.EnumDescription("微盟微商城", "OTHERS", 1)]
        WMWSC = 30,

        /// <summary>
        /// 微店
        /// </summary>
        [Model.EnumDescription("微店","OTHERS",1)]
        WeiD = 15,

        /// <summary>
        /// 网易考拉
        /// </summary>
        [Model.EnumDescription("网易考拉","OTHERS",1)]
        WYKL = 17,

        /// <summary>
        /// 天猫供销（经销）
        /// </summary>
        [Model.EnumDescription("天猫供销（经销）","TM",0)]
        TMallGXR = 18,

        

        [Model.EnumDescription("人人店", "OTHERS", 1)]
        RRDian = 20,

        /// <summary>
        /// 蘑菇街
        /// </summary>
        [Model.EnumDescription("蘑菇街", "MGJ", 1)]
        MGJie = 22,


        /// <summary>
        /// XiaoD reuses MGJie's code "MGJ".
        /// </summary>
        [Model.EnumDescription("小店", "MGJ", 1)]
        XiaoD = 28,

        /// <summary>
        /// WeiFX passes 0 as the third argument. So do None, YHD, TMallGXR, XHShu and JDSUPDr;
        /// every other member passes 1.
        /// </summary>
        [Model.EnumDescription("启博微分销", "OTHERS", 0)]
        WeiFX = 24,

        [Model.EnumDescription("小红书", "OTHERS", 0)]
        XHShu = 25,

        /// <summary>
        /// 京东供应商（发货给京东）
        /// </summary>
        [Model.EnumDescription("京东供应商（发货给京东）不显示", "JD", 0)]
        JDSUPDr = 26,

        [Model.EnumDescription("销客多", "OTHERS", 1)]
        XKDuo = 29,

        /// <summary>
        /// DangDW is 31, and BeiD (34) is declared before DDingTMS (33).
        /// </summary>
        [Model.EnumDescription("当当网","OTHERS",1)]
        DangDW = 31, 
        [Model.EnumDescription("贝贝网", "OTHERS", 1)]
        BeiBW = 32,

        [Model.EnumDescription("贝店", "OTHERS", 1)]
        BeiD = 34,

        [Model.EnumDescription("钉钉TMS", "OTHERS", 1)]
        DDingTMS = 33,

        /// <summary>
        /// 自建商城（商）
        /// </summary>
        [Model.EnumDescription("自建商城（商）","OTHERS",1)]
        SelfMall = 998,

        /// <summary>
        /// 自建商城（管）
        /// </summary>
        [Model.EnumDescription("自建商城（管）","OTHERS",1)]
        SelfMallG = 1000,

        /// <summary>
        /// 其他
        /// </summary>
        [Model.EnumDescription("其他","OTHERS",1)]
        Other = 999,
    }
}
