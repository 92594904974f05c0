using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SellaTix.Model.Model;
using Carpa.Web.Script;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// Request for changing or re-issuing waybills on a set of orders. Both lists start empty
    /// rather than null, so callers can add to them without a null check.
    /// </summary>
    [System.Serializable]
    public class ModifyLogisticParam
    {
        /// <summary>
        /// Starts as an empty list; a setter call with null replaces it, so readers must not assume
        /// non-null after deserialization.
        /// </summary>
        private List<PrintData> listData = new List<PrintData>();

        public List<PrintData> ListData
        {
            get
            {
                return this.listData;
            }
            set
            {
                this.listData = value;
            }
        }

        /// <summary>
        /// Order IDs as long, matching PrintMain.BillNO.
        /// </summary>
        public List<long> BillNos
        {
            get
            {
                return this.billNos;
            }
            set
            {
                this.billNos = value;
            }
        }

        /// <summary>
        /// Starts empty like listData; assigning null through BillNos leaves it null.
        /// </summary>
        private List<long> billNos = new List<long>();

        /// <summary>
        /// A request defaults every flag to false.
        /// </summary>
        public bool IsBatch { get; set; }

        public bool IsLogistics { get; set; }

        public bool IsUnAudit { get; set; }

        /// <summary>
        /// Same name as PrintQueryParam.IsIgnoreStatus, so the two can be copied across.
        /// </summary>
        public bool IsIgnoreStatus { get; set; }

        /// <summary>
        /// 运单是否重新打印
        /// </summary>
        public bool IsLogisticsPrint { get; set; }

        /// <summary>
        /// 作废识别码id
        /// </summary>
        public int ReasonID { get; set; }

        /// <summary>
        /// 改单重新识别时，改单重新制面单也要存打印日志备注
        /// </summary>
        public string ReasonMsg { get; set; }
    }

    /// <summary>
    /// Pairs a data field name with the label shown for it on a print template.
    /// </summary>
    [System.Serializable]
    public class PrintConfig
    {


        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 显示名
        /// </summary>
        public string PrintField { get; set; }
    }

    /// <summary>
    /// One order as sent to a print template. BillNO and PrintSNO come from PrintMain. The goods
    /// lines are in Details.
    /// </summary>
    [System.Serializable]
    public class PrintData : PrintMain
    {
        /// <summary>
        /// 模板唯一ID
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// VchType and Vchcode have no documented meaning here. Keep these names, since templates
        /// and serializers bind by property name.
        /// </summary>
        public int VchType { get; set; }

        /// <summary>
        /// This sits next to the inherited PrintSNO and this class's own PrintSNo. Those two differ
        /// only by letter case, which C# allows, but a case-insensitive binder can confuse them.
        /// </summary>
        public string Vchcode { get; set; }

        /// <summary>
        /// 对应表PE_Print的IsMergeSplit 合并：2 拆分：1 正常：0
        /// </summary>
        public int IsMergeSplit { get; set; }

        /// <summary>
        /// 是否为打印发货单
        /// </summary>
        public bool IsSendPrint { get; set; }

        /// <summary>
        ///是否调拨打印
        /// </summary>
        public bool IsAllocatePrint { get; set; }

        /// <summary>
        /// 是否为打印物流
        /// </summary>
        public bool IsLogisticsPrint { get; set; }

        /// <summary>
        /// 捡货状态
        /// </summary>
        public bool PickStatus { get; set; }

        /// <summary>
        /// 商品打印配置 Ini配置信息
        /// </summary>
        public PrintGoodsCfg GoodsPrintCfg { get; set; }

        /// <summary>
        /// 称重复核状态
        /// </summary>
        public bool InspectionStatus { get; set; }

        /// <summary>
        /// 称重状态
        /// </summary>
        public bool WeightStatus { get; set; }

        /// <summary>
        /// 发货完成状态
        /// </summary>
        public bool SendStatus { get; set; }

        /// <summary>
        /// 同步订单状态
        /// </summary>
        public bool SyncStatus { get; set; }

        /// <summary>
        /// 开票状态
        /// </summary>
        public string IsInvoice { get; set; }

        /// <summary>
        /// 库存足额状态
        /// </summary>
        public bool InventoryStatus { get; set; }

        /// <summary>
        /// 交易状态
        /// </summary>
        public int TradeStatus { get; set; }

        /// <summary>
        /// erp单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WhsID { get; set; }

        /// <summary>
        /// 物流商ID
        /// </summary>
        public int LogistBTypeID { get; set; }

        /// <summary>
        /// 物流商编号
        /// </summary>
        public string LogistBTypeCode { get; set; }

        /// <summary>
        /// 物流商名称
        /// </summary>
        public string LogistBTypeName { get; set; }

        /// <summary>
        /// 物流运单号
        /// </summary>
        public string LogistBillCode { get; set; }

        /// <summary>
        /// 网店ID
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 网店单据编号
        /// </summary>
        public string EShopBillCode { get; set; }

        /// <summary>
        /// 客户BTypeID
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 买家留言
        /// </summary>
        public string BuyMessage { get; set; }

        /// <summary>
        /// 卖家留言
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark2 { get; set; }

        /// <summary>
        /// 重量
        /// </summary>
        public decimal Weight { get; set; }

        /// <summary>
        /// 体积
        /// </summary>
        public decimal Size { get; set; }

        /// <summary>
        /// 总额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 优惠总额
        /// </summary>
        public decimal Privilege { get; set; }

        /// <summary>
        /// 订单总额
        /// </summary>
        public decimal PayRecTotal { get; set; }

        /// <summary>
        /// 运费总额
        /// </summary>
        public decimal FreightTotal { get; set; }

        /// <summary>
        /// 买家承担运费
        /// </summary>
        public decimal BuyFreight { get; set; }

        /// <summary>
        /// 打包总重量
        /// </summary>
        public decimal RealWeight { get; set; }

        /// <summary>
        /// 货到付款
        /// </summary>
        public bool IsCOD { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal BillQty { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public bool AuditStatus { get; set; }

        /// <summary>
        /// 财审状态
        /// </summary>
        public bool FAuditStatus { get; set; }

        /// <summary>
        /// 平台客户帐号
        /// </summary>
        public string BuyerAccount { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区/县
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// 区域ID
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 发票抬头
        /// </summary>
        public string InvoiceTitle { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 完整地址
        /// </summary>
        public string FullAddr { get; set; }

        /// <summary>
        /// 网店名称
        /// </summary>
        public string EShopName { get; set; }

        /// <summary>
        /// 平台类型
        /// </summary>
        public int EShopTypeID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WhsName { get; set; }

        /// <summary>
        /// 拆抠的母单编号
        /// </summary>
        public string MergeSplitBillCode { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string BTypeName { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 应收总额
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 网店联系人
        /// </summary>
        public string EShopLinkMan { get; set; }

        /// <summary>
        /// 网店联系人
        /// </summary>
        public string EShopLinkMan_2 { get; set; }

        /// <summary>
        /// 网店电话（座机）
        /// </summary>
        public string EShopTel { get; set; }
        /// <summary>
        /// 网店电话（座机）
        /// </summary>
        public string EShopTel_2 { get; set; }

        /// <summary>
        /// 网店邮编
        /// </summary>
        public string EShopPostCode { get; set; }

        /// <summary>
        /// 网店区域ID
        /// </summary>
        public int EShopAreaID { get; set; }

        /// <summary>
        /// 网店省
        /// </summary>
        public string EShopProvince { get; set; }

        /// <summary>
        /// 网店市
        /// </summary>
        public string EShopCity { get; set; }

        /// <summary>
        /// 网店区/县
        /// </summary>
        public string EShopDistrict { get; set; }

        /// <summary>
        /// 完整地址
        /// </summary>
        public string EShopFullAddr { get; set; }
        /// <summary>
        /// 完整地址
        /// </summary>
        public string EShopFullAddr_2 { get; set; }
        /// <summary>
        /// 寄件人区域ID
        /// </summary>
        public int SendAreaID { get; set; }

        /// <summary>
        /// 寄件人省
        /// </summary>
        public string SendProvince { get; set; }

        /// <summary>
        /// 寄件人市
        /// </summary>
        public string SendCity { get; set; }

        /// <summary>
        /// 寄件人区/县
        /// </summary>
        public string SendDistrict { get; set; }

        /// <summary>
        /// 寄件人地址
        /// </summary>
        public string SendAddress { get; set; }

        /// <summary>
        /// 寄件人完整地址
        /// </summary>
        public string SendFullAddr { get; set; }

        /// <summary>
        /// 物流点联系人
        /// </summary>
        public string PostLinkMan { get; set; }

        /// <summary>
        /// 物流点电话
        /// </summary>
        public string PostTel { get; set; }

        /// <summary>
        /// 物流点邮编
        /// </summary>
        public string PostPostCode { get; set; }

        /// <summary>
        /// 物流点省
        /// </summary>
        public string PostProvince { get; set; }

        /// <summary>
        /// 物流点市
        /// </summary>
        public string PostCity { get; set; }

        /// <summary>
        /// 物流点区县
        /// </summary>
        public string PostDistrict { get; set; }

        /// <summary>
        /// 物流点地址
        /// </summary>
        public string PostAddress { get; set; }

        /// <summary>
        /// 物流点完整地址
        /// </summary>
        public string PostFullAddr { get; set; }

        /// <summary>
        /// 网店地址
        /// </summary>
        public string EShopAddress { get; set; }

        /// <summary>
        /// 网店帐号
        /// </summary>
        public string EShopAccount { get; set; }

        /// <summary>
        /// 发货日期
        /// </summary>
        public System.DateTime? SendDate { get; set; }

        /// <summary>
        /// 发货日期(字符串类型) 
        /// </summary>
        public string SendDateStr { get; set; }

        /// <summary>
        /// 仓库联系人
        /// </summary>
        public string WhsLinkMan { get; set; }

        /// <summary>
        /// 仓库电话
        /// </summary>
        public string WhsTel { get; set; }

        /// <summary>
        /// 仓库区域ID
        /// </summary>
        public int WhsAreaID { get; set; }

        /// <summary>
        /// 仓库省
        /// </summary>
        public string WhsProvince { get; set; }

        /// <summary>
        /// 仓库市
        /// </summary>
        public string WhsCity { get; set; }

        /// <summary>
        /// 仓库区/县
        /// </summary>
        public string WhsDistrict { get; set; }

        /// <summary>
        /// 仓库完整地址
        /// </summary>
        public string WhsFullAddr { get; set; }
        /// <summary>
        /// 仓库地址
        /// </summary>
        public string WhsAddr { get; set; }

        /// <summary>
        /// 仓库邮编
        /// </summary>
        public string WhsPostCode { get; set; }

        /// <summary>
        /// 拣货员姓名
        /// </summary>
        public string PickElyName { get; set; }

        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string ElyName { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string InsElyName { get; set; }

        /// <summary>
        /// 称重人姓名
        /// </summary>
        public string SendElyName { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string SendDeptName { get; set; }

        /// <summary>
        /// 快递单打印
        /// </summary>
        public ExpressModel ExpressModel { get; set; }

        /// <summary>
        /// Not initialized, so it is null until filled. Check it before you iterate.
        /// </summary>
        public List<PrintDetail> Details { get; set; }
        /// <summary>
        /// 打印时间
        /// </summary>
        public string SendPrintDateStr { get; set; }
        /// <summary>
        /// 是否删除物流单
        /// </summary>
        public bool IsDeleteExpress { get; set; }

        /// <summary>
        /// 付款时间
        /// </summary>
        public string PayTime { get; set; }

        /// <summary>
        /// 付款时间(字符串类型)
        /// </summary>
        public string PayTimeStr { get; set; }

        /// <summary>
        /// 打印流水号
        /// </summary>
        public string PrintSNo { get; set; }

        /// <summary>
        /// 手机/座机
        /// </summary>
        public string MTelAndTel { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 系统单据创建时间
        /// </summary>
        public string ECreateTime { get; set; }

        /// <summary>
        /// 系统单据创建时间
        /// </summary>
        public string ECreateTimeStr { get; set; }

        /// <summary>
        /// COD代收运费
        /// </summary>
        public decimal CODTotal { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal NeedRecTotal { get; set; }

        /// <summary>
        /// 自定义打印数据
        /// </summary>
        public IHashObject CNPrintData { get; set; }

        /// <summary>
        /// 自定义模块模板
        /// </summary>
        public CNCustomPrintTemplate CNPrintTemplate { get; set; }

        /// <summary>
        /// 是否打印货位
        /// </summary>
        public bool IsPrintWhsPt
        {
            // Auto-property with set written before get. The order has no effect.
            set;
            get;
        }

        /// <summary>
        /// 包裹员姓名
        /// </summary>
        public string WeightElyName { get; set; }

        /// <summary>
        /// No meaning is documented for this field. It is left unset unless a caller fills it.
        /// </summary>
        public string JDSellerCode { get; set; }

        /// <summary>
        /// Nullable, so null means no value was given, which is not the same as zero. INSUREValue
        /// below holds the insured amount as a string instead.
        /// </summary>
        public decimal? InsuredValue { get; set; }

        /// <summary>
        /// 0 sop 1 LBP
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 是否打包总重量
        /// </summary>
        public bool IsUpPackage { get; set; }
        /// <summary>
        /// 商品数量总和
        /// </summary>
        public decimal GoodsQty { get; set; }
        /// <summary>
        /// SKU种类数
        /// </summary>
        public int SKUCount { get; set; }

        /// <summary>
        /// 保价金额
        /// </summary>
        public string INSUREValue { set; get; }

        /// <summary>
        /// 顺丰信用卡月结卡号
        /// </summary>
        public string SFCustomPayID { set; get; }

        /// <summary>
        /// 是否保价0否1是
        /// </summary>
        public int ISINSURE { set; get; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public int? PayMentType { set; get; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public string PayMentThree { set; get; }
        /// <summary>
        /// 是模板0 还是快递单1
        /// </summary>
        public int IsTemplate { get; set; }

        /// <summary>
        /// 顺丰时效
        /// </summary>
        public int? SFExpressType { get; set; }

        /// <summary>
        /// 京东定时达
        /// </summary>
        public string TimerDelivery { get; set; }

        /// <summary>
        /// 开票信息，要打印在电子面单上
        /// </summary>
        public string BuyerTaxNO { get; set; }


        /// <summary>
        /// 识别码
        /// </summary>
        public string CheckCode { get; set; }


        /// <summary>
        /// 作废识别码id
        /// </summary>
        public int ReasonID { get; set; }

        /// <summary>
        /// 改单重新识别时，改单重新制面单也要存打印日志备注
        /// </summary>
        public string ReasonMsg { get; set; }

        /// <summary>
        /// 达达原始单号
        /// </summary>
        public string DadaSourceID { get; set; }

        /// <summary>
        /// 达达门店编号
        /// </summary>
        public string DadaShopNo { get; set; }

        /// <summary>
        /// 京东物流编号（发货方编码）
        /// </summary>
        public string JDSendWhsCode { get; set; }


        /// <summary>
        /// 商品类型(天猫)，默认为0（标准商品）
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 是否多包
        /// </summary>
        public int IsMultPackage { get; set; }

        /// <summary>
        /// 顺序码
        /// </summary>
        public int LCodeSeed { get; set; }

        /// <summary>
        /// 对接三方物流的代包裹号
        /// </summary>
        public string ObjectID { get; set; }

        /// <summary>
        /// 对接三方物流的代包裹号
        /// </summary>
        public string PackAgeCode { get; set; }

        /// <summary>
        /// 已经打印的总数量
        /// </summary>
        public int PackageCount { get; set; }

        /// <summary>
        /// 物流单类型 
        /// </summary>
        public int TypeID { get; set; }
        /// <summary>
        /// 分单后TMS包裹号
        /// </summary>
        public string TMSSendCode { get; set; }

        #region COD
        /// <summary>
        /// 是否Cod运单
        /// </summary>
        public bool IsExpCOD { get; set; }

        /// <summary>
        /// COD代收货款
        /// </summary>
        public string CODValue { get; set; }

        /// <summary>
        /// Cod运单顺序码信息
        /// </summary>
        public  string IsCodData { get; set; }

        /// <summary>
        /// 捡货标签
        /// </summary>
        public string DDTMSDeliveryCode { get; set; }

        /// <summary>
        /// Cod订单顺序码
        /// </summary>
        public string PrintNO { get; set; } = string.Empty;

        /// <summary>
        /// 合并订单Cod打印码
        /// </summary>
        public string DISTPrintSNO { get; set; } = string.Empty;
        #endregion
    }

    /// <summary>
    /// One goods line on a printed bill. The EnumDescription labels give the column captions, so a
    /// changed label changes what users see.
    /// </summary>
    [System.Serializable]
    public class PrintDetail : PrintMain
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int No { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [EnumDescription("仓库名称")]
        public string WhsName { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        [EnumDescription("仓库ID")]
        public int WhsID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        [EnumDescription("货位名称")]
        public string WhsPtName { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        [EnumDescription("商品编号")]
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [EnumDescription("商品名称")]
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品型号
        /// </summary>
        [EnumDescription("商品型号")]
        public string Model { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        [EnumDescription("商品规格")]
        public string Spec { get; set; }
        /// <summary>
        /// 商品备注
        /// </summary>
        [EnumDescription("商品备注")]
        public string GoodsRemark { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [EnumDescription("单位")]
        public string Unit { get; set; }

        /// <summary>
        /// 规格ID
        /// </summary>
        [EnumDescription("规格ID")]
        public long SKUID { get; set; }

        /// <summary>
        /// 规格编码
        /// </summary>
        [EnumDescription("规格编码")]
        public string SKUCode { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        [EnumDescription("规格名称")]
        public string SKUName { get; set; }

        /// <summary>
        /// 网店商家编码
        /// </summary>
        [EnumDescription("网店商家编码")]
        public string MCCode { get; set; }

        /// <summary>
        /// 本地商家编码
        /// </summary>
        [EnumDescription("本地商家编码")]
        public string LCMCCode { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [EnumDescription("数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [EnumDescription("单价")]
        public decimal Price { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        [EnumDescription("总价")]
        public decimal Total { get; set; }

        /// <summary>
        /// 可发数量
        /// </summary>
        [EnumDescription("可发数量")]
        public decimal? ValidQty { get; set; }

        /// <summary>
        /// 可用数量
        /// </summary>
        [EnumDescription("可用数量")]
        public decimal? SaleQty { get; set; }

        /// <summary>
        /// 网店商品名称
        /// </summary>
        [EnumDescription("网店商品名称")]
        public string EShopGoodsName { get; set; }

        /// <summary>
        /// 网店规格名称
        /// </summary>
        [EnumDescription("网店规格名称")]
        public string EShopSKUName { get; set; }

        /// <summary>
        /// 网店单据ID
        /// </summary>
        [EnumDescription("网店单据ID")]
        public string EShopBillCode { get; set; }

        /// <summary>
        /// 买家留言
        /// </summary>
        [EnumDescription("买家留言")]
        public string BuyMessage { get; set; }

        /// <summary>
        /// 卖家留言
        /// </summary>
        [EnumDescription("卖家留言")]
        public string Remark { get; set; }

        /// <summary>
        /// 套餐明细ID
        /// </summary>
        [EnumDescription("套餐明细ID")]
        public int DSID { get; set; }

        /// <summary>
        /// 明细ID
        /// </summary>
        [EnumDescription("明细ID")]
        public int DID { get; set; }

        /// <summary>
        /// 套餐ID
        /// </summary>
        [EnumDescription("套餐名称")]
        public int SuiteID { get; set; }

        /// <summary>
        /// 套餐名称
        /// </summary>
        [EnumDescription("套餐名称")]
        public string SuiteName { get; set; }

        /// <summary>
        /// 套餐编号
        /// </summary>
        [EnumDescription("套餐编号")]
        public string SuiteCode { get; set; }

        /// <summary>
        /// 套餐备注
        /// </summary>
        [EnumDescription("套餐备注")]
        public string SuiteRemark { get; set; }

        /// <summary>
        /// 套餐数量
        /// </summary>
        [EnumDescription("套餐数量")]
        public decimal SuiteQty { get; set; }

        /// <summary>
        /// 套餐单价
        /// </summary>
        [EnumDescription("套餐单价")]
        public decimal SuitePrice { get; set; }

        /// <summary>
        /// 套餐金额
        /// </summary>
        [EnumDescription("套餐金额")]
        public decimal SuiteTotal { get; set; }

        /// <summary>
        /// 套餐打印配置
        /// </summary>
        [EnumDescription("套餐打印配置")]
        public int SuitePrintType { get; set; }

        /// <summary>
        /// 套餐单位
        /// </summary>
        [EnumDescription("套餐单位")]
        public string SuiteUnit { get; set; }

        /// <summary>
        /// 套餐明细数量
        /// </summary>
        [EnumDescription("套餐明细数量")]
        public decimal SuiteDQty { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        [EnumDescription("货位ID")]
        public int WhsPtID { get; set; }

        /// <summary>
        /// 配置的要打印的自定义属性值
        /// </summary>
        [EnumDescription("配置的要打印的自定义属性值")]
        public string CustomValue { get; set; }

        /// <summary>
        /// 商品图片地址
        /// </summary>
        [EnumDescription("商品图片地址")]
        public string PicUrl { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        [EnumDescription("商品条码")]
        public string BarCode { get; set; }

        /// <summary>
        /// 是否为赠品
        /// </summary>
        [EnumDescription("是否为赠品")]
        public bool IsGift { get; set; }
        /// <summary>
        /// These properties carry an empty EnumDescription, so they get no display caption.
        /// </summary>
        [EnumDescription("")]
        public string Receiver { get; set; }
        [EnumDescription("")]
        public int EShopID { get; set; }
        [EnumDescription("")]
        public int EShopTypeID { get; set; }
        [EnumDescription("")]
        public string BillCode { get; set; }
        /// <summary>
        /// Batch is int while the other fields in this block are strings or IDs. Keep the type so
        /// that bound data still maps.
        /// </summary>
        [EnumDescription("")]
        public int Batch { get; set; }
        [EnumDescription("")]
        public string Distribution { get; set; }
        /// <summary>
        /// 核对码
        /// </summary>
        [EnumDescription("核对码")]
        public string CheckCode { get; set; }

        /// <summary>
        /// 副单位数量
        /// </summary>
        [EnumDescription("副单位数量")]
        public string UnitQty { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [EnumDescription("单位名称")]
        public string UnitName { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        [EnumDescription("辅助数量")]
        public string AuxNum { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [EnumDescription("商品ID")]
        public string GoodsID { get; set; }


        /// <summary>
        /// Nullable, unlike UnitQty which is a string. null means no secondary-unit quantity for
        /// the delivery note.
        /// </summary>
        [EnumDescription("发货单副单位数量")]
        public decimal? UnitQtySend { get; set; }
    }

    /// <summary>
    /// Why one order could not be printed. It also carries the order state flags that were checked
    /// at the time.
    /// </summary>
    [System.Serializable]
    public class PrintError : PrintMain
    {
        /// <summary>
        /// Status values such as SyncSuccess and RefundStatus are ints here, while PrintData uses
        /// bools for the matching flags.
        /// </summary>
        public int EShopTypeID { get; set; }
        /// <summary>
        /// 单据编号 
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public bool AuditStatus { get; set; }

        /// <summary>
        /// 财审状态
        /// </summary>
        public bool FAuditStatus { get; set; }

        /// <summary>
        /// 捡货状态
        /// </summary>
        public bool PickStatus { get; set; }

        /// <summary>
        /// 称重复核
        /// </summary>
        public bool InspectionStatus { get; set; }

        /// <summary>
        /// 称重
        /// </summary>
        public bool WeightStatus { get; set; }

        /// <summary>
        /// 出库状态
        /// </summary>
        public bool SendStatus { get; set; }

        /// <summary>
        /// 同步订单状态
        /// </summary>
        public int SyncSuccess { get; set; }

        /// <summary>
        /// 网店退款状态
        /// </summary>
        public int RefundStatus { get; set; }

        /// <summary>
        /// 是否全部退款
        /// </summary>
        public int IsFullRefund { get; set; }

        /// <summary>
        /// 是否交易超时
        /// </summary>
        public int IsTipRefund { get { return this.isTipRefund; } set { this.isTipRefund = value; } }
        /// <summary>
        /// Starts at 1, not 0, so a record that never sets IsTipRefund already reads as 1.
        /// </summary>
        private int isTipRefund = 1;

        /// <summary>
        /// 是否被锁定
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// 是否作废
        /// </summary>
        public bool Invalid { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string FailReason { get; set; }

        /// <summary>
        /// 足额库存
        /// </summary>
        public bool InventoryStatus { get; set; }

        /// <summary>
        /// 物流运单号
        /// </summary>
        public string LogistBillCode { get; set; }

        /// <summary>
        /// 物流公司ID
        /// </summary>
        public int LogistBTypeID { get; set; }


        /// <summary>
        /// 是否撤销电子面单失败
        /// </summary>
        public bool IsMBCancelError { get; set; }

        /// <summary>
        /// 龙邦服务类别
        /// </summary>
        public int ServiceType { get; set; }

        /// <summary>
        /// 龙邦超区专用
        /// </summary>
        public string TpCode { get; set; }

        /// <summary>
        /// 0 普通订单 1为快递点订单对应物流专用合箱码
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 龙邦快递专用
        /// </summary>
        public string fourSegmentCode { get; set; }

        /// <summary>
        /// 龙邦快递专用
        /// </summary>
        public string StorageNo { get; set; }

        /// <summary>
        /// 保价金额
        /// </summary>
        public string INSUREValue { get; set; }

        /// <summary>
        /// 是否是COD订单
        /// </summary>
        public int IsCOD { get; set; }

        /// <summary>
        /// 代收COD运费金额
        /// </summary>
        public string CODValue { get; set; }

        /// <summary>
        /// 天猫京东识别是否赋值达达物流单号
        /// </summary>
        public int HasDadaNo { get; set; }


        /// <summary>
        /// 责任人ID
        /// </summary>
        public string ElyID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WhsID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 是否通过WMS同步订单 0未同步 1已同步 2无需同步
        /// </summary>
        public int WMSSyncStatus { set; get; }
        /// <summary>
        /// 获取明细ID判断能否允许囤货 $.{IsWMS}=true
        /// </summary>
        public int IsWMS { set; get; }

        /// <summary>
        /// The properties from stt to NoRelation are raw string copies of fields that appear typed
        /// elsewhere, for example Total and Price. Parse them before doing arithmetic.
        /// </summary>
        public string stt { get; set; }

        /// <summary>
        /// Here this is a string, while PrintData.TradeStatus is an int.
        /// </summary>
        public string TradeStatus { get; set; }

        public string Total { get; set; }

        public string AreaID { get; set; }

        public string Price { get; set; }

        public string RealTotal { get; set; }

        public string DID { get; set; }

        /// <summary>
        /// A separate string copy next to the int EShopTypeID. The two are not kept in sync.
        /// </summary>
        public string EShopTypeID1 { get; set; }

        public string whsOrder { get; set; }

        public string ErrorCode { get; set; }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool NoRelation { get; set; }
    }

    /// <summary>
    /// The same failure record plus how it was handled.
    /// </summary>
    [System.Serializable]
    public class PrintErrors : PrintError
    {
        /// <summary>
        /// 处理方式
        /// </summary>
        public string Handle { get; set; }
    }

    /// <summary>
    /// Switches for which goods columns to print. They are ints, not bools, so callers compare
    /// against a value and the unset default is 0.
    /// </summary>
    [System.Serializable]
    public class PrintGoodsCfg
    {
        /// <summary>
        /// 打印商品编码
        /// </summary>
        public int PrintGoodsCode { get; set; }

        /// <summary>
        /// 打印线上商家编码
        /// </summary>
        public int PrintMCCode { get; set; }

        /// <summary>
        /// 打印本地商家编码
        /// </summary>
        public int PrintLCMCCode { get; set; }

        /// <summary>
        /// 打印商品名称
        /// </summary>
        public int PrintGoodsName { get; set; }

        /// <summary>
        /// 打印备注
        /// </summary>
        public int PrintGoodsRemark { get; set; }

        /// <summary>
        /// 打印货品线上名称
        /// </summary>
        public int PrintEShopGoodsName { get; set; }

        /// <summary>
        /// 打印规格代码
        /// </summary>
        public int PrintCustomValue { get; set; }

        /// <summary>
        /// 打印规格编码
        /// </summary>
        public int PrintSKUCode { get; set; }

        /// <summary>
        /// 打印规格名称
        /// </summary>
        public int PrintSKUName { get; set; }

        /// <summary>
        /// 打印线上规格名称
        /// </summary>
        public int PrintEShopSKUName { get; set; }

        /// <summary>
        /// 打印价格
        /// </summary>
        public int PrintPrice { get; set; }
        /// <summary>
        /// 打印小计
        /// </summary>
        public int PrintTotal { get; set; }

        /// <summary>
        /// 打印货位
        /// </summary>
        public int PrintWhsPtName { get; set; }
        /// <summary>
        /// 打印合并字段
        /// </summary>
        public int PrintSplit { get; set; }

        /// <summary>
        /// 打印合并字段加空格
        /// </summary>
        public int PrintSplitSpace { get; set; }

        /// <summary>
        /// 合并打印空格数量
        /// </summary>
        public int PrintSplitSpaceNum { get; set; }

        /// <summary>
        /// 打印合并字段加斜杠
        /// </summary>
        public int PrintSplitBackslash { get; set; }

        /// <summary>
        /// 打印型号
        /// </summary>
        public int PrintModel { get; set; }

        /// <summary>
        /// 打印规格
        /// </summary>
        public int PrintSpec { get; set; }
        /// <summary>
        /// 打印数量
        /// </summary>
        public int PrintQty { get; set; }

        /// <summary>
        /// 打印序号
        /// </summary>
        public int SerialNum { get; set; }

        /// <summary>
        /// 打印副单位数量
        /// </summary>
        public int PrintUnitQtyName { get; set; }   
    }

    /// <summary>
    /// One print batch. ListPrint is not initialized, so it is null until assigned.
    /// </summary>
    [System.Serializable]
    public class PrintList : DBModel
    {
        /// <summary>
        /// 打印日志列表
        /// </summary>
        public List<PrintLog> ListPrint { get; set; }

        /// <summary>
        /// 批次日期号
        /// </summary>
        public string BatchDate { get; set; }

        /// <summary>
        /// 批次流水号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 打印时行的状态
        /// </summary>
        public int PrintType { get; set; }

        /// <summary>
        /// Separate from PrintType. Nothing here documents its values.
        /// </summary>
        public int ExpressPrintType { get; set; }

        /// <summary>
        /// 重打日志
        /// </summary>
        public string RepeatPrintReason { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 重打物流应打印条件:是否只检查审核
        /// </summary>
        public bool IsOnlyCheckAudit { get; set; }

        /// <summary>
        /// 重打物流应打印条件:是否要重新开启订单查询并检查审核
        /// </summary>
        public bool IsReQueryStatus { get; set; }


        /// <summary>
        /// 是否调用条码模块打印
        /// </summary>
        public bool IsBarcodeth { get; set; }

        /// <summary>
        /// 是否是物流重量校验
        /// </summary>
        public bool IsWeight { get; set; }

        /// <summary>
        /// 是否为合并发货打印
        /// </summary>
        public bool IsMult { get; set; }
        /// <summary>
        /// 是否为TMS发货
        /// </summary>
        public bool IsTMS { get; set; }


    }
    /// <summary>
    /// One printed item for the log. IsRepeat marks a reprinted waybill.
    /// </summary>
    [System.Serializable]
    public class PrintLog : PrintMain
    {
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 打印的内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 运单号
        /// </summary>
        public string LogistBillCode { get; set; }

        /// <summary>
        /// 运输企业
        /// </summary>
        public string LogistBTypeName { get; set; }

        /// <summary>
        /// 运输企业编码
        /// </summary>
        public string LogistBTypeCode { get; set; }

        /// <summary>
        /// 重打发货单所在打印队列记录的流水号
        /// </summary>
        public string PrintSNo { get; set; }

        /// <summary>
        /// 是不是重打物流运单 true是
        /// </summary>
        public bool IsRepeat { get; set; }
    }

    /// <summary>
    /// Base for print records. BillNO is the key used to join details, logs and errors back to the
    /// order.
    /// </summary>
    [System.Serializable]
    public class PrintMain : DBModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        [EnumDescription("单据ID")]
        public long BillNO { get; set; }

        /// <summary>
        /// 打印流水号
        /// </summary>
        [EnumDescription("打印流水号")]
        public string PrintSNO { get; set; }
    }

    /// <summary>
    /// Minimum order header for print queues, with the order number, receiver and print sequence.
    /// </summary>
    [System.Serializable]
    public class PrintMainBill : PrintMain
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [EnumDescription("单据编号")]
        public string BillCode { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        [EnumDescription("收件人")]
        public string Receiver { get; set; }
        /// <summary>
        /// 订单打印序号
        /// </summary>
        [EnumDescription("订单打印序号")]
        public string PrintNO { get; set; }

        /// <summary>
        /// 网店ID
        /// </summary>
        [EnumDescription("网店ID")]
        public int EShopID { get; set; }
    }
    /// <summary>
    /// Picks the quantity of one SKU for one order at a warehouse location. This class is not
    /// marked Serializable, unlike most models in this file.
    /// </summary>
    public class PrintDistribut
    {
        /// <summary>
        /// 商品SKUID
        /// </summary>
        public long SkuID { get; set; }

        /// <summary>
        /// 销售BillNO/调拨BillNO
        /// </summary>
        public long BillNO { get; set; }

        /// <summary>
        /// 打印顺序号
        /// </summary>
        public string PrintNO { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int WhsPtID { get; set; }

        /// <summary>
        /// 套餐ID
        /// </summary>
        public int SuiteID { get; set; }

        /// <summary>
        /// 识别码
        /// </summary>
        public string CheckCode { get; set; }
    }

    /// <summary>
    /// Options for loading print data. The defaults are PackageCount 1, goods print config loaded,
    /// and every other flag false.
    /// </summary>
    public class PrintQueryParam
    {
        /// <summary>
        /// Defaults to 1, so one package is assumed when the caller gives no count.
        /// </summary>
        public int PackageCount { get; set; } = 1;
        /// <summary>
        /// 是否需要获取商品打印配置
        /// </summary>
        public bool IsGetGoodsPrintCfg
        {
            // Backed by a field that starts as true, so goods print settings are fetched unless
            // the caller turns them off.
            get { return isGetGoodsPrintCfg; }
            set { isGetGoodsPrintCfg = value; }
        }

        /// <summary>
        /// 是否仅仅订单确认
        /// </summary>
        public bool IsQueryUnAudit { get; set; }

        /// <summary>
        /// 同步状态 不需要下载日志暂时不下载
        /// </summary>
        public bool IsQuerySync { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string OrderField { get; set; }

        /// <summary>
        /// 退款状态
        /// </summary>
        public bool IsQueryRefund { get; set; }

        /// <summary>
        /// 打印排除标记
        /// </summary>
        public string PrintExceptKey { get; set; }

        /// <summary>
        /// 是否打印货位
        /// </summary>
        public bool IsPrintWhsPt { get; set; }

        /// <summary>
        /// Starts as true. See IsGetGoodsPrintCfg.
        /// </summary>
        private bool isGetGoodsPrintCfg = true;
        /// <summary>
        /// 打印数据获取是否忽略待处理订单信息
        /// </summary>
        public bool IsIgnoreStatus { get; set; }

        /// <summary>
        /// 是否根据MBCancelStatus=-1查询运单打印
        /// </summary>
        public bool IsMBCancelFail { get; set; }

        /// <summary>
        /// 顺丰CN京东 is寄件人 true为sender
        /// </summary>
        public bool CNBuyerAsSender { get; set; }

        /// <summary>
        /// 重新打印时重新生成打印流水号
        /// </summary>
        public bool ReCreatePrintSNo { get; set; }

        #region 合并订单字段
        /// <summary>
        /// 主订单收货终端编码排序
        /// </summary>
        public string MainOrderField { get; set; }

        /// <summary>
        /// 是否打印合并订单的面单
        /// </summary>
        public bool IsDISTPrint { get; set; }

        /// <summary>
        /// 是否把分单发货放到最后打印
        /// </summary>
        public bool IsOrderDIS { get; set; }
        #endregion

        /// <summary>
        /// 是否直接打印物流公司,有则直接获取物流公司对应的模板
        /// </summary>
        public bool IsPrintLogistics { get; set; }

        /// <summary>
        /// 模板Id
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// Lower-case name. Keep it exactly as it is, because it is bound by name.
        /// </summary>
        public bool isGetData { get; set; }

        /// <summary>
        /// 要查询物流企业编码
        /// </summary>
        public List<string> logisticsCode { get; set; }

        /// <summary>
        /// 是否为合并发货打印
        /// </summary>
        public bool IsMult { get; set; }

        /// <summary>
        /// This is a bool here but an int in PrintList.PrintType. Keep the two apart when mapping.
        /// </summary>
        public bool PrintType { get; set; }

        /// <summary>
        /// 改单重打面单，即地址不匹配预警 IsModifyAddress=ture
        /// </summary>
        public bool IsModifyAddress { get; set; }


        /// <summary>
        /// 是否为TMS订单发货
        /// </summary>
        public bool IsTMSSend { get; set; }


        /// <summary>
        /// 分单查询的时候不关联SKU匹配
        /// </summary>
        public bool DISTTagNoRelation { get; set; }
    }


    /// <summary>
    /// Parsed receiver address. AreaID is a long here, while other address models use int.
    /// </summary>
    public class ReceiverAnalyzeModel
    {

        /// <summary>
        /// 区域ID
        /// </summary>
        public long AreaID { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 二段码
        /// </summary>
        public string TypeCode { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Phone { get; set; }

    }

    /// <summary>
    /// 收件人地址信息
    /// </summary>
    public class ReceiverInfoModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int ReceiverID { get; set; }

        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 固定电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 移动电话
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 区域ID
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public bool Stt { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName { get; set; }
    }


    /// <summary>
    /// Payload for saving the seller remark and the second remark of one order.
    /// </summary>
    [System.Serializable]
    public class RemarkSaveModel
    {
        /// <summary>
        /// 发货单编码
        /// </summary>
        public long BillNO { get; set; }

        /// <summary>
        /// 卖家留言
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark2 { get; set; }
    }

    /// <summary>
    /// 寄件人信息
    /// </summary>
    public class SenderInfoModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int SenderID { get; set; }

        /// <summary>
        /// 发货人
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// 固定电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 移动电话
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 区域ID
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public bool Stt { get; set; }
    }

    /// <summary>
    /// Sender search with paging and sorting from SpQueryParams. Stt filters on the sender status
    /// flag.
    /// </summary>
    [System.Serializable]
    public class SenderInfoQueryModel : SpQueryParams
    {
        /// <summary>
        /// 搜索条件
        /// </summary>
        public string SearchStr { get; set; }

        /// <summary>
        /// A plain bool, so leaving it out sends false.
        /// </summary>
        public bool Stt { get; set; }
    }
    /// <summary>
    /// Receiver search. It mirrors SenderInfoQueryModel.
    /// </summary>
    [System.Serializable]
    public class ReceiverInfoQueryModel : SpQueryParams
    {
        public string SearchStr { get; set; }

        /// <summary>
        /// A plain bool, so leaving it out sends false.
        /// </summary>
        public bool Stt { get; set; }
    }
}
