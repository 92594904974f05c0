using SellaTix.Model.Model;

namespace SellaTix.Model.Response.Limit
{
    /// <summary>
    /// 权限ID枚举
    /// 规则：前两位为模块ID，其中'8'表示基础权限，'9'表示特有权限，其余表示功能权限，
    /// 中间两位为子模块ID
    /// </summary>
    public enum JurID
    {
        /// <summary>
        /// 无
        /// </summary>
        None,


        #region 基础权限
        #region 系统设置
        #region 操作员管理
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        Operator_View = 801101,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        Operator_Set = 801102,
        #endregion

        #region 角色权限
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        Role_View = 801201,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        Role_Set = 801202,
        #endregion

        #region 在线用户
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        Online_View = 801301,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        Online_Set = 801302,
        #endregion

        #region 业务参数
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        SysCfg_View = 802001,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        SysCfg_Set = 802002,
        #endregion

        #region 合单管理
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        Merge_View = 802601,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        Merge_Set = 802602,
        #endregion

        #region 拆单管理
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        Split_View = 802701,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        Split_Set = 802702,
        #endregion

        #region 平台规则
        #region 仓库分配规则
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        WhsRule_View = 803001,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        WhsRule_Set = 803002,
        #endregion

        #region 物流分配规则
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        LogisticsRule_View = 804001,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        LogisticsRule_Set = 804002,
        #endregion

        #region 订单类型设置
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        BTypeRule_View = 804101,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        BTypeRule_Set = 804102,
        #endregion
        #endregion

        #region 快递选择规则
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        ElyRule_View = 805001,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        ElyRule_Set = 805002,
        #endregion

        #region 操作日志
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        OperateLog_View = 807101,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        OperateLog_Set = 807102,
        #endregion

        #region 订单删除日志
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        OrderDeleteLog_View = 807201,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        OrderDeleteLog_Set = 807202,
        #endregion
        #endregion

        #region 商户设置
        #region 任务中心
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        TaskCenter_View = 901001,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        TaskCenter_Set = 901002,
        #endregion

        #region 库存同步记录
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("SysCfg", "View")]
        StockSyncLog_View = 902001,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("SysCfg", "Set")]
        StockSyncLog_Set = 902002,
        #endregion
        #endregion
        #endregion


        #region 功能权限
        #region 基础信息
        #region 线上店铺
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        EShop_View = 100101,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add")]
        EShop_Add = 100102,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        EShop_Modify = 100103,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete")]
        EShop_Delete = 100104,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        EShop_Stop = 100105,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        EShop_Print = 100106,
        #endregion

        #region 物流公司
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        Logistics_View = 100201,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add")]
        Logistics_Add = 100202,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        Logistics_Modify = 100203,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete")]
        Logistics_Delete = 100204,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop")]
        Logistics_Stop = 100205,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        Logistics_Print = 100206,
        #endregion

        #region 仓库档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        Whs_View = 100401,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add", "1")]
        Whs_Add = 100402,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        Whs_Modify = 100403,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete", "1")]
        Whs_Delete = 100404,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        Whs_Stop = 100405,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        Whs_Print = 100406,
        #endregion

        #region 仓库打印参数设置
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        WhsPt_View = 100501,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add", "1")]
        WhsPt_Add = 100502,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        WhsPt_Modify = 100503,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete", "1")]
        WhsPt_Delete = 100504,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        WhsPt_Stop = 100505,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        WhsPt_Print = 100506,
        #endregion

        #region 仓库货位档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        Store_View = 100601,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add", "1")]
        Store_Add = 100602,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        Store_Modify = 100603,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete", "1")]
        Store_Delete = 100604,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        Store_Stop = 100605,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        Store_Print = 100606,
        #endregion

        #region 部门档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        Dept_View = 100801,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add", "1")]
        Dept_Add = 100802,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify", "1")]
        Dept_Modify = 100803,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete", "1")]
        Dept_Delete = 100804,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        Dept_Stop = 100805,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        Dept_Print = 100806,
        #endregion

        #region 快递员档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        Ely_View = 100901,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add", "1")]
        Ely_Add = 100902,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify", "1")]
        Ely_Modify = 100903,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete", "1")]
        Ely_Delete = 100904,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        Ely_Stop = 100905,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        Ely_Print = 100906,
        #endregion

        #region 派送区域档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        DeliveryArea_View = 101001,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add")]
        DeliveryArea_Add = 101002,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        DeliveryArea_Modify = 101003,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete")]
        DeliveryArea_Delete = 101004,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop")]
        DeliveryArea_Stop = 101005,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        DeliveryArea_Print = 101006,
        #endregion

        #region 订单旗帜
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        OrderFlag_View = 101101,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add")]
        OrderFlag_Add = 101102,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        OrderFlag_Modify = 101103,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete")]
        OrderFlag_Delete = 101104,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop")]
        OrderFlag_Stop = 101105,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        OrderFlag_Print = 101106,
        #endregion

        #region 售后原因
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        AFReason_View = 101201,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add")]
        AFReason_Add = 101202,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        AFReason_Modify = 101203,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete")]
        AFReason_Delete = 101204,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop")]
        AFReason_Stop = 101205,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        AFReason_Print = 101206,
        #endregion

        #region 订单类型设置
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        BType_View = 101501,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add", "1")]
        BType_Add = 101502,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        BType_Modify = 101503,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete", "1")]
        BType_Delete = 101504,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        BType_Stop = 101505,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        BType_Print = 101506,
        #endregion

        #region 验货站档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("BaseInfo", "View")]
        InspeStatione_View = 101601,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("BaseInfo", "Add")]
        InspeStation_Add = 101602,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("BaseInfo", "Modify")]
        InspeStation_Modify = 101603,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("BaseInfo", "Delete")]
        InspeStation_Delete = 101604,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("BaseInfo", "Stop", "1")]
        InspeStation_Stop = 101605,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("BaseInfo", "Print")]
        InspeStation_Print = 101606,
        #endregion
        #endregion

        #region 货品管理
        #region 商品档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        Goods_View = 200101,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("GoodsMgt", "Add", "1")]
        Goods_Add = 200102,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        Goods_Modify = 200103,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("GoodsMgt", "Delete", "1")]
        Goods_Delete = 200104,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("GoodsMgt", "Stop", "1")]
        Goods_Stop = 200105,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        Goods_Print = 200106,
        #endregion

        #region 自定义商品档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        GoodsCustom_View = 200201,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("GoodsMgt", "Add")]
        GoodsCustom_Add = 200202,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        GoodsCustom_Modify = 200203,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("GoodsMgt", "Delete")]
        GoodsCustom_Delete = 200204,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("GoodsMgt", "Stop")]
        GoodsCustom_Stop = 200205,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        GoodsCustom_Print = 200206,
        #endregion

        #region 赠品规则
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        GoodsSuite_View = 200401,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("GoodsMgt", "Add")]
        GoodsSuite_Add = 200402,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        GoodsSuite_Modify = 200403,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("GoodsMgt", "Delete")]
        GoodsSuite_Delete = 200404,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("GoodsMgt", "Stop")]
        GoodsSuite_Stop = 200405,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        GoodsSuite_Print = 200406,
        #endregion

        #region 活动赠品规则
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        GiftRule_View = 200501,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("GoodsMgt", "Add")]
        GiftRule_Add = 200502,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        GiftRule_Modify = 200503,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("GoodsMgt", "Delete")]
        GiftRule_Delete = 200504,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("GoodsMgt", "Stop")]
        GiftRule_Stop = 200505,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        GiftRule_Print = 200506,
        #endregion

        #region 商品关联
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        GoodsRelation_View = 200301,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        GoodsRelation_Modify = 200302,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        GoodsRelation_Print = 200303,
        #endregion

        #region 品牌档案
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        GoodsUpload_View = 200801,

        /// <summary>
        /// 添加
        /// </summary>
        [EnumDescription("GoodsMgt", "Add")]
        GoodsUpload_Add = 200802,

        /// <summary>
        /// 修改
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        GoodsUpload_Modify = 200803,

        /// <summary>
        /// 删除
        /// </summary>
        [EnumDescription("GoodsMgt", "Delete")]
        GoodsUpload_Delete = 200804,

        /// <summary>
        /// 启用/禁用
        /// </summary>
        [EnumDescription("GoodsMgt", "Stop")]
        GoodsUpload_Stop = 200805,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        GoodsUpload_Print = 200806,
        #endregion

        #region 原厂编码
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("GoodsMgt", "View")]
        GoodsMCCode_View = 200701,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("GoodsMgt", "Modify")]
        GoodsMCCode_Modify = 200702,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("GoodsMgt", "Print")]
        GoodsMCCode_Print = 200703,
        #endregion
        #endregion

        #region 库存管理
        #region 库存查询
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("StockMgt", "View")]
        StockQuery_View = 400101,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("StockMgt", "Print")]
        StockQuery_Print = 400102,
        #endregion

        #region 库存同步
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("StockMgt", "View")]
        StockSync_View = 400201,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("StockMgt", "Print")]
        StockSync_Print = 400202,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("StockMgt", "Set")]
        StockSync_Set = 400203,
        #endregion

        #region 虚库存商品
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("StockMgt", "View")]
        StockVirtual_View = 400301,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("StockMgt", "Print")]
        StockVirtual_Print = 400302,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("StockMgt", "Set")]
        StockVirtual_Set = 400303,
        #endregion

        #region 清仓下架商品
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("StockMgt", "View")]
        GoodsCancelFromSale_View = 400401,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("StockMgt", "Set")]
        GoodsCancelFromSale_Set = 400402,
        #endregion

        #region 下架商品统计
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("StockMgt", "View")]
        GoodsUpSale_View = 400601,

        /// <summary>
        /// 设置
        /// </summary>
        [EnumDescription("StockMgt", "Set")]
        GoodsUpSale_Set = 400602,
        #endregion

        #region 序列号查询
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("StockMgt", "View")]
        SerialStockQuery_View = 400501,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("StockMgt", "Print")]
        SerialStockQuery_Print = 400502,
        #endregion
        #endregion

        #region 订单审核
        /// <summary>
        /// 采购操作-小采审单权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_Audit = 301101,

        /// <summary>
        /// 采购操作-下载订单权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_OrderDown = 301102,

        /// <summary>
        /// 采购操作-批量标记权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_OrderFlag = 301103,

        /// <summary>
        /// 采购操作-合拆单按钮权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_Merge = 301104,

        /// <summary>
        /// 采购操作-拆分按钮权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_Split = 301105,

        /// <summary>
        /// 采购操作-锁定/解锁 权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_Lock = 301106,

        /// <summary>
        /// 采购操作-删除权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_Delete = 301107,

        /// <summary>
        /// 采购操作-批量操作 权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_BatchOper = 301108,

        /// <summary>
        /// 采购操作-批量操作审核验货状态的一键处理权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_BatchAutoHandle = 301109,

        /// <summary>
        /// 采购操作-修改/添加/删除商品权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_GoodsMatch = 301110,

        /// <summary>
        /// 采购操作-修改单价数量权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyDetail = 301111,

        /// <summary>
        /// 采购操作-修改买家留言权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyBuyerMsg = 301112,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyRemark = 301113,

        /// <summary>
        /// 采购操作-修改订单旗帜权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyOrderFlag = 301114,

        /// <summary>
        /// 采购操作-手工单记录修改权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_HandLogModify = 301115,

        /// <summary>
        /// 采购操作-修改仓库
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyWhs = 301117,

        /// <summary>
        /// 采购操作-修改物流
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyLogistics = 301118,

        /// <summary>
        /// 采购操作-修改物流单号
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyLogisticsCode = 301119,

        /// <summary>
        /// 采购操作-修改快递员
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyEly = 301120,

        /// <summary>
        /// 采购操作-列表导出
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ListPrintExport = 301121,

        /// <summary>
        /// 采购操作-修改订单旗帜权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyBanner = 301122,

        /// <summary>
        /// 采购操作-退货订单更新到退货相关的订单中
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_UpdateRefundStatus = 301123,

        /// <summary>
        /// 采购操作-货到付款校验
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_CheckDelivery = 301124,

        /// <summary>
        /// 采购操作-订单审核作废权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_Invalid = 301125,

        /// <summary>
        /// 采购操作-审核全部权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_AuditAll = 301126,

        /// <summary>
        /// 采购操作-删除全部权限
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_DeleteAll = 301127,

        /// <summary>
        /// 发送仓库按钮
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_WhsOrderSend = 301128,

        /// <summary>
        /// 采购操作-强制审核
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ForceAudit = 301129,

        /// <summary>
        /// 采购操作-修改留言
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_UpdateRemark = 301130,

        /// <summary>
        /// 采购操作-修改收货地址
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_UpdateAddress = 301131,

        /// <summary>
        /// 采购操作-修改订单类型
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderAudit_ModifyBType = 301132,
        #endregion

        #region 发货审核
        /// <summary>
        /// 发货操作-小采审单权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_Audit = 302501,

        /// <summary>
        /// 发货操作-小采反审权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_RAudit = 302502,

        /// <summary>
        /// 发货操作-订单锁定/解锁 权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_Lock = 302503,

        /// <summary>
        /// 发货操作-打印分销出库单/打印快递单 权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_ListPrintExport = 302504,

        /// <summary>
        /// 发货操作-修改客服留言权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_ModifyRemark = 302505,

        /// <summary>
        /// 发货操作-手工单记录修改权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_HandLogModify = 302506,

        /// <summary>
        /// 发货操作-复审作废权限
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_Invalid = 302507,

        /// <summary>
        /// 发货操作-强制财审
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_ForceFinanceAudit = 302508,

        /// <summary>
        /// 发货操作-修改订单类型
        /// </summary>
        [EnumDescription("OrderFinanceAudit")]
        OrderFinanceAudit_ModifyBType = 302509,
        #endregion

        #region 打单发货
        /// <summary>
        /// 打单发货操作-配货权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_DIST = 301201,

        /// <summary>
        /// 打单发货操作-退回审核权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ReturnAudit = 301202,

        /// <summary>
        /// 打单发货操作-打印分销出库单权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_PrintDISTBill = 301203,

        /// <summary>
        /// 打单发货操作-设置分销出库单状态已打印权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_SetDISTBill = 301204,

        /// <summary>
        /// 打单发货操作-打印发货单权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_PrintSendBill = 301205,

        /// <summary>
        /// 打单发货操作-设置发货单状态已打印权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_SetSendBill = 301206,

        /// <summary>
        /// 打单发货操作-打印物流单权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_PrintLogisticsBill = 301207,

        /// <summary>
        /// 打单发货操作-设置物流单状态已打印权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_SetLogisticsBill = 301208,

        /// <summary>
        /// 打单发货操作-批量处理
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_BatchHandle = 301209,

        /// <summary>
        /// 打单发货操作-修改订单旗帜
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyOrderFlag = 301210,

        /// <summary>
        /// 打单发货操作-修改订单横幅
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyBanner = 301211,

        /// <summary>
        /// 打单发货操作-修改配送方式
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyLogistics = 301212,

        /// <summary>
        /// 打单发货操作-修改仓库
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyWhs = 301213,

        /// <summary>
        /// 打单发货操作-列表导出
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ListPrintExport = 301214,

        /// <summary>
        /// 打单发货操作-修改物流单号
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyLogisticsNo = 301215,

        /// <summary>
        /// 打单发货操作-手动同步到天猫
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_SyncOnline = 301216,

        /// <summary>
        /// 打单发货操作-锁定/解锁 权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_Lock = 301217,

        /// <summary>
        /// 打单发货操作-批量操作审核验货状态的一键处理权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_BatchAutoHandle = 301218,

        /// <summary>
        /// 打单发货操作-退货订单更新到退货相关的订单中
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_UpdateRefundStatus = 301219,

        /// <summary>
        /// 打单发货操作-修改客服留言权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyRemark = 301220,

        /// <summary>
        /// 打单发货操作-修改单价数量权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyDetail = 301221,

        /// <summary>
        /// 打单发货操作-手工单记录修改权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_HandLogModify = 301222,

        /// <summary>
        /// 打单发货操作-快递单结果录入
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_LogImport = 301223,

        /// <summary>
        /// 打单发货操作-订单作废权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_Invalid = 301224,

        /// <summary>
        /// 打单发货操作-出库单全部配货权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_DISTAll = 301225,

        /// <summary>
        /// 打单发货操作-平台订单手动同步EAS
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ForceSynchronize = 301226,

        /// <summary>
        /// 打单发货操作-修改订单拆分
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_Split = 301227,

        /// <summary>
        /// 打单发货操作-达达运送
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_Dada = 301228,

        /// <summary>
        /// 打单发货操作-修改留言
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_UpdateRemark = 301229,

        /// <summary>
        /// 打单发货操作-修改收货地址
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_UpdateAddress = 301230,

        /// <summary>
        /// 智能物流
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_SmartLogist = 301231,

        /// <summary>
        /// 打单发货操作-修改订单类型
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyBType = 301232,

        /// <summary>
        /// 打单发货操作-打印物流单权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_PrintDISTTag = 301233,

        /// <summary>
        /// 打单发货操作-设置物流单状态已打印权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_SetDISTTag = 301234,

        /// <summary>
        /// 打单发货操作-乐天使订单发货
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_LSTSyncSend = 301235,

        /// <summary>
        /// 打单发货操作-强制发货
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ForceSend = 301236,

        /// <summary>
        /// 采购操作-下载订单权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_OrderDown = 301237,

        /// <summary>
        /// 打单发货操作-合拆单按钮权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_Merge = 301238,

        /// <summary>
        /// 打单发货操作-删除全部权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_DeleteAll = 301239,

        /// <summary>
        /// 采购操作-删除权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_Delete = 301240,

        /// <summary>
        /// 采购操作-修改/添加/删除商品权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_GoodsMatch = 301241,

        /// <summary>
        /// 采购操作-修改买家留言权限
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyBuyerMsg = 301242,

        /// <summary>
        /// 采购操作-修改快递员
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_ModifyEly = 301243,

        /// <summary>
        /// 采购操作-货到付款校验
        /// </summary>
        [EnumDescription("OrderAudit")]
        OrderPrintDIST_CheckDelivery = 301244,

        /// <summary>
        /// 发送仓库按钮
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_WhsOrderSend = 301245,

        /// <summary>
        /// 菜鸟订单轨迹查询
        /// </summary>
        [EnumDescription("OrderPrintDIST")]
        OrderPrintDIST_LogisticTrack = 301246,
        #endregion

        #region 条码验货
        /// <summary>
        /// 发货操作-验货完成权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_CheckFinish = 301301,

        /// <summary>
        /// 发货操作-强制绕过验货权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_PassCoercive = 301302,

        /// <summary>
        /// 发货操作-退回权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_Return = 301303,

        /// <summary>
        /// 发货操作-参数设置权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_CheckCfg = 301304,

        /// <summary>
        /// 发货操作-打印权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_Print = 301305,

        /// <summary>
        /// 发货操作-打印发货单权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_PrintSendBill = 301306,

        /// <summary>
        /// 发货操作-设置发货单状态已打印权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_SetSendBill = 301307,

        /// <summary>
        /// 发货操作-打印物流单权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_PrintLogisticsBill = 301308,

        /// <summary>
        /// 发货操作-设置物流单状态已打印权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_SetLogisticsBill = 301309,

        /// <summary>
        /// 发货操作-验货完毕批量处理权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_BatchBarCode = 301310,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        BarCodeAuth_ModifyRemark = 301311,
        #endregion

        #region 看单验货
        /// <summary>
        /// 看单发货操作-验货完成权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_CheckFinish = 303301,

        /// <summary>
        /// 看单发货操作-强制绕过验货权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_PassCoercive = 303302,

        /// <summary>
        /// 看单发货操作-退回权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_Return = 303303,

        /// <summary>
        /// 看单发货操作-参数设置权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_CheckCfg = 303304,

        /// <summary>
        /// 看单发货操作-打印权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_Print = 303305,

        /// <summary>
        /// 看单发货操作-打印发货单权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_PrintSendBill = 303306,

        /// <summary>
        /// 看单发货操作-设置发货单状态已打印权限
        /// </summary>
        [EnumDescription("LookBillOfGoods")]
        LookBillOfGoods_SetSendBill = 303307,

        /// <summary>
        /// 看单发货操作-打印物流单权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        LookBillOfGoods_PrintLogisticsBill = 303308,

        /// <summary>
        /// 看单发货操作-设置物流单状态已打印权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        LookBillOfGoods_SetLogisticsBill = 303309,

        /// <summary>
        /// 看单发货操作-验货完毕批量处理
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        LookBillOfGoods_BatchBarCode = 303310,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("BarCodeAuth")]
        LookBillOfGoods_ModifyRemark = 303311,
        #endregion

        #region 扫描发货
        /// <summary>
        /// 扫描发货操作权限
        /// </summary>
        [EnumDescription("ScanSend")]
        ScanSend = 301401,
        #endregion

        #region 批量发货
        /// <summary>
        /// 发货功能权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_Send = 301501,

        /// <summary>
        /// 小件发货-发货完成后同步线上功能权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_SyncOnline = 301502,

        /// <summary>
        /// 小件发货-退回功能权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_Return = 301504,

        /// <summary>
        /// 小件发货-批量标记权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_OrderFlag = 301505,

        /// <summary>
        /// 小件发货-锁定/解锁 权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_Lock = 301506,

        /// <summary>
        /// 小件发货-打印发货单/打印物流单 权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_ListPrintExport = 301507,

        /// <summary>
        /// 小件发货-切换物流公司权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_ChangeLogisticsCompany = 301508,

        /// <summary>
        /// 小件发货-切换物流单号权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_ChangeLogisticsCode = 301509,

        /// <summary>
        /// 小件发货-退货订单更新到退货相关的订单中
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_UpdateRefundStatus = 301510,

        /// <summary>
        /// 小件发货-修改客服留言权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_ModifyRemark = 301511,

        /// <summary>
        /// 小件发货-手工单记录修改权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_HandLogModify = 301512,

        /// <summary>
        /// 小件发货-订单作废权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_Invalid = 301513,

        /// <summary>
        /// 小件发货-物流单全部发货权限
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_SendAll = 301514,

        /// <summary>
        /// 采购操作-修改订单类型
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_ModifyBType = 301515,

        /// <summary>
        /// 小件发库-强制发货
        /// </summary>
        [EnumDescription("BatchSend")]
        BatchSend_ForceSend = 301516,
        #endregion

        #region 订单查询
        /// <summary>
        /// 订单查询-批量标记权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_OrderFlag = 301601,

        /// <summary>
        /// 订单查询-锁定/解锁 权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_Lock = 301602,

        /// <summary>
        /// 订单查询-打印物流单 权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_PrintLogisticsBill = 301603,

        /// <summary>
        /// 订单查询-设置物流单状态已打印权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_SetLogisticsBill = 301604,

        /// <summary>
        /// 订单查询-打印发货单权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_PrintSendBill = 301605,

        /// <summary>
        /// 订单查询-设置发货单状态已打印权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_SetSendBill = 301606,

        /// <summary>
        /// 订单查询-列表导出/打印发货单/打印物流单 权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ListPrintExport = 301607,

        /// <summary>
        /// 订单查询-手动同步到天猫
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_SyncOnline = 301608,

        /// <summary>
        /// 订单查询-修改配送方式
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ModifyLogistics = 301609,

        /// <summary>
        /// 订单查询-修改物流单号
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ModifyLogisticsNo = 301610,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ModifyRemark = 301611,

        /// <summary>
        /// 采购操作-手工单记录修改权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_HandLogModify = 301612,

        /// <summary>
        /// 订单查询-重新作废权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ReInvalid = 301613,

        /// <summary>
        /// 订单查询-作废权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_Invalid = 301614,

        /// <summary>
        /// 订单查询-同步库存/流量转发权限
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ChangeSyncFlag = 301615,

        /// <summary>
        /// 订单查询-拆分
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_Split = 301616,

        /// <summary>
        /// 订单查询-达达运送
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_Dada = 301617,

        /// <summary>
        /// 采购操作-修改订单类型
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_ModifyBType = 301618,

        /// <summary>
        ///菜鸟物流轨迹查询
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_LogisticTrack = 301619,

        /// <summary>
        ///订单查询-主订单手工补单
        /// </summary>
        [EnumDescription("OrderQuery")]
        OrderQuery_SuppleOrder = 301620,
        #endregion

        #region 开单
        /// <summary>
        /// 订单开单权限
        /// </summary>
        [EnumDescription("OrderCreate")]
        OrderCreate = 301701,
        #endregion

        #region 复重发货
        /// <summary>
        /// 发货操作-重量检查完毕权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_WeightFinish = 301801,

        /// <summary>
        /// 发货操作-退回权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_Return = 301802,

        /// <summary>
        /// 发货操作-参数设置权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_WeightCfg = 301803,

        /// <summary>
        /// 发货操作-打印发货单权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_PrintSendBill = 301804,

        /// <summary>
        /// 发货操作-设置发货单状态已打印权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_SetSendBill = 301805,

        /// <summary>
        /// 发货操作-打印物流单权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_PrintLogisticsBill = 301806,

        /// <summary>
        /// 发货操作-设置物流单状态已打印权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_SetLogisticsBill = 301807,

        /// <summary>
        /// 发货操作-重复重量强发权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_ForceSend = 301808,

        /// <summary>
        /// 发货操作-重复重量批量处理权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_BatchWeight = 301809,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("Weight")]
        Weight_ModifyRemark = 301810,
        #endregion

        #region 预售管理
        /// <summary>
        /// 预售管理操作-小采审单权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_Audit = 301901,

        /// <summary>
        /// 预售管理操作-退货标记权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_UpdateRefundStatus = 301902,

        /// <summary>
        /// 预售管理操作-删除权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_Delete = 301903,

        /// <summary>
        /// 预售管理操作-列表导出权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_ListPrintExport = 301904,

        /// <summary>
        /// 预售管理操作-界面右侧旗帜功能按钮
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_OrderFlag = 301905,

        /// <summary>
        /// 预售管理操作-修改/添加/删除商品权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_GoodsMatch = 301906,

        /// <summary>
        /// 预售管理操作-批量操作
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_BatchOper = 301907,

        /// <summary>
        /// 预售管理操作-修改单价数量权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_ModifyDetail = 301908,

        /// <summary>
        /// 预售管理操作-修改买家留言权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_ModifyBuyerMsg = 301909,

        /// <summary>
        /// 预售管理操作-修改订单旗帜权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_ModifyBanner = 301910,

        /// <summary>
        /// 预售管理操作-手工单记录修改权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_HandLogModify = 301911,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_ModifyRemark = 301912,

        /// <summary>
        /// 采购操作-全部审核权限
        /// </summary>
        [EnumDescription("PreSellManage")]
        PreSellManage_AuditAll = 301913,
        #endregion

        #region 自提签收
        /// <summary>
        /// 自提签收权限
        /// </summary>
        [EnumDescription("SelfSend")]
        SelfSend_View = 302101,
        #endregion

        #region 拣货扫描完成
        /// <summary>
        /// 拣货扫描完成-完成权限
        /// </summary>
        [EnumDescription("PickScanComplete")]
        PickScanComplete = 302201,
        #endregion

        #region WMS订单发送
        /// <summary>
        /// 同步售后
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_Sync = 302801,

        /// <summary>
        /// 更新
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_Update = 302802,

        /// <summary>
        /// 回传操作
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_CallBack = 302803,

        /// <summary>
        /// 修改退货订单更新到退货相关的订单中
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_UpdateOrder = 302804,

        /// <summary>
        /// 采购操作-小采反审核权限
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_RAudit = 302805,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_ModifyRemark = 302806,

        /// <summary>
        /// 采购操作-手工单记录修改权限
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_HandLogModify = 302807,

        /// <summary>
        /// 列表导出
        /// </summary>
        [EnumDescription("WMSOrderSend")]
        WMSOrderSend_ListPrintExport = 302808,
        #endregion

        #region WMS售后管理
        /// <summary>
        /// 主动齐公司物流取件
        /// </summary>
        [EnumDescription("WMSAfterSaleManege")]
        WMSAfterSaleManege_Sync = 303401,

        /// <summary>
        /// 主动齐公司物流取件回传
        /// </summary>
        [EnumDescription("WMSAfterSaleManege")]
        WMSAfterSaleManege_CallBack = 303402,

        /// <summary>
        /// 列表导出
        /// </summary>
        [EnumDescription("WMSAfterSaleManege")]
        WMSAfterSaleManege_ListPrintExport = 303403,
        #endregion

        #region TMS订单发送
        /// <summary>
        /// TMS订单发送-同步售后权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_Sync = 302901,

        /// <summary>
        /// TMS订单发送-更新权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_Update = 302902,

        /// <summary>
        /// TMS订单发送-回传操作权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_CallBack = 302903,

        /// <summary>
        /// 采购操作-退货订单更新到退货相关的订单中
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_UpdateOrder = 302904,

        /// <summary>
        /// 采购操作-修改客服留言权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_UpdateRemark = 302905,

        /// <summary>
        /// 采购操作-添加货品权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_UpdateAdd = 302906,

        /// <summary>
        /// 采购操作-锁定/解锁 权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_Lock = 302907,

        /// <summary>
        /// 采购操作-反审核权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_RAudit = 302908,

        /// <summary>
        /// 列表导出
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_ListPrintExport = 302909,

        /// <summary>
        /// 采购操作-打印权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_PrintSendBill = 302910,

        /// <summary>
        /// 采购操作-设置权限
        /// </summary>
        [EnumDescription("TMSOrderSend")]
        TMSOrderSend_SetSendBill = 302911,
        #endregion

        #region 售后管理
        /// <summary>
        /// 售后管理-新增权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Add = 302001,

        /// <summary>
        /// 售后管理-修改权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Modify = 302002,

        /// <summary>
        /// 售后管理-删除权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Delete = 302003,

        /// <summary>
        /// 售后管理-作废权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Disable = 302004,

        /// <summary>
        /// 售后管理-同意权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Agree = 302005,

        /// <summary>
        /// 售后管理-拒绝权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Reject = 302006,

        /// <summary>
        /// 售后管理-入库完成权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_InStock = 302007,

        /// <summary>
        /// 售后管理-付款完成权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_Pay = 302008,

        /// <summary>
        /// 售后管理-列表导出权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_ListPrintExport = 302009,

        /// <summary>
        /// 售后管理-下载单据权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_DownloadBill = 302010,

        /// <summary>
        /// 售后管理-保存留言权限
        /// </summary>
        [EnumDescription("AFManage")]
        AFManage_SaveRemark = 302011,
        #endregion

        #region 支付宝交易记录
        /// <summary>
        /// 支付宝交易记录-查看权限
        /// </summary>
        [EnumDescription("AliPayTrade")]
        AliPayTrade_View = 303101,

        /// <summary>
        /// 支付宝交易记录-下载权限
        /// </summary>
        [EnumDescription("AliPayTrade")]
        AliPayTrade_TradeDown = 303102,

        /// <summary>
        /// 支付宝交易记录-交易权限
        /// </summary>
        [EnumDescription("AliPayTrade")]
        AliPayTrade_Trade = 303103,

        /// <summary>
        /// 支付宝交易记录-列表导出权限
        /// </summary>
        [EnumDescription("AliPayTrade")]
        AliPayTrade_ListPrintExport = 303104,
        #endregion

        #region 物流签收记录
        /// <summary>
        /// 物流签收记录-查看权限
        /// </summary>
        [EnumDescription("LogisticRec")]
        LogisticRec_View = 303201,

        /// <summary>
        /// 物流签收记录-交易权限
        /// </summary>
        [EnumDescription("LogisticRec")]
        LogisticRec_Trade = 303202,

        /// <summary>
        /// 物流签收记录-列表导出权限
        /// </summary>
        [EnumDescription("LogisticRec")]
        LogisticRec_ListPrintExport = 303203,
        #endregion

        #region 退单验货
        /// <summary>
        /// 退单验货
        /// </summary>
        [EnumDescription("BarCodeAuthRepair")]
        BarCodeAuthRepair_View = 302601,
        #endregion

        #region 线下入库单报表
        /// <summary>
        /// 查看权限
        /// </summary>
        [EnumDescription("UnderLineInv")]
        UnderLineInv_View = 303501,
        #endregion
        #endregion


        #region 报表查询
        #region 电商业务统计
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("ReportQuery", "View")]
        EShopBussinessStatistics_View = 500101,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("ReportQuery", "Print")]
        EShopBussinessStatistics_Print = 500102,
        #endregion

        #region 退货统计分析
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("ReportQuery", "View")]
        EShopReturnAnalysis_View = 500201,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("ReportQuery", "Print")]
        EShopReturnAnalysis_Print = 500202,
        #endregion

        #region 发货明细
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("ReportQuery", "View")]
        OrderSendDetail_View = 500301,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("ReportQuery", "Print")]
        OrderSendDetail_Print = 500302,
        #endregion

        #region 退货明细
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("ReportQuery", "View")]
        OrderRefundDetail_View = 500401,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("ReportQuery", "Print")]
        OrderRefundDetail_Print = 500402,
        #endregion

        #region 业绩统计
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("ReportQuery", "View")]
        PerformanceStatistics_View = 500501,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("ReportQuery", "Print")]
        PerformanceStatistics_Print = 500502,
        #endregion

        #region 验货异常明细表
        /// <summary>
        /// 查看
        /// </summary>
        [EnumDescription("ReportQuery", "View")]
        InspectionerrDetails_View = 500601,

        /// <summary>
        /// 打印
        /// </summary>
        [EnumDescription("ReportQuery", "Print")]
        InspectionerrDetails_Print = 500602,
        #endregion
        #endregion

        #region 应用
        #region 用户账户余额充值
        /// <summary>
        /// 余额充值-查看
        /// </summary>
        [EnumDescription("AccountRecharge")]
        AccountRecharge_View = 1001001,

        /// <summary>
        /// 余额充值-充值
        /// </summary>
        [EnumDescription("AccountRecharge")]
        AccountRecharge_Set = 1001002,
        #endregion

        #region 消费记录
        /// <summary>
        /// 消费统计-查看
        /// </summary>
        [EnumDescription("ConsumeRecord")]
        ConsumeRecord_View = 1001003,
        #endregion

        #region 短信设置
        /// <summary>
        /// 短信设置-查看
        /// </summary>
        [EnumDescription("SmsSet")]
        SmsSet_View = 1001004,

        /// <summary>
        /// 短信设置-保存
        /// </summary>
        [EnumDescription("SmsSet")]
        SmsSet_Save = 1001005,

        /// <summary>
        /// 短信设置-发送
        /// </summary>
        [EnumDescription("SmsSet")]
        SmsSet_Send = 1001006,

        /// <summary>
        /// 订单VIP设置-查看
        /// </summary>
        [EnumDescription("OrderVip")]
        OrderVip_View = 1001007,

        /// <summary>
        /// 订单VIP设置-开启
        /// </summary>
        [EnumDescription("OrderVip")]
        OrderVip_Open = 1001008,

        /// <summary>
        /// 订单及时设置-查看
        /// </summary>
        [EnumDescription("OrderInTime")]
        OrderInTime_View = 1001009,

        /// <summary>
        /// 订单及时设置-开启
        /// </summary>
        [EnumDescription("OrderInTime")]
        OrderInTime_Open = 1001010,

        /// <summary>
        /// 短信记录-查看
        /// </summary>
        [EnumDescription("SmsLog")]
        SmsLog_View = 1001011,
        #endregion
        #endregion

    }
}
