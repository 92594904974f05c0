/*
 * Tests the business layer without a database or web server, checking the exact exception messages
 * and results. The tests build the state each needs themselves: a fake HTTP context with a
 * session, a config file under bin, a seeded cache entry or a company held by LoginHelper. Each
 * test resets that state in a finally block, so the static caches of DBManager, SysConfig and
 * LoginHelper are empty again for the next test. The named lookups depend on
 * PluggableFamilyPolicy, which registers every [Pluggable] subclass of an abstract type under its
 * key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using D9.Cache;
using SellaTix.BLL;
using SellaTix.BLL.Base.Goods;
using SellaTix.BLL.CompanyBind;
using SellaTix.BLL.ExpressPrint;
using SellaTix.BLL.Order;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.TCBase;
using SellaTix.BLL.Wms.BTypeUpload;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.CompanyBind;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.SysSet;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using StructureMap;
using Xunit;

namespace SellaTix.Tests
{
    public class BllTests
    {
        /// <summary>
        /// Message expected whenever the code under test must reach the connection string and none
        /// has been set up; several tests check for it.
        /// </summary>
        private const string NoDatabase = "未配置业务同步中心需要访问的数据库";

        /// <summary>A request context whose session holds the user, as login leaves it.</summary>
        private static void SignIn(LoginUser user)
        {
            // A blank request to localhost gives HttpContext.Current a context; the in-process
            // session is added after it, since SessionManager keeps the user there.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("bll", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            SessionManager.SetLoginUser(user);
        }

        [Fact]
        public void NamedLookupsGiveTheRegisteredClasses()
        {
            // The value is discarded; only the access matters, and it comes before the first
            // lookup.
            var _ = PageHost.WebRoot;
            Assert.IsType<GoodsSyncBLL>(BusinessManager.CreateInstall<GoodsSyncModel>(BusinessType.GoodsSync));
            Assert.IsType<TCBTypeBLL>(BusinessManager.CreateInstall<TCBTypeModel>(BusinessType.TCBType));
            Assert.IsType<BTypeSetAreaBLL>(BusinessManager.CreateTCInstall(BusinessType.BTypeSetArea));
            Assert.IsType<CompanyBindBLL>(CompanyBindManage.CreateInstall<CompanyBindModel>(CompanyBindType.CompanyBind));
            Assert.IsType<SysSetBLL>(SysSetManager.CreateInstall<SysSetGridModel>(BusinessType.SysSet));
            // The lookup key is the enum value's name, matched against the [Pluggable] keys that
            // PluggableFamilyPolicy registers on first request for IBillHandle.
            Assert.IsType<HHCreateBill>(ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString()));
            // None has no registered class, and each factory is expected to throw a plain
            // Exception with this message.
            Assert.Equal("未实现", Assert.Throws<Exception>(() => BusinessManager.CreateInstall<GoodsSyncModel>(BusinessType.None)).Message);
            Assert.Equal("未实现", Assert.Throws<Exception>(() => BusinessManager.CreateTCInstall(BusinessType.None)).Message);
            Assert.Equal("未实现", Assert.Throws<Exception>(() => CompanyBindManage.CreateInstall<CompanyBindModel>(CompanyBindType.None)).Message);
            Assert.Equal("未实现", Assert.Throws<Exception>(() => SysSetManager.CreateInstall<SysSetGridModel>(BusinessType.None)).Message);
        }

        [Fact]
        public void ConnectionStringComesFromDbConfigBat()
        {
            var cached = typeof(DBManager).GetField("connectString", BindingFlags.NonPublic | BindingFlags.Static);
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"bin\DBConfig.bat");
            // The bin folder is removed afterwards only when this test created it.
            bool madeDir = !Directory.Exists(dir);
            // With no file and nothing cached, reading the connection string fails.
            Assert.Equal(NoDatabase, Assert.Throws<CallaRaException>(() => DBManager.ConnectString).Message);
            try
            {
                Directory.CreateDirectory(dir);
                var bytes = Encoding.ASCII.GetBytes("Data Source=db;Initial Catalog=erp");
                // Each byte is written with its top bit flipped, and the next assertion expects
                // DBManager to give back the plain text.
                File.WriteAllBytes(file, Array.ConvertAll(bytes, b => (byte)(b ^ 128)));
                Assert.Equal("Data Source=db;Initial Catalog=erp", DBManager.ConnectString);
                File.Delete(file);
                // The file is gone, so the unchanged value shows that the connection string was
                // cached after the first read.
                Assert.Equal("Data Source=db;Initial Catalog=erp", DBManager.ConnectString);
            }
            finally
            {
                File.Delete(file);
                if (madeDir && Directory.Exists(dir)) Directory.Delete(dir);
                // Clears the private static cache by reflection, so the final assertion and later
                // tests see no connection string again.
                cached.SetValue(null, null);
            }
            Assert.Equal(NoDatabase, Assert.Throws<CallaRaException>(() => DBManager.ConnectString).Message);
        }

        [Fact]
        public void SettingsComeFromTheCacheUntilCleared()
        {
            try
            {
                // CreateCache joins the parts into the key "LocalCache:0/sys/config"; seeding it
                // lets SysConfig.ConfigData answer without a database.
                CacheManager.CreateCache(CacheType.LocalCache, "0", "sys", "config").SetData(new SysSetGridModel { OpenWMS = 1, CombineQqd = 1 });
                Assert.Equal(1, SysConfig.ConfigData.OpenWMS);
                Assert.Equal(1, SysConfig.ConfigData.CombineQqd);
                SysConfig.ClearConfigData();
                // Once cleared, the seeded value no longer answers, and the read fails with the
                // same message as a missing connection string.
                Assert.Equal(NoDatabase, Assert.Throws<CallaRaException>(() => SysConfig.ConfigData).Message);
            }
            finally
            {
                SysConfig.ClearConfigData();
            }
        }

        [Fact]
        public void CompanyInfoNeedsAppKeyAndSecret()
        {
            // No request context, so LoginHelper works only from the company info it is given.
            HttpContext.Current = null;
            try
            {
                var unbound = new CompanyInfo { CompanyName = "c" };
                LoginHelper.SetCompanyInfo(unbound);
                // A company without AppKey and AppSecret counts as unbound; GetCompanyInfo(false)
                // skips that check and returns the same instance.
                Assert.Equal("业务同步中心还没有绑定全渠道公司", Assert.Throws<CallaRaException>(() => LoginHelper.GetCompanyInfo()).Message);
                Assert.Same(unbound, LoginHelper.GetCompanyInfo(false));
                var bound = new CompanyInfo { AppKey = "k", AppSecret = "s" };
                LoginHelper.SetCompanyInfo(bound);
                Assert.Same(bound, LoginHelper.GetCompanyInfo());
                LoginHelper.SetCompanyInfo(null);
                // With no company held, the lookup fails the same way as a missing connection
                // string.
                Assert.Equal(NoDatabase, Assert.Throws<CallaRaException>(() => LoginHelper.GetCompanyInfo()).Message);
            }
            finally
            {
                LoginHelper.SetCompanyInfo(null);
            }
        }

        [Fact]
        public void LimitsComeFromTheSignedInUser()
        {
            try
            {
                // An admin holds every right, even with no Limit list.
                SignIn(new LoginUser { UserId = "7", IsAdmin = true });
                Assert.True(LimitBLL.GetLimit(JurID.Sys_CompanyBind));
                var limit = new LimitItem { JurID = JurID.Sys_Role, MenuID = MenuID.Sys_Role, JurType = JurType.View };
                // Signing in again replaces the session user; this one holds only View on
                // Sys_Role, so Add and Sys_CompanyBind are refused.
                SignIn(new LoginUser { UserId = "7", Limit = new List<LimitItem> { limit } });
                Assert.True(LimitBLL.GetLimit(JurID.Sys_Role));
                Assert.False(LimitBLL.GetLimit(JurID.Sys_CompanyBind));
                Assert.True(LimitBLL.GetLimit(MenuID.Sys_Role, JurType.View));
                Assert.False(LimitBLL.GetLimit(MenuID.Sys_Role, JurType.Add));
                var limits = LimitBLL.GetLimits(new[] { JurID.Sys_Role, JurID.Sys_CompanyBind });
                Assert.True(limits[JurID.Sys_Role]);
                Assert.False(limits[JurID.Sys_CompanyBind]);
                Assert.True(LimitBLL.GetLimits(MenuID.Sys_Role)[JurID.Sys_Role]);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void EmsNumbersEndWithTheirFiveDigitSerialRange()
        {
            var bills = new List<PrintData> { new PrintData() };
            var param = new ExpressParam { BTypeCode = "EMS", StartNo = "EA123999990CN" };
            // The test expects this start number to be refused with the message below, before any
            // bill gets a number.
            var error = Assert.Throws<Exception>(() => new LogisticsNoBLL().GetLogisticsNo(bills, param));
            Assert.Equal("物流单号生成失败：您所填写的起始物流单号不符合规则，请检查起始物流单号的正确性！", error.Message);
        }

        [Fact]
        public void DescendingSfNumbersEndAtTheStartAndHandOnTheOneAbove()
        {
            var bills = new List<PrintData> { new PrintData(), new PrintData() };
            var param = new ExpressParam { BTypeCode = "SF", StartNo = "123456789012", IsDesc = true };
            // Descending: the last bill gets the start number itself, the earlier bill a larger
            // one, and the returned value is larger still. The string comparisons below agree with
            // numeric order only while the numbers keep the same length.
            var next = new LogisticsNoBLL().GetLogisticsNo(bills, param);
            Assert.Equal("123456789012", bills[1].LogistBillCode);
            Assert.True(string.CompareOrdinal(bills[0].LogistBillCode, bills[1].LogistBillCode) > 0);
            Assert.True(string.CompareOrdinal(next, bills[0].LogistBillCode) > 0);
        }
    }
}
