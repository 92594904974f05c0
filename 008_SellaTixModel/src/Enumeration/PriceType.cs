namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// Numbering starts at 1, not 0, so a default of 0 matches no price kind. The ten preset prices
    /// run from 2 to 11, which makes PreSalePriceN equal to N+1; for example, PreSalePrice5 is 6.
    /// Any new price kind should take 16 or higher so the existing numbers stay put.
    /// </summary>
    public enum PriceType
    {
        /// <summary>
        /// 网店商品单价
        /// </summary>
        [Model.EnumDescription("网店商品单价")]
        EShopPrice = 1,
        /// <summary>
        /// 预设售价1
        /// </summary>
        [Model.EnumDescription("预设售价1")]
        PreSalePrice1 = 2,

        /// <summary>
        /// 预设售价2
        /// </summary>
        [Model.EnumDescription("预设售价2")]
        PreSalePrice2 = 3,

        /// <summary>
        /// 预设售价3
        /// </summary>
        [Model.EnumDescription("预设售价3")]
        PreSalePrice3 = 4,

        /// <summary>
        /// 预设售价4
        /// </summary>
        [Model.EnumDescription("预设售价4")]
        PreSalePrice4 = 5,

        /// <summary>
        /// 预设售价5
        /// </summary>
        [Model.EnumDescription("预设售价5")]
        PreSalePrice5 = 6,

        /// <summary>
        /// 预设售价6
        /// </summary>
        [Model.EnumDescription("预设售价6")]
        PreSalePrice6 = 7,

        /// <summary>
        /// 预设售价7
        /// </summary>
        [Model.EnumDescription("预设售价7")]
        PreSalePrice7 = 8,

        /// <summary>
        /// 预设售价8
        /// </summary>
        [Model.EnumDescription("预设售价8")]
        PreSalePrice8 = 9,

        /// <summary>
        /// 预设售价9
        /// </summary>
        [Model.EnumDescription("预设售价9")]
        PreSalePrice9 = 10,

        /// <summary>
        /// 预设售价10
        /// </summary>
        [Model.EnumDescription("预设售价10")]
        PreSalePrice10 = 11,

        /// <summary>
        /// 零售价
        /// </summary>
        [Model.EnumDescription("零售价")]
        RetailPrice = 12,

        /// <summary>
        /// 最低售价
        /// </summary>
        [Model.EnumDescription("最低售价")]
        LowSalePrice = 13,

        /// <summary>
        /// 最高售价
        /// </summary>
        [Model.EnumDescription("最高售价")]
        TopSalePrice = 14,

        /// <summary>
        /// 价格跟踪
        /// </summary>
        [Model.EnumDescription("价格跟踪")]
        PriceTrack = 15
        
    }
}
