/*
 * Declares an empty abstract root for model classes and two enumerations: BaseType, for kinds of
 * base data, and EShopType, for online shop platforms. Most members carry an EnumDescription
 * attribute. BaseType passes a single key such as Base_Whs. EShopType passes a Chinese name, a
 * group code and a 0 or 1 flag. Every member has an explicit number, so reordering the
 * declarations changes nothing, but changing a number changes what an existing integer casts back
 * to.
 */
using System;

namespace SellaTix.Model
{
    /// <summary>
    /// Has no members; DBModel below derives from it.
    /// </summary>
    [Serializable]
    public abstract class BaseModel
    {

    }
}

namespace SellaTix.Model
{
    using Carpa.Logging;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using SellaTix.Model.Model;

    /// <summary>
    /// Numbered 0 to 30 without gaps, with 0 meaning no base data. None, TCArea, TreeNodeManage,
    /// PriceSet, FreightSet, LogisticsMould, Account and EmpCat have no EnumDescription, so they
    /// have no key to look up.
    /// </summary>
    public enum BaseType
    {
        /// <summary>
        /// 无基础资料
        /// </summary>
        None = 0,
        /// <summary>
        /// 网店
        /// </summary>
        [EnumDescription("Base_EShop")]
        EShop = 1,
        /// <summary>
        /// 物流公司
        /// </summary>
        [EnumDescription("Base_Logistics")]
        Logistics = 2,
        /// <summary>
        /// 仓库
        /// </summary>
        [EnumDescription("Base_Whs")]
        Whs = 3,
        /// <summary>
        /// 虚仓
        /// </summary>
        [EnumDescription("Base_WhsPt")]
        WhsPt = 4,
        /// <summary>
        /// 订单标记
        /// </summary>
        [EnumDescription("Base_OrderFlag")]
        OrderFlag = 5,
        /// <summary>
        /// 部门
        /// </summary>
        [EnumDescription("Base_Dept")]
        Dept = 6,
        /// <summary>
        /// 职员
        /// </summary>
        [EnumDescription("Base_Emp")]
        Employee = 7,
        /// <summary>
        /// 省市区
        /// </summary>
        TCArea = 8,
        /// <summary>
        /// 国家
        /// </summary>
        [EnumDescription("Base_DeliveryArea")]
        DeliveryArea = 9,
        /// <summary>
        /// 资源权限
        /// </summary>
        TreeNodeManage = 10,
        /// <summary>
        /// 商品资料
        /// </summary>
        [EnumDescription("Goods_Info")]
        Goods = 11,
        /// <summary>
        /// Has neither a doc comment nor a key.
        /// </summary>
        PriceSet = 12,
        /// <summary>
        /// 自定义属性
        /// </summary>
        [EnumDescription("Goods_Custom")]
        GoodsCustomProperties = 13,
        /// <summary>
        /// 组套资料
        /// </summary>
        [EnumDescription("Goods_Suite")]
        GoodsSuite = 14,
        /// <summary>
        /// 赠品规则
        /// </summary>
        [EnumDescription("Goods_GiftRule")]
        GiftRule = 15,
        /// <summary>
        /// 运费设置
        /// </summary>
        FreightSet = 16,
        /// <summary>
        /// 物流公司快递模版
        /// </summary>
        LogisticsMould = 17,
        /// <summary>
        /// 售后原因
        /// </summary>
        [EnumDescription("Base_AFReason")]
        AfterSaleReason = 18,
        /// <summary>
        /// 门店
        /// </summary>
        [EnumDescription("Base_Store")]
        Store = 19,
        /// <summary>
        /// 物流公司账号
        /// </summary>
        Account = 20,
        /// <summary>
        /// 操作员
        /// </summary>
        [EnumDescription("Base_Operator")]
        Operator = 21,
        /// <summary>
        /// 店铺上下架
        /// </summary>
        [EnumDescription("OmniChannel_ShopUpload")]
        ShopUpload = 22,
        /// <summary>
        /// 商品SKU
        /// </summary>
        [EnumDescription("Base_Goods_SKU")]
        SKU = 23,
        /// <summary>
        /// 赋码规则管理
        /// </summary>
        [EnumDescription("Goods_MCCode")]
        MCCodeManage = 24,
        /// <summary>
        /// 序列号管理
        /// </summary>
        [EnumDescription("Goods_SerialNumber")]
        SerialNumber = 25,
        /// <summary>
        /// 计量单位
        /// </summary>
        [EnumDescription("Goods_Unit")]
        Unit = 26,
        /// <summary>
        /// 商品编辑
        /// </summary>
        [EnumDescription("Goods_Upload")]
        GoodsUpload = 27,
        /// <summary>
        /// 商家分类
        /// </summary>
        [EnumDescription("Base_BType")]
        BType = 28,
        /// <summary>
        /// 测评站资料
        /// </summary>
        [EnumDescription("Base_InspeStation")]
        InspeStation = 29,
        /// <summary>
        /// The highest value, 30, again with no doc comment or key.
        /// </summary>
        EmpCat = 30
    }

    /// <summary>
    /// Values run 1 to 39 with 25 unused, then jump to 998–1005. Declarations are grouped by
    /// related platform, not by number, so read each assigned value rather than the position.
    /// </summary>
    public enum EShopType
    {
        /// <summary>
        /// Empty name and code, and a 0 flag.
        /// </summary>
        [EnumDescription("", "", 0)]
        None = 0,
        [EnumDescription("淘宝/天猫", "TB", 1)]
        Taobao = 1,
        /// <summary>
        /// Related platforms share the second argument; most single platforms below share OTHERS.
        /// </summary>
        [EnumDescription("天猫供销", "TM", 1)]
        TMallGX = 9,

        [EnumDescription("阿里巴巴", "1688", 1)]
        Ali = 2,
        [EnumDescription("阿里零售通", "1688", 1)]
        AliLST = 27,
        [EnumDescription("阿里速卖通", "OTHERS", 1)]
        AliExpress = 35,

        [EnumDescription("京东(SOP)", "JD", 1)]
        JD = 3,
        [EnumDescription("京东全球购", "JD", 1)]
        JDWW = 21,
        [EnumDescription("京东供应商", "JD", 1)]
        JDSUP = 16,

        [EnumDescription("苏宁", "SN", 1)]
        Suning = 4,
        [EnumDescription("苏宁供应商", "SN", 1)]
        SNSUP = 19,

        /// <summary>
        /// Its third argument is 0 rather than 1, as it is for None and three members further down.
        /// </summary>
        [EnumDescription("一号店", "YHD", 0)]
        YHD = 5,
        [EnumDescription("亚马逊", "AMAZON", 1)]
        Amazon = 6,

        [EnumDescription("唯品会", "WPH", 1)]
        Vip = 7,
        [EnumDescription("唯品会JIT", "WPH", 1)]
        VipJit = 13,
        [EnumDescription("唯品会MP", "WPH", 1)]
        VipMP = 37,

        [EnumDescription("有赞", "OTHERS", 1)]
        Youzan = 8,
        [EnumDescription("有赞零售", "OTHERS", 1)]
        YZRetail = 23,
        [EnumDescription("有赞零售连锁版", "OTHERS", 1)]
        YZRetailChain = 36,
        [EnumDescription("政采云", "OTHERS", 1)]
        ZCY = 38,

        [EnumDescription("国美", "GM", 1)]
        GM = 10,
        [EnumDescription("蜜芽", "OTHERS", 1)]
        Miya = 11,
        
        [EnumDescription("拼多多", "OTHERS", 1)]
        PinDD = 12,
        [EnumDescription("微盟", "OTHERS", 1)]
        WeiM = 14,
        [EnumDescription("微盟微商城", "OTHERS", 1)]
        WMWSC = 30,

        [EnumDescription("微店", "OTHERS", 1)]
        WeiD = 15,
        [EnumDescription("网易考拉", "OTHERS", 1)]
        WYKL = 17,
        /// <summary>
        /// Another member whose third argument is 0.
        /// </summary>
        [EnumDescription("天猫供销（经销）", "TM", 0)]
        TMallGXR = 18,
        

        [EnumDescription("人人店", "OTHERS", 1)]
        RRDian = 20,
        [EnumDescription("蘑菇街", "MGJ", 1)]
        MGJie = 22,
        [EnumDescription("小店", "MGJ", 1)]
        XiaoD = 28,
        [EnumDescription("启博微分销", "OTHERS", 0)]
        WeiFX = 24,
        /// <summary>
        /// Also has 0 as its third argument.
        /// </summary>
        [EnumDescription("京东供应商（发货给京东）不显示", "JD", 0)]
        JDSUPDr = 26,
        [EnumDescription("销客多", "OTHERS", 1)]
        XKDuo = 29,
        [EnumDescription("当当网", "OTHERS", 1)]
        DangDW = 31,
        [EnumDescription("贝贝网", "OTHERS", 1)]
        BeiBW = 32,
        [EnumDescription("贝店", "OTHERS", 1)]
        BeiD = 34,
        [EnumDescription("钉钉TMS", "OTHERS", 1)]
        DDingTMS = 33,
        [EnumDescription("小红书", "OTHERS", 1)]
        Xiaohongshu = 39,
        /// <summary>
        /// 998, 1000 and 999 are declared out of numeric order.
        /// </summary>
        [EnumDescription("自建商城（商）", "OTHERS", 1)]
        SelfMall = 998,
        [EnumDescription("自建商城（管）", "OTHERS", 1)]
        SelfMallG = 1000,
        [EnumDescription("其他", "OTHERS", 1)]
        Other = 999,
        /// <summary>
        /// Members from here to 1005 have no EnumDescription, so they carry no name, code or flag.
        /// </summary>
        WeiXin = 1001,
        FZ = 1002,
        ShopBusiness = 1003,
        Retail = 1004,
        KDTEshop = 1005
    }
}
