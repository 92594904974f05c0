/*
 * Drives the sync application's pages through PageHost, either as GET requests or as calls to a
 * page's named method with JSON arguments, and checks the status, error text, redirect location or
 * JSON fields of each answer. No database is configured, so many paths are checked by running the
 * page's own input checks first and then reaching the point where it answers 500 with the NoDb
 * text. WithConfig and WithCompany put the settings cache and the bound company in place for one
 * action and reset both in finally, because each is held outside the test instance. The Comet test
 * reaches into MessageAsyncHandler's private static dictionaries by reflection to clear and
 * inspect its queues.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using Carpa.Web.Script;
using D9.Cache;
using Newtonsoft.Json.Linq;
using SellaTix.BLL;
using SellaTix.BLL.Comet;
using SellaTix.BLL.SysSet;
using SellaTix.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Xunit;

namespace SellaTix.Tests
{
    /// <summary>
    /// The web application's jobs through the page host: login, company binding, base data and
    /// stock sync, settings, roles, menu, Comet and About/Help, and the rules of PageBase and
    /// GridPageParent that the pages rest on.
    /// </summary>
    public class WebBaseTests
    {
        /// <summary>
        /// Text that a page answers with, as status 500, once a call gets as far as the database;
        /// AssertNoDb compares against it, with a prefix for pages that wrap the failure in their
        /// own message.
        /// </summary>
        private const string NoDb = "未配置业务同步中心需要访问的数据库";

        /// <summary>Runs action with the settings cache holding CombineQqd, as SysConfig keeps it after its first read.</summary>
        private static void WithConfig(int combineQqd, Action action)
        {
            // The cache is addressed as local cache, "0", "sys", "config". Only CombineQqd is set,
            // so every other setting keeps the model's default. ClearConfigData runs in finally
            // even when an assertion throws, so the value does not outlive the action.
            CacheManager.CreateCache(CacheType.LocalCache, "0", "sys", "config").SetData(new SysSetGridModel { CombineQqd = combineQqd });
            try { action(); }
            finally { SysConfig.ClearConfigData(); }
        }

        /// <summary>Runs action with the company bound (AppKey k, AppSecret s), as CompanyBind leaves it.</summary>
        private static void WithCompany(Action action)
        {
            // The binding is reset to null in finally even when an assertion inside action fails,
            // so no later test starts with a bound company.
            LoginHelper.SetCompanyInfo(new CompanyInfo { AppKey = "k", AppSecret = "s" });
            try { action(); }
            finally { LoginHelper.SetCompanyInfo(null); }
        }

        /// <summary>
        /// The prefix is empty unless a page wraps the failure in its own message, e.g. "同步失败,原因："
        /// followed by NoDb for DoGoodsSync.
        /// </summary>
        private static void AssertNoDb(PageHost.Answer answer, string prefix = "")
        {
            Assert.Equal(500, answer.Status);
            Assert.Equal(prefix + NoDb, answer.Error);
        }

        [Fact]
        public void LoginOutEndsTheSession()
        {
            // The method returns nothing, which arrives as the JSON text null, and afterwards the
            // session no longer counts as logged in.
            var answer = PageHost.Call("/Login.gspx", "LoginOut", new { }, PageHost.User());
            Assert.Equal(200, answer.Status);
            Assert.Equal("null", answer.Body);
            Assert.False(SessionManager.IsLogin);
        }

        [Fact]
        public void UserLoginReachesTheDatabase()
        {
            // No user is passed: the login method runs without a session and fails once it reaches
            // the database.
            AssertNoDb(PageHost.Call("/Login.gspx", "UserLogin", new { user = new { UserCode = "a", Password = "b", Redirect = "/About.gspx" } }));
        }

        [Fact]
        public void ErpLoginChecksItsParametersThenReachesTheDatabase()
        {
            // With no query string at all, the first check fails on the missing app_key.
            Assert.Equal("缺少必要的参数：app_key", PageHost.Get("/ERPLogin.gspx").Error);
            WithCompany(() =>
            {
                // The ERP login signs timestamp, code, app_key and v with the company's AppSecret;
                // ht rebuilds that table so that the last request carries a sign the page accepts.
                string now = StringHelper.FormatDateTime(DateTime.Now);
                var ht = new HashObject();
                ht["timestamp"] = now; ht["code"] = "c"; ht["app_key"] = "k"; ht["v"] = "1.0";
                string query = "/ERPLogin.gspx?app_key=k&code=c&v=1.0&timestamp=";
                // The checks run in order: app_key x differs from the bound AppKey k, so this
                // fails before the timestamp t is examined; the next request has the right key but
                // a timestamp from 2000; the one after that has the current time but a wrong sign;
                // only the last gets past all three and reaches the database.
                Assert.Equal("非法的参数：appkey", PageHost.Get("/ERPLogin.gspx?app_key=x&code=c&v=1.0&timestamp=t").Error);
                Assert.Equal("非法的参数：timestamp", PageHost.Get(query + "2000-01-01").Error);
                // The timestamp is URL-encoded so that the page reads back exactly the text that
                // was signed in ht.
                Assert.Equal("非法的参数：sign", PageHost.Get(query + HttpUtility.UrlEncode(now) + "&sign=x").Error);
                AssertNoDb(PageHost.Get(query + HttpUtility.UrlEncode(now) + "&sign=" + CryptoUtils.CreateSign(ht, "s")));
            });
        }

        [Fact]
        public void QqdLoginChecksTimeAndSignThenLogsIn()
        {
            WithCompany(() =>
            {
                // Here the timestamp is the integer form given by ConvertDateTimeInt, and the
                // values signed are timestamp, redirect and userCode, held in a plain Dictionary.
                string ts = ((long)StringHelper.ConvertDateTimeInt(DateTime.Now)).ToString();
                var values = new System.Collections.Generic.Dictionary<string, string> { { "timestamp", ts }, { "redirect", "/About.gspx" }, { "userCode", "qqdadmin" } };
                string signed = "/QQDLogin.gspx?timestamp=" + ts + "&redirect=%2FAbout.gspx&userCode=qqdadmin&sign=";
                // Timestamp 0 is refused, and the browser is sent to the login page with the
                // requested redirect kept, re-encoded with lowercase hex (%2f).
                Assert.Equal("/Login.gspx?redirect=%2fAbout.gspx", PageHost.Get("/QQDLogin.gspx?timestamp=0&redirect=%2FAbout.gspx").Location);
                // A wrong sign sends the browser to the bare login page, without the redirect.
                Assert.Equal("/Login.gspx", PageHost.Get(signed + "x").Location);
                // With a valid sign and a logged-in user the page sends the browser straight to
                // the redirect; without a session, the same request reaches the database.
                Assert.Equal("/About.gspx", PageHost.Get(signed + CryptoUtils.CreateSign(values, "s"), PageHost.User()).Location);
                AssertNoDb(PageHost.Get(signed + CryptoUtils.CreateSign(values, "s")));
            });
        }

        [Fact]
        public void CompanyBindReadsTheDatabaseAndSaveAnswersFailure()
        {
            var user = PageHost.User();
            // Opening the page reads the binding from the database. The two methods below meet the
            // same failure but answer 200, with IsSuccess false and a null CustomData, instead of
            // an error status.
            AssertNoDb(PageHost.Get("/CompanyBind/CompanyBind.gspx", user));
            foreach (var answer in new[]
            {
                PageHost.Call("/CompanyBind/CompanyBind.gspx", "Save", new { param = new { CompanyName = "c", PassWord = "p" } }, user),
                PageHost.Call("/CompanyBind/CompanyBind.gspx", "CancelLock", new { }, user)
            })
            {
                Assert.Equal(200, answer.Status);
                Assert.False((bool)answer.Json["IsSuccess"]);
                Assert.Equal(JTokenType.Null, answer.Json["CustomData"].Type);
            }
        }

        [Fact]
        public void AccountSyncNeedsASelectionThenReachesTheDatabase()
        {
            // An empty selection is refused before any database work: status 200, IsSuccess false
            // and an empty Data list. One id is enough to go on to the database.
            var answer = PageHost.Call("/Base/Account/AccountSync.gspx", "AccountAddOrUpdateSync", new { objList = new string[0] }, PageHost.User());
            Assert.False((bool)answer.Json["IsSuccess"]);
            Assert.Empty(answer.Json["Data"]);
            AssertNoDb(PageHost.Call("/Base/Account/AccountSync.gspx", "AccountDeleteSync", new { objList = new[] { "1" } }, PageHost.User()));
        }

        [Fact]
        public void BTypeSyncNeedsASelectionThenReachesTheDatabase()
        {
            // The same rule as the account sync, with the roles reversed: the empty selection is
            // tried on the delete method and the database is reached through the add-or-update
            // method.
            var answer = PageHost.Call("/Base/BType/BTypeSync.gspx", "BTypeDeleteSync", new { objList = new string[0] }, PageHost.User());
            Assert.False((bool)answer.Json["IsSuccess"]);
            Assert.Empty(answer.Json["Data"]);
            AssertNoDb(PageHost.Call("/Base/BType/BTypeSync.gspx", "BtypeAddOrUpdateSync", new { objList = new[] { "1" } }, PageHost.User()));
        }

        [Fact]
        public void EmpSyncListsItsColumnsNeedsASelectionThenReachesTheDatabase()
        {
            var user = PageHost.User();
            // With CombineQqd 0 the page lists its search columns as index=caption pairs joined by
            // commas. It opens without the database, unlike the goods and stock pages.
            WithConfig(0, () => Assert.Equal("0=职员编号,1=职员名称,2=部门,3=Email,4=联系电话,5=地址,6=备注",
                (string)PageHost.Get("/Base/Emp/EmpSync.gspx", user).Json["QueryFieldList"]));
            // The employee and operator pages answer an empty erpIds list with a message in
            // CustomData rather than with an empty Data list.
            Assert.Equal("未选择数据！", (string)PageHost.Call("/Base/Emp/EmpSync.gspx", "DoDelSync", new { erpIds = new string[0] }, user).Json["CustomData"]);
            AssertNoDb(PageHost.Call("/Base/Emp/EmpSync.gspx", "DoSync", new { erpIds = new[] { "1" } }, user));
        }

        [Fact]
        public void OperatorSyncNeedsASelectionThenReachesTheDatabase()
        {
            var user = PageHost.User();
            Assert.Equal("未选择数据！", (string)PageHost.Call("/Base/Operator/OperatorSync.gspx", "DoSync", new { erpIds = new string[0] }, user).Json["CustomData"]);
            AssertNoDb(PageHost.Call("/Base/Operator/OperatorSync.gspx", "DoDelSync", new { erpIds = new[] { "1" } }, user));
        }

        [Fact]
        public void GoodsSyncNeedsASelectionThenReachesTheDatabase()
        {
            var user = PageHost.User();
            // The goods page, unlike the employee page, reads the database as soon as it opens.
            WithConfig(0, () => AssertNoDb(PageHost.Get("/Base/Goods/GoodsSync.gspx", user)));
            Assert.Equal("请勾选需要同步的商品！", (string)PageHost.Call("/Base/Goods/GoodsSync.gspx", "DoGoodsSync", new { param = new string[0], barTypeId = 1 }, user).Json["CustomData"]);
            Assert.Equal("请勾选需要删除同步的商品！", (string)PageHost.Call("/Base/Goods/GoodsSync.gspx", "DoDeleteGoodsSync", new { param = new string[0] }, user).Json["CustomData"]);
            // A real goods sync fails with the page's own prefix in front of NoDb.
            AssertNoDb(PageHost.Call("/Base/Goods/GoodsSync.gspx", "DoGoodsSync", new { param = new[] { "1" }, barTypeId = 1 }, user), "同步失败,原因：");
            // GoodsNoAnalysis splits the text on line breaks and drops the empty line between a
            // and b; it is called here without a logged-in user.
            Assert.Equal(new[] { "a", "b" }, PageHost.Call("/Base/Goods/GoodsNoAnalysis.gspx", "Analysis", new { goodsNo = "a\n\nb" }).Json["Data"].ToObject<string[]>());
        }

        [Fact]
        public void WhsSyncShowsItsGridThenReachesTheDatabase()
        {
            var user = PageHost.User();
            WithConfig(0, () =>
            {
                // The page opens from the cached settings alone; DefaultWidth 1019 is the PageBase
                // default when no width is requested.
                var json = PageHost.Get("/Base/Whs/WhsSync.gspx", user).Json;
                Assert.NotNull(json["GridDataSource"]);
                Assert.Equal("0=仓库名称,1=仓库编号", (string)json["FindTypeItems"]);
                Assert.True((bool)json["IsShowSyncSerial"]);
                Assert.Equal(1019, (int)json["DefaultWidth"]);
            });
            // Warehouse delete sync and stock sync wrap the same failure in different prefixes.
            AssertNoDb(PageHost.Call("/Base/Whs/WhsSync.gspx", "WhsDeleteSync", new { objList = new[] { "1" } }, user), "仓库同步失败,原因：");
            AssertNoDb(PageHost.Call("/Base/Whs/WhsSync.gspx", "HandStockSync", new { objList = new[] { "1" } }, user), "库存同步失败,原因：");
        }

        [Fact]
        public void StockSyncReadsWarehousesAndNeedsABoundCompany()
        {
            var user = PageHost.User();
            WithConfig(0, () => AssertNoDb(PageHost.Get("/Stocks/StockSync.gspx", user)));
            // An empty updataCollection succeeds at once, with an empty CustomData, and needs no
            // bound company.
            var none = PageHost.Call("/Stocks/StockSync.gspx", "DoSync", new { updataCollection = new object[0] }, user).Json;
            Assert.True((bool)none["IsSuccess"]);
            Assert.Equal("", (string)none["CustomData"]);
            try
            {
                // One row makes the method require the bound company. The finally resets the
                // binding for the tests that follow, as WithCompany would.
                var answer = PageHost.Call("/Stocks/StockSync.gspx", "DoSync", new { updataCollection = new[] { new { GoodsErpID = "1", WhsErpID = "2", ErpQty = 3 } } }, user);
                Assert.Equal(500, answer.Status);
                Assert.Equal("业务同步中心还没有绑定全渠道公司", answer.Error);
            }
            finally
            {
                LoginHelper.SetCompanyInfo(null);
            }
        }

        [Fact]
        public void SettingsPagesReachTheDatabase()
        {
            var user = PageHost.User();
            // Opening and saving the settings pages all reach the database; none of them refuses
            // these inputs first.
            AssertNoDb(PageHost.Get("/SysSet/EShopConfig.gspx", user));
            AssertNoDb(PageHost.Call("/SysSet/EShopConfig.gspx", "Save", new { model = new { CombineQqd = 1 } }, user));
            AssertNoDb(PageHost.Call("/SysSet/OtherConfig.gspx", "Save", new { model = new { OpenWMS = 1 } }, user));
        }

        [Fact]
        public void RoleManageShowsTheAdminLimitsAndChangesReachTheDatabase()
        {
            var user = PageHost.User();
            WithConfig(0, () =>
            {
                // For PageHost.User() the page answers Sys_Role true both as a top-level flag and
                // inside Limits, and shows the handle buttons.
                var json = PageHost.Get("/SysSet/RoleManage.gspx", user).Json;
                Assert.True((bool)json["Sys_Role"]);
                Assert.True((bool)json["Limits"]["Sys_Role"]);
                Assert.True((bool)json["IsShowHandle"]);
            });
            AssertNoDb(PageHost.Call("/SysSet/RoleManage.gspx", "Delete", new { data = new { RoleID = 1 } }, user));
            AssertNoDb(PageHost.Call("/SysSet/RoleManage.gspx", "ChangeStt", new { data = new { RoleID = 1 } }, user));
            AssertNoDb(PageHost.Call("/SysSet/RoleEdit.gspx", "Save", new { data = new { RoleID = 1, RoleName = "r" } }, user));
        }

        [Fact]
        public void RoleLimitPagesWrapTheDatabaseFailure()
        {
            var user = PageHost.User();
            // Opening the limit pages wraps the failure in a page-specific prefix; saving the
            // limits does not.
            AssertNoDb(PageHost.Get("/SysSet/RoleLimitEdit.gspx?RoleID=1", user), "获取角色权限发生异常:");
            AssertNoDb(PageHost.Get("/SysSet/RoleBaseLimit.gspx?RoleID=1", user), "获取角色基本资料权限发生异常:");
            AssertNoDb(PageHost.Call("/SysSet/RoleLimitEdit.gspx", "Save", new { data = new object[0], roleID = 1 }, user));
        }

        [Fact]
        public void DefaultPageReadsTheDatabaseAndSignsTheQqdLink()
        {
            var user = PageHost.User();
            // The start page reads the database when it opens, but GetQQDUrl works from the bound
            // company alone.
            WithConfig(0, () => AssertNoDb(PageHost.Get("/Default.gspx", user)));
            WithCompany(() =>
            {
                // The returned link carries app_key and a sign over timestamp, code admin, app_key
                // k and v 1.0 with AppSecret s. The test rebuilds that table from the timestamp in
                // the link and compares the signs; the code value in the link itself is not
                // checked.
                string url = (string)PageHost.Call("/Default.gspx", "GetQQDUrl", new { }, user).Json;
                Assert.StartsWith("https://www.sync-center.example/ERPLogin.gspx?timestamp=", url);
                var query = HttpUtility.ParseQueryString(new Uri(url).Query);
                var ht = new HashObject();
                ht["timestamp"] = query["timestamp"]; ht["code"] = "admin"; ht["app_key"] = "k"; ht["v"] = "1.0";
                Assert.Equal("k", query["app_key"]);
                Assert.Equal(CryptoUtils.CreateSign(ht, "s"), query["sign"]);
            });
        }

        [Fact]
        public void QqdMenuEntryBuildsTheLinkOfTheMenu()
        {
            var user = PageHost.User();
            WithCompany(() =>
            {
                WithConfig(0, () =>
                {
                    // Without a menu parameter there is no link to build, so LoginQqdUrl is empty.
                    var none = PageHost.Get("/QqdMenu/QQdMenuEntry.gspx", user).Json;
                    Assert.Equal("", (string)none["LoginQqdUrl"]);
                    // A known menu key gives its title and a RedirectERPLogin link. The redirect
                    // is the URL-encoded target page with isofflineprint=1, followed by width
                    // 1000, height 700, the encoded title, isofflineprint=1 and isFirst=1.
                    var json = PageHost.Get("/QqdMenu/QQdMenuEntry.gspx?menu=OFFLINE_PRINT_LIMIT_LOGISTICS", user).Json;
                    Assert.Equal("物流公司维护", (string)json["title"]);
                    Assert.StartsWith("https://www.sync-center.example/RedirectERPLogin.gspx?timestamp=", (string)json["LoginQqdUrl"]);
                    Assert.EndsWith("&redirect=Base%2fLogistics%2fLogisticsList.gspx%3fisofflineprint%3d1&width=1000&height=700&title="
                        + HttpUtility.UrlEncode("物流公司维护") + "&isofflineprint=1&isFirst=1", (string)json["LoginQqdUrl"]);
                });
                WithConfig(1, () =>
                {
                    // In combined mode (CombineQqd 1) the Start menu gets integration=1 both
                    // inside the redirect and as a parameter of its own, an encoded &nbsp; as its
                    // title, and the IsStart flag.
                    var json = PageHost.Get("/QqdMenu/QQdMenuEntry.gspx?menu=Start", user).Json;
                    Assert.EndsWith("&redirect=Start.gspx%3fintegration%3d1&integration=1&width=1000&height=700&title=%26nbsp%3b", (string)json["LoginQqdUrl"]);
                    Assert.True((bool)json["IsStart"]);
                });
            });
        }

        [Fact]
        public void QqdMenuHandleWritesTheScriptOfItsHandleType()
        {
            var user = PageHost.User();
            WithConfig(0, () =>
            {
                // With CombineQqd 0, setsize answers a redirect to the login page even with a
                // user, while close writes a form.close() script into the body.
                Assert.Equal("/Login.gspx", PageHost.Get("/QqdMenu/QQdMenuHandle.gspx?handleType=setsize", user).Location);
                Assert.Contains("form.close();", PageHost.Get("/QqdMenu/QQdMenuHandle.gspx?handleType=close", user).Body);
            });
            WithConfig(1, () =>
            {
                // childshowmdi wraps the given url in an entry-page link opened through the
                // parent's _Child_ShowMDI; an unknown handleType is answered with an error.
                Assert.Contains("parent.parent._Child_ShowMDI('/QqdMenu/QQdMenuEntry.gspx?menu=Order/OrderQuery",
                    PageHost.Get("/QqdMenu/QQdMenuHandle.gspx?handleType=childshowmdi&url=Order/OrderQuery", user).Body);
                Assert.Equal("无效的处理类型", PageHost.Get("/QqdMenu/QQdMenuHandle.gspx?handleType=x", user).Error);
            });
        }

        [Fact]
        public void CometProducerReachesTheListenerAndAckRemovesTheMessage()
        {
            // The test relies on this GET leaving a request context with the logged-in user in
            // HttpContext.Current, which BeginProcessRequest is given below.
            PageHost.Get("/Comet/Consumer.gspx", PageHost.User());
            // Messages that other tests produced wait in the queue; this listener takes only its own.
            ((IDictionary)typeof(MessageAsyncHandler).GetField("userMessage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // The callback runs when a message is dispatched to this listener. It checks that the
            // extra data comes back as AsyncState, then reads the non-public Message property by
            // reflection.
            string sent = null;
            var extraData = new object();
            new MessageAsyncHandler().BeginProcessRequest(HttpContext.Current, r =>
            {
                Assert.Same(extraData, r.AsyncState);
                sent = (string)r.GetType().GetProperty("Message").GetValue(r);
            }, extraData);
            // Produce returns the value it queued. That value must equal the v field of the
            // dispatched JSON, and k is the key that stays in dispatchedMessage until ACK.
            string produced = (string)PageHost.Call("/Comet/Producer.gspx", "Produce", new { }).Json;
            Assert.StartsWith("产品", produced);
            var message = JObject.Parse(sent);
            Assert.Equal(produced, (string)message["v"]);
            var dispatched = (IDictionary)typeof(MessageAsyncHandler).GetField("dispatchedMessage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(dispatched.Contains((string)message["k"]));
            // ACK with that key removes the entry from dispatchedMessage.
            Assert.Equal(200, PageHost.Call("/Comet/Consumer.gspx", "ACK", new { msgKey = (string)message["k"] }).Status);
            Assert.False(dispatched.Contains((string)message["k"]));
        }

        [Fact]
        public void AboutAndHelpShowProductCompanyAndEdition()
        {
            var user = PageHost.User();
            WithConfig(0, () =>
            {
                // In separate mode About shows edition and version, the company name and the
                // separate-mode text, and the Help title puts the edition in front of the
                // bracketed company.
                var about = PageHost.Get("/About.gspx", user).Json;
                Assert.Equal("辉煌 3.3.0", (string)about["DataSource"]["Version"]);
                Assert.Equal("test", (string)about["DataSource"]["CompanyName"]);
                Assert.StartsWith("管家婆全渠道业务同步中心对接", (string)about["AboutContent"]);
                Assert.Equal("辉煌业务同步中心[test]", (string)PageHost.Get("/Help/QQHelp.gspx", user).Json["Title"]);
            });
            WithConfig(1, () =>
            {
                // Combined mode switches to QqdAbout, which has a version link, and the Help title
                // changes to the combined edition.
                var about = PageHost.Get("/QqdAbout.gspx", user).Json;
                Assert.StartsWith("管家婆全渠道软件可对接", (string)about["AboutContent"]);
                Assert.Equal("https://www.sync-center.example/Version.gspx", (string)about["VersionUrl"]);
                Assert.Equal("辉煌全渠道一体版[test]", (string)PageHost.Get("/Help/QQHelp.gspx", user).Json["Title"]);
            });
        }

        [Fact]
        public void PageBaseNeedsLoginAndSetsTheDefaultSizes()
        {
            // Without a user, a PageBase page redirects to login with the requested path
            // URL-encoded as redirect.
            Assert.Equal("/Login.gspx?redirect=%2fSysSet%2fRoleManage.gspx", PageHost.Get("/SysSet/RoleManage.gspx").Location);
            WithConfig(0, () =>
            {
                var json = PageHost.Get("/SysSet/RoleManage.gspx", PageHost.User()).Json;
                // Defaults: width 1019, height 700, 15 rows per page and at most 500 rows.
                Assert.Equal(1019, (int)json["DefaultWidth"]);
                Assert.Equal(700, (int)json["DefaultHeight"]);
                Assert.Equal(15, (int)json["PagerPageSize"]);
                Assert.Equal(500, (int)json["MaxRowCount"]);
                // A requested height is kept as given, but the width gets 19 added: 800 becomes
                // 819, just as the default 1019 matches a width of 1000.
                json = PageHost.Get("/SysSet/RoleManage.gspx?width=800&height=600", PageHost.User()).Json;
                Assert.Equal(819, (int)json["DefaultWidth"]);
                Assert.Equal(600, (int)json["DefaultHeight"]);
            });
        }

        [Fact]
        public void GridPageParentHalvesTheListPagesOfTheCombinedMenu()
        {
            var user = PageHost.User();
            // Without from, the account page reads the database; with from=ATypeList it opens from
            // its grid data alone.
            AssertNoDb(PageHost.Get("/Base/Account/AccountSync.gspx", user));
            WithConfig(0, () =>
            {
                // Under CombineQqd 0 the list keeps the full default height, type is true, and
                // neither space nor integration is set.
                var json = PageHost.Get("/Base/Account/AccountSync.gspx?from=ATypeList", user).Json;
                Assert.NotNull(json["GridData"]);
                Assert.Equal(700, (int)json["DefaultHeight"]);
                Assert.True((bool)json["type"]);
                Assert.Equal("", (string)json["space"]);
                Assert.False((bool)json["isIntegration"]);
            });
            WithConfig(1, () =>
            {
                // Under CombineQqd 1 the same list is cut to height 330 and width 710, with
                // HalfDefaultWidth 355 = 710 / 2, and space and isIntegration are switched on.
                var json = PageHost.Get("/Base/Account/AccountSync.gspx?from=ATypeList", user).Json;
                Assert.Equal(330, (int)json["DefaultHeight"]);
                Assert.Equal(710, (int)json["DefaultWidth"]);
                Assert.Equal(355, (int)json["HalfDefaultWidth"]);
                Assert.Equal("space", (string)json["space"]);
                Assert.True((bool)json["isIntegration"]);
                // On the combined role list, type is false even though the query asks for true,
                // and a page opened without from keeps height 700.
                Assert.False((bool)PageHost.Get("/SysSet/QqdRoleManage.gspx?from=RoleList&type=true", user).Json["type"]);
                Assert.Equal(700, (int)PageHost.Get("/SysSet/RoleManage.gspx", user).Json["DefaultHeight"]);
            });
        }
    }
}
