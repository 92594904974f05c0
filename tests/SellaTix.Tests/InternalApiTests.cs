/*
 * Drives both inbound APIs in this process. ApiManager takes a CallaRa JSON body signed over all
 * its fields, and ERPApiManager takes ERP URL parameters signed over themselves and the body.
 * Bound and Unbound set or clear the cached company around each call, and Body and Erp sign with
 * the key and secret that Bound caches. No business database is configured, so a handler answering
 * with that database error proves the request passed the company, time and sign checks and was
 * dispatched. The remaining tests pin each check's code and message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Carpa.Web.Script;
using D9.Cache;
using Newtonsoft.Json.Linq;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.InternalApi;
using SellaTix.InternalApi.Utils;
using SellaTix.Model;
using SellaTix.Model.Api;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Xunit;

namespace SellaTix.Tests
{
    public class InternalApiTests
    {
        /// <summary>
        /// NoDatabase is the message a handler answers with once it tries to use the business
        /// database.
        /// </summary>
        private const string Key = "key1", Secret = "secret1", NoDatabase = "未配置业务同步中心需要访问的数据库";

        /// <summary>Runs the call with no bound company cached and no one signed in.</summary>
        private static JObject Unbound(Func<string> call)
        {
            var _ = PageHost.WebRoot;
            // Drops any context a PageHost request left behind. The tests share this static state,
            // which is why the assembly turns off parallel runs.
            HttpContext.Current = null;
            LoginHelper.SetCompanyInfo(null);
            return JObject.Parse(call());
        }

        /// <summary>Runs the call with the company bound as the login leaves it cached.</summary>
        private static JObject Bound(Func<string> call)
        {
            var _ = PageHost.WebRoot;
            HttpContext.Current = null;
            // AppKey and AppSecret equal Key and Secret, so a default Body or Erp call passes the
            // company check.
            LoginHelper.SetCompanyInfo(new CompanyInfo { CompanyName = "c", AppKey = Key, AppSecret = Secret });
            try
            {
                return JObject.Parse(call());
            }
            finally
            {
                // Clearing in finally leaves the next test unbound even when the call throws.
                LoginHelper.SetCompanyInfo(null);
            }
        }

        private static void Answer(int code, string message, JObject answer)
        {
            Assert.Equal(code, (int)answer["code"]);
            Assert.Equal(message, (string)answer["message"]);
        }

        /// <summary>A CallaRa body as the caller posts it: system parameters, data, and the sign over both.</summary>
        private static string Body(string method, object data, int minutes = 0, string token = Secret, string appKey = Key)
        {
            var body = JObject.FromObject(data);
            body["method"] = method;
            // minutes shifts the timestamp, and a timestamp ten minutes back is already refused
            // with -6.
            body["timestamp"] = DateTime.Now.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm:ss");
            body["appKey"] = appKey;
            body["token"] = token;
            // The sign always uses Secret, even when token or appKey is set to something else, so
            // those tests fail on the company check alone. It covers every field set above, data
            // included, so any later edit of the text breaks it.
            body["sign"] = CryptoUtils.CreateSign(StringHelper.DeserializeJson<Dictionary<string, object>>(body.ToString()), Secret);
            return body.ToString();
        }

        private static JObject CallaRa(string method, object data)
        {
            return Bound(() => new ApiManager().Execute(Body(method, data)));
        }

        /// <summary>An ERP call: the URL parameters as the ERP sends them, signed over them and the body.</summary>
        private static string Erp(string method, string body, int minutes = 0, string appKey = Key, string postParam = null)
        {
            var url = new NameValueCollection { { "method", method }, { "timestamp", DateTime.Now.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm:ss") },
                { "format", "json" }, { "v", "1.0" }, { "app_key", appKey }, { "sign_method", "md5" } };
            // postParam is added before the sign is made, so the sign covers it too.
            if (postParam != null) url["postParam"] = postParam;
            url["sign"] = CryptoUtils.CreateSign(ConvertUtils.ConvertNameValueCollection(url), Secret, body);
            return new ERPApiManager().Execute(url, body, FormatType.JSON);
        }

        [Fact]
        public void CallaRaMethodsReachTheirHandlersCompanyCheck()
        {
            // Unbound, every name here answers -10, while an unknown one such as wms.nothing
            // answers -4. Since the method is looked up before the company is checked, these
            // answers show that each name, WMS_StockOut_Confirm included, is recognised.
            foreach (var method in new[] { "callara.stock.push", "wms.dispatchta.feedbackmsg", "wms.inorder.confirm",
                "wms.inventory.confirm", "wms.stockchange.report", "WMS_StockOut_Confirm" })
            {
                Answer(-10, "公司信息不匹配: 未绑定", Unbound(() => new ApiManager().Execute(Body(method, new { }))));
            }
        }

        [Fact]
        public void StockPushAnswersTheDatabaseError()
        {
            // A well-formed stock list gets as far as the database. A string where the array
            // belongs fails in the JSON reader, whose message names the path Stocks.
            Answer(-1, "处理推送库存出错：" + NoDatabase, CallaRa("callara.stock.push", new { Stocks = new[] { new { WhsID = "1", SKUID = "2", LockQty = 1 } } }));
            Assert.Contains("Path 'Stocks'", (string)CallaRa("callara.stock.push", new { Stocks = "bad" })["message"]);
        }

        [Fact]
        public void InOrderConfirmReachesTheInboundBill()
        {
            Answer(-1008, NoDatabase, CallaRa("wms.inorder.confirm", new { InOrderCode = "IN1", OrderLines = new object[0] }));
        }

        [Fact]
        public void StockOutConfirmReachesTheOutboundBill()
        {
            // LogisticsInfo and OrderLine are sent as JSON text, not as arrays.
            Answer(-1008, NoDatabase, CallaRa("wms.stockout.confirm", new { OutOrderCode = "OUT1", LogisticsInfo = "[]", OrderLine = "[]" }));
        }

        [Fact]
        public void DispatchFeedbackReachesTheOutboundOrder()
        {
            Answer(-1008, NoDatabase, CallaRa("wms.dispatchta.feedbackmsg", new { OutOrderCode = "OUT1", DispatchTA = new { Driver = "d" } }));
        }

        [Fact]
        public void InventoryConfirmIsAcknowledged()
        {
            // Inventory confirmation answers success without touching the database.
            Answer(0, "盘点确认成功", CallaRa("wms.inventory.confirm", new { Data = new { danjbh = "P1", number = 1 } }));
        }

        [Fact]
        public void StockChangeNeedsOneWarehouseEachWay()
        {
            // An order moving stock between exactly two warehouses, one quantity positive and one
            // negative, is accepted. A third warehouse under the same orderCode is a data error,
            // and a body with no Data fails with the shorter message.
            var move = new[] { new { orderCode = "A", warehouseCode = "W1", quantity = 2.0 }, new { orderCode = "A", warehouseCode = "W2", quantity = -2.0 } };
            Answer(0, "库存异动通知处理成功", CallaRa("wms.stockchange.report", new { Data = new { items = move } }));
            var split = new[] { move[0], new { orderCode = "A", warehouseCode = "W3", quantity = 1.0 }, move[1] };
            Answer(-1, "处理库存异动通知失败，数据错误", CallaRa("wms.stockchange.report", new { Data = new { items = split } }));
            Answer(-1, "处理库存异动通知失败", CallaRa("wms.stockchange.report", new { }));
        }

        [Fact]
        public void CallaRaChecksCompanyTimeAndSign()
        {
            var data = new { Data = new { danjbh = "P1" } };
            Answer(-10, "公司信息不匹配: appKey", Bound(() => new ApiManager().Execute(Body("wms.inventory.confirm", data, appKey: "other"))));
            Answer(-10, "公司信息不匹配: token", Bound(() => new ApiManager().Execute(Body("wms.inventory.confirm", data, token: "other"))));
            Answer(-6, "业务同步中心时间与服务器不一致", Bound(() => new ApiManager().Execute(Body("wms.inventory.confirm", data, -10))));
            // Editing the text after signing leaves a sign made over P1 while the data says P2.
            var tampered = Body("wms.inventory.confirm", data).Replace("P1", "P2");
            Answer(-5, "非法的参数: sign.", Bound(() => new ApiManager().Execute(tampered)));
        }

        [Fact]
        public void CallaRaBodiesAndMethodNamesAreChecked()
        {
            // An empty body gives -2 and text that is not JSON gives -1008. A body with a method
            // but no timestamp gives -3, and an unknown method gives -4 with its name, None
            // included.
            Answer(-2, "缺少必须的参数", Unbound(() => new ApiManager().Execute("")));
            Assert.Equal(-1008, (int)Unbound(() => new ApiManager().Execute("{"))["code"]);
            Answer(-3, "参数【TimeStamp】不能为空", Unbound(() => new ApiManager().Execute("{\"method\":\"wms.inorder.confirm\"}")));
            Answer(-4, "不支持的方法：wms.nothing", Unbound(() => new ApiManager().Execute(Body("wms.nothing", new { }))));
            Answer(-4, "不支持的方法：None", Unbound(() => new ApiManager().Execute(Body("None", new { }))));
        }

        [Fact]
        public void ErpMessageAnswersBySyncSettings()
        {
            try
            {
                // Caching a default SysSetGridModel leaves every sync setting unset. Category 18
                // then answers that it is not configured, an unknown Category 99 is unsupported,
                // and a broken body is -7.
                CacheManager.CreateCache(CacheType.LocalCache, "0", "sys", "config").SetData(new SysSetGridModel());
                Answer(-1, "未配置基础资料新增同步", Bound(() => Erp("plugin.erp.message", "{\"Category\":18,\"Type\":0,\"Data\":\"[]\"}")));
                Answer(-1, "不支持的操作", Bound(() => Erp("plugin.erp.message", "{\"Category\":99,\"Type\":0}")));
                Answer(-7, "请求数据格式错误", Bound(() => Erp("plugin.erp.message", "{")));
            }
            finally
            {
                SysConfig.ClearConfigData();
            }
        }

        [Fact]
        public void SelfExtractOrdersAnswerTheCloudError()
        {
            // Both self-extract calls pass the checks and fail inside their handlers, answering
            // -1008 with the inner reason appended to the message.
            var query = Bound(() => Erp("selfextractorder.query", "{\"EShopType\":\"1\",\"DeliveryCode\":\"D1\"}"));
            Assert.Equal(-1008, (int)query["code"]);
            Assert.StartsWith("程序内部错误。原因：", (string)query["message"]);
            var send = Bound(() => Erp("selfextractorder.send", "{\"EShopType\":\"1\",\"BillNo\":[\"B1\"]}"));
            Assert.Equal(-1008, (int)send["code"]);
            Assert.StartsWith("程序内部错误。原因：", (string)send["message"]);
        }

        [Fact]
        public void OrderBillNoGetForwardsToTheGateway()
        {
            var answer = Bound(() => Erp("plugin.erp.order.billno.get", "", postParam: "{\"Count\":1}"));
            Assert.Equal(-1008, (int)answer["code"]);
            // Even the failed forward answers with a Total of 0.
            Assert.Equal(0, (int)answer["Total"]);
        }

        [Fact]
        public void ErpChecksKeyTimeAndSign()
        {
            // With no bound company the ERP side answers -1008, rather than the company mismatch
            // that ApiManager gives.
            Answer(-1008, "程序内部错误", Unbound(() => Erp("plugin.erp.message", "{}")));
            Answer(-4, "非法的参数: app_key.", Bound(() => Erp("plugin.erp.message", "{}", appKey: "other")));
            Answer(-6, "客户端系统时间与服务器不一致", Bound(() => Erp("plugin.erp.message", "{}", -10)));
            // A URL carrying a plain "0" as its sign fails the sign check with -5. Once app_key is
            // also removed, the missing parameter is reported first as -2.
            var url = new NameValueCollection { { "method", "plugin.erp.message" }, { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "format", "json" }, { "v", "1.0" }, { "app_key", Key }, { "sign", "0" } };
            Answer(-5, "签名错误", Bound(() => new ERPApiManager().Execute(url, "{}", FormatType.JSON)));
            url.Remove("app_key");
            Answer(-2, "缺少必须的参数: app_key.", Bound(() => new ERPApiManager().Execute(url, "{}", FormatType.JSON)));
        }

        [Fact]
        public void RequiredParametersAreCheckedInOrder()
        {
            Func<Action, ApiException> fails = a => Assert.Throws<ApiException>(a);
            var url = new HashObject { { "method", "m" }, { "timestamp", "2024-05-06 07:08:09" }, { "format", "JSON" }, { "v", "" } };
            Assert.Equal(-2, fails(() => ApiUtils.CheckCommParamExists(new HashObject())).ErrorCode);
            // v is present but empty while sign is missing altogether, and v is the one reported,
            // so v is checked before sign.
            Assert.Equal("参数【v】不能为空", fails(() => ApiUtils.CheckCommParamExists(url)).Message);
            url["v"] = "1.0";
            Assert.Equal("缺少必须的参数:sign", fails(() => ApiUtils.CheckCommParamExists(url)).Message);
            url["sign"] = "s";
            ApiUtils.CheckCommParamExists(url);
            // Asking for XML while the URL says JSON is refused as an unsupported format.
            Assert.Equal("非法的参数: format,暂只支持XML格式数据.", fails(() => ApiUtils.CheckCommParamExists(url, FormatType.XML)).Message);
            url["timestamp"] = "yesterday";
            Assert.Equal("非法的参数: timestamp.", fails(() => ApiUtils.CheckCommParamExists(url)).Message);
            url["timestamp"] = "2024-05-06 07:08:09";
            url.Remove("method");
            Assert.Equal("缺少必须的参数:method", fails(() => ApiUtils.CheckCommParamExists(url)).Message);

            // The ApiSysParam overload checks the timestamp format and treats a whitespace token
            // as empty with -3. For null it answers the missing-parameter message.
            var param = new ApiSysParam { Method = "m", TimeStamp = "x", AppKey = "k", Token = "t", Sign = "s" };
            Assert.Equal("非法的参数: TimeStamp.", fails(() => ApiUtils.CheckCommParamExists(param)).Message);
            param.TimeStamp = "2024-05-06 07:08:09";
            ApiUtils.CheckCommParamExists(param);
            param.Token = " ";
            Assert.Equal(-3, fails(() => ApiUtils.CheckCommParamExists(param)).ErrorCode);
            Assert.Equal("缺少必须的参数", fails(() => ApiUtils.CheckCommParamExists((ApiSysParam)null)).Message);
        }
    }
}
