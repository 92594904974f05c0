namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// Values are grouped by thousands: a top-level menu owns 1000, 2000 and so on, and its items
    /// step by 10 inside that block. New items should stay in their parent's range so the block
    /// prefix still identifies the parent. Keep existing numbers unchanged, because they may be
    /// stored or compared as plain integers.
    /// </summary>
    public enum MenuID
    {
        /// <summary>
        /// 基础设置
        /// </summary>
        Sys = 1000,

        /// <summary>
        /// 企业绑定
        /// </summary>
        Sys_CompanyBind=1010,

        /// <summary>
        /// 同步表单设置
        /// </summary>
        Sys_SyncBillConfig=1020,

        /// <summary>
        /// 其他设置
        /// </summary>
        Sys_OtherConfig=1030,

        /// <summary>
        /// 角色
        /// </summary>
        Sys_Role=1040,

        /// <summary>
        /// 登录QQD
        /// </summary>
        Sys_LoginQQD=1050,

        /// <summary>
        /// 关于
        /// </summary>
        Sys_About=1060,


        /// <summary>
        /// 基础资料
        /// </summary>
        Sync = 2000,

        /// <summary>
        /// 货品
        /// </summary>
        Sync_Goods = 2010,

        /// <summary>
        /// 下载资料
        /// </summary>
        Sync_Download = 2020,

        /// <summary>
        /// 仓库
        /// </summary>
        Sync_Whs = 2030,

        /// <summary>
        /// 职员
        /// </summary>
        Sync_Employee = 2040,

        /// <summary>
        /// 操作员同步
        /// </summary>
        Sync_Operator=2050,

        /// <summary>
        /// 往来单位
        /// </summary>
        Sync_BType = 2060,

        /// <summary>
        /// 库存
        /// </summary>
        Sync_Stock =2070,

        /// <summary>
        /// WMS帐套设置
        /// </summary>
        Sync_Account=2080,


        /// <summary>
        /// 业务同步
        /// </summary>
        EShop = 3000,

        /// <summary>
        /// 业务同步
        /// </summary>
        EShop_BussSync = 3010,
        /// <summary>
        /// 订单对账
        /// </summary>
        EShop_Recon = 3020,

        /// <summary>
        /// 阿里巴巴
        /// </summary>
        Alibaba = 4000,

        /// <summary>
        /// 物流API
        /// </summary>
        WMS=5000,

        /// <summary>
        /// 帐套设置
        /// </summary>
        WMS_AccountSet=5010,

        /// <summary>
        /// 商家库存
        /// </summary>
        WMS_Stock=5020,

        /// <summary>
        /// 档案资料
        /// </summary>
        WMS_Goods=5030,

        /// <summary>
        /// 往来单位
        /// </summary>
        WMS_BType=5040,

        /// <summary>
        /// 仓库地址
        /// </summary>
        WMS_Whs=5050,

        /// <summary>
        /// 入库单
        /// </summary>
        WMS_InStock=5060,

        /// <summary>
        /// 出库单
        /// </summary>
        WMS_OutStock=5070,

        /// <summary>
        /// 插件配置
        /// </summary>
        WMS_PluginUrl=5080,



        /// <summary>
        /// 分销API
        /// </summary>
        MemberShip=6000,

        /// <summary>
        /// 下载资料
        /// </summary>
        MemberShip_Download = 6010,

        /// <summary>
        /// 积分下载
        /// </summary>
        MemberShip_PointDownload=6020,

        /// <summary>
        /// 积分上传
        /// </summary>
        MemberShip_PointUpload=6030,

        /// <summary>
        /// 资料上传
        /// </summary>
        MemberShip_Upload=6040,


        /// <summary>
        /// Print has no summary of its own. Its children OfflinePrint and CustomPrint follow the
        /// same 10-step pattern inside the 7000 block.
        /// </summary>
        Print = 7000,
        /// <summary>
        /// 电子面单
        /// </summary>
        OfflinePrint=7010,
        /// <summary>
        /// 自定义模板
        /// </summary>
        CustomPrint=7020,
        SyncQuagou = 7021,
        SyncOrder = 7022,
        MemberSmsRemind = 7023,
        MemberEditLog = 7024,
        OrderApproval_UseFund = 7025,
        CashierDesk = 7026,
        Student = 7027,
        Parent = 7028,
        Consultant = 7029,
        GeneralConfig = 7030,
        Property = 7031
    }
}
