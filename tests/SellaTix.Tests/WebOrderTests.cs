/*
 * Drives the express-print, member and points, order and base-data selector pages through PageHost
 * as a logged-in user, and checks each page's own input rules before the point where it fails on
 * the unconfigured database (NoDb) or the missing company binding (Unbound). Get and Call wrap
 * PageHost with that user, Open passes a params object in place of a method, and Ok and Fails
 * assert the status before the answer is read. WithConfig seeds the settings cache with a whole
 * SysSetGridModel for one action. File imports go through Upload, which posts a hand-built
 * multipart body with UploadRequest into a fresh HttpContext with an in-process session, while
 * Sheet builds the xlsx bytes in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Carpa.Web.Script;
using D9.Cache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Xunit;

namespace SellaTix.Tests
{
    /// <summary>
    /// The web application's jobs of express printing, members and points, orders and the base-data
    /// selectors, through the page host as a browser drives them. The company binding is cleared
    /// around each test, since LoginHelper keeps it in a static field.
    /// </summary>
    public class WebOrderTests : IDisposable
    {
        /// <summary>
        /// Errors the pages answer with status 500: NoDb once a call reaches the database, Unbound
        /// once it needs a company binding.
        /// </summary>
        private const string NoDb = "未配置业务同步中心需要访问的数据库";
        private const string Unbound = "业务同步中心还没有绑定全渠道公司";

        /// <summary>
        /// xUnit creates a new instance for each test, so the constructor and Dispose clear the
        /// binding before and after every one, including QQDLogisticsUrlSignsWhatItSends, which
        /// binds a company without resetting it.
        /// </summary>
        public WebOrderTests()
        {
            LoginHelper.SetCompanyInfo(null);
        }

        public void Dispose()
        {
            LoginHelper.SetCompanyInfo(null);
        }

        /// <summary>
        /// Every request in this class runs as PageHost.User(), so the pages pass their login
        /// check.
        /// </summary>
        private static PageHost.Answer Get(string url)
        {
            return PageHost.Get(url, PageHost.User());
        }

        private static PageHost.Answer Call(string url, string method, object args)
        {
            return PageHost.Call(url, method, args, PageHost.User());
        }

        /// <summary>A dialog opened with its params object: the page's Initialize.</summary>
        private static JToken Open(string url, object pageParams)
        {
            return Ok(PageHost.Call(url, null, null, PageHost.User(), pageParams));
        }

        private static JToken Ok(PageHost.Answer answer)
        {
            // The body is used as the assertion message, so a failing status shows the page's own
            // error text.
            Assert.True(answer.Status == 200, answer.Body);
            return answer.Json;
        }

        private static void Fails(string message, PageHost.Answer answer)
        {
            Assert.Equal(500, answer.Status);
            Assert.Equal(message, answer.Error);
        }

        /// <summary>Runs action with the settings cache holding config, as SysConfig keeps it after its first read.</summary>
        private static void WithConfig(SysSetGridModel config, Action action)
        {
            // The whole model is stored, so settings such as AutoSplit and BillCreateHandleWay can
            // be seeded along with CombineQqd.
            CacheManager.CreateCache(CacheType.LocalCache, "0", "sys", "config").SetData(config);
            try { action(); }
            finally { SysConfig.ClearConfigData(); }
        }

        // ---- express printing ----

        [Fact]
        public void PrintManagementPagesReachTheDatabase()
        {
            // Both print-management pages behave alike; GetPrintData wraps the database failure in
            // its own prefix.
            foreach (var page in new[] { "/ExpressPrint/ExpressPrintManage.gspx", "/ExpressPrint/CustomExpressPrintManage.gspx" })
            {
                Fails(NoDb, Get(page));
                Fails("获取打印数据发生异常：" + NoDb, Call(page, "GetPrintData", new { listBillNo = new[] { 1L }, isConfirm = false }));
            }
        }

        [Fact]
        public void ContinueModifyReturnsTheErrorsThatCannotBeCancelled()
        {
            // The first error is flagged IsMBCancelError and is dropped; the second, with a
            // FailReason, is the only one returned. When only the second is sent, it comes back
            // unchanged.
            var errors = new object[] { new { BillNO = 1, IsMBCancelError = true }, new { BillNO = 2, FailReason = "已发货" } };
            foreach (var page in new[] { "/ExpressPrint/ExpressPrintManage.gspx", "/ExpressPrint/CustomExpressPrintManage.gspx" })
            {
                var kept = Ok(Call(page, "ContinueModifyLogisticInfo", new { listError = errors }))["CustomData"].Single();
                Assert.Equal(2, (int)kept["BillNO"]);
                Assert.Equal("已发货", (string)kept["FailReason"]);
                kept = Ok(Call(page, "ContinueModifyLogisticInfo", new { listError = errors.Skip(1) }))["CustomData"].Single();
                Assert.Equal(2, (int)kept["BillNO"]);
            }
        }

        [Fact]
        public void TrackingNeedsANumberAndAKnownCarrier()
        {
            const string page = "/ExpressPrint/ExpressPrintManage.gspx";
            // A tracking number made of a single space already counts as empty.
            var result = Ok(Call(page, "GetLogisticsTrackingData", new { obj = new { LogistBillCode = " " } }));
            Assert.False((bool)result["IsSuccess"]);
            Assert.Equal("物流单号不能为空！", (string)result["CustomData"]);
            // An unknown carrier code and a missing one get the same unsupported-carrier message,
            // both with status 200.
            Assert.Equal("暂不支持查看该物流公司的物流信息", (string)Ok(Call(page, "GetLogisticsTrackingData", new { obj = new { LogistBillCode = "123", LogistBTypeCode = "NONE" } }))["CustomData"]);
            Assert.Equal("暂不支持查看该物流公司的物流信息", (string)Ok(Call(page, "GetLogisticsTrackingData", new { obj = new { LogistBillCode = "123" } }))["CustomData"]);
        }

        [Fact]
        public void QQDLogisticsUrlSignsWhatItSends()
        {
            // Before binding, the method fails with Unbound; the binding made next is undone by
            // Dispose.
            Fails(Unbound, Call("/ExpressPrint/ExpressPrintManage.gspx", "GetQQDLogisticsUrl", new { }));
            LoginHelper.SetCompanyInfo(new CompanyInfo { AppKey = "k", AppSecret = "s" });
            foreach (var page in new[] { "/ExpressPrint/ExpressPrintManage.gspx", "/ExpressPrint/CustomExpressPrintManage.gspx" })
            {
                // The link carries app_key k, v 1.0 and isofflineprint 1. The code it sends
                // differs from the text admin, while the sign equals one computed over code admin.
                var url = (string)Ok(Call(page, "GetQQDLogisticsUrl", new { }));
                var query = HttpUtility.ParseQueryString(new Uri(url).Query);
                Assert.StartsWith(HttpHelper.qqdUrl + "/ERPLogin.gspx?timestamp=", url);
                Assert.Equal(new[] { "k", "1.0", "1" }, new[] { query["app_key"], query["v"], query["isofflineprint"] });
                Assert.NotEqual("admin", query["code"]);
                IHashObject signed = new HashObject { ["timestamp"] = query["timestamp"], ["code"] = "admin", ["app_key"] = "k", ["v"] = "1.0" };
                Assert.Equal(CryptoUtils.CreateSign(signed, "s"), query["sign"]);
            }
        }

        [Fact]
        public void PrintDialogsReachTheDatabaseOrTheCloud()
        {
            // PrintExpress and PrintSet read the database when opened; PrintTemplate and the cloud
            // stack lookup stop earlier, at the missing binding.
            Fails(NoDb, Get("/ExpressPrint/PrintExpress.gspx?BTypeID=1&BTypeCode=SF"));
            Fails(NoDb, Get("/ExpressPrint/PrintSet.gspx"));
            Fails(Unbound, Get("/ExpressPrint/PrintTemplate.gspx?BTypeID=1&BTypeCode=SF"));
            Fails(Unbound, Call("/ExpressPrint/PrintExpress.gspx", "GetCloudStackInfo", new { param = new { EShopID = 1 } }));
        }

        [Fact]
        public void FreePrintAddSavesToTheDatabase()
        {
            // A free-print record goes straight to the database; none of these fields is refused
            // first.
            Fails(NoDb, Call("/ExpressPrint/FreePrintAdd.gspx", "Save", new { model = new { Receiver = "张三", LogistBillCode = "L1" } }));
        }

        [Fact]
        public void SenderPagesOpenANewSenderWithoutTheDatabase()
        {
            // Without SenderID the edit page opens a new, empty sender whose name can be edited;
            // with an id it loads the sender from the database.
            var page = Ok(Get("/ExpressPrint/SenderInfoEdit.gspx"));
            Assert.Empty(page["SenderData"]);
            Assert.False((bool)page["NameReadonly"]);
            Fails(NoDb, Get("/ExpressPrint/SenderInfoEdit.gspx?SenderID=2"));
            Fails(NoDb, Call("/ExpressPrint/SenderInfoEdit.gspx", "Save", new { sender = new { Sender = "仓库" } }));
            Fails(NoDb, Get("/ExpressPrint/SenderInfo.gspx?SearchStr=a"));
            Fails(NoDb, Call("/ExpressPrint/SenderInfo.gspx", "Save", new { id = 2 }));
        }

        [Fact]
        public void ReceiverPagesOpenANewReceiverWithoutTheDatabase()
        {
            // As on the sender page, no ReceiverID means an empty ReceiverData and no database
            // access.
            Assert.Empty(Ok(Get("/ExpressPrint/ReceiverInfoEdit.gspx"))["ReceiverData"]);
            Fails(NoDb, Get("/ExpressPrint/ReceiverInfoEdit.gspx?ReceiverID=3"));
            Fails(NoDb, Call("/ExpressPrint/ReceiverInfoEdit.gspx", "Save", new { sender = new { Receiver = "张三" } }));
            Fails(NoDb, Get("/ExpressPrint/ReceiverInfo.gspx"));
            Fails(NoDb, Call("/ExpressPrint/ReceiverInfo.gspx", "Delete", new { id = 3 }));
        }

        [Fact]
        public void ReceiverAnalyzeLooksUpTheAreasInTheDatabase()
        {
            // Opened with an address, the dialog returns it in Data. Analysing a text with name,
            // phone and address goes on to the database.
            Assert.Equal("广东省深圳市", (string)Open("/ExpressPrint/ReceiverAnalyze.gspx", new { address = "广东省深圳市" })["Data"]["address"]);
            Fails(NoDb, Call("/ExpressPrint/ReceiverAnalyze.gspx", "Analyze", new { obj = new { address = "张三 13812345678 广东省深圳市南山区科技园", needMTel = true, needReceiver = true } }));
        }

        [Fact]
        public void InfoImportNeedsAKnownImportType()
        {
            // A missing ImportType and an unknown one are refused alike; a known one such as
            // ReceiverImport is returned in ImportData.
            Fails("错误的导入类型", Get("/ExpressPrint/InfoImportManage.gspx"));
            Fails("错误的导入类型", Get("/ExpressPrint/InfoImportManage.gspx?ImportType=Sender"));
            Assert.Equal("ReceiverImport", (string)Ok(Get("/ExpressPrint/InfoImportManage.gspx?ImportType=ReceiverImport"))["ImportData"]["ImportType"]);
        }

        [Fact]
        public void InfoImportChecksTheFileAndReportsEachOrderRow()
        {
            // A .txt file is refused by its extension or format before any row is read, with
            // status 200 and IsSuccess false.
            var result = Ok(Upload("OrderImport", "orders.txt", Encoding.UTF8.GetBytes("网店单号")));
            Assert.False((bool)result["IsSuccess"]);
            Assert.Equal("不正确的Excel文件格式", (string)result["CustomData"]);

            // Row 0 is the header and row 1 the order. A failing order row comes back with its
            // shop order number, its tracking number and the reason (the database failure after a
            // system-error prefix), under ErrorCode -99.
            result = Ok(Upload("OrderImport", "orders.xlsx", Sheet(new[] { "网店单号", "物流单号", "收货人", "手机", "收货地址", "寄件人" },
                new[] { "E1", "L1", "张三", "13812345678", "广东省深圳市南山区科技园", "仓库" })));
            Assert.False((bool)result["IsSuccess"]);
            Assert.Equal(-99, (int)result["ErrorCode"]);
            Assert.Equal(new[] { "E1", "L1", "系统异常:" + NoDb }, result["CustomData"].Single().Values().Select(v => (string)v));

            // A receiver import does not report row by row: the database failure comes back as a
            // 500 error.
            Fails(NoDb, Upload("ReceiverImport", "receivers.xlsx", Sheet(new[] { "收货人", "手机", "地址" }, new[] { "张三", "13812345678", "广东省深圳市南山区" })));
        }

        [Fact]
        public void InfoImportMessageShowsTheColumnsItIsGiven()
        {
            // Captions come from the comma-separated GridTitle, and missing ones are filled with
            // numbered defaults. Width grows 200 per caption after the first: one caption gives
            // 515, four give 515 + 3 × 200 = 1115.
            var page = Ok(Get("/ExpressPrint/InfoImportMessage.gspx?GridTitle=单号,原因,收货人,手机"));
            Assert.Equal(new[] { "单号", "原因", "收货人", "手机" }, new[] { "Caption0", "Caption1", "Caption2", "Caption3" }.Select(k => (string)page[k]));
            Assert.Equal(1115, (int)page["GridWidth"]);
            page = Ok(Get("/ExpressPrint/InfoImportMessage.gspx?GridTitle=单号"));
            Assert.Equal(new[] { "单号", "信息1", "信息2", "信息3" }, new[] { "Caption0", "Caption1", "Caption2", "Caption3" }.Select(k => (string)page[k]));
            // F2Visible is false when only one caption is given.
            Assert.False((bool)page["F2Visible"]);
            Assert.Equal(515, (int)page["GridWidth"]);
        }

        [Fact]
        public void ErrorMessageTitleFollowsTheType()
        {
            // Declaration and Merge each have their own title; with no Type the page shows the
            // failure-list title.
            Assert.Equal("淘宝官方返回结果", (string)Ok(Get("/ExpressPrint/ErrorMessage.gspx?Type=Declaration"))["Title"]);
            Assert.Equal("错误信息", (string)Ok(Get("/ExpressPrint/ErrorMessage.gspx?Type=Merge"))["Title"]);
            Assert.Equal("失败列表", (string)Ok(Get("/ExpressPrint/ErrorMessage.gspx"))["Title"]);
        }

        [Fact]
        public void RepeatPrintConfirmAsksASumAndKeepsItsAnswer()
        {
            var page = Ok(Get("/ExpressPrint/RepeatPrintConfirm.gspx"));
            // VerificationCode reads like "a + b ="; splitting on spaces, plus and equals leaves
            // the two terms, each between 0 and 99, and ActualResult holds their sum.
            var terms = ((string)page["VerificationCode"]).Split(new[] { ' ', '+', '=' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            Assert.Equal(2, terms.Length);
            Assert.All(terms, t => Assert.InRange(t, 0, 99));
            Assert.Equal(terms.Sum(), (int)page["ActualResult"]);
        }

        [Fact]
        public void PagesWithoutDataOpenEmpty()
        {
            // These pages open with an empty JSON object and need no database.
            foreach (var page in new[] { "/ExpressPrint/ExpressLogistics.gspx", "/ExpressPrint/BatchModifyInput.gspx", "/TCBase/TCVipCardType.gspx" })
            {
                Assert.Equal("{}", Ok(Get(page)).ToString(Formatting.None));
            }
        }

        // ---- members and points ----

        [Fact]
        public void MemberDownChecksTheQueryBeforeTheDatabase()
        {
            // Opened without a shop, the query defaults to yesterday through today, with no shop
            // selected and an empty shop list.
            var page = Ok(Get("/MemberIntegral/MemberDown.gspx"));
            Assert.Equal(DateTime.Today, (DateTime)page["DataSource"]["EndTime"]);
            Assert.Equal(DateTime.Today.AddDays(-1), (DateTime)page["DataSource"]["StartTime"]);
            Assert.Null(page["DataSource"]["EShopID"]);
            Assert.Empty(page["EShopItems"]);

            // DownloadMember checks, in order, for a shop, then a page number, then that start and
            // end differ, then that end is not before start; "2024-01-01" and "2024-01-01
            // 00:00:00" count as the same time. Only a valid query reaches the database, and even
            // that failure returns status 200, with ErrorCode -1008 and NoDb in CustomData.
            Func<object, JToken> download = param => Ok(Call("/MemberIntegral/MemberDown.gspx", "DownloadMember", new { param }));
            Assert.Equal("请选择网店", (string)download(new { EShopID = 0 })["CustomData"]);
            Assert.Equal("页码不能为空", (string)download(new { EShopID = 1 })["CustomData"]);
            Assert.Equal("开始时间不能等于结束时间", (string)download(new { EShopID = 1, PageNo = 1, PageSize = 50, StartTime = "2024-01-01", EndTime = "2024-01-01 00:00:00" })["CustomData"]);
            Assert.Equal("结束时间不能早于开始时间", (string)download(new { EShopID = 1, PageNo = 1, PageSize = 50, StartTime = "2024-01-02", EndTime = "2024-01-01" })["CustomData"]);
            var result = download(new { EShopID = 1, PageNo = 1, PageSize = 50, StartTime = "2024-01-01", EndTime = "2024-01-02" });
            Assert.Equal(-1008, (int)result["ErrorCode"]);
            Assert.Equal(NoDb, (string)result["CustomData"]);
        }

        [Fact]
        public void MemberDownLoadNeedsMembersBeforeTheDatabase()
        {
            Fails(NoDb, Get("/MemberIntegral/MemberDownLoad.gspx"));
            // An empty or missing param is answered in CustomData before the database is touched;
            // one id is enough to reach it.
            Assert.Equal("删除失败，参数不存在！", (string)Ok(Call("/MemberIntegral/MemberDownLoad.gspx", "DeleteMember", new { param = new string[0] }))["CustomData"]);
            Assert.Equal("保存失败，参数不存在！", (string)Ok(Call("/MemberIntegral/MemberDownLoad.gspx", "SaveMember", new { eShopId = 1 }))["CustomData"]);
            Fails(NoDb, Call("/MemberIntegral/MemberDownLoad.gspx", "DeleteMember", new { param = new[] { "7" } }));
            Fails(NoDb, Call("/MemberIntegral/MemberDownLoad.gspx", "SaveMember", new { eShopId = 1, param = new[] { "7" } }));
        }

        [Fact]
        public void MemberUploadNeedsMembersBeforeTheDatabase()
        {
            Fails(NoDb, Get("/MemberIntegral/MemberUpload.gspx"));
            // Without ids, the upload is refused with a missing-parameter message before the
            // database.
            Assert.Equal("缺少必要参数", (string)Ok(Call("/MemberIntegral/MemberUpload.gspx", "Upload", new { eShopID = 1 }))["CustomData"]);
            Fails(NoDb, Call("/MemberIntegral/MemberUpload.gspx", "Upload", new { ids = new[] { new { MemberShipID = 7, CardNumber = "V7" } }, eShopID = 1 }));
        }

        [Fact]
        public void PointsUploadAndDownloadReachTheDatabase()
        {
            // The points pages and their methods reach the database without refusing any of these
            // inputs first.
            Fails(NoDb, Get("/MemberIntegral/MemberIntegralUpload.gspx"));
            Fails(NoDb, Call("/MemberIntegral/MemberIntegralUpload.gspx", "AllPointsSync", new { start = 0, eshopId = 1 }));
            Fails(NoDb, Call("/MemberIntegral/MemberIntegralUpload.gspx", "DoUpload", new { model = new { EShopID = 1 } }));
            Fails(NoDb, Get("/MemberIntegral/MemberIntegralDownLoad.gspx"));
            Fails(NoDb, Call("/MemberIntegral/MemberIntegralDownLoad.gspx", "DoCreateLogs", new { param = new[] { new { LogID = 1 } } }));
        }

        [Fact]
        public void PointsDownChecksTheQueryBeforeTheDatabase()
        {
            var page = Ok(Get("/MemberIntegral/PointsDown.gspx"));
            // Days is the length of the current month. The query starts six days before today, and
            // Today is today's date followed by 23:59:59.
            Assert.Equal(DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month), (int)page["Days"]);
            Assert.Equal(DateTime.Now.AddDays(-6).ToShortDateString(), (string)page["DataSource"]["StartTime"]);
            Assert.Equal(DateTime.Now.ToShortDateString() + " 23:59:59", (string)page["Today"]);
            Assert.Empty(page["EShopItems"]);

            const string url = "/MemberIntegral/PointsDown.gspx";
            var item = new { PageNo = 1 };
            // GetPointsCount checks the start time, then the end time. DownloadPoints, with both
            // times given, checks the shop next. These refusals are 500 errors, unlike MemberDown,
            // which answers them in CustomData.
            Fails("请选择开始时间", Call(url, "GetPointsCount", new { param = new { EShopID = 1 }, item }));
            Fails("请选择结束时间", Call(url, "GetPointsCount", new { param = new { EShopID = 1, StartTime = "2024-01-01" }, item }));
            Fails("请选择网店", Call(url, "DownloadPoints", new { param = new { StartTime = "2024-01-01", EndTime = "2024-01-02" }, item }));
            Fails(NoDb, Call(url, "DownloadPoints", new { param = new { EShopID = 1, StartTime = "2024-01-01", EndTime = "2024-01-02", PageSize = 50 }, item }));
        }

        [Fact]
        public void MemberShipCfgRefusesAShopTwice()
        {
            Fails(NoDb, Get("/MemberIntegral/MemberShipCfg.gspx"));
            // Shop 2 appears twice, so the save is refused before the database; the same list
            // without the duplicate reaches it.
            Fails("不能重复选择网店！", Call("/MemberIntegral/MemberShipCfg.gspx", "Save", new { model = new { MemberShipCfgData = new[] { new { EShopID = 1 }, new { EShopID = 2 }, new { EShopID = 2 } } } }));
            Fails(NoDb, Call("/MemberIntegral/MemberShipCfg.gspx", "Save", new { model = new { MemberShipCfgData = new[] { new { EShopID = 1 }, new { EShopID = 2 } } } }));
        }

        [Fact]
        public void MemberBatchMessagesCountDistinctIdsAndTypeTheirErrors()
        {
            // TypeIDList 5, 6, 6 is kept as the distinct 5, 6, so Total is 2, and an upload batch
            // handles up to 50. The dataSource rows are turned into the page's error type, which
            // adds MemberShipID 0 to each row.
            var page = Open("/MemberIntegral/BatchHandleUploadMessage.gspx", new { TypeIDList = new[] { 5, 6, 6 }, HandlerType = "Upload", EShopID = 3, dataSource = new[] { new { VipCardNo = "V1", Message = "手机号不能为空" } } });
            Assert.Equal(new[] { 5, 6 }, page["TypeIDList"].Values<int>());
            Assert.Equal(2, (int)page["Total"]);
            Assert.Equal(50, (int)page["BatchHandlerMax"]);
            Assert.Equal(JToken.Parse("[{\"MemberShipID\":0,\"VipCardNo\":\"V1\",\"Message\":\"手机号不能为空\"}]"), page["dataSource"]);
            Assert.Equal(4, (int)Open("/MemberIntegral/BatchHandleMessage.gspx", new { dataSource = new[] { new { MemberShipID = 4 } } })["dataSource"].Single()["MemberShipID"]);
            // Opened without params, the points message page starts with no rows, a Total of 0 and
            // an empty handler type.
            page = Ok(Get("/MemberIntegral/BatchHandleIntegralUploadMessage.gspx"));
            Assert.Equal(0, (int)page["Total"]);
            Assert.Equal("", (string)page["HandlerType"]);
            Assert.Empty(page["dataSource"]);
        }

        // ---- orders ----

        [Fact]
        public void AliOrderManageNeedsOrderIds()
        {
            Fails(NoDb, Get("/Order/AliOrderManage.gspx"));
            // An empty erpIds list is refused with IsSuccess false before the database.
            var result = Ok(Call("/Order/AliOrderManage.gspx", "DoAliPreOrderCreate", new { erpIds = new string[0] }));
            Assert.False((bool)result["IsSuccess"]);
            Assert.Equal("订单ID为空", (string)result["CustomData"]);
            Fails(NoDb, Call("/Order/AliOrderManage.gspx", "DoAliPreOrderCreate", new { erpIds = new[] { "A1" } }));
            Fails(NoDb, Call("/Order/AliOrderManage.gspx", "GetAliOrderInfo", new { vchcode = "A1" }));
            Fails(NoDb, Call("/Order/AliOrderManage.gspx", "GetDetailData", new { vchcode = "A1" }));
        }

        [Fact]
        public void AliOrderPayPageChecksThePreOrderInTheDatabase()
        {
            // The pay page opens from its query alone and starts with an empty DetailUrl.
            var page = Ok(Get("/Order/AliOrderPayGenericPage.gspx?Vchcode=A1&Orderid=9"));
            Assert.Equal(new[] { "", "A1", "9" }, new[] { "DetailUrl", "Vchcode", "Orderid" }.Select(k => (string)page[k]));
            Fails(NoDb, Call("/Order/AliOrderPayGenericPage.gspx", "GetAliOrderInfo", new { vchcode = "A1" }));
        }

        [Fact]
        public void AliPreOrderUploadErrorListTypesTheErrors()
        {
            // The rows are converted to the page's error type, so fields that were not sent, such
            // as PreOrderCode, GoodsErpID and SKUErpID, come back as null.
            var error = Open("/Order/AliPreOrderUploadErrorList.gspx", new { dataSource = new[] { new { OrderId = "O1", Message = "库存不足", FailGoodsList = new[] { new { GoodsName = "茶" } } } } })["dataSource"].Single();
            Assert.Equal(JToken.Parse("{\"OrderId\":\"O1\",\"PreOrderCode\":null,\"Message\":\"库存不足\",\"FailGoodsList\":[{\"GoodsName\":\"茶\",\"GoodsErpID\":null,\"SKUErpID\":null}]}"), error);
        }

        [Fact]
        public void OrderBatchMessageLimitsPostingToTenAtATime()
        {
            // Ids are made distinct as on the member page. BillPost allows at most 10 per batch,
            // against 50 for Delete.
            var page = Open("/Order/BatchHandleMessage.gspx", new { TypeIDList = new[] { 1, 1, 2 }, HandlerType = "BillPost", ServiceTypeName = "过账" });
            Assert.Equal(new[] { 1, 2 }, page["TypeIDList"].Values<int>());
            Assert.Equal(2, (int)page["Total"]);
            Assert.Equal(10, (int)page["BatchHandlerMax"]);
            Assert.Equal(50, (int)Open("/Order/BatchHandleMessage.gspx", new { TypeIDList = new[] { 1 }, HandlerType = "Delete" })["BatchHandlerMax"]);
        }

        [Fact]
        public void CreateBillBatchSizeFollowsTheSettings()
        {
            // Opened by URL instead of with a params object, the page reaches the database.
            Fails(NoDb, Get("/Order/CreateBill.gspx?TotalCount=2"));
            var bills = new[] { new { OrderType = 1, BillIDs = new[] { 990001L, 990002L } } };
            var split = new SysSetGridModel { AutoSplit = 1 };
            split.BillCreateHandleWay.Add(BillCreateHandleWay.ReImport);
            // With AutoSplit 1 and ReImport, the page opens from the given bills: 50 per batch,
            // 200 per gather, no gathering, and the bill ids passed through unchanged.
            WithConfig(split, () =>
            {
                var page = Open("/Order/CreateBill.gspx", new { TotalCount = 2, BillData = bills });
                Assert.Equal(new[] { 2, 50, 200 }, new[] { "TotalCount", "BatchHandlerMax", "BillGatherMax" }.Select(k => (int)page[k]));
                Assert.False((bool)page["IsGather"]);
                Assert.Equal(990002L, (long)page["BillData"][0]["BillIDs"][1]);
            });
            // AutoSplit 1 without ReImport cuts the batch size to 1.
            WithConfig(new SysSetGridModel { AutoSplit = 1 }, () => Assert.Equal(1, (int)Open("/Order/CreateBill.gspx", new { TotalCount = 2 })["BatchHandlerMax"]));
            var gather = new SysSetGridModel();
            gather.BillCreateHandleWay.Add(BillCreateHandleWay.BillReport);
            // With BillReport, the page goes on to the database even when it is opened with
            // params.
            WithConfig(gather, () => Fails(NoDb, PageHost.Call("/Order/CreateBill.gspx", null, null, PageHost.User(), new { TotalCount = 2, BillData = bills })));
        }

        [Fact]
        public void DoCreateBillReachesTheDatabaseOnlyWithBills()
        {
            // With no bills, DoCreateBill succeeds at once with null Data; two entries of the same
            // id still reach the database.
            var result = Ok(Call("/Order/CreateBill.gspx", "DoCreateBill", new { orderType = 1, billIDs = new long[0], isGather = false }));
            Assert.True((bool)result["IsSuccess"]);
            Assert.Equal(JTokenType.Null, result["Data"].Type);
            Fails(NoDb, Call("/Order/CreateBill.gspx", "DoCreateBill", new { orderType = 1, billIDs = new[] { 990003L, 990003L }, isGather = false }));
        }

        [Fact]
        public void DeliveryBillReachesTheDatabaseOnlyWithBills()
        {
            Fails(NoDb, Get("/Order/DeliveryBill.gspx"));
            // DeliveryBill, by contrast, answers an empty list as a failure, with a null
            // CustomData.
            var result = Ok(Call("/Order/DeliveryBill.gspx", "DoDeliveryBill", new { billIDs = new long[0] }));
            Assert.False((bool)result["IsSuccess"]);
            Assert.Equal(JTokenType.Null, result["CustomData"].Type);
            Fails(NoDb, Call("/Order/DeliveryBill.gspx", "DoDeliveryBill", new { billIDs = new[] { 1L } }));
        }

        [Fact]
        public void EShopOrderDownloadAsksTheBoundCompany()
        {
            // The download window defaults to the whole of today, from midnight to one second
            // before the next midnight; both download methods need the company binding.
            var page = Ok(Get("/Order/EShopOrderDownload.gspx"));
            Assert.Equal(DateTime.Today, (DateTime)page["StartTime"]);
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), (DateTime)page["EndTime"]);
            Fails(Unbound, Call("/Order/EShopOrderDownload.gspx", "DownloadBillNO", new { param = new { BillCode = "", EShopBillCode = "E1", StartTime = "2024-01-01", EndTime = "2024-01-02", OrderType = 1 } }));
            Fails(Unbound, Call("/Order/EShopOrderDownload.gspx", "DownloadOrderByBillNO", new { param = new[] { "B1" }, page = 1, pageSize = 100, orderType = 1 }));
        }

        [Fact]
        public void EShopOrderManageDeletesAndPostsThroughTheDatabase()
        {
            const string page = "/Order/EShopOrderManage.gspx";
            Fails(NoDb, Get(page + "?width=1020&height=800"));
            // Deleting no bills returns null without touching the database.
            Assert.Equal("null", Ok(Call(page, "DoDeleteBill", new { billIDs = new long[0] })).ToString(Formatting.None));
            Fails(NoDb, Call(page, "DoDeleteBill", new { billIDs = new[] { 1L } }));
            Fails(NoDb, Call(page, "GetDetailData", new { billID = 1 }));
            Fails(NoDb, Call(page, "CreateStockBill", new { billID = 1, orderType = 1 }));
            // GetDraftIDs reaches the database when no settings are cached, returns null with
            // default settings, and reaches the database again when GenerateManual is set.
            Fails(NoDb, Call(page, "GetDraftIDs", new { }));
            WithConfig(new SysSetGridModel(), () => Assert.Equal(JTokenType.Null, Ok(Call(page, "GetDraftIDs", new { })).Type));
            var manual = new SysSetGridModel();
            manual.BillCreateHandleWay.Add(BillCreateHandleWay.GenerateManual);
            WithConfig(manual, () => Fails(NoDb, Call(page, "GetDraftIDs", new { })));
        }

        [Fact]
        public void OrderReconciliationReachesTheDatabase()
        {
            Fails(NoDb, Get("/Order/OrderReconciliation.gspx"));
            Fails(NoDb, Call("/Order/OrderReconciliation.gspx", "GetDetailData", new { billID = 1 }));
        }

        // ---- base-data selectors ----

        [Fact]
        public void BaseSelectorsOpenWithTheirSearchAndAGridSource()
        {
            // Each selector returns SearchStr and opens with a non-reporting grid source without
            // the database; an extra value such as IsWMSWhs does not stop it.
            foreach (var name in new[] { "TCAccount", "TCBType", "TCBarType", "TCBranch", "TCCardAlias", "TCEmployee", "TCGoods", "TCMType", "TCMen", "TCPriceType", "TCReceiver", "TCSType", "TCSender", "TCShop", "TCWhs" })
            {
                var page = Ok(Get("/TCBase/" + name + ".gspx?SearchStr=ab&IsWMSWhs=true"));
                Assert.Equal("ab", (string)page["SearchStr"]);
                Assert.False((bool)page["GridData"]["IsReporting"]);
            }
            // TCOperator returns the search text as TCSearchStr instead of SearchStr.
            Assert.Equal("ab", (string)Ok(Get("/TCBase/TCOperator.gspx?SearchStr=ab"))["TCSearchStr"]);
            // A given Title gets the selection suffix appended; TCGoods picks its title according
            // to whether SearchPW is set.
            Assert.Equal("客户选择", (string)Ok(Get("/TCBase/TCEmployee.gspx?Title=客户"))["Title"]);
            Assert.Equal("商品查询", (string)Ok(Get("/TCBase/TCGoods.gspx?SearchPW=true"))["Title"]);
            Assert.Equal("运费查询", (string)Ok(Get("/TCBase/TCGoods.gspx"))["Title"]);
            Assert.Equal(7, (int)Ok(Get("/TCBase/TCCardAlias.gspx?EShopID=7"))["EShopID"]);
        }

        [Fact]
        public void BaseTreesAndExactChecksReachTheDatabase()
        {
            Fails(NoDb, Get("/TCBase/TCArea.gspx?MulSelect=true"));
            Fails(NoDb, Call("/TCBase/TCArea.gspx", "GetAreaName", new { areaID = 1 }));
            Fails(NoDb, Call("/TCBase/CustomUtils.gspx", "ExactGoods", new { model = new { SearchStr = "ab" } }));
            Fails(NoDb, Call("/TCBase/CustomUtils.gspx", "ExactLogist", new { model = new { SearchStr = "ab" } }));
        }

        [Fact]
        public void GoodsCategoryReplacementNeedsBothGoods()
        {
            Fails(NoDb, Get("/TCBase/TCGoodsCategory.gspx"));
            // An empty ptypeId and a missing parId are refused with the same message before the
            // database.
            Fails("保存失败，原因：参数不合法！", Call("/TCBase/TCGoodsCategory.gspx", "ReplaceToGoods", new { ptypeId = "", parId = "1" }));
            Fails("保存失败，原因：参数不合法！", Call("/TCBase/TCGoodsCategory.gspx", "ReplaceToGoods", new { ptypeId = "1" }));
            Fails(NoDb, Call("/TCBase/TCGoodsCategory.gspx", "ReplaceToGoods", new { ptypeId = "1", parId = "2" }));
        }

        // ---- upload: the page host posts JSON only, so a file goes up as multipart/form-data here ----

        private static byte[] Sheet(params string[][] rows)
        {
            // Each array becomes a row and each string a text cell, starting at row 0; the
            // workbook is written to memory and its bytes returned as an xlsx file.
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet();
            for (int i = 0; i < rows.Length; i++)
            {
                var row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                {
                    row.CreateCell(j).SetCellValue(rows[i][j]);
                }
            }
            using (var stream = new MemoryStream())
            {
                book.Write(stream);
                return stream.ToArray();
            }
        }

        /// <summary>InfoImportManage.SaveData with the file as the browser uploads it.</summary>
        private static PageHost.Answer Upload(string importType, string fileName, byte[] content)
        {
            const string url = "/ExpressPrint/InfoImportManage.gspx";
            var body = new MemoryStream();
            // UTF8Encoding(false) writes no byte-order mark, so the body starts directly with the
            // boundary.
            var writer = new StreamWriter(body, new UTF8Encoding(false));
            // The body has three parts, method, args and the file, each opened by the boundary of
            // UploadRequest. The doubled braces become literal JSON braces in the output of the
            // format string.
            writer.Write("--{0}\r\nContent-Disposition: form-data; name=\"method\"\r\n\r\nSaveData\r\n", UploadRequest.Boundary);
            writer.Write("--{0}\r\nContent-Disposition: form-data; name=\"args\"\r\n\r\n{{\"fileInfo\":{{\"ImportType\":\"{1}\"}}}}\r\n", UploadRequest.Boundary, importType);
            writer.Write("--{0}\r\nContent-Disposition: form-data; name=\"File1\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", UploadRequest.Boundary, fileName);
            // StreamWriter buffers, so it is flushed before the raw file bytes are written into
            // the stream and again after the closing boundary; otherwise text and bytes would land
            // out of order.
            writer.Flush();
            body.Write(content, 0, content.Length);
            writer.Write("\r\n--{0}--\r\n", UploadRequest.Boundary);
            writer.Flush();
            var request = new UploadRequest(url, body.ToArray());
            var context = new HttpContext(request);
            // The session is attached and the context made current before SetLoginUser, so that
            // the login user is set while this request's context is the current one.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            SessionManager.SetLoginUser(PageHost.User());
            // The page's handler is taken from the factory and run directly. The answer is read
            // back from the writer that the request wrote its output to.
            new PageHandlerFactory().GetHandler(context, "POST", url, null).ProcessRequest(context);
            context.Response.Flush();
            return new PageHost.Answer { Status = context.Response.StatusCode, Body = request.Output.ToString() };
        }

        /// <summary>
        /// A worker request whose whole body is preloaded and whose content-type and content-length
        /// headers describe that multipart body, so the runtime reads the form and the file from
        /// memory.
        /// </summary>
        private class UploadRequest : SimpleWorkerRequest
        {
            public const string Boundary = "----WebOrderTests";
            public readonly StringWriter Output;
            private readonly string path;
            private readonly byte[] body;

            public UploadRequest(string path, byte[] body) : this(path, body, new StringWriter())
            {
            }

            /// <summary>
            /// The base class is given the path without its leading slash; the overrides below
            /// report the path with the slash for the URI, file path and raw URL.
            /// </summary>
            private UploadRequest(string path, byte[] body, StringWriter output) : base(path.TrimStart('/'), string.Empty, output)
            {
                this.path = path;
                this.body = body;
                Output = output;
            }

            public override string GetHttpVerbName() { return "POST"; }
            public override string GetUriPath() { return path; }
            public override string GetFilePath() { return path; }
            public override string GetPathInfo() { return string.Empty; }
            public override string GetRawUrl() { return path; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                // Only the content type and content length are supplied here; every other known
                // header falls back to the base class.
                if (index == HeaderContentType) return "multipart/form-data; boundary=" + Boundary;
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }
    }
}
