namespace SellaTix.Model.Enumeration.WMS
{
    public enum WMSType
    {
        /// <summary>
        /// NONE (0) has no description, so any lookup by description finds nothing for it. The
        /// numbers 3 to 6 match the second attribute argument used by WMSVendor's JDCloud, RuiTe,
        /// HHSJ and JDCH.
        /// </summary>
        NONE=0,
        /// <summary>
        /// 奇门WMS
        /// </summary>
        [Model.EnumDescription("奇门")]
        QM = 1,

        /// <summary>
        /// 顺丰仓储
        /// </summary>
        [Model.EnumDescription("顺丰")]
        SF = 2,

        /// <summary>
        /// 京东物流
        /// </summary>
        [Model.EnumDescription("京东物流")]
        JD = 3,
        /// <summary>
        /// 锐特WMS
        /// </summary>
        [Model.EnumDescription("锐特")]
        RTe = 4,
        /// <summary>
        /// 合汇世纪
        /// </summary>
        [Model.EnumDescription("合汇世纪","",0)]
        HHSJ = 5,
        /// <summary>
        /// 京东沧海
        /// </summary>
        [Model.EnumDescription("京东沧海","",0)]
        JDCH = 6,
        飞驰 = 7,
        捷康 = 8,
        Rio = 9,
        WMSNEXT = 10,
        WMS是处方单 = 11
    }
}
