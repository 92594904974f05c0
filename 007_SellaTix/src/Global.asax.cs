/*
 * Starts the application. `Application_Start` registers the tag library, applies the Carpa
 * settings in `InitCarpaConfig`, and runs the same preload as the host's preload client.
 * `ProcessHostPreloadClient` does that work only once per process. For two product types it also
 * starts a background update of draft bill status. `InitCarpaConfig` registers the login page,
 * skin, theme, decimal limits, button texts, grid defaults, the SQL log filter and the grid-config
 * store. When a setting is assigned twice, the later assignment wins.
 */
using System;
using Carpa.Web.Common;
using Carpa.Web.Script;
using Carpa.Web.Script.UI;
using SellaTix.BLL;
using SellaTix.BLL.Order;
using SellaTix.BLL.SysSet;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using System.Threading.Tasks;

namespace SellaTix
{
    public class Global : System.Web.HttpApplication
    {
        public class SqlLogFilter : ISqlLogFilter
        {
            /// <summary>
            /// One shared instance is handed to `SqlLogManager` in `SetSqlLogFilter`.
            /// </summary>
            public static readonly SqlLogFilter Instance = new SqlLogFilter();

            ///<summary>
            ///过滤SQL
            ///</summary>
            /// <param name="item">过滤参数</param>
            /// <returns>不允许执行返回 False  否则返回 true</returns>
            /// <remarks></remarks>
            public bool Filter(SqlLogFilterItem item)
            {
                // Returns false for every item, whatever the statement.
                return false;
            }
        }


        protected void Application_Start(object sender, EventArgs e)
        {
            WebUtils.StopMonitorDataDirs();

            CallaRaTagLibrary.Register();
            InitCarpaConfig();
            // The preload client guards itself with `Interlocked`, so if the host has already
            // preloaded, this call returns immediately.
            new ProcessHostPreloadClient().Preload(null);


            // Runs only for `KFT` and `KFTBS`. The work runs on a task that is not awaited, so
            // `Application_Start` does not wait for it.
            if (DefaultSetting.Product == ERPProduct.KFT || DefaultSetting.Product == ERPProduct.KFTBS)
            {
                //已开发给客户 不进行修改屏蔽   防止客户升级之后 无法使用 如果以后要开放出来 请自行处理
                Task.Factory.StartNew(() => 
                {
                    new HHCreateBill().UpdateErrorDraftStatus();
                });

            }
        }

        protected void Application_End(object sender, EventArgs e)
        {

        }

        private void Application_Error(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 描述：配置 carpa
        /// </summary>
        private void InitCarpaConfig()
        {
            /*  标记这是一个需要登录才可以请求的页面。
             *  本配置有多种效果：
             *      标记了这个属性的页面如果还没有登录或者登录验证失败，会自动挂空Session（退出登录，强制重新登录）
             *      并重定向到传入的登录页url
             */
            Page.RegisterLoginPage("~/Login.gspx", SessionManager.LoginUserKey, new LoginBeforeCheck());
            Page.RegisterUserSkin("UserSkinKey");
            ThemeManager.RegisterTheme("Default", AssemblyUtils.GetAssembly("SellaTix.Skin"), "default/");

            // Numbers accept at most 18 significant digits with up to 8 decimals and 10 integer
            // digits. For example, 1234567890.12345678 fits, but an 11-digit integer part does
            // not.
            Settings.DecimalPrecision = 18; //十进制数最大精度
            Settings.DecimalScale = 8; //十进制数最大小数位数
            Settings.DecimalIntDigits = 10;  //数值整数位数

            Settings.OkButtonText = "确 定";
            Settings.CloseButtonText = string.Empty;
            Settings.CancelButtonText = string.Empty;
            Settings.GotoPageButtonText = "转 到";
            Settings.ButtonAutoWidth = false;   //按钮总是自动宽度
            Settings.EditFilterChars = "";
            Settings.DefaultSelectorValue = string.Empty;
            Settings.MaxMDIPageCount = 15; // 系统最大MDI页数，0为不限制
            Settings.NumberEditDefaultShowCalculator = true; //数值输入框默认显示计算器
            Settings.MinClientHeight = 555; //客户端最小高度（小于该值自动显示滚动条）
            Settings.MinClientWidth = 1003; //客户端最小宽度（小于该值自动显示滚动条）
            Settings.EnableSaveMDIPageLocation = false; //是否允许保存MDI窗口位置
            Settings.DefaultWebRequestTimeout = 180; //Web请求超时时间
            Settings.RequiredCPrintVersion = "10.3.0.115";  //要求的CPrint控件版本号（不要随便修改）
            Settings.UseCustomScrollBar = false;

            // Cuid模式
            Cuid.HiMode = CuidHiMode.GetGuid;

            //以下为分页表格默认属性设置-----------------------------------
            Settings.GridColumnDefaultHeaderAlign = HAlign.Center;
            Settings.GridPagerDefaultShowRefreshButton = true;
            Settings.GridDefaultAllowResize = true;
            Settings.GridDefaultAutoPagerPageSize = true;

            Settings.GridDefaultShowRowIndicator = true;
            Settings.GridDefaultRowHeight = 23;
            Settings.GridDefaultAllowCopy = true;
            Settings.DefaultGridSpace = 0; //默认轨道间隔
            Settings.GridPagerDefaultMaxPageSize = 500;
            Settings.GridPagerDefaultShowGotoButton = true;
            Settings.GridRowNoColumnCaption = "<div class='RowNoConfigIcon'></div>";
            Settings.GridPagerDropDownNumericButton = true;
            Settings.GridDefaultAllowConfig = true;
            Settings.DbPagerDataSourceDefaultUseMemorySort = true;
            Settings.EnableGlobalTitle = false; //禁用BrowserTitle字段
            Settings.GridDefaultAllowFrozen = true;

            SetSqlLogFilter();

            Settings.DefaultReadonlySession = true;

            // This assignment overrides the earlier `true`, so grid configuration ends up
            // disabled.
            Settings.GridDefaultAllowConfig = false;

            // Grid layouts are stored per user, using the same session key that the login page
            // registration above uses.
            GridConfig.RegisterStoreProvider(new GridConfigJsonFileStore(SessionManager.LoginUserKey));
        }

        /// <summary>
        /// 描述：设置系统全局SQL操作日志过滤
        /// </summary>
        private void SetSqlLogFilter()
        {
            SqlLogManager.FilterProvider = SqlLogFilter.Instance;
        }

    }
}
