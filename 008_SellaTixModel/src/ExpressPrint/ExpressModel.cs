using SellaTix.Model.PageParam;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// The attribute sits above the doc comment but still applies to the class.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 快递单模型
    /// </summary>
    public class ExpressModel : DBModel
    {
        /// <summary>
        /// Filled with the local time, in current-culture text, when the object is constructed. A
        /// value loaded later replaces it, so this only serves as the default for new objects.
        /// Because the format follows the culture, parsing it elsewhere needs the same culture.
        /// </summary>
        private string createTime = System.DateTime.Now.ToString();

        /// <summary>
        /// 生产时间
        /// </summary>
        public string CreateTime
        {
            // Returns the construction-time default until it is set.
            get { return createTime; }
            // Accepts any string, including null. Nothing here checks the format.
            set { createTime = value; }
        }

        /// <summary>
        /// Set from the clock at construction, just like createTime. The two can differ by a tick
        /// because they are read separately, and nothing here refreshes this value when the model
        /// changes.
        /// </summary>
        private string lastModifyTime = System.DateTime.Now.ToString();
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public string LastModifyTime
        {
            // Returns the construction-time default until it is set.
            get { return lastModifyTime; }
            // Overwrites the default. Nothing here updates it on other changes.
            set { lastModifyTime = value; }
        }

        /// <summary>
        /// Starts as an empty list so that new objects can add packages without a null check.
        /// </summary>
        private List<ExpressPackage> listPackage = new List<ExpressPackage>();

        /// <summary>
        /// 快递包列表
        /// </summary>
        public List<ExpressPackage> ListPackage
        {
            // Non-null by default, but it can return null if null was assigned.
            get { return listPackage; }
            // Replaces the list reference rather than copying it, so later changes the caller
            // makes to the passed list show up here.
            set { listPackage = value; }
        }
        /// <summary>
        /// 物流ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 订单编号ID
        /// </summary>
        public long BillNO { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// 云模板类型
        /// </summary>
        public int TypeID { get; set; }

        /// <summary>
        /// 云模板ID
        /// </summary>
        public long CNTemplateID { get; set; }

        /// <summary>
        /// 云模板类型
        /// </summary>
        public int CNTemplateType { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 收件人省
        /// </summary>
        public string ShipProvince { get; set; }

        /// <summary>
        /// 收件人市
        /// </summary>
        public string ShipCity { get; set; }

        /// <summary>
        /// 收件人区
        /// </summary>
        public string ShipArea { get; set; }
        /// <summary>
        /// 收件人镇
        /// </summary>
        public string ShipTown { get; set; }

        /// <summary>
        /// 收件人地址
        /// </summary>
        public string ShipAddr { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// 快递100通用物流号
        /// </summary>
        public string EShopBillCode { get; set; }

        /// <summary>
        /// 快递公司原单编号
        /// </summary>

        public string WaybillCode { get; set; }

        /// <summary>
        /// 状态
        /// 0 未下单 1 已下单
        /// </summary>
        public int MBStatus { get; set; }

        /// <summary>
        /// 京东物流服务：定时
        /// </summary>
        public string TimerDelivery { get; set; }

        /// <summary>
        /// 京东物流服务：付款方式
        /// </summary>
        public string PaymentType { get; set; }

        /// <summary>
        /// 顺丰物流服务：月结卡号
        /// </summary>
        public string SFCustomPayID { get; set; }

        /// <summary>
        /// 顺丰物流服务：快件类型
        /// </summary>
        public string SFExpressType { get; set; }

        /// <summary>
        /// 路由编码
        /// </summary>
        public string SFDestinationCode { get; set; }


        /// <summary>
        /// 目的转运中心-名称
        /// </summary>

        public string DestAllocateName { get; set; }


        /// <summary>
        /// 目的转运中心-id
        /// </summary>
        public string DestAllocateId { get; set; }

        /// <summary>
        /// 二段码
        /// </summary>

        public string SecondSegmentCode { get; set; }

        /// <summary>
        /// 三段码
        /// </summary>
        public string ThirdSegmentCode { get; set; }
        /// <summary>
        /// 四段码
        /// </summary>
        public string FourSegmentCode { get; set; }
        /// <summary>
        /// 保价额度
        /// </summary>
        public string INSUREValue { get; set; }
        /// <summary>
        /// 笔记
        /// </summary>
        public string EMark { get; set; }
        /// <summary>
        /// 是否保价
        /// </summary>
        public int IsINSURE { get; set; }

        /// <summary>
        /// 代收款
        /// </summary>
        public int IsCOD { get; set; }
        /// <summary>
        /// 代收款金额
        /// </summary>
        public string CODValue { get; set; }
        /// <summary>
        /// 原寄地分拣中心名称
        /// </summary>
        public string SourcetSortCenterName { get; set; }

        /// <summary>
        /// 原寄地目的地交换台代码
        /// </summary>
        public string OriginalCrossCode { get; set; }
        /// <summary>
        /// 目的地分拣中心名称
        /// </summary>
        public string TargetSortCenterName { get; set; }
        /// <summary>
        /// 目的地交换台
        /// </summary>
        public string DestinationCrossCode { get; set; }
        /// <summary>
        /// 站点
        /// </summary>
        public string SiteName { get; set; }
        /// <summary>
        /// 路
        /// </summary>
        public string Road { get; set; }

        /// <summary>
        /// 时效
        /// </summary>
        public string Aging { get; set; }

        /// <summary>
        /// 集包地编码
        /// </summary>
        public string GatherCenterCode { get; set; }
        /// <summary>
        /// 集包地名称
        /// </summary>
        public string GatherCenterName { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderSerialNo { get; set; }


    }

    /// <summary>
    /// 快递包信息
    /// </summary>
    public class ExpressPackage : DBModel
    {

        /// <summary>
        ///物流ID
        /// </summary>
        public long ExpressID { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public long BillNO { get; set; }

        /// <summary>
        /// 包裹单号
        /// </summary>
        public string PackageCode { get; set; }

        /// <summary>
        /// 云打印时间
        /// </summary>
        public DateTime? PrintDate { get; set; }

        /// <summary>
        /// 包裹重量
        /// </summary>
        public decimal Weight { get; set; }

        /// <summary>
        /// 运费合计
        /// </summary>
        public decimal FreightTotal { get; set; }

        /// <summary>
        /// 包裹重量是否有效
        /// </summary>
        public bool WeightStatus { get; set; }

        /// <summary>
        /// 发货状态
        /// </summary>
        public bool SendStatus { get; set; }

        /// <summary>
        /// 快递员关联
        /// </summary>
        public string ObjectID { get; set; }
        /// <summary>
        /// 模板ID
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// 云模板类型
        /// </summary>
        public int Type { get; set; }
    }

    /// <summary>
    /// The attribute sits above the doc comment but still applies to the class.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 快递执行单参数模型
    /// </summary>
    public class ExpressParam
    {

        /// <summary>
        /// Defaults to 1, so a fresh parameter set means a first order unless the step is set to 2.
        /// </summary>
        private int step = 1;

        /// <summary>
        /// 下单步骤
        /// 1：首次下单 2：更新订单
        /// </summary>
        public int Step
        {
            // Returns 1 until it is set.
            get { return step; }
            // Accepts any int. Nothing here limits it to 1 or 2.
            set { step = value; }
        }

        /// <summary>
        /// 是否京东物流滑动重打
        /// </summary>
        public bool IsJDWJ { set; get; }

        /// <summary>
        /// 面单号
        /// </summary>
        public string StartNo { get; set; }

        /// <summary>
        /// 是否倒序
        /// </summary>
        public bool IsDesc { get; set; }
        /// <summary>
        /// 物流公司ID
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 物流公司code
        /// </summary>
        public string BTypeCode { get; set; }


        /// <summary>
        /// 选中的物流面单号
        /// </summary>
        public string LogisticsNo { get; set; }

        /// <summary>
        /// 要打印的BillNO集合
        /// </summary>
        public List<Int64> ListBillNo { get; set; }

        /// <summary>
        /// 快递打印类型
        /// </summary>
        public int ExpressPrintType { get; set; }

        /// <summary>
        /// 是否MB协议打印
        /// </summary>
        public bool IsMB { get; set; }
        /// <summary>
        /// 物流打印模板
        /// </summary>
        public LogisticsTemplate LogisticsMould { get; set; }

        /// <summary>
        /// 普通打印模板
        /// </summary>
        public LogisticsTemplate NormalMould { get; set; }

        /// <summary>
        /// 京东模块：产品类型：1：中小件，2：大家电，3：生鲜，4：图书
        /// </summary>
        public LogProductType ProductType { get; set; }

        /// <summary>
        /// 集包地
        /// </summary>
        public List<CloudStackSite> ListCSSite { get; set; }

        /// <summary>
        /// 打印箱数
        /// </summary>
        public int PackageCount { get; set; }

        /// <summary>
        /// 保价额度
        /// </summary>
        public decimal? InsuredValue { get; set; }

        /// <summary>
        /// 京东物流服务
        /// </summary>
        public LogisticsService ExpressService { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string OrderField { get; set; }

        /// <summary>
        /// 仅补打时适用 是否需要重新生成PrintNO
        /// </summary>
        public bool ReCreatePrintSNo { get; set; }

        /// <summary>
        /// 库存按钮是否禁用
        /// </summary>
        public bool InventoryStatus { set; get; }
        /// <summary>
        /// 顺丰物流 点击履约单
        /// </summary>

        public string DadaSourceID { get; set; }
        /// <summary>
        /// SASS账号
        /// </summary>
        public string JDSellerCode { get; set; }
        /// <summary>
        /// 打印机
        /// </summary>
        public string Printer { get; set; }

        /// <summary>
        /// 打印箱数
        /// </summary>
        public int OrderPackageCount { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public List<string> logisticsCode { get; set; }

        /// <summary>
        /// 是否获物流单号
        /// </summary>
        public bool isGetData { get; set; }
        /// <summary>
        /// 是否勾选多个单号
        /// </summary>
        public bool IsMult { get; set; }
        /// <summary>
        /// 当前登录门店
        /// </summary>
        public int EShopID { get; set; }
    }

    /// <summary>
    /// 自定义查询条件
    /// </summary>
    [Serializable]
    public class ExpressPrintManageQueryModel : SpQueryParams
    {
        /// <summary>
        /// 是否打印 
        /// </summary>
        public int IsRed { get; set; } = 2;
        /// <summary>
        /// 是否打印   2 全部
        /// </summary>
        public int IsPrint { get; set; } = 2;
        /// <summary>
        /// 下单日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 下单日期
        /// </summary>
        public DateTime? EndDate { get; set; }


        /// <summary>
        /// 发货店铺
        /// </summary>
        public int[] WMSAccountID { get; set; }


        /// <summary>
        /// 仓库
        /// </summary>

        public string WhsID { get; set; }

        /// <summary>
        /// 批量仓库ID
        /// </summary>
        public string WhsErpIDList { get; set; }

        /// <summary>
        /// 单据类型 
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 查询单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 是否下推
        /// </summary> 
        public int IsWMSOutStock { get; set; }
        /// <summary>
        /// 是否同步
        /// </summary>
        public int IsSyncWMS { get; set; }

        /// <summary>
        /// 推送状态
        /// </summary>
        public int IsPost {get;set;}

        public string BTypeID { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary { get; set; }


        /// <summary>
        /// 收货地址
        /// </summary>
        public string QueryAddress { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 物流编码
        /// </summary>
        public string LogistBillCode { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string LogistBTypeName { get; set; }


        /// <summary>
        /// 物流类型
        /// </summary>
        public string LogistBTypeID { get; set; }

        /// <summary>
        /// 打印箱数
        /// </summary>
        public string PackageCount { get; set; }
    }


    /// <summary>
    /// 快递模板
    /// </summary>
    public class FreePrintModel
    {

        /// <summary>
        /// 执行单ID
        /// </summary>
        public int BillNO { get; set; }


        /// <summary>
        /// 生产时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 地区ID
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string EShopBillCode { get; set; }

        /// <summary>
        /// 物流编号
        /// </summary>
        public int LogistBTypeID { get; set; }

        /// <summary>
        /// 快递单
        /// </summary>
        public string LogistBillCode { get; set; }

        /// <summary>
        /// 发件人ID
        /// </summary>
        public int SenderID { get; set; }

        /// <summary>
        /// 物品
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark2 { get; set; }

     
    }
    /// <summary>
    /// 快递模板
    /// </summary>
    public class FreePrintLogModel
    {
        /// <summary>
        /// 打印记录ID
        /// </summary>
        public int PrintLogIDP { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public int BillNO { get; set; }

        /// <summary>
        /// 日志时间
        /// </summary>
        public DateTime LogDate { get; set; }

        /// <summary>
        /// 日志内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 操作人ID
        /// </summary>
        public string OperatorID { get; set; }
    }
}
