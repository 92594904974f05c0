using SellaTix.Tests;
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
    }
}
