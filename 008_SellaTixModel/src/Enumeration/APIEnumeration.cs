namespace SellaTix.Model.Enumeration
{
    using SellaTix.Model.Model;

    /// <summary>
    /// API接口类型
    /// </summary>
    public enum ApiName : int
    {
        /// <summary>
        /// None is 0, so an unset ApiName field reads as None rather than as a real interface.
        /// </summary>
        None = 0,

        /// <summary>
        /// ERPApi - 获取指定单据号单据
        /// </summary>
        PlugIn_ERP_Order_BillNO_Get = 1,

        /// <summary>
        /// ERPApi - 获取指定时间单据
        /// </summary>
        PlugIn_ERP_Order_Get = 2,

        /// <summary>
        /// 库存推送
        /// </summary>
        CallaRa_Stock_Push = 3,

        /// <summary>
        /// WMSApi - 入库单确认
        /// </summary>
        WMS_InOrder_Confirm = 4,

        /// <summary>
        /// WMSApi - 出库单确认
        /// </summary>
        WMS_StockOut_Confirm = 5,

        /// <summary>
        /// 工作通知消息推送(参照邮件消息这边)
        /// </summary>
        PlugIn_ERP_Message = 6,

        /// <summary>
        /// 自提单查询
        /// </summary>
        SelfExtractOrder_Query = 7,

        /// <summary>
        /// 自提单处理
        /// </summary>
        SelfExtractOrder_Send = 8,

        /// <summary>
        /// 获取客户列表
        /// </summary>
        Customer_List = 9,

        /// <summary>
        /// 搜寻客户积分
        /// </summary>
        Customer_Points_Search = 10,

        /// <summary>
        /// 同步客户积分
        /// </summary>
        Customer_Points_Sync = 11,

        /// <summary>
        /// WMSApi - 盘点结果单确认
        /// </summary>
        WMS_Inventory_Confirm = 12,

        /// <summary>
        /// 库存状态变更通知
        /// </summary>
        WMS_StockChange_Report = 13,
        /// <summary>
        /// 派车单接单确认
        /// </summary>
        WMS_DispatchTA_FeedbackMsg = 14
    }

    /// <summary>
    /// Searchable partner columns. Each EnumDescription holds a display label and then two
    /// alternative SQL column expressions, one using table alias b and one using alias s. The
    /// caller picks which expression applies, and the expression must match the alias used in its
    /// query. Numbers are implicit (0 and 1), so inserting a member shifts the ones after it.
    /// </summary>
    public enum BTypeQueryColumns
    {
        /// <summary>
        /// 往来单位名称
        /// </summary>
        [EnumDescription("往来单位名称", "b.bfullname", "s.FullName")]
        BFullName,
        /// <summary>
        /// 往来单位编号
        /// </summary>
        [EnumDescription("往来单位编号", "b.bUserCode", "s.UserCode")]
        UserCode
    }

    /// <summary>
    /// Business modules. Values are explicit and leave gaps (18–49, 62–70), so a new module should
    /// take an unused number instead of renumbering existing ones.
    /// </summary>
    public enum BusinessType
    {
        /// <summary>
        /// Default for an unset field; it names no module.
        /// </summary>
        None = 0,
        /// <summary>
        /// 网店订单管理
        /// </summary>
        EShopOrderManage = 1,

        /// <summary>
        /// 库存更新
        /// </summary>
        StockSync = 2,
        /// <summary>
        /// 仓库更新
        /// </summary>
        WhsSync = 3,
        /// <summary>
        /// 职员更新
        /// </summary>
        EmpSync = 4,
        /// <summary>
        /// 操作员更新
        /// </summary>
        OperatorSync = 5,
        /// <summary>
        /// 部门更新
        /// </summary>
        DeptSync = 6,
        /// <summary>
        /// 公司账户更新
        /// </summary>
        AccountSync = 7,
        /// <summary>
        /// 商品更新
        /// </summary>
        GoodsSync = 8,
        /// <summary>
        /// 系统设置
        /// </summary>
        SysSet = 9,
        /// <summary>
        /// 往来单位更新
        /// </summary>
        BTypeSync = 10,

        /// <summary>
        /// 库存同步
        /// </summary>
        WhsGoodsStockSync = 11,

        /// <summary>
        /// 网店对帐单管理
        /// </summary>
        OrderReconciliation = 12,

        /// <summary>
        /// 订单管理
        /// </summary>
        AliOrderManage = 13,

        /// <summary>
        /// 订单入库查询
        /// </summary>
        OrderInStockManage = 14,

        /// <summary>
        /// 出库查询（商家->管家）
        /// </summary>
        OrderOutStockManage = 15,

        /// <summary>
        /// 设置发货区域
        /// </summary>
        BTypeSetArea = 16,

        /// <summary>
        /// 设置管家仓库区域
        /// </summary>
        WhsSetArea = 17,

        #region 新服务商资料

        /// <summary>
        /// 服务商职员
        /// </summary>
        TCEmployee = 50,
        /// <summary>
        /// 服务商往来单位
        /// </summary>
        TCBType = 51,
        /// <summary>
        /// 服务商付款账户
        /// </summary>
        TCAccount = 52,
        /// <summary>
        /// 服务商价格组
        /// </summary>
        TCPriceType = 53,
        /// <summary>
        /// 服务商商品资料
        /// </summary>
        TCGoods = 54,
        /// <summary>
        /// 商品下载
        /// </summary>
        GoodsDownload = 55,
        /// <summary>
        /// 服务商仓库
        /// </summary>
        TCWhs = 56,
        #endregion

        #region WMS资料更新

        /// <summary>
        /// WMSWhs
        /// </summary>
        WmsWhsConfig = 57,
        /// <summary>
        /// WMSAccount Sync
        /// </summary>
        WmsAccountSync = 58,
        /// <summary>
        /// WMSGoods Sync
        /// </summary>
        WmsGoodsSync = 59,
        #endregion

        /// <summary>
        /// 服务商物流公司
        /// </summary>
        TCLogistSelect = 60,

        /// <summary>
        /// 服务商云打印所需
        /// </summary>
        ExpressPrintManage = 61,

        /// <summary>
        /// 会员下载
        /// </summary>
        MemberDownLoad = 71,
        /// <summary>
        /// 会员积分上传
        /// </summary>
        MemberIntegralUpload = 72,
        /// <summary>
        /// 会员积分下载
        /// </summary>
        MemberIntegralDownLoad = 73,
        /// <summary>
        /// 店铺资料
        /// </summary>
        TCShop = 74,
        /// <summary>
        /// 店铺会员配置
        /// </summary>
        MemberShipCfg = 75,
        /// <summary>
        /// 角色管理
        /// </summary>
        RoleManage = 76,
        /// <summary>
        /// 仓库资料更新
        /// </summary>
        WmsWhsSync = 77,
        /// <summary>
        /// 往来单位资料更新
        /// </summary>
        WmsBTypeSync = 78,
        /// <summary>
        /// 发件人资料
        /// </summary>
        SenderInfo = 79,
        /// <summary>
        /// 收件人资料
        /// </summary>
        ReceiverInfo = 80,
        /// <summary>
        /// 新版打印设置
        /// </summary>
        FreePrintInfo = 81,
        /// <summary>
        /// 上传给服务商的发货人地址
        /// </summary>
        TCSender = 82,
        /// <summary>
        /// 上传给服务商的收货人地址
        /// </summary>
        TCReceiver = 83,

        /// <summary>
        /// 自定义打印界面
        /// </summary>
        CustomExpressPrintManage = 84,
        /// <summary>
        /// 上传会员信息
        /// </summary>
        MemberUpload = 85,

        /// <summary>
        /// 服务商往来单位类型
        /// </summary>
        TCSType = 86,

        /// <summary>
        /// 服务商职员类型
        /// </summary>
        TCMen = 87,

        /// <summary>
        /// 服务商职员门店
        /// </summary>
        TCBranch = 88,

        /// <summary>
        /// 服务商店铺定制
        /// </summary>
        TCCardAlias = 89,

        /// <summary>
        /// 服务商商品分类
        /// </summary>
        TCMType = 90,
        /// <summary>
        /// 服务商商品品牌
        /// </summary>
        TCBarType = 91,
        NoMapping = 92
    }

    /// <summary>
    /// 企业账号绑定类型
    /// </summary>
    public enum CompanyBindType
    {
        /// <summary>
        /// Default meaning no company binding.
        /// </summary>
        None = 0,

        /// <summary>
        /// 企业绑定
        /// </summary>
        CompanyBind = 1,
    }

    /// <summary>
    /// ERP方案
    /// </summary>
    public enum ERPProduct
    {
        /// <summary>
        /// None is the default, and its label "其它" makes it the display fallback for an
        /// unrecognised product.
        /// </summary>
        [EnumDescription("其它")]
        None = 0,

        /// <summary>
        /// DRP
        /// </summary>
        [EnumDescription("DRP")]
        DRP = 1,

        [EnumDescription("辉煌")]
        LorveVia = 2,

        [EnumDescription("分销")]
        FenXiao = 3,

        [EnumDescription("服装.net")]
        ValviLixNet = 4,

        [EnumDescription("服装母婴版本")]
        ValviLixMuYing = 5,

        [EnumDescription("辉煌ERP")]
        HHOnline = 6,

        [EnumDescription("服装S")]
        ValviLixS = 7,

        [EnumDescription("财贸")]
        CaiMao = 8,

        [EnumDescription("财贸.NET")]
        CaiMaoNet = 9,

        [EnumDescription("千方百剂")]
        QianFang = 10,
        CKOnlineEducation = 11,
        CKOfflineEducation = 12,
        CKOnlineOrderExperience = 13,
        CKOnlineOrderConsume = 14,
        Mirrorless = 15,
        CRMAllFunctions = 16,
        CRMEnterpriseVersion = 17,
        YunmageLandUltimateVersion = 18,
        仓妹 = 19,
        仓妹欧朋瑞 = 20,
        Carpa = 21,
        FoolShare = 22,
        华旺 = 23,
        千丰定制 = 24,
        亿达ERP = 25,
        Paipai = 26,
        TaoBaoNoBarcode = 27,
        KuCun = 28,
        WinForm_Boutique = 29,
        WinForm = 30,
        Rt = 31,
        Ak = 32,
        Hema = 33,
        Grossprofit = 34,
        Jiagu = 35,
        Furniture = 36,
        Cabinet = 37,
        YongYouRestaurant = 38,
        YongYouChaoShi = 39,
        EasingCheng = 40,
        easingHZTX = 41,
        YiDe = 42,
        EASCloud = 43,
        IERP = 44,
        JDYKERP = 45,
        JDY = 46,
        KDStar = 47,
        HDOES = 48,
        HKDYC = 49,
        TELAIER = 50,
        BY = 51,
        YST = 52,
        JDI = 53,
        KD = 54,
        XT = 55,
        Sungoin = 56,
        Diankong = 57,
        HNErp = 58,
        O2O_HIS = 59,
        BestErp9 = 60,
        JDErp9 = 61,
        Coram = 62,
        Jdl = 63,
        Luban = 64,
        FZHH = 65,
        FKFX = 66,
        FZLS = 67,
        FKMS = 68,
        FZHL = 69,
        CAMH = 70,
        WJR = 71,
        VisionNCUSTOM = 72,
        SymezoYY = 73,
        LanraniaNC65 = 74,
        jalraria = 75,
        VisionNCUSTOM2 = 76,
        QuanQuDao = 77,
        ZaldaLioMaoyi = 78,
        BC = 79,
        FZT = 80,
        FZ = 81,
        CMB = 82,
        gylsoft = 83,
        Rtx_LorveVia = 84,
        CMSaas = 85,
        Rtx_Cloud = 86,
        Juga_BS = 87,
        HHyk = 88,
        CMyk = 89,
        IMC = 90,
        CaiMaoSuite = 91,
        三五版_GIJ = 92,
        供销链 = 93,
        化妆品_SIQI = 94,
        化妆品 = 95,
        IsZB = 96,
        Provincial2 = 97,
        Provincial = 98,
        kingDee = 99,
        GuanJiaChengManYang = 100,
        USOF = 101,
        HHCLOUD = 102,
        FZSQUAREUP = 103,
        SPCM = 104,
        QFT = 105,
        EShop = 106,
        DanaProxy = 107,
        JShopQian7 = 108,
        WMSClient = 109,
        WMSAPI = 110,
        Inovasi = 111,
        KingDeeBase = 112,
        KingDeeFast = 113,
        HH_HaiWai = 114,
        CAIMEI = 115,
        CAIMEI_MY = 116,
        EShopII = 117,
        Gnl = 118,
        Carina = 119,
        RetailNew = 120,
        JsgGnl = 121,
        RetailFX = 122,
        FZWH = 123,
        Retail = 124,
        Customer_MGR = 125,
        Customer_MGR_WH = 126,
        ML_Retail = 127,
        Chien = 128,
        Chienz = 129,
        JQ = 130,
        MicRetail = 131,
        PosCloud = 132,
        MaCloudLog = 133,
        ClientStation = 134,
        ClientStationCloud = 135,
        Saas = 136,
        SaasCloud = 137,
        ClientStationValdaVelCloud = 138,
        ValviLixNetPro = 139,
        CloudStore = 140,
        Uinpur = 141,
        Trade = 142,
        Omnipotence = 143,
        标准版 = 144,
        一体版 = 145,
        万顺达版 = 146,
        台州宏远达版 = 147,
        金蝶KIS旗舰版 = 148,
        金蝶KIS标准版 = 149,
        金蝶KIS迷你版 = 150,
        Direct = 151,
        jshcddll = 152,
        diantuan = 153,
        cosun = 154,
        tg = 155,
        jfg = 156,
        zgjt = 157,
        yonghaiguan = 158,
        FZERP = 159,
        HuanHu = 160,
        FZAPPLICATION_NET = 161,
        FZWEBIIS_ERP2 = 162,
        FZERPNET = 163,
        FZCSERPNET = 164,
        FZWEBIIS_NET = 165,
        FZAPPLICATION = 166,
        FZINSIGHTS = 167,
        FZWEBIIS_ERP = 168,
        Forking = 169,
        BabyStablenlf = 170,
        Ren = 171,
        JingCang5 = 172,
        ErpSale = 173,
        JCWLWD = 174,
        JCWLWDNet = 175,
        ErpOzns = 176,
        NetV6 = 177,
        HHNew = 178,
        XHH = 179,
        WRXZ = 180,
        NetV5 = 181,
        ABOnline = 182,
        ABUU9Online = 183,
        V3S = 184,
        XT3 = 185,
        BamsonOnline = 186,
        IndustryTradeSystem = 187,
        AIUU9 = 188,
        JKUU9 = 189,
        XiaoWei = 190,
        XiaoLong = 191,
        erpLS = 192,
        erpDS = 193,
        erpQJ = 194,
        erpTL = 195,
        erpTH = 196,
        erpQJ_Old = 197,
        QDFX = 198,
        ERPQDFXZT = 199,
        BaoLong = 200,
        FengZheng = 201,
        ValviLixBa = 202,
        QiFeng = 203,
        FangXin = 204,
        CuMei = 205,
        MaiYi = 206,
        KM26 = 207,
        KM26V180 = 208,
        KM22V162 = 209,
        KM25C相宜本草 = 210,
        KM25 = 211,
        KM24V157 = 212,
        KM24V158 = 213,
        CMPro = 214,
        ShangGuan = 215,
        方正思 = 216,
        分销E = 217,
        微商在线 = 218,
        ZKERP = 219,
        HGJ = 220,
        AQ = 221,
        OTC = 222,
        KSKC = 223,
        KFT = 224,
        KFTBS = 225,
        ZiYouXiang = 226,
        金蝶 = 227,
        厨华 = 228,
        OFFFOOD = 229,
        JMYun = 230,
        ErpLite = 231,
        ScanPrint = 232,
        SaleEcommerce = 233,
        Material = 234,
        Valvilix2 = 235,
        Valvilix1 = 236,
        WaiMao = 237,
        Branch = 238,
        PL = 239,
        PJExt = 240,
        C3 = 241,
        C3_N = 242,
        K3Cloud = 243,
        C5 = 244,
        Kis = 245,
        Kis7 = 246,
        J7EShop = 247,
        D9Camel = 248,
        ShopClient = 249,
        ShopChain = 250,
        LiteStore = 251,
        RetailSmall = 252,
        Warehouse = 253,
        WarehouseSmall = 254
    }

    /// <summary>
    /// ERP请求必填参数
    /// </summary>
    public enum ERPRequiredParam
    {
        /// <summary>
        /// Required ERP request parameters. Numbering starts at 1, so default(ERPRequiredParam),
        /// which is 0, is not a member and can signal "not set".
        /// </summary>
        Method = 1,

        /// <summary>
        /// Timestamp of the request.
        /// </summary>
        Timestamp = 2,

        /// <summary>
        /// Response format; see FormatType.
        /// </summary>
        Format = 3,

        /// <summary>
        /// Version parameter.
        /// </summary>
        V = 4,

        /// <summary>
        /// Request signature. It is listed last among the required parameters.
        /// </summary>
        Sign = 5
    }

    /// <summary>
    /// 职员更新查询类型
    /// </summary>
    public enum EmpSyncQueryColumns
    {
        /// <summary>
        /// 职员编号
        /// </summary>
        [EnumDescription("职员编号")]
        ClerkCode,
        /// <summary>
        /// 职员名称
        /// </summary>
        [EnumDescription("职员名称")]
        ClerkName,
        /// <summary>
        /// 部门
        /// </summary>
        [EnumDescription("部门")]
        Department,
        /// <summary>
        /// Email
        /// </summary>
        [EnumDescription("Email")]
        Email,
        /// <summary>
        /// 联系电话
        /// </summary>
        [EnumDescription("联系电话")]
        Mobile,
        /// <summary>
        /// 地址
        /// </summary>
        [EnumDescription("地址")]
        Address,
        /// <summary>
        /// 备注
        /// </summary>
        [EnumDescription("备注")]
        Remark
    }

    /// <summary>
    /// 分销单据类型
    /// </summary>
    public enum FXBillType
    {
        /// <summary>
        /// 销售出库单
        /// </summary>
        [EnumDescription("XK")]
        SaleBill = 11,

        /// <summary>
        /// 调拨单
        /// </summary>
        [EnumDescription("TD")]
        MoveBill = 17,

        /// <summary>
        /// 费用单
        /// </summary>
        [EnumDescription("FY")]
        ExpenseBill = 36,

        /// <summary>
        /// 销售退货入库单
        /// </summary>
        [EnumDescription("XT")]
        SaleBackBill = 45,

        /// <summary>
        /// 报损单
        /// </summary>
        [EnumDescription("BS")]
        LoseBill = 9,

        /// <summary>
        /// 报溢单
        /// </summary>
        [EnumDescription("BY")]
        OverFlowBill = 14,

        /// <summary>
        /// 其他入库
        /// </summary>
        [EnumDescription("QTRK")]
        OtherInBill = 201,

        /// <summary>
        /// 其他出库
        /// </summary>
        [EnumDescription("QTCK")]
        OtherOutBill = 202,

        /// <summary>
        /// 销售订单
        /// </summary>
        [EnumDescription("XD")]
        SaleOrder = 300,
    }

    /// <summary>
    /// 分销商品上传基准
    /// </summary>
    public enum FenXiaoAlUploadCountUnit
    {
        /// <summary>
        /// 基本计量单位
        /// </summary>
        [EnumDescription("基本计量单位")]
        BaseUnit = 0,

        /// <summary>
        /// 销售单位
        /// </summary>
        [EnumDescription("销售单位")]
        BillUnit = 1
    }

    /// <summary>
    /// 组合查询类型
    /// </summary>
    public enum FindColumns
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        [EnumDescription("商品名称", "p.pfullname", "p.FullName")]
        PFullName,
        /// <summary>
        /// 商品简称
        /// </summary>
        [EnumDescription("商品简称", "p.pname", "p.Name")]
        PName,
        /// <summary>
        /// 商品编码
        /// </summary>
        [EnumDescription("商品编码", "p.pusercode", "p.UserCode")]
        PUserCode,
        /// <summary>
        /// 规格
        /// </summary>
        [EnumDescription("规格", "p.Standard", "p.Standard")]
        Standard,
        /// <summary>
        /// 型号
        /// </summary>
        [EnumDescription("型号", "p.Type", "p.Type")]
        Type,
        /// <summary>
        /// 条码
        /// </summary>
        [EnumDescription("条码", "up.barcode IS NULL OR up.barcode", "p.EntryCode")]
        Barcode,
        /// <summary>
        /// 零售价
        /// </summary>
        [EnumDescription("零售价", "up.preprice4 IS NULL OR up.preprice4", "pr.RetailPrice")]
        PrePrice4,
        /// <summary>
        /// 预设售价1
        /// </summary>
        [EnumDescription("预设售价1", "up.preprice1 IS NULL OR up.preprice1", "pr.PreSalePrice1")]
        PrePrice1,
        /// <summary>
        /// 预设售价2
        /// </summary>
        [EnumDescription("预设售价2", "up.preprice2 IS NULL OR up.preprice2", "pr.PreSalePrice2")]
        PrePrice2,
        /// <summary>
        /// 预设售价3
        /// </summary>
        [EnumDescription("预设售价3", "up.preprice3 IS NULL OR up.preprice3", "pr.PreSalePrice3")]
        PrePrice3
    }

    /// <summary>
    /// 返回数据类型
    /// </summary>
    public enum FormatType
    {
        /// <summary>
        /// XML is 0, so an unset FormatType defaults to XML, not JSON.
        /// </summary>
        XML = 0,
        /// <summary>
        /// JSON must be chosen explicitly.
        /// </summary>
        JSON = 1,
    }

    /// <summary>
    /// 商品下载查询字段
    /// </summary>
    public enum GoodsDownloadFindType
    {
        /// <summary>
        /// Goods download search field; values 0–2 are explicit.
        /// </summary>
        [EnumDescription("商品名称")]
        PFullName = 0,

        /// <summary>
        /// Searches by goods code.
        /// </summary>
        [EnumDescription("商品编码")]
        PUserCode = 1,

        /// <summary>
        /// Searches by specification.
        /// </summary>
        [EnumDescription("规格")]
        Standard = 2,
    }

    /// <summary>
    /// 处理类型 (按钮功能)
    /// </summary>
    public enum HandlerType
    {
        /// <summary>
        /// WMS同步
        /// </summary>
        [EnumDescription("WMS同步")]
        Upload = 0,
        /// <summary>
        /// 撤回
        /// </summary>
        [EnumDescription("撤回")]
        CallBack = 1,
        /// <summary>
        /// 会员下载
        /// </summary>
        [EnumDescription("会员下载")]
        DownloadMember = 2
    }

    /// <summary>
    /// 辉煌商品上传基准
    /// </summary>
    public enum LorveViaAlUploadCountUnit
    {
        /// <summary>
        /// 基本单位
        /// </summary>
        [EnumDescription("基本单位")]
        BaseUnit = 0,

        /// <summary>
        /// 开单单位
        /// </summary>
        [EnumDescription("开单单位")]
        BillUnit = 1
    }

    /// <summary>
    /// 导入类型
    /// </summary>
    public enum ImportType
    {
        /// <summary>
        /// 导入订单
        /// </summary>
        [EnumDescription("导入订单","")]
        OrderImport = 0,
        /// <summary>
        /// 导入常用联系人
        /// </summary>
        [EnumDescription("导入常用联系人", "")]
        ReceiverImport = 1
    }

    /// <summary>
    /// 权限ID
    /// </summary>
    public enum JurID
    {
        /// <summary>
        /// Permission IDs are six digits whose leading digit matches the region: 1 Sys, 2 Sync, 3
        /// EShop, 5 WMS, 6 MemberShip, 7 Print. The EnumDescription holds the matching group key,
        /// so Sync_Stock = 207007 belongs to group "Sync". The middle digits are not unique per
        /// entry: MemberShip_Download (601001) and MemberShip_Upload (601004) share the prefix 601.
        /// Never derive one ID from another; use the listed value. None = 0 means no permission.
        /// </summary>
        None = 0,
        #region 系统设置

        /// <summary>
        /// 单据绑定设置
        /// </summary>
        [EnumDescription("Sys")]
        Sys_CompanyBind = 101001,
        /// <summary>
        /// 单据同步设置
        /// </summary>
        [EnumDescription("Sys")]
        Sys_SyncBillConfig = 102002,
        /// <summary>
        /// 其它设置
        /// </summary>
        [EnumDescription("Sys")]
        Sys_OtherConfig = 103003,
        /// <summary>
        /// 角色管理
        /// </summary>
        [EnumDescription("Sys")]
        Sys_Role = 104004,
        #endregion

        #region 资料下载
        /// <summary>
        /// 商品资料下载
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Goods = 201001,
        /// <summary>
        /// 资料下载
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Download = 202002,
        /// <summary>
        /// 仓库更新
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Whs = 203003,
        /// <summary>
        /// 职员更新
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Employee = 204004,
        /// <summary>
        /// 操作员更新
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Operator = 205005,
        /// <summary>
        /// 往来更新
        /// </summary>
        [EnumDescription("Sync")]
        Sync_BType = 206006,
        /// <summary>
        /// 库存更新
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Stock = 207007,
        /// <summary>
        /// 账户更新
        /// </summary>
        [EnumDescription("Sync")]
        Sync_Account = 208008,
        #endregion

        #region 电商平台
        /// <summary>
        /// 订单下载
        /// </summary>
        [EnumDescription("EShop")]
        EShop_Download = 300001,
        /// <summary>
        /// 生成单据
        /// </summary>
        [EnumDescription("EShop")]
        EShop_CreateBill = 300002,
        /// <summary>
        /// 生成单据并开票
        /// </summary>
        [EnumDescription("EShop")]
        EShop_BillInv = 300003,
        /// <summary>
        /// 电商删除
        /// </summary>
        [EnumDescription("EShop")]
        EShop_Delete = 300004,
        /// <summary>
        /// 电商设置单据已有运单处理方式
        /// </summary>
        [EnumDescription("EShop")]
        EShop_GoPostHasEx = 300005,
        #endregion

        #region WMS云仓

        /// <summary>
        /// 账号设置
        /// </summary>
        [EnumDescription("WMS")]
        WMS_AccountSet = 501001,
        /// <summary>
        /// 库存查询
        /// </summary>
        [EnumDescription("WMS")]
        WMS_Stock = 502002,
        /// <summary>
        /// 商品管理
        /// </summary>
        [EnumDescription("WMS")]
        WMS_Goods = 503001,
        /// <summary>
        /// 入库单查询
        /// </summary>
        [EnumDescription("WMS")]
        WMS_InStock = 504002,
        /// <summary>
        /// 出库单查询
        /// </summary>
        [EnumDescription("WMS")]
        WMS_OutStock = 505003,

        /// <summary>
        /// 往来单位管理
        /// </summary>
        [EnumDescription("WMS")]
        WMS_BType = 506001,

        /// <summary>
        /// 仓库管理
        /// </summary>
        [EnumDescription("WMS")]
        WMS_Whs = 507001,
        /// <summary>
        /// 设置推送URL
        /// </summary>
        [EnumDescription("WMS")]
        WMS_PluginUrl = 508001,
        #endregion

        #region 会员集成

        /// <summary>
        /// 会员下载
        /// </summary>
        [EnumDescription("MemberShip")]
        MemberShip_Download = 601001,
        /// <summary>
        /// 会员积分搜索
        /// </summary>
        [EnumDescription("MemberShip")]
        MemberShip_PointDownload = 602002,
        /// <summary>
        /// 会员积分同步
        /// </summary>
        [EnumDescription("MemberShip")]
        MemberShip_PointUpload = 603003,
        /// <summary>
        /// 会员集成 资料上传
        /// </summary>
        [EnumDescription("MemberShip")]
        MemberShip_Upload = 601004,

        #endregion

        #region 老打印功能权限

        /// <summary>
        /// 自定义单修改权限
        /// </summary>
        [EnumDescription("Print")]
        Print_CustomModify = 700001,

        /// <summary>
        /// 快递打单物流修改权限
        /// </summary>
        [EnumDescription("Print")]
        Print_LogistModify = 700002,

        /// <summary>
        /// 修改仓库所在地址权限
        /// </summary>
        [EnumDescription("Print")]
        Print_UpdateAddress = 700003,

        /// <summary>
        /// 打印批量设置物流
        /// </summary>
        [EnumDescription("Print")]
        Print_BacthLogistCompany = 700004,

        /// <summary>
        /// 打印物流公司设置
        /// </summary>
        [EnumDescription("Print")]
        Print_Logist = 700005,

        /// <summary>
        /// 快递打单配置界面
        /// </summary>
        [EnumDescription("Print")]
        Print_Set = 700006,

        /// <summary>
        /// 菜鸟物流回收单获取权限
        /// </summary>
        [EnumDescription("Print")]
        Print_Cainiao = 700007,

        /// <summary>
        /// 面单强制使用发件人
        /// </summary>
        [EnumDescription("Print")]
        Print_Sender = 700008,

        /// <summary>
        /// 批量更新联系人
        /// </summary>
        [EnumDescription("Print")]
        Print_ContactM = 700009,

        /// <summary>
        /// 新增打印自定义单
        /// </summary>
        [EnumDescription("Print")]
        Print_CustomAdd = 700010,

        /// <summary>
        /// 删除打印自定义单
        /// </summary>
        [EnumDescription("Print")]
        Print_CustomDelete = 700011,

        /// <summary>
        /// 打印自定义单物流公司
        /// </summary>
        [EnumDescription("Print")]
        Print_CustomLogist = 700012,

        /// <summary>
        /// 打印自定义备注新增
        /// </summary>
        [EnumDescription("Print")]
        Print_RemarkAdd = 700013,

        /// <summary>
        /// 打印自定义发件人
        /// </summary>
        [EnumDescription("Print")]
        Print_CustomSender = 700014,
        /// <summary>
        /// 物流公司修改权限
        /// </summary>
        [EnumDescription("Print")]
        LogisticModify = 700015,
        #endregion
        Trial = 700016,
        StockTake_Edit = 700017,
        SaleBillAdd = 700018
    }

    /// <summary>
    /// Permission actions, numbered 1–20. There is no 0 member, so default(JurType) is not a valid
    /// action and needs checking before use.
    /// </summary>
    public enum JurType
    {
        /// <summary>
        /// 查看
        /// </summary>
        View = 1,
        /// <summary>
        /// 新增
        /// </summary>
        Add = 2,
        /// <summary>
        /// 修改
        /// </summary>
        Modify = 3,
        /// <summary>
        /// 删除
        /// </summary>
        Delete = 4,
        /// <summary>
        /// 停用
        /// </summary>
        Stop = 5,
        /// <summary>
        /// 打印
        /// </summary>
        Print = 6,
        /// <summary>
        /// 导入
        /// </summary>
        Import = 7,
        /// <summary>
        /// 导出
        /// </summary>
        Export = 8,
        /// <summary>
        /// 新增大类
        /// </summary>
        AddClass = 9,
        /// <summary>
        /// 新增子类
        /// </summary>
        AddChild = 10,
        /// <summary>
        /// 设置
        /// </summary>
        Set = 11,
        /// <summary>
        /// 设置过账
        /// </summary>
        Post = 12,
        /// <summary>
        /// 处理
        /// </summary>
        Handle = 13,
        /// <summary>
        /// 设置关账
        /// </summary>
        Balance = 14,
        /// <summary>
        /// 过账表
        /// </summary>
        PostReport = 15,
        /// <summary>
        /// 草稿表
        /// </summary>
        DraftReport = 16,
        /// <summary>
        /// 数据转移
        /// </summary>
        DataTransfer = 17,
        /// <summary>
        /// 数据结转
        /// </summary>
        DataCarry = 18,
        /// <summary>
        /// 保存
        /// </summary>
        Save = 19,
        /// <summary>
        /// 限价
        /// </summary>
        PriceLimit = 20,
        ListStatement = 21
    }

    /// <summary>
    /// 产品形态（AbstractERPApiHandle.product）: timestamp errors of other forms are logged.
    /// </summary>
    public enum ProductFormType
    {
        Licsense流量控制
    }

    /// <summary>
    /// ERP的行业版本（sysdata.TRADEVERSION, as ProductUtils.CheckLorveViaVersion reads it）.
    /// </summary>
    public enum SoftVersion
    {
        Flavor = 4
    }

    /// <summary>
    /// 0/1 开关的取值.
    /// </summary>
    public enum BoolType
    {
        Valid = 1
    }
}
