using SellaTix.Model;

namespace SellaTix.Model.Response.Limit
{
    /// <summary>
    /// 权限类型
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
        /// 新增类别
        /// </summary>
        AddClass = 9,
        /// <summary>
        /// 新增下级
        /// </summary>
        AddChild = 10,
        /// <summary>
        /// 设置
        /// </summary>
        Set = 11,
        /// <summary>
        /// 过账
        /// </summary>
        Post = 12,
        /// <summary>
        /// 处理
        /// </summary>
        Handle = 13,
        /// <summary>
        /// 结算
        /// </summary>
        Balance = 14,
        /// <summary>
        /// 汇总
        /// </summary>
        PostReport = 15,
        /// <summary>
        /// 反汇总
        /// </summary>
        DraftReport = 16,
        /// <summary>
        /// 数据迁移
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
        /// 修改单价
        /// </summary>
        PriceLimit = 20
    }

    /// <summary>
    /// 菜单ID
    /// </summary>
    public enum MenuID
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 基础资料
        /// </summary>
        Base = 1000,
        /// <summary>
        /// 电商平台
        /// </summary>
        Base_EShop = Base + 1,
        /// <summary>
        /// 物流商
        /// </summary>
        Base_Logistics = Base + 2,
        /// <summary>
        /// 门店管理
        /// </summary>
        Base_StoreMgt = Base + 3,
        /// <summary>
        /// 仓库
        /// </summary>
        Base_Whs = Base + 4,
        /// <summary>
        /// 库区
        /// </summary>
        Base_WhsPt = Base + 5,
        /// <summary>
        /// 门店
        /// </summary>
        Base_Store = Base + 6,
        /// <summary>
        /// 组织架构
        /// </summary>
        Base_StructMgt = Base + 7,
        /// <summary>
        /// 部门
        /// </summary>
        Base_Dept = Base + 8,
        /// <summary>
        /// 职员
        /// </summary>
        Base_Emp = Base + 9,
        /// <summary>
        /// 配送区域
        /// </summary>
        Base_DeliveryArea = Base + 10,
        /// <summary>
        /// 报单标记
        /// </summary>
        Base_OrderFlag = Base + 11,
        /// <summary>
        /// 售后原因
        /// </summary>
        Base_AFReason = Base + 12,
        /// <summary>
        /// 物流方式
        /// </summary>
        Base_InsLogistics = Base + 13,
        /// <summary>
        /// 承运商
        /// </summary>
        Base_Carrier = Base + 14,
        /// <summary>
        /// 往来单位
        /// </summary>
        Base_BType = Base + 15,
        /// <summary>
        /// 账户
        /// </summary>
        Base_Account = Base + 17,
        /// <summary>
        /// 核检站
        /// </summary>
        Base_InspeStation = Base + 16,
        /// <summary>
        /// 商品资料
        /// </summary>
        Goods = 2000,
        /// <summary>
        /// 商品信息
        /// </summary>
        Goods_Info = Goods + 1,
        /// <summary>
        /// 自定义类型
        /// </summary>
        Goods_Custom = Goods + 2,
        /// <summary>
        /// 商品关系
        /// </summary>
        Goods_Relation = Goods + 3,
        /// <summary>
        /// 套件
        /// </summary>
        Goods_Suite = Goods + 4,
        /// <summary>
        /// 赠品规则
        /// </summary>
        Goods_GiftRule = Goods + 5,
        /// <summary>
        /// SKU规则
        /// </summary>
        Goods_SKU = Goods + 6,
        /// <summary>
        /// MCCode客户映射
        /// </summary>
        Goods_MCCode = Goods + 7,
        /// <summary>
        /// 新品上架
        /// </summary>
        Goods_Upload = Goods + 8,
        /// <summary>
        /// 电商订单
        /// </summary>
        EShopOrder = 3000,
        /// <summary>
        /// 订单管理
        /// </summary>
        EShopOrderMgt = EShopOrder + 10,
        /// <summary>
        /// CC审核
        /// </summary>
        EShopOrder_Audit = EShopOrder + 11,
        /// <summary>
        /// 打印配货
        /// </summary>
        EShopOrder_Print = EShopOrder + 12,
        /// <summary>
        /// 清单打印
        /// </summary>
        EShopOrderList_Print =EShopOrder + 27,
        /// <summary>
        /// 审核检测
        /// </summary>
        BarCode_Inspect = EShopOrder + 13,
        /// <summary>
        /// 审核整单流水
        /// </summary>
        BarCodeAuth_Repair = EShopOrder + 26,
        /// <summary>
        /// 出库称重
        /// </summary>
        Weight = EShopOrder + 18,
        /// <summary>
        /// 扫描发货
        /// </summary>
        Scan_Send = EShopOrder + 14,
        /// <summary>
        /// 批量发货
        /// </summary>
        Batch_Send = EShopOrder + 15,
        /// <summary>
        /// 电商订单查询
        /// </summary>
        EShopOrder_Query = EShopOrder + 16,
        /// <summary>
        /// 新增电商订单
        /// </summary>
        EShopOrder_Add = EShopOrder + 17,
        /// <summary>
        /// 预售管理
        /// </summary>
        PreSellManage = EShopOrder + 19,
        /// <summary>
        /// 反审核
        /// </summary>
        EShopOrder_FAudit = EShopOrder + 25,
        /// <summary>
        /// 售后管理
        /// </summary>
        AfterSaleMgt = EShopOrder + 20,
        /// <summary>
        /// 门店自提
        /// </summary>
        SelfSend = EShopOrder + 21,
        /// <summary>
        /// WMS售后管理
        /// </summary>
        WMSAfterSaleManege = EShopOrder + 34,
        /// <summary>
        /// 捡货头标完成
        /// </summary>
        PickScanComplete = EShopOrder+24,
        /// <summary>
        /// WMS单据推送
        /// </summary>
        WMSOrderSend = EShopOrder + 28,
         /// <summary>
        /// TMS单据推送
        /// </summary>
        TMSOrderSend = EShopOrder + 29,
        /// <summary>
        /// 查看商品清单
        /// </summary>
        LookBillOfGoods = EShopOrder + 33,
        /// <summary>
        /// 电商工具
        /// </summary>
        EShopTool = EShopOrder + 30,
        /// <summary>
        /// 支付宝账单对账
        /// </summary>
        AliPay_Reconcilition = EShopOrder + 31,
        /// <summary>
        /// 物流账单对账
        /// </summary>
        Logistics_Reconcilition = EShopOrder + 32,
        /// <summary>
        /// 下账库存调整
        /// </summary>
        UnderLine_Inv = EShopOrder + 35,
        /// <summary>
        /// 库存
        /// </summary>
        Stock = 4000,
        /// <summary>
        /// 库存查询
        /// </summary>
        Stock_Query = Stock + 1,
        /// <summary>
        /// 库存同步
        /// </summary>
        Stock_Sync = Stock + 2,
        /// <summary>
        /// 虚拟化库存管理
        /// </summary>
        Stock_Virtual = Stock + 3,
        /// <summary>
        /// 电商商品下架
        /// </summary>
        EShopGoods_Down = Stock + 4,
        /// <summary>
        /// 电商商品上架
        /// </summary>
        EShopGoods_Up = Stock + 6,
        /// <summary>
        /// 序列号查询
        /// </summary>
        SereialStock_Query = Stock + 5,
        /// <summary>
        /// 库存调整
        /// </summary>
        ModifyStock = Stock + 7,
        /// <summary>
        /// 统计分析
        /// </summary>
        Report = 5000,
        /// <summary>
        /// 售前流失客户查询
        /// </summary>
        Report_PreLossCustomerStatistics = Report + 7,
        /// <summary>
        /// 电商业务统计
        /// </summary>
        Report_EShopBussinessStatistics = Report + 1,
        /// <summary>
        /// 退货原因分析
        /// </summary>
        Report_EShopReturnAnalysis = Report + 2,
        /// <summary>
        /// 仓发货明细汇总
        /// </summary>
        Report_OrderSendDetail = Report + 3,
        /// <summary>
        /// 售后明细报表
        /// </summary>
        Report_AfterSaleDetail = Report + 4,
        /// <summary>
        /// 电商绩效考核报表
        /// </summary>
        Reprot_Performance = Report + 5,
        /// <summary>
        /// 取消订单明细表
        /// </summary>
        Reprot_PerformanceErr=Report+6,
        /// <summary>
        /// O2O
        /// </summary>
        OmniChannel = 6000,
        /// <summary>
        /// 门店商品上架申请
        /// </summary>
        OmniChannel_StoreUP = OmniChannel + 1,
        /// <summary>
        /// 电商门店商品预警
        /// </summary>
        OmniChannel_EShopWhs = OmniChannel + 2,
        /// <summary>
        /// 商品关联报表
        /// </summary>
        OmniChannel_GoodsRelation = OmniChannel + 3,
        /// <summary>
        /// 门店商品代码查询
        /// </summary>
        OmniChannel_StoreGoodsQuery = OmniChannel + 4,
        /// <summary>
        /// 电商门店期初库存表
        /// </summary>
        OmniChannel_EShopIniInventory = OmniChannel + 5,
        /// <summary>
        /// 电商门店商品库存查询
        /// </summary>
        OmniChannel_EShopStockQuery = OmniChannel + 6,
        /// <summary>
        /// 系统管理
        /// </summary>
        Sys = 8000,
        /// <summary>
        /// 操作员
        /// </summary>
        Base_Operator = Sys + 11,
        /// <summary>
        /// 操作员角色
        /// </summary>
        Sys_Role = Sys + 12,
        /// <summary>
        /// 在线用户
        /// </summary>
        Online_Mgt = Sys + 13,
        /// <summary>
        /// 参数设置
        /// </summary>
        Sys_Cfg = Sys + 20,
        /// <summary>
        /// 合并设置
        /// </summary>
        Merge_Cfg = Sys + 26,
        /// <summary>
        /// 拆分设置
        /// </summary>
        Split_Cfg = Sys + 27,
        /// <summary>
        /// 仓库规则
        /// </summary>
        Sys_WhsRule = Sys + 30,
        /// <summary>
        /// 物流商规则
        /// </summary>
        Sys_LogisticsRule = Sys + 40,
        /// <summary>
        /// 往来单位规则
        /// </summary>
        Sys_BTypeRule = Sys + 41,
        /// <summary>
        /// 职员规则
        /// </summary>
        Sys_ElyRule = Sys + 50,
        /// <summary>
        /// 订单锁单规则
        /// </summary>
        Sys_OrderLockRule = Sys + 42,
        /// <summary>
        /// 重构原单
        /// </summary>
        Sys_Rebuild = Sys + 60,
        /// <summary>
        /// 系统日志查看
        /// </summary>
        Sys_LogView = Sys + 71,
        /// <summary>
        /// 查询删除原单
        /// </summary>
        Sys_DeletedOrderLog = Sys + 72,
        /// <summary>
        /// 数据同步中心
        /// </summary>
        Sys_SyncCenter = Sys +80,


        /// <summary>
        /// 系统任务
        /// </summary>
        Task = 9000,
        /// <summary>
        /// 任务中心
        /// </summary>
        Task_TaskCenter = Task + 10,
        /// <summary>
        /// 库存同步日志
        /// </summary>
        Task_StockSyncLog = Task + 20,


        /// <summary>
        /// 服务
        /// </summary>
        Services = 10000,
        /// <summary>
        /// 增值服务
        /// </summary>
        ValueAddedServices = Services + 10,
    }
}
