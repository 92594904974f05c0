// Stand-in for Carpa's Settings: only the members this project sets (kept for the client's controls).
namespace Carpa.Web.Script
{
    /// <summary>
    /// Application-wide defaults of the client's controls, set once at start.
    /// </summary>
    public static class Settings
    {
        public static int DecimalPrecision { get; set; }
        public static int DecimalScale { get; set; }
        public static int DecimalIntDigits { get; set; }
        public static string OkButtonText { get; set; }
        public static string CloseButtonText { get; set; }
        public static string CancelButtonText { get; set; }
        public static string GotoPageButtonText { get; set; }
        public static bool ButtonAutoWidth { get; set; }
        public static string EditFilterChars { get; set; }
        public static string DefaultSelectorValue { get; set; }
        public static int MaxMDIPageCount { get; set; }
        public static bool NumberEditDefaultShowCalculator { get; set; }
        public static int MinClientHeight { get; set; }
        public static int MinClientWidth { get; set; }
        public static bool EnableSaveMDIPageLocation { get; set; }
        public static int DefaultWebRequestTimeout { get; set; }
        public static string RequiredCPrintVersion { get; set; }
        public static bool UseCustomScrollBar { get; set; }
        public static UI.HAlign GridColumnDefaultHeaderAlign { get; set; }
        public static bool GridPagerDefaultShowRefreshButton { get; set; }
        public static bool GridDefaultAllowResize { get; set; }
        public static bool GridDefaultAutoPagerPageSize { get; set; }
        public static bool GridDefaultShowRowIndicator { get; set; }
        public static int GridDefaultRowHeight { get; set; }
        public static bool GridDefaultAllowCopy { get; set; }
        public static int DefaultGridSpace { get; set; }
        public static int GridPagerDefaultMaxPageSize { get; set; }
        public static bool GridPagerDefaultShowGotoButton { get; set; }
        public static string GridRowNoColumnCaption { get; set; }
        public static bool GridPagerDropDownNumericButton { get; set; }
        public static bool GridDefaultAllowConfig { get; set; }
        public static bool DbPagerDataSourceDefaultUseMemorySort { get; set; }
        public static bool EnableGlobalTitle { get; set; }
        public static bool GridDefaultAllowFrozen { get; set; }
        public static bool DefaultReadonlySession { get; set; }
    }
}
