using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using SellaTix.Model.Model;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// 可配置项 
    /// </summary>
    public enum PrintConfigKey
    {
        /// <summary>
        /// 寄件人姓名
        /// </summary>
        [Model.EnumDescription("寄件人姓名")]
        PostLinkMan,
        /// <summary>
        /// 寄件人电话
        /// </summary>
        [Model.EnumDescription("寄件人电话")]
        PostTel,
        /// <summary>
        /// 寄件人地址
        /// </summary>
        [Model.EnumDescription("寄件人地址")]
        PostFullAddr,
        /// <summary>
        /// 收件人姓名
        /// </summary>
        [Model.EnumDescription("收件人姓名")]
        Receiver,
        /// <summary>
        /// 收件人手机
        /// </summary>
        [Model.EnumDescription("收件人手机")]
        MTel,
        /// <summary>
        /// 收件人地址
        /// </summary>
        [Model.EnumDescription("收件人地址")]
        FullAddr,
        /// <summary>
        /// 物流单号
        /// </summary>
        [Model.EnumDescription("物流单号")]
        LogistBillCode,
        /// <summary>
        /// 仓库发货人
        /// </summary>
        [Model.EnumDescription("仓库发货人")]
        WhsLinkMan,
        /// <summary>
        /// 仓库发货人联系电话
        /// </summary>
        [Model.EnumDescription("仓库发货人联系电话")]
        WhsTel,
        /// <summary>
        /// 仓库发货地址
        /// </summary>
        [Model.EnumDescription("仓库发货地址")]
        WhsFullAddr,


        /// <summary>
        /// '寄件人网店名称'
        /// </summary>
        [Model.EnumDescription("寄件人网店名称")]
        EShopName,
        /// <summary>
        ///'网店联系人'
        /// </summary>
        [Model.EnumDescription("网店联系人")]
        EShopLinkMan_2,
        /// <summary>
        ///'网店联系电话'
        /// </summary>
        [Model.EnumDescription("网店联系电话")]
        EShopTel_2,
        /// <summary>
        ///'网店所在省'
        /// </summary>
        [Model.EnumDescription("网店所在省")]
        EShopProvince,
        /// <summary>
        ///'网店所在市'
        /// </summary>
        [Model.EnumDescription("网店所在市")]
        EShopCity,
        /// <summary>
        ///'网店所在区'
        /// </summary>
        [Model.EnumDescription("网店所在区")]
        EShopDistrict,
        /// <summary>
        ///'网店详细地址'
        /// </summary>
        [Model.EnumDescription("网店详细地址")]
        EShopAddress,
        /// <summary>
        ///'网店地址'
        /// </summary>
        [Model.EnumDescription("网店地址")]
        EShopFullAddr_2,
        /// <summary>
        ///'网店邮编'
        /// </summary>
        [Model.EnumDescription("网店邮编")]
        EShopPostCode,
        /// <summary>
        ///'收件人淘宝帐号'
        /// </summary>
        [Model.EnumDescription("收件人淘宝帐号")]
        BuyerAccount,
        /// <summary>
        ///'收件人手机及电话'
        /// </summary>
        [Model.EnumDescription("收件人手机及电话")]
        MTelAndTel,
        /// <summary>
        ///'收件省'
        /// </summary>
        [Model.EnumDescription("收件省")]
        Province,
        /// <summary>
        ///'收件市'
        /// </summary>
        [Model.EnumDescription("收件市")]
        City,
        /// <summary>
        ///'收件区'
        /// </summary>
        [Model.EnumDescription("收件区")]
        District,
        /// <summary>
        ///'收件详细地址'
        /// </summary>
        [Model.EnumDescription("收件详细地址")]
        Address,
        /// <summary>
        ///'收件邮政编码'
        /// </summary>
        [Model.EnumDescription("收件邮政编码")]
        PostCode,
        /// <summary>
        ///'销售单号'
        /// </summary>
        [Model.EnumDescription("销售单号")]
        BillCode,
        /// <summary>
        ///'网上订单号'
        /// </summary>
        [Model.EnumDescription("网上订单号")]
        EShopBillCode,
        /// <summary>
        ///'交易创建时间'
        /// </summary>
        [Model.EnumDescription("交易创建时间")]
        ECreateTimeStr,
        /// <summary>
        ///'参考运费'
        /// </summary>
        [Model.EnumDescription("参考运费")]
        FreightTotal,
        /// <summary>
        ///'买家所付运费'
        /// </summary>
        [Model.EnumDescription("买家所付运费")]
        BuyFreight,
        /// <summary>
        ///'付款时间'
        /// </summary>
        [Model.EnumDescription("付款时间")]
        PayTimeStr,
        /// <summary>
        /// 产品类型
        /// </summary>
        [Model.EnumDescription("产品类型")]
        SFExpressType,
        /// <summary>
        /// 目的地代码
        /// </summary>
        [Model.EnumDescription("目的地代码")]
        SFDestinationCode,
        /// <summary>
        /// 目的分拨名称
        /// </summary>
        [Model.EnumDescription("目的分拨名称")]
        DestAllocateName,
        /// <summary>
        /// 目的分拨ID
        /// </summary>
        [Model.EnumDescription("目的分拨ID")]
        DestAllocateId,
        /// <summary>
        ///'货到付款应付'
        /// </summary>
        [Model.EnumDescription("货到付款应付")]
        CODTotal,
        /// <summary>
        ///'商品合计数量'
        /// </summary>
        [Model.EnumDescription("商品合计数量")]
        BillQty,
        /// <summary>
        ///'订单参考重量'
        /// </summary>
        [Model.EnumDescription("订单参考重量")]
        Weight,
        /// <summary>
        ///'订单称重重量'
        /// </summary>
        [Model.EnumDescription("订单称重重量")]
        RealWeight,
        /// <summary>
        ///'商品合计金额,订单原金额'
        /// </summary>
        [Model.EnumDescription("商品合计金额,订单原金额")]
        Total,
        /// <summary>
        ///'优惠金额'
        /// </summary>
        [Model.EnumDescription("优惠金额")]
        Privilege,
        /// <summary>
        ///'买家留言'
        /// </summary>
        [Model.EnumDescription("买家留言")]
        BuyMessage,
        /// <summary>
        ///'卖家备注'
        /// </summary>
        [Model.EnumDescription("卖家备注")]
        Remark,
        /// <summary>
        ///'二次备注'
        /// </summary>
        [Model.EnumDescription("二次备注")]
        Remark2,
        /// <summary>
        ///'经手人'
        /// </summary>
        [Model.EnumDescription("经手人")]
        ElyName,
        /// <summary>
        ///'配货人'
        /// </summary>
        [Model.EnumDescription("配货人")]
        PickElyName,
        /// <summary>
        ///'验货人'
        /// </summary>
        [Model.EnumDescription("验货人")]
        InsElyName,
        /// <summary>
        ///'称重人'
        /// </summary>
        [Model.EnumDescription("称重人")]
        WeightElyName,
        /// <summary>
        ///'打印时间'
        /// </summary>
        [Model.EnumDescription("打印时间")]
        SendPrintDateStr,
        /// <summary>
        ///'打印流水号'
        /// </summary>
        [Model.EnumDescription("打印流水号")]
        PrintSNo,
        /// <summary>
        ///'是否需要发票'
        /// </summary>
        [Model.EnumDescription("是否需要发票")]
        IsInvoice,
        /// <summary>
        ///'发票抬头'
        /// </summary>
        [Model.EnumDescription("发票抬头")]
        InvoiceTitle,
        /// <summary>
        ///'商品数量不含赠品'
        /// </summary>
        [Model.EnumDescription("商品数量不含赠品")]
        GoodsQty,
        /// <summary>
        ///'SKU种类数'
        /// </summary>
        [Model.EnumDescription("SKU种类数")]
        SKUCount,
        /// <summary>
        ///'四段码'
        /// </summary>
        [Model.EnumDescription("四段码")]
        FourSegmentCode,
        /// <summary>
        ///'保价金额'
        /// </summary>
        [Model.EnumDescription("保价金额")]
        INSUREValue,
        /// <summary>
        ///'付款方式'
        /// </summary>
        [Model.EnumDescription("付款方式")]
        PayMentThree,
        /// <summary>
        ///'月结账号'
        /// </summary>
        [Model.EnumDescription("月结账号")]
        SFCustomPayID,
        /// <summary>
        ///'第三方地区'
        /// </summary>
        [Model.EnumDescription("第三方地区")]
        ThirdParty,
        /// <summary>
        ///'声明价值'
        /// </summary>
        [Model.EnumDescription("声明价值")]
        DeclaredValue,
        /// <summary>
        ///'定时派送'
        /// </summary>
        [Model.EnumDescription("定时派送")]
        TimingDelivery,
        /// <summary>
        ///'计费重量'
        /// </summary>
        [Model.EnumDescription("计费重量")]
        ChargedWeight,
        /// <summary>
        ///'包装费用'
        /// </summary>
        [Model.EnumDescription("包装费用")]
        PKFREE,
        /// <summary>
        ///'费用合计'
        /// </summary>
        [Model.EnumDescription("费用合计")]
        TotalCost,
        /// <summary>
        ///'收件员'
        /// </summary>
        [Model.EnumDescription("收件员")]
        ReceiverMember,
        /// <summary>
        ///'派件员'
        /// </summary>
        [Model.EnumDescription("派件员")]
        SendMember,
        /// <summary>
        ///'卡号'
        /// </summary>
        [Model.EnumDescription("卡号")]
        CUSTID,
        /// <summary>
        ///'贷款'
        /// </summary>
        [Model.EnumDescription("贷款")]
        COD,
        /// <summary>
        ///'E标签'
        /// </summary>
        [Model.EnumDescription("E标签")]
        EMark,
        /// <summary>
        ///'时效服务'
        /// </summary>
        [Model.EnumDescription("时效服务")]
        TimerDelivery,
        /// <summary>
        ///'核对码'
        /// </summary>
        [Model.EnumDescription("核对码")]
        CheckCode,
        /// <summary>
        ///'始发分拨中心名称'
        /// </summary>
        [Model.EnumDescription("始发分拨中心名称")]
        SourcetSortCenterName,
        /// <summary>
        ///'始发道口号'
        /// </summary>
        [Model.EnumDescription("始发道口号")]
        OriginalCrossCode,
        /// <summary>
        ///'目的分拨中心名称'
        /// </summary>
        [Model.EnumDescription("目的分拨中心名称")]
        TargetSortCenterName,
        /// <summary>
        ///'目的道口号'
        /// </summary>
        [Model.EnumDescription("目的道口号")]
        DestinationCrossCode,
        /// <summary>
        ///'目的站点名称'
        /// </summary>
        [Model.EnumDescription("目的站点名称")]
        SiteName,
        /// <summary>
        ///'路区'
        /// </summary>
        [Model.EnumDescription("路区")]
        Road,
        /// <summary>
        ///'时效'
        /// </summary>
        [Model.EnumDescription("时效")]
        Aging,
        /// <summary>
        ///'配货分组号'
        /// </summary>
        [Model.EnumDescription("配货分组号")]
        DISTPrintSNO,
        /// <summary>
        ///'格子配货序号'
        /// </summary>
        [Model.EnumDescription("格子配货序号")]
        PrintNO,
        /// <summary>
        ///'集包地编码'
        /// </summary>
        [Model.EnumDescription("集包地编码")]
        GatherCenterCode,
        /// <summary>
        ///'集包地名称'
        /// </summary>
        [Model.EnumDescription("集包地名称")]
        GatherCenterName,
        /// <summary>
        ///'三段码'
        /// </summary>
        [Model.EnumDescription("三段码")]
        ThirdSegmentCode,
        /// <summary>
        ///'二段码'
        /// </summary>
        [Model.EnumDescription("二段码")]
        SecondSegmentCode,
        /// <summary>
        ///'商品型号'
        /// </summary>
        [Model.EnumDescription("商品型号")]
        Model,
        /// <summary>
        ///'商品规格'
        /// </summary>
        [Model.EnumDescription("商品规格")]
        Spec,
        /// <summary>
        ///'包裹号'
        /// </summary>
        [Model.EnumDescription("包裹号")]
        PackCount,
        /// <summary>
        ///'代收货款'
        /// </summary>
        [Model.EnumDescription("代收货款")]
        CODValue,
        /// <summary>
        ///'货到付款'
        /// </summary>
        [Model.EnumDescription("货到付款")]
        IsCodData
    }
}
