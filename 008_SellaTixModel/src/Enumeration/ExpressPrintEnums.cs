namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// 物流打印单据类型（查询条件 OrderType）。值与页面 OrderTypeList "0=销售订单,1=销售单草稿,2=销售单已过账" 一致。
    /// </summary>
    public enum E_OrderType
    {
        /// <summary>
        /// 销售订单（页面默认 0）
        /// </summary>
        Sales = 0,
        /// <summary>
        /// 销售单草稿（draft = 1）
        /// </summary>
        UnAudit = 1,
        /// <summary>
        /// 销售单已过账
        /// </summary>
        Audit = 2,
        /// <summary>
        /// 销售订单（页面未提供，与 Sales 同查订单表；值按声明顺序取）
        /// </summary>
        SalesOrder = 3
    }

    /// <summary>
    /// 物流单来源单据的 VchType/billtype，即列表行带回的 VchType。
    /// </summary>
    public enum E_ExpressSource
    {
        /// <summary>
        /// 销售单（VchType/billtype 11）
        /// </summary>
        Sales = 11,
        /// <summary>
        /// 销售订单（采美 DlyNdxOrder 的 VchType 151）
        /// </summary>
        SalesOrder = 151,
        /// <summary>
        /// 订单 OrderBill（方兴、奇峰 OrderIndex 的 billtype 300）
        /// </summary>
        Bill = 300
    }

    /// <summary>
    /// 红字筛选（查询条件 IsRed，默认 2 为全部；其他值只查非红冲单）。
    /// </summary>
    public enum E_Check_RedType
    {
        /// <summary>
        /// 已红冲（RedOld = 'T'）
        /// </summary>
        RedWord = 1,
        /// <summary>
        /// 全部（IsRed 默认值 2）
        /// </summary>
        All = 2
    }

    /// <summary>
    /// 单据草稿状态（draft：1 草稿，2 已过账）。
    /// </summary>
    public enum E_Check_Draft
    {
        /// <summary>
        /// 草稿（draft = 1）
        /// </summary>
        UnAudit = 1
    }

    /// <summary>
    /// 快递打印类型。值与 PrintExpress 页面 "0=仅填写物流单号,1=填写物流单号并打印,2=仅打印" 一致。
    /// </summary>
    public enum E_ExpressPrintType
    {
        /// <summary>
        /// 仅填写物流单号
        /// </summary>
        Logistics = 0,
        /// <summary>
        /// 填写物流单号并打印
        /// </summary>
        LogisticsPrint = 1,
        /// <summary>
        /// 仅打印
        /// </summary>
        Print = 2
    }

    /// <summary>
    /// 打印状态筛选（查询条件 IsPrint，与 IsLogisticsPrint 0/1 比较）。
    /// </summary>
    public enum E_ExpressPrintStatus
    {
        /// <summary>
        /// 全部（IsPrint 默认值 2，不筛选）
        /// </summary>
        AllStatus = 2
    }

    /// <summary>
    /// 物流打印买家信息来源（系统配置 LogiscBuyerSource，默认 0 取客户地址）。
    /// </summary>
    public enum E_LogiscBuyerSource
    {
        /// <summary>
        /// 从单据自定义字段解析（非默认选项 1）
        /// </summary>
        Visbility = 1
    }

    /// <summary>
    /// 包裹的物流方式（Plu_OrderExpressPackage.Type）。
    /// </summary>
    public enum E_LogisticsMethod
    {
        /// <summary>
        /// 电子物流（自定义打印写同一包裹时为 0）
        /// </summary>
        Express = 0
    }

    /// <summary>
    /// 物流单类型（TypeID，取自模板类型：0、1 本地取号，2 接口取号）。
    /// </summary>
    public enum E_Express_Type
    {
        /// <summary>
        /// 电子面单（TypeID 2，自定义打印同一处写作 2）
        /// </summary>
        Electronic = 2
    }

    /// <summary>
    /// 物流模板类型（LogisticsMould.TypeID）：0、1 本地取号，2 接口取号，as CustomExpressPrintManageBLL numbers them.
    /// </summary>
    public enum LogisticsMouldType
    {
        MyLogisticsTempalte = 0,
        CNLogisticsTemplate = 1,
        AssociationInterface = 2
    }
}
