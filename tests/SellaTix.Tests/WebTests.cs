/*
 * Drives pages of the SellaTix web assembly through PageHost and checks three things. An anonymous
 * About request is redirected to login. The login page fails on the missing database. Every
 * concrete Page type found by reflection, with each of its WebMethod-marked methods, answers with
 * something other than 404. The sweep runs as the PageHost user, so it ends by clearing the cached
 * company for the tests that follow.
 */
using System.Linq;
using System.Reflection;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using Xunit;

namespace SellaTix.Tests
{
    public class WebTests
    {
        [Fact]
        public void AboutNeedsLogin()
        {
            var answer = PageHost.Get("/About.gspx");
            Assert.Equal(302, answer.Status);
            Assert.StartsWith("/Login.gspx?redirect=", answer.Location);
        }

        [Fact]
        public void LoginPageReachesTheDatabase()
        {
            var answer = PageHost.Get("/Login.gspx");
            Assert.Equal(500, answer.Status);
            Assert.Equal("未配置业务同步中心需要访问的数据库", answer.Error);
        }

        [Fact]
        public void EveryPageAndWebMethodAnswersThroughTheHost()
        {
            var pages = typeof(Global).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace.StartsWith("SellaTix")).ToList();
            Assert.True(pages.Count > 80);
            foreach (var page in pages)
            {
                // Builds the URL from the type's full name, so SellaTix.WMS.Whs.WhsSync becomes
                // /WMS/Whs/WhsSync.gspx.
                string url = "/" + page.FullName.Substring("SellaTix.".Length).Replace('.', '/') + ".gspx";
                Assert.NotEqual(404, PageHost.Get(url, PageHost.User()).Status);
                foreach (var method in page.GetMethods().Where(m => m.IsDefined(typeof(WebMethodAttribute), true)))
                {
                    Assert.NotEqual(404, PageHost.Call(url, method.Name, new { }, PageHost.User()).Status);
                }
            }
            // The calls leave the test user's unbound company cached; other tests start without one.
            BLL.LoginHelper.SetCompanyInfo(null);
        }
    }
}
