using System;
using SellaTix.Model.Enumeration;

namespace SellaTix.Utils
{
    /// <summary>
    /// Shared constants and defaults. Product is parsed from ProductName when the type initializes.
    /// If ProductName is not an ERPProduct member, Enum.Parse throws and every access to this class
    /// fails with a type initialization error.
    /// </summary>
    public sealed class DefaultSetting
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public const string Version = "3.3.0";
        /// <summary>
        /// 发布时间
        /// </summary>
        public const string PubishTime = "2020-05-09";
        /// <summary>
        /// 比较日期
        /// </summary>
        public const string DateTimeCompareFormat = "yyyy-MM-dd HH:mm:ss.fff";
        /// <summary>
        /// 日期格式化
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// 日期格式化
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// 过期时间
        /// </summary>
        public static int ValidTimeSpan = 1;
        /// <summary>
        /// 宽度扩充
        /// </summary>
        public static int DefaultWidthPlus = 19;
        /// <summary>
        /// 页码大小
        /// </summary>
        public static object DefaultPageSize = 15;
        /// <summary>
        /// 单次查询最大行数
        /// </summary>
        public const int MaxRowCount = 500;
        /// <summary>
        /// 物流单号最大长度
        /// </summary>
        public const int LogisticsNoMaxLength = 20;
        /// <summary>
        /// 批量单据条数
        /// </summary>
        public const int BatchHandlerMax = 50;
        /// <summary>
        /// 业务构单条数
        /// </summary>
        public const int BillGatherMax = 200;
        /// <summary>
        /// 价格小数位数
        /// </summary>
        public const int PriceDit = 8;
        /// <summary>
        /// 数量小数位数
        /// </summary>
        public const int QtyDit = 4;
        /// <summary>
        /// 统计累计小数位数
        /// </summary>
        public const int TotalDit = 2;
        /// <summary>
        /// 标签样式
        /// </summary>
        public const string LabelStyle = "background-image: url(\"R.axd?v=251134628&r=SellaTix/Image/Other/necItem.gif\");background-repeat: no-repeat;background-position:left center;padding-left:12px;";
        /// <summary>
        /// 开
        /// </summary>
        public const string SwitchOn = "Image/Button/Common/On.png";
        /// <summary>
        /// 关
        /// </summary>
        public const string SwitchOff = "Image/Button/Common/Off.png";
        /// <summary>
        /// 产品名称
        /// </summary>
        public const string ProductName = "LorveVia";
        /// <summary>
        /// 插件产品
        /// </summary>
        public const string PlugInProduct = "通用版";

        /// <summary>
        /// 当前产品
        /// </summary>
        public static ERPProduct Product = (ERPProduct)Enum.Parse(typeof(ERPProduct), ProductName);
    }
}
