using SellaTix.Model.Model;

namespace SellaTix.Model.SysSet
{
    /// <summary>
    /// 库存同步方式
    /// </summary>
    public enum StockSyncWay
    {
        /// <summary>
        /// 实时更新
        /// </summary>
        [EnumDescription("StockRealTimeUpdate", "库存实时更新", "PtypeStock", "InventoryRefreshIntime")]
        StockRealTimeUpdate = 0,
        PushGoodsInfo = 1,
        Auto = 2
    }

    /// <summary>
    /// 基本信息同步方式
    /// </summary>
    public enum BaseSyncWay
    {
        /// <summary>
        /// 基本信息实时更新
        /// </summary>
        [EnumDescription("BaseInfoRealTimeUpdate", "基本信息实时更新", "InfoUpdate,InfoStop,InfoDelete","BaseInfoRefresh")]
        BaseInfoRealTimeUpdate = 0,
        /// <summary>
        /// 新增上传
        /// </summary>
        [EnumDescription("NewAdd", "新增上传", "InfoAdd","addsync")]
        NewAdd = 1,
        /// <summary>
        /// 序列号实时更新
        /// </summary>
        [EnumDescription("SerialRealTimeUpdate", "序列号实时更新")]
        SerialRealTimeUpdate = 2,
        /// <summary>
        /// 商品预设价上传
        /// </summary>
        [EnumDescription("SyncGoodsPreSalePrice", "商品上传预设价")]
        SyncGoodsPreSalePrice = 3,
        OrderDown = 4,
        Timing = 5,
        AutomaticSync = 6
    }

    /// <summary>
    /// 单据创建处理方式
    /// </summary>
    public enum BillCreateHandleWay
    {
        /// <summary>
        /// 直接过账
        /// </summary>
        [EnumDescription("GoPost", "直接过账", "IsBillPost", "DirectPost",0)]
        GoPost = 0,
        /// <summary>
        /// 汇总生成单据
        /// </summary>
        [EnumDescription("BillReport", "汇总生成单据", "BillTotal", "collectBill",4)]
        BillReport = 1,
        /// <summary>
        /// 赠品不取价格
        /// </summary>
        [EnumDescription("NonPriceAsGift", "赠品不取价格", "", "",5)]
        NonPriceAsGift = 2,
        /// <summary>
        /// 销售单直接过账
        /// </summary>
        [EnumDescription("SaleBillPost", "销售单直接过账", "", "", 1)]
        SaleBillPost = 3,
        /// <summary>
        /// 退货单直接过账
        /// </summary>
        [EnumDescription("RefundBillPost", "退货单直接过账", "", "", 2)]
        RefundBillPost = 4,
        /// <summary>
        /// 退货费用单直接过账
        /// </summary>
        [EnumDescription("RefundFeeBillPost", "退货费用单直接过账", "", "", 3)]
        RefundFeeBillPost = 5,
        HANDLE_WITH_POST_SELL = 6,
        OPERATE_WITH_POST_SELL = 7,
        EXPORT_WITH_POST_SELL = 8,
        ReImport = 9,
        GenerateManual = 10
    }

    /// <summary>
    /// 单据创建单据摘要设置
    /// </summary>
    public enum BillCreateSummary
    {
        /// <summary>
        /// 卖家备注
        /// </summary>
        [EnumDescription("EShopBillSummary", "卖家备注", "salememo", "summary",2)]
        EShopBillSummary = 0,
        /// <summary>
        /// 买家留言
        /// </summary>
        [EnumDescription("BuyerMsg", "买家留言", "", "buyermessage",3)]
        BuyerMsg = 1,
        /// <summary>
        /// 收货人地址
        /// </summary>
        [EnumDescription("ReceiveAddress", "收货人地址", "","detailaddress",4)]
        ReceiveAddress = 2,
        /// <summary>
        /// 联系方式
        /// </summary>
        [EnumDescription("ContactWay", "联系方式","","mobile",5)]
        ContactWay = 3,
        /// <summary>
        /// 收货人姓名
        /// </summary>
        [EnumDescription("ReceiveName", "收货人姓名", "buyname", "buyername", 6)]
        ReceiveName = 4,
        /// <summary>
        /// 网店订单号
        /// </summary>
        [EnumDescription("PlateTradeNo", "网店订单编号", "platordercode", "billcode",1)]
        PlateTradeNo = 5,
        /// <summary>
        /// 钉钉发货单号
        /// </summary>
        [EnumDescription("DingDingTMSDeliverNo", "钉钉TMS发货单号", "", "",9)]
        DingDingTMSDeliverNo = 6,   
        /// <summary>
        /// 物流单号
        /// </summary>
        [EnumDescription("LogisticNo", "物流单号", "", "", 7)]
        LogisticNo = 7,
        /// <summary>
        /// 物流公司
        /// </summary>
        [EnumDescription("LogisticCompany", "物流公司", "", "", 8)]
        LogisticCompany = 8
    }

    ///<summary>
    /// 采购入库摘要说明经手人来源设置 
    /// </summary>
    public enum InStockRemark
    {
        /// <summary>
        /// 摘要
        /// </summary>
        [EnumDescription("InStockSummary", "摘要")]
        InStockSummary = 0,
        /// <summary>
        /// 说明
        /// </summary>
        [EnumDescription("InStockExplain", "说明")]
        InStockExplain = 1,
        /// <summary>
        /// 经手人
        /// </summary>
        [EnumDescription("InStockElyName", "经手人")]
        InStockElyName = 2
    }

    ///<summary>
    /// 采购出库摘要说明经手人来源设置 
    /// </summary>
    public enum OutStockRemark
    {
        /// <summary>
        /// 摘要
        /// </summary>
        [EnumDescription("OutStockSummary", "摘要")]
        OutStockSummary = 0,
        /// <summary>
        /// 说明
        /// </summary>
        [EnumDescription("OutStockExplain", "说明")]
        OutStockExplain = 1,
        /// <summary>
        /// 经手人
        /// </summary>
        [EnumDescription("OutStockElyName", "经手人")]
        OutStockElyName = 2
    }
    
    /// <summary>
    /// 库存类型
    /// </summary>
    public enum StockType
    {
        /// <summary>
        /// 账面库存
        /// </summary>
        [EnumDescription("BookStock", "账面库存")]
        BookStock = 0,

        /// <summary>
        /// 账面库存-锁定库存
        /// </summary>
        [EnumDescription("LockStock", "账面库存-锁定库存")]
        LockStock = 1,

        /// <summary>
        /// 虚拟库存
        /// </summary>
        [EnumDescription("VirtualStock", "虚拟库存")]
        VirtualStock = 2,

        /// <summary>
        /// 实物库存
        /// </summary>
        [EnumDescription("PhysicalStock", "实物库存")]
        PhysicalStock = 3,

        /// <summary>
        /// 可用库存
        /// </summary>
        [EnumDescription("EnableStock", "可用库存")]
        EnableStock = 4,
        InAndOut = 5,
        ActualStockVir = 6
    }

    /// <summary>
    /// 自动读取批号规则
    /// </summary>
    public enum AutoReadRule
    {
        /// <summary>
        /// 自动读取最早入库的批号/批次信息
        /// </summary>
        [EnumDescription("AutoReadCountAndTimes", "自动读取最早入库的批号/批次信息")]
        AutoReadCountAndTimes = 0,
        /// <summary>
        /// 自动读取最大数量的批号/批次信息
        /// </summary>
        [EnumDescription("AutoReadMaxCountAndTims", "自动读取最大数量的批号/批次信息")]
        AutoReadMaxCountAndTims = 1,
        /// <summary>
        /// 不自动填入批号/批次信息
        /// </summary>
        [EnumDescription("NoAutoInputCountAndTims", "不自动填入批号/批次信息")]
        NoAutoInputCountAndTims = 2
    }

    /// <summary>
    /// WMS售后单买家摘要说明经手人来源设置 
    /// </summary>
    public enum WMSBuyerRemark
    {
        /// <summary>
        /// 摘要
        /// </summary>
        [EnumDescription("BuyerSummary", "摘要")]
        BuyerSummary = 0,
        /// <summary>
        /// 说明
        /// </summary>
        [EnumDescription("BuyerExplain", "说明")]
        BuyerExplain = 1,
        /// <summary>
        /// 经手人
        /// </summary>
        [EnumDescription("BuyerElyName", "经手人")]
        BuyerElyName = 2
    }

    ///<summary>
    /// WMS售后退货单卖家摘要说明经手人来源设置  
    /// </summary>
    public enum WMSSalerRemark
    {
        /// <summary>
        /// 摘要
        /// </summary>
        [EnumDescription("SalerSummary", "摘要")]
        SalerSummary = 0,
        /// <summary>
        /// 说明
        /// </summary>
        [EnumDescription("SalerExplain", "说明")]
        SalerExplain = 1,
        /// <summary>
        /// 经手人
        /// </summary>
        [EnumDescription("SalerElyName", "经手人")]
        SalerElyName = 2
    }

    /// <summary>
    /// 销售单据类型（SysSetModel.SaleBillType）：1 creates sales orders, any other value sales bills.
    /// </summary>
    public enum SaleBillType
    {
        SellOrder = 1
    }
}
