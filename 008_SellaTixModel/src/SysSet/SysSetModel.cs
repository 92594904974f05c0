/*
 * Holds system settings as typed properties, most tagged with an EnumDescription that gives a key
 * and a label. SysSetModel keeps int switches, minute intervals and enum-list choices, some of
 * which start with preset items, and sets the batch rule AutoReadRule to 2. Its Equals compares
 * two instances by reflection over their properties and compares list properties item by item.
 * SysSetGridModel adds shop, WMS, print and logistics settings, per-shop BillCreateConfig rows,
 * and LogisticReturnType values for sale orders and sale bills. SysConfigModel is a separate
 * name/value record.
 */
using SellaTix.Model.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SellaTix.Model.SysSet
{
    public class SysSetModel
    {
        /// <summary>
        /// 库存类别：1=不分批次，2=先进先出
        /// </summary>
        [EnumDescription("StockType", "库存类别")]
        public int StockType { get; set; }

        /// <summary>
        /// Unlike most settings here, these attributes pass five arguments: the key, the label, an
        /// empty string, a second lowercase key and 0.
        /// </summary>
        [EnumDescription("IsAutoUpdate", "自动同步单据", "", "autoSync", 0)]
        public int IsAutoUpdate { get; set; }

        [EnumDescription("SyncMinutes", "多少分钟后更新", "", "refreshTime", 0)]
        public int SyncMinutes { get; set; }

        [EnumDescription("IsAutoUpdateStock", "自动同步库存")]
        public int IsAutoUpdateStock { get; set; }

        [EnumDescription("StockSyncMinutes", "多少分钟后更新")]
        public int StockSyncMinutes { get; set; }

        [EnumDescription("IsAutoUpdateOrderInv", "自动更新单据结存")]
        public int IsAutoUpdateOrderInv { get; set; }

        [EnumDescription("OrderInvSyncMinutes", "多少分钟后更新")]
        public int OrderInvSyncMinutes { get; set; }

        [EnumDescription("VirtualStockMinutes", "虚拟库存少分钟后更新")]
        public int VirtualStockMinutes { get; set; }

        /// <summary>
        /// 单批次库存不足自动拆分
        /// </summary>
        [EnumDescription("AutoSplit", "单批次库存不足自动拆分")]
        public int AutoSplit { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two settings objects are equal only if they have the same runtime type and every
        /// property that reflection returns for that type matches, with null, list and scalar
        /// values each handled in their own way.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            Type t1 = this.GetType();
            Type t2 = obj.GetType();
            // The exact runtime types must match, so a SysSetGridModel never equals a plain
            // SysSetModel, even when all their shared settings hold the same values.
            if (!t1.Equals(t2))
            {
                return false;
            }
            // t1 is the runtime type, so for a SysSetGridModel the array holds its own properties
            // and also the public ones inherited from SysSetModel.
            System.Reflection.PropertyInfo[] properties = t1.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (var p in properties)
            {
                object v1 = p.GetValue(this, null);
                object v2 = p.GetValue(obj, null);
                // A property that is null on both sides counts as equal and is skipped.
                if (v1 != null || v2 != null)
                {
                    // If only one side is null, the objects differ and the comparison stops here.
                    if ((v1 == null && v2 != null) || (v1 != null && v2 == null))
                    {
                        return false;
                    }
                    // List properties compare item by item, so two separate lists with the same
                    // items are treated as equal.
                    System.Collections.IList l1 = v1 as System.Collections.IList;
                    System.Collections.IList l2 = v2 as System.Collections.IList;
                    if (l1 != null && l2 != null)
                    {
                        // SequenceEqual needs the same count and the same order, and it compares
                        // elements with their own Equals. For example, [A, B] against [B, A] gives
                        // false. BillCreateConfig items do not override Equals, so two separate
                        // rows with identical fields do not match.
                        if (!l1.Cast<object>().SequenceEqual(l2.Cast<object>()))
                        {
                            return false;
                        }
                    }
                    else if (!v1.Equals(v2))
                    {
                        return false;
                    }
                }
            }
            // This is reached only when no property returned false above.
            return true;
        }

        /// <summary>
        /// 生成销售单据摘要显示
        /// </summary>
        [EnumDescription("1001", "生成销售单据摘要显示内容")]
        public List<BillCreateSummary> BillCreateSummary
        {
            get;
            set;
        } = new List<BillCreateSummary>();

        /// <summary>
        /// Like BillCreateSummary, this list starts empty instead of null, so callers can add to it
        /// without a null check and Equals compares it as a list.
        /// </summary>
        [EnumDescription("1002", "生成单据处理方式")]
        public List<BillCreateHandleWay> BillCreateHandleWay
        {
            get;
            set;
        } = new List<BillCreateHandleWay>();

        /// <summary>
        /// 基本信息同步方式列表
        /// </summary>
        [EnumDescription("", "基本信息同步方式")]
        public List<BaseSyncWay> BaseSyncWay
        {
            // This list starts with one item, SyncGoodsPreSalePrice, so a new model already has
            // that sync way chosen; assigning a new list replaces it.
            get;
            set;
        } = new List<BaseSyncWay> { SysSet.BaseSyncWay.SyncGoodsPreSalePrice };

        /// <summary>
        /// 库存同步方式列表
        /// </summary>
        [EnumDescription("", "库存同步方式")]
        public List<StockSyncWay> StockSyncWay
        {
            // Starts empty; no stock sync way is chosen until one is added.
            get;
            set;
        } = new List<StockSyncWay>();

        /// <summary>
        /// 入库单备注
        /// </summary>
        [EnumDescription("", "入库单")]
        public List<InStockRemark> InStock
        {
            // The in-stock and out-stock remark lists both start empty.
            get;
            set;
        } = new List<InStockRemark>();

        /// <summary>
        /// 出库单备注
        /// </summary>
        [EnumDescription("", "出库单")]
        public List<OutStockRemark> OutStock
        {
            get;
            set;
        } = new List<OutStockRemark>();

        /// <summary>
        /// WMS消息-买家留言
        /// </summary>
        [EnumDescription("", "WMS买家留言")]
        public List<WMSBuyerRemark> WMSBuyerRemark
        {
            // Starts with BuyerSummary, so a new model includes the buyer summary in the WMS buyer
            // remark by default.
            get;
            set;
        } = new List<WMSBuyerRemark> { SysSet.WMSBuyerRemark.BuyerSummary };

        /// <summary>
        /// WMS消息-卖家留言
        /// </summary>
        [EnumDescription("", "WMS卖家留言")]
        public List<WMSSalerRemark> WMSSalerRemark
        {
            // Starts with SalerSummary, which mirrors the buyer remark default above.
            get;
            set;
        } = new List<WMSSalerRemark> { SysSet.WMSSalerRemark.SalerSummary };

        /// <summary>
        /// 批号/批次(01 自动生成 ；02 自动读取；）
        /// </summary>
        [EnumDescription("AutoReadRule", "批号/批次自动读取规则", "", "BatchNumberDeal", 0)]
        public int AutoReadRule { get; set; } = 2;
    }

    /// <summary>
    /// Holds one bill creation setting, keyed by BCCID, for a shop given by EShopID, name and type,
    /// with ID and name pairs for BType, goods, finance and PRType plus ItemID and MTypeName. The
    /// four ID fields carry an attribute that pairs a lowercase key with the property name. EShopID
    /// is an int, while those IDs are strings.
    /// </summary>
    public class BillCreateConfig
    {
        public int BCCID { get; set; }
        public int EShopID { get; set; }
        public string EShopName { get; set; }
        public string EShopType { get; set; }
        [EnumDescription("btypeAccount", "BTypeID")]        
        public string BTypeID { get; set; }
        public string BTypeName { get; set; }
        [EnumDescription("ptyeptype", "GoodsID")]
        public string GoodsID { get; set; }
        public string GoodsName { get; set; }
        [EnumDescription("atypetk", "FinanceID")]
        public string FinanceID { get; set; }
        public string FinanceName { get; set; }
        [EnumDescription("prtype", "PRTypeID")]
        public string PRTypeID { get; set; }
        public string PRDisName { get; set; }
        public string ItemID { get; set; }
        public string MTypeName { get; set; }
    }

    /// <summary>
    /// Extends SysSetModel with shop, WMS, print and logistics settings. Because Equals checks the
    /// exact runtime type, an instance can equal only another SysSetGridModel, and the reflected
    /// comparison then covers these members as well.
    /// </summary>
    public class SysSetGridModel : SysSetModel
    {
        /// <summary>
        /// The 1688-related settings down to ReceiveAccount use the five-argument attribute form:
        /// the key, the label, a third name that is sometimes empty, a second lowercase key and 0.
        /// </summary>
        [EnumDescription("IsOrderUpLoading", "开通1688预订单上传", "IsOrderUpLoading", "isUse1688", 0)]
        public int IsOrderUpLoading { get; set; }
        [EnumDescription("AlShopName", "对应1688店铺", "AlShopName", "dpl1688name", 0)]
        public string AlShopName { get; set; }
        [EnumDescription("AlShopID", "对应1688店铺ID", "", "dpl1688id", 0)]
        public string AlShopID { get; set; }
        [EnumDescription("AlUploadCountUnit", "上传订单单位", "AlUnit", "dpdw", 0)]
        public string AlUploadCountUnit { get; set; }
        [EnumDescription("ReceiveAccount", "当面付对应收款账户", "", "dmf", 0)]
        public int ReceiveAccount { get; set; }
        /// <summary>
        /// 市场代码
        /// </summary>
        [EnumDescription("AlMarketCode", "1688专业市场代码", "", "markername", 0)]
        public string AlMarketCode { get; set; }
        /// <summary>
        /// 1688专版标识
        /// </summary>
        [EnumDescription("IsAlibaba", "是否是1688专版")]
        public bool IsAlibaba { get; set; }

        /// <summary>
        /// Starts at 1, unlike the other int switches here, which start at 0 unless the caller sets
        /// them.
        /// </summary>
        [EnumDescription("IsDropDown", "登录操作员下拉选择")]
        public int IsDropDown { get; set; } = 1;

        /// <summary>
        /// 开启WMS功能，根据写入1，不写入0开启，默认不开启（默认值0，isUseWmsAccount）
        /// </summary>
        [EnumDescription("OpenWMS", "开启WMS功能")]
        public int OpenWMS { get; set; }

        /// <summary>
        /// 销售同步按WMS入库日期更新单据日期（默认值0，InStockUpdateDate）
        /// </summary>
        [EnumDescription("InStockUpdateDate", "按WMS入库日期更新单据日期")]
        public int InStockUpdateDate { get; set; }

        /// <summary>
        /// 按WMS出库数量更新单据数量（默认值0，OutStockUpdateCount）
        /// </summary>
        [EnumDescription("OutStockUpdateCount", "按WMS出库数量更新单据数量")]
        public int OutStockUpdateCount { get; set; }

        /// <summary>
        /// 插件系统内网地址（默认值空，PluInUrl）
        /// </summary>
        [EnumDescription("PluInUrl", "业务同步中心内网地址")]
        public string PluInUrl { get; set; }

        /// <summary>
        /// WMS销售退货宽松管理（默认值0，AftWMSFree）
        /// </summary>
        [EnumDescription("AftWMSFree", "WMS销售退货宽松管理")]
        public int AftWMSFree { get; set; }

        /// <summary>
        /// WMS商品同步检查是否存在（默认值0，WMSGoodsCheck）
        /// </summary>
        [EnumDescription("WMSGoodsCheck", "WMS商品同步检查是否存在")]
        public int WMSGoodsCheck { get; set; }

        /// <summary>
        /// WMS物流信息回写（默认值0，WMSLogisticCallBack）
        /// </summary>
        [EnumDescription("WMSLogisticCallBack", "WMS物流信息回写")]
        public int WMSLogisticCallBack { get; set; }

        /// <summary>
        /// WMS订单号回传到摘要（默认值0，WMSToBillNoSummary）
        /// </summary>
        [EnumDescription("WMSToBillNoSummary", "WMS订单号回传到摘要")]
        public int WMSToBillNoSummary { get; set; }

        /// <summary>
        /// 单价取税率（默认值0，EShopPriceHasTax）
        /// </summary>
        [EnumDescription("EShopPriceHasTax", "单价取税率")]
        public int EShopPriceHasTax { get; set; }

        /// <summary>
        /// 按指定类型单价取税率（默认值0，EShopPriceHasTaxType）
        /// </summary>
        [EnumDescription("EShopPriceHasTaxType", "按指定类型单价取税率")]
        public int EShopPriceHasTaxType { get; set; }

        /// <summary>
        /// 销售单类型(1=普通，2=消费，3=零售，4=订货，5=记账，6=批发)
        /// </summary>
        [EnumDescription("SaleBillType", "销售单类型")]
        public int SaleBillType { get; set; }

        /// <summary>
        /// 启用全渠道合并版（默认值0，CombineQqd）
        /// </summary>
        [EnumDescription("CombineQqd", "启用全渠道合并版")]
        public int CombineQqd { get; set; }

        #region 打印配置

        /// <summary>
        /// 打印内容-商品编号(0/1)
        /// </summary>
        [EnumDescription("PrintGoodsNo", "商品编号")]
        public int PrintGoodsNo { get; set; }

        /// <summary>
        /// 打印内容-商品名称(0/1)
        /// </summary>
        [EnumDescription("PrintGoodsName", "商品名称")]
        public int PrintGoodsName { get; set; }

        /// <summary>
        /// 打印内容-商品型号(0/1)
        /// </summary>
        [EnumDescription("PrintModel", "商品型号")]
        public int PrintModel { get; set; }

        /// <summary>
        /// 打印内容-商品规格(0/1)
        /// </summary>
        [EnumDescription("PrintSpec", "商品规格")]
        public int PrintSpec { get; set; }

        /// <summary>
        /// 打印内容-数量(0/1)
        /// </summary>
        [EnumDescription("PrintQty", "数量")]
        public int PrintQty { get; set; }

        /// <summary>
        /// 打印内容-副单位数量(0/1)（默认值0，UnitQtyName）
        /// </summary>
        [EnumDescription("UnitQtyName", "副单位数量")]
        public int UnitQtyName { get; set; }

        /// <summary>
        /// 打印内容-拼接的时候，以空格分隔(0/1)
        /// </summary>
        [EnumDescription("PrintSplitSpace", "“空格”分隔")]
        public int PrintSplitSpace { get; set; }

        /// <summary>
        /// 打印内容-拼接的时候，以“个”分隔(0/1)
        /// </summary>
        [EnumDescription("PrintSplitSpaceNum", "个")]
        public int PrintSplitSpaceNum { get; set; }

        /// <summary>
        /// 打印内容-拼接的时候，以“/”分隔(0/1)（默认值0，PrintSplitBackslash）
        /// </summary>
        [EnumDescription("PrintSplitBackslash", "“/”分隔")]
        public int PrintSplitBackslash { get; set; }

        #endregion

        /// <summary>
        /// 物流信息回写（默认值0，LogistWrite）
        /// </summary>
        [EnumDescription("LogistWrite", "物流信息回写")]
        public int LogistWrite { get; set; }

        /// <summary>
        /// 客户信息自动更新（默认值0，IsAutoUpdateCustomer）
        /// </summary>
        [EnumDescription("IsAutoUpdateCustomer", "客户信息自动更新")]
        public int IsAutoUpdateCustomer { get; set; }

        /// <summary>
        /// WMS出库单同步单价金额（默认值0，WMSOutStockPriceSync）
        /// </summary>
        [EnumDescription("WMSOutStockPriceSync", "WMS出库单同步单价金额")]
        public int WMSOutStockPriceSync { get; set; }

        /// <summary>
        /// 物流打印买家信息来源（默认值0，LogiscBuyerSource）
        /// </summary>
        [EnumDescription("LogiscBuyerSource", "物流打印买家信息来源")]
        public int LogiscBuyerSource { get; set; }

        /// <summary>
        /// Besides this int switch, LogisticReturn_SaleOrder and LogisticReturn_SaleBill below hold
        /// LogisticReturnType values for the two bill kinds.
        /// </summary>
        [EnumDescription("LogisticReturn", "物流单打印回传")]
        public int LogisticReturn { get; set; }

        /// <summary>
        /// 物流打印买家信息来源 - 销售订单/零售
        /// </summary>
        [EnumDescription("LogiscBuyerSource_SaleOrder", "买家信息来源-销售订单")]
        public string LogiscBuyerSource_SaleOrder { get; set; }

        /// <summary>
        /// 物流打印买家信息来源 - 销售单
        /// </summary>
        [EnumDescription("LogiscBuyerSource_SaleBill", "买家信息来源-销售单")]
        public string LogiscBuyerSource_SaleBill { get; set; }

        /// <summary>
        /// These two properties start null because they have no initializer, so Equals skips them
        /// when both sides are null and otherwise compares the objects by reference.
        /// </summary>
        [EnumDescription("LogiscBuyerSource_SaleOrder", "物流单打印回传-销售订单")]
        public LogisticReturnType LogisticReturn_SaleOrder { get; set; }

        [EnumDescription("LogiscBuyerSource_SaleBill", "物流单打印回传-销售单")]
        public LogisticReturnType LogisticReturn_SaleBill { get; set; }

        #region 单据生成配置
        /// <summary>
        /// This is the only list here without an attribute. It starts empty, and Equals compares
        /// its rows by reference.
        /// </summary>
        public List<BillCreateConfig> BillCreateConfig
        {
            get;
            set;
        } = new List<BillCreateConfig>();
        #endregion

        /// <summary>
        /// 销售单同步WMS类型
        /// </summary>
        [EnumDescription("WMSBillSyncType", "销售单同步WMS类型")]
        public int WMSBillSyncType { get; set; } = 1;

    }
    /// <summary>
    /// Holds a company string and a logistic code string; SysSetGridModel keeps one for sale orders
    /// and one for sale bills.
    /// </summary>
    public class LogisticReturnType
    {
        [EnumDescription("Company", "物流公司")]
        public string Company { get; set; }

        [EnumDescription("LogisticCode", "自动读取最早入库的批号/批次信息")]
        public string LogisticCode { get; set; }
    }

    /// <summary>
    /// A name/value configuration record with an ID and a remark, shaped like SysInfoModel.
    /// </summary>
    public class SysConfigModel
    {
        public int ID { get; set; }
        public string CfgName { get; set; }
        public string CfgValue { get; set; }
        public string Remark { get; set; }
    }
}
