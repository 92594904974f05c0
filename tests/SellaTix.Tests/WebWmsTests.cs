/*
 * Exercises the WMS pages through PageHost as the logged-in admin, and checks how far each page
 * load or web method gets before it stops. No database is configured and no company is bound, so
 * the failure shows which path the code took. The no-database error means it read the database
 * first, the unbound-company error means it reached a step needing the company, and a page message
 * means it stopped at validation. The constructor clears the statically cached company before
 * every test. Run and Open turn JSON text into a page load or a WebMethod call.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using SellaTix.BLL;
using Xunit;

namespace SellaTix.Tests
{
    /// <summary>
    /// The WMS pages (007_SellaTix/src/WMS) through the page host, as the browser drives them.
    /// </summary>
    public class WebWmsTests
    {
        /// <summary>
        /// Error text for a database the sync centre needs but that is not configured; seeing it
        /// means the database was read before anything else failed.
        /// </summary>
        private const string NoDb = "未配置业务同步中心需要访问的数据库";
        /// <summary>
        /// Error text for a sync centre with no company bound yet; seeing it means the call passed
        /// its earlier checks and reached the company-dependent step.
        /// </summary>
        private const string NoCompany = "业务同步中心还没有绑定全渠道公司";

        /// <summary>
        /// xUnit builds a new instance for each test case, including each InlineData row, so this
        /// reset runs before every one of them.
        /// </summary>
        public WebWmsTests()
        {
            // The company is cached statically; unset, it is taken from the logged-in user, who has no app key here.
            LoginHelper.SetCompanyInfo(null);
        }

        /// <summary>A page load (method null) or a [WebMethod] call with JSON args, as the logged-in admin.</summary>
        private static PageHost.Answer Run(string url, string method = null, string args = "{}", string pageParams = null)
        {
            // A null method means a plain GET, and on this path pageParams is ignored, so page
            // loads that need opener params go through Open instead.
            if (method == null)
            {
                return PageHost.Get(url, PageHost.User());
            }
            // pageParams is parsed only when given; JObject.Parse accepts the single-quoted,
            // unquoted-key form the test data is written in.
            return PageHost.Call(url, method, JObject.Parse(args), PageHost.User(), pageParams == null ? null : JObject.Parse(pageParams));
        }

        /// <summary>A page load with its params as the opener passes them.</summary>
        private static JToken Open(string url, string pageParams)
        {
            // A null method with page params is a load that receives the opener's params; anything
            // but 200 fails the test, and the page's state comes back as JSON.
            var answer = PageHost.Call(url, null, null, PageHost.User(), JObject.Parse(pageParams));
            Assert.Equal(200, answer.Status);
            return answer.Json;
        }

        /// <summary>
        /// Each row reads the database as its first step, so each must fail with 500 and the
        /// no-database error before any company or cloud check; null-method rows are page loads,
        /// some with the query string the page expects.
        /// </summary>
        [Theory]
        [InlineData("/WMS/Account/WmsAccountSync.gspx", null, "{}")]
        [InlineData("/WMS/BType/BTypeSync.gspx", null, "{}")]
        [InlineData("/WMS/BTypeUpload/BTypeSetArea.gspx?Type=1&ButtonType=OrgInfo", null, "{}")]
        [InlineData("/WMS/Goods/GoodsSync.gspx", null, "{}")]
        [InlineData("/WMS/OrderInStock/OrderInStockManage.gspx", null, "{}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", null, "{}")]
        [InlineData("/WMS/Whs/WhsSync.gspx", null, "{}")]
        [InlineData("/WMS/Whs/WmsWhsGonfigList.gspx", null, "{}")]
        [InlineData("/WMS/BTypeUpload/BTypeSetArea.gspx", "SaveAreaInfo", "{areaInfo:{BTypeID:'1'},type:'Custom'}")]
        [InlineData("/WMS/BTypeUpload/BTypeSetArea.gspx", "AnalysisCustomInfo", "{btypeIDList:['1'],type:'Org'}")]
        [InlineData("/WMS/Whs/WhsSetArea.gspx", "SaveAreaInfo", "{areaInfo:{}}")]
        [InlineData("/WMS/OrderInStock/OrderInStockManage.gspx", "QueryDetail", "{vchcode:1,vchType:34,draft:0,kTypeID:'1',inOrderCode:'E1'}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", "QueryDetail", "{vchcode:1,vchType:11,draft:0,kTypeID:'1',outOrderCode:'O1'}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", "UpdateDispatch", "{objList:[{OutStockStatus:'是',WMSOrderCode:'W1'}]}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", "SaveBuyInfo", "{buyerInfo:{}}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", "BatchUpdateBuyInfo", "{idList:['1']}")]
        public void JobReachesTheDatabaseFirst(string url, string method, string args)
        {
            var answer = Run(url, method, args);
            Assert.Equal(500, answer.Status);
            Assert.Equal(NoDb, answer.Error);
        }

        /// <summary>
        /// Each row gets past its database-free steps and stops at the first step that needs a
        /// bound company, which the constructor's reset guarantees is absent.
        /// </summary>
        [Theory]
        [InlineData("/WMS/Whs/WmsWhsGonfigAdd.gspx", null, "{}")]
        [InlineData("/WMS/Account/WmsAccountSyncEdit.gspx?Action=update&WMSTypeID=6&WMSVendorID=1&WMSAccountID=5&RelWMSAccountID=0", null, "{}")]
        [InlineData("/WMS/Account/WmsAccountSyncEdit.gspx", "GetRelWMSAccount", "{wmsAccountID:5}")]
        [InlineData("/WMS/Account/WmsAccountSyncEdit.gspx", "Save", "{model:{WMSVendorID:1,ShipperCode:'S1'},Action:'add'}")]
        [InlineData("/WMS/Account/WmsAccountSync.gspx", "Delete", "{model:{WMSAccountID:5}}")]
        [InlineData("/WMS/Account/WmsAccountSync.gspx", "Stop", "{model:{WMSAccountID:5}}")]
        [InlineData("/WMS/Account/WmsAccountSync.gspx", "Auth", "{model:{WMSAccountID:5,WMSTypeID:6}}")]
        [InlineData("/WMS/Account/WmsAccountSync.gspx", "CancelAuth", "{model:{WMSAccountID:5,WMSTypeID:6}}")]
        [InlineData("/WMS/Account/WmsAccountSync.gspx", "CheckAuth", "{model:{WMSAccountID:5,WMSTypeID:6}}")]
        [InlineData("/WMS/Whs/WmsWhsGonfigList.gspx", "GetAuthUri", "{config:{WmsAccountID:5}}")]
        [InlineData("/WMS/OrderInStock/OrderInStockManage.gspx", "UpdateStaus", "{objList:[{WMSTypeID:1,WMSOrderCode:'W1',Number:'N1'}]}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", "UpdateStaus", "{objList:[{WMSTypeID:1,WMSOrderCode:'W1',Number:'N1'}]}")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", "CallBack", "{objList:[{DraftStr:'是',Number:'N1',vchType:11,vchcode:'1'}]}")]
        public void CloudJobNeedsABoundCompany(string url, string method, string args)
        {
            var answer = Run(url, method, args);
            Assert.Equal(500, answer.Status);
            Assert.Equal(NoCompany, answer.Error);
        }

        /// <summary>
        /// The owner check comes first. With WMSAccountID 0 each sync call fails with its own
        /// "choose the owner name" message. With 7 the call passes that check and then fails for
        /// the unbound company.
        /// </summary>
        [Theory]
        [InlineData("/WMS/BType/BTypeSync.gspx", "DoBTypeSync", "WMS往来单位上传失败，原因：请选择货主名称！")]
        [InlineData("/WMS/Goods/GoodsSync.gspx", "DoGoodsSync", "WMS商品上传失败，原因：请选择货主名称！")]
        [InlineData("/WMS/Whs/BatchHandleMessage.gspx", "DoWhsSync", "WMS仓库上传失败，原因：请选择货主名称！")]
        public void SyncNeedsAnOwnerThenAsksTheCloud(string url, string method, string message)
        {
            Assert.Equal(message, Run(url, method, "{param:['1'],accountInfo:{WMSAccountID:0},barTypeId:1}").Error);
            Assert.Equal(NoCompany, Run(url, method, "{param:['1'],accountInfo:{WMSAccountID:7},barTypeId:1}").Error);
        }

        [Fact]
        public void AccountErrorsDialogTypesItsRows()
        {
            // The dialog turns each dataSource row into a typed record, so fields missing from the
            // input come back as defaults (WMSTypeID 0, ShipperName null), in the record's
            // property order.
            var json = Open("/WMS/Account/BatchHandlerMessage.gspx", "{dataSource:[{WMSAccountID:3,ShipperCode:'S1',Message:'重复'}]}");
            Assert.Equal("{\"WMSAccountID\":3,\"WMSTypeID\":0,\"ShipperName\":null,\"ShipperCode\":\"S1\",\"Message\":\"重复\"}", json["dataSource"][0].ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public void RefundOnlyForJdChanghaiBuildsTheRefundLink()
        {
            // GetRefund refuses WMSTypeID 3 with its message. With type 6 it returns IsSuccess
            // true and a refund URL whose key value is at least 40 letters, digits or percent
            // signs.
            Assert.Equal("只有京东沧海才能退订购费", Run("/WMS/Account/WmsAccountSync.gspx", "GetRefund", "{data:{WMSTypeID:3,ShipperCode:'shop1'}}").Error);
            var json = Run("/WMS/Account/WmsAccountSync.gspx", "GetRefund", "{data:{WMSTypeID:6,ShipperCode:'shop1'}}").Json;
            Assert.True((bool)json["IsSuccess"]);
            Assert.Matches(@"^https://commgt\.example/Refund/RefundRequest\.gspx\?key=[A-Za-z0-9%]{40,}$", (string)json["Data"]);
        }

        [Fact]
        public void AccountEditFillsNewAndUpdateForms()
        {
            // Without query params the form is a new account: the first vendor is listed, and the
            // IDs stay 0.
            var add = Run("/WMS/Account/WmsAccountSyncEdit.gspx").Json;
            Assert.Equal("{\"WMSVendorID\":1,\"WMSVendorName\":\"易坤仓储\",\"WMSTypeID\":\"1\"}", add["WMSVendorList"][0].ToString(Newtonsoft.Json.Formatting.None));
            // The shipper name is an empty string and the related-account list is hidden and
            // empty.
            Assert.Equal(new object[] { false, 0, 0, "", false, 0 }, new object[] { (bool)add["IsEdit"], (int)add["WMSVendorID"], (int)add["WMSTypeID"], (string)add["ShipperName"], (bool)add["RelWMSAccountIDVisible"], add["RelWMSAccountIDList"].Count() });
            // With Action=update the query values are copied into the form, with IDs parsed to
            // ints and IsEdit true; with these values RelWMSAccountIDVisible stays false.
            var edit = Run("/WMS/Account/WmsAccountSyncEdit.gspx?Action=update&WMSVendorID=2&WMSTypeID=1&ShipperName=A&ShipperCode=B&RelWMSAccountID=4&Supplier=S&UserID=U").Json;
            Assert.Equal(new object[] { true, 2, 1, "A", "B", 4, "S", "U", false }, new object[] { (bool)edit["IsEdit"], (int)edit["WMSVendorID"], (int)edit["WMSTypeID"], (string)edit["ShipperName"], (string)edit["ShipperCode"], (int)edit["RelWMSAccountID"], (string)edit["Supplier"], (string)edit["UserID"], (bool)edit["RelWMSAccountIDVisible"] });
        }

        [Theory]
        [InlineData("/WMS/BType/BatchHandleMessage.gspx")]
        [InlineData("/WMS/Whs/BatchHandleMessage.gspx")]
        public void BatchDialogCountsDistinctIds(string url)
        {
            // TypeIDList ['a','b','a'] gives Total 2 and the list [a, b], so duplicates are
            // dropped in first-seen order. HandlerType, AccountInfo and dataSource are copied
            // through. BatchHandlerMax is 50 on both dialogs.
            var json = Open(url, "{TypeIDList:['a','b','a'],AccountInfo:{WMSAccountID:1},HandlerType:'Upload',ServiceTypeName:'同步',dataSource:[{WhsCode:'a',Message:'m'}]}");
            Assert.Equal(2, (int)json["Total"]);
            Assert.Equal(new[] { "a", "b" }, json["TypeIDList"].ToObject<string[]>());
            Assert.Equal(new object[] { "a", "m", 50, "Upload", 1 }, new object[] { (string)json["dataSource"][0]["WhsCode"], (string)json["dataSource"][0]["Message"], (int)json["BatchHandlerMax"], (string)json["HandlerType"], (int)json["AccountInfo"]["WMSAccountID"] });
        }

        [Fact]
        public void GoodsBatchDialogDefaultsTheBarcodeType()
        {
            // Two copies of g1 count once. With no BarTypeID the dialog uses 1, while an explicit
            // 2 is kept, as the next line checks.
            var json = Open("/WMS/Goods/BatchHandleMessage.gspx", "{TypeIDList:['g1','g1'],HandlerType:'Upload',dataSource:[{GoodsCode:'g1',Message:'m'}]}");
            Assert.Equal(new object[] { 1, 1, "g1", 50 }, new object[] { (int)json["Total"], (int)json["BarTypeID"], (string)json["dataSource"][0]["GoodsCode"], (int)json["BatchHandlerMax"] });
            Assert.Equal(2, (int)Open("/WMS/Goods/BatchHandleMessage.gspx", "{TypeIDList:['g1'],BarTypeID:2}")["BarTypeID"]);
        }

        [Fact]
        public void InterfaceLogPageLoadsEmpty()
        {
            // With no params the log page answers 200, and its body is an empty JSON object.
            var answer = Run("/WMS/Log/WMSInterfaceLogManage.gspx");
            Assert.Equal(200, answer.Status);
            Assert.Equal("{}", answer.Body);
        }

        [Fact]
        public void InStockBatchDialogsCopyTheirParams()
        {
            // The upload dialog copies TotalBill and BillNoList, and passes type on as
            // operationtype. The popup and modify fields start as empty strings, and the button
            // stays hidden.
            var json = Open("/WMS/OrderInStock/BatchHandlerMessage.gspx", "{TotalBill:3,BillNoList:'a,b',HandlerType:'Upload',ServiceTypeName:'入库',Ely:'e',type:'t'}");
            Assert.Equal(new object[] { 3, "a,b", "t", "", "", "", "", 50, false }, new object[] { (int)json["TotalBill"], (string)json["BillNoList"], (string)json["operationtype"], (string)json["popupresult"], (string)json["ModifyParam"], (string)json["cModifyParam"], (string)json["data"], (int)json["BatchHandlerMax"], (bool)json["IsShowButton"] });
            // HandlerType CallBack gives this dialog its withdraw title; Ely is copied through and
            // the button stays hidden.
            var other = Open("/WMS/OrderInStock/BatchOtherHandlerMessage.gspx", "{TotalBill:1,BillNoList:'a',HandlerType:'CallBack',ServiceTypeName:'入库',Ely:'e'}");
            Assert.Equal(new object[] { "撤回", 1, "e", false }, new object[] { (string)other["Title"], (int)other["TotalBill"], (string)other["Ely"], (bool)other["IsShowButton"] });
        }

        [Fact]
        public void WhsAreaPageSizesItsGrid()
        {
            // With SearchStr and Type given, the page answers fixed sizes: width 1019, grid height
            // 930, default height 700 and 15 rows per pager page.
            var json = Run("/WMS/Whs/WhsSetArea.gspx?SearchStr=k&Type=2").Json;
            Assert.Equal(new[] { 1019, 930, 700, 15 }, new[] { (int)json["DefaultWidth"], (int)json["GridHeight"], (int)json["DefaultHeight"], (int)json["PagerPageSize"] });
        }

        [Fact]
        public void InStockUploadRoutesBeforeTheSettings()
        {
            // Purchase (17) and prescription orders go to the store upload, whose database failure fails the result;
            // any other order first reads the AftWMSFree setting.
            var store = Run("/WMS/OrderInStock/OrderInStockManage.gspx", "Upload", "{objList:[{vchType:17,WMSTypeID:1,WMSOutOrderID:''},{vchType:45,WMSTypeID:11,WMSOutOrderID:''}]}").Json;
            // The two rows differ from the next call only in WMS type. vchType 45 at WMS type 11
            // takes the store path with 17, so the database failure comes back as IsSuccess false
            // with a Data array. vchType 45 at WMS type 1 reads the setting and surfaces the
            // no-database error.
            Assert.Equal(new object[] { false, JTokenType.Array }, new object[] { (bool)store["IsSuccess"], store["Data"].Type });
            Assert.Equal(NoDb, Run("/WMS/OrderInStock/OrderInStockManage.gspx", "Upload", "{objList:[{vchType:45,WMSTypeID:1,WMSOutOrderID:''}]}").Error);
        }

        [Fact]
        public void OutStockUploadRoutesBeforeTheSettings()
        {
            // Sales (17) and purchase returns (6 at WMS type 3) go straight to their uploads, whose failures
            // make the result fail; a sale of type 11 first reads the WMSBillSyncType setting.
            var sent = Run("/WMS/OrderOutStock/OrderOutStockManage.gspx", "Upload", "{objList:[{vchType:17,WMSTypeID:1},{vchType:6,WMSTypeID:3}],logistInfo:{}}").Json;
            // Both upload failures are folded into IsSuccess false with a Data array; only the
            // type-11 sale reaches the setting read, and so it surfaces the no-database error
            // instead.
            Assert.Equal(new object[] { false, JTokenType.Array }, new object[] { (bool)sent["IsSuccess"], sent["Data"].Type });
            Assert.Equal(NoDb, Run("/WMS/OrderOutStock/OrderOutStockManage.gspx", "Upload", "{objList:[{vchType:11,WMSTypeID:1}]}").Error);
        }

        [Fact]
        public void InStockCallBackTakesPrescriptionsToTheirOwnPath()
        {
            // A prescription order is withdrawn through CallBack4RTWms, which reads its details first;
            // other orders go to the cloud's cancel call.
            const string row = "{DraftStr:'否',Number:'N1',vchcode:'1',vchType:45,draft:0,KTypeID:'1',WMSSyncOrderCode:'S1',WMSOutOrderID:'',WMSOrderCode:'W1',WMSOrderID:'1',ECreateTime:'',WmsWhsCode:'K',ShipperCode:'C',UserID:'U',WhsID:1,BTypeCode:'B',BTypeName:'B',Remark:'',WMSTypeID:";
            // The row text ends at "WMSTypeID:", so each call appends its type and closes the
            // object. Type 11 reads details from the database and fails there, while type 1 goes
            // to the cloud cancel and fails for the unbound company.
            Assert.Equal(NoDb, Run("/WMS/OrderInStock/OrderInStockManage.gspx", "CallBack", "{objList:[" + row + "11}]}").Error);
            Assert.Equal(NoCompany, Run("/WMS/OrderInStock/OrderInStockManage.gspx", "CallBack", "{objList:[" + row + "1}]}").Error);
        }

        [Theory]
        [InlineData("/WMS/OrderInStock/OrderInStockManage.gspx")]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx")]
        public void ForceCallBackAnswersTheDatabaseFailure(string url)
        {
            // ForceCallBack does not answer 500 on either page; it reports IsSuccess false and
            // puts the no-database text in CustomData.
            var json = Run(url, "ForceCallBack", "{vchCode:'1',vchType:34}").Json;
            Assert.False((bool)json["IsSuccess"]);
            Assert.Equal(NoDb, (string)json["CustomData"]);
        }

        [Theory]
        [InlineData("/WMS/OrderInStock/OrderInStockManage.gspx", 9)]
        [InlineData("/WMS/OrderOutStock/OrderOutStockManage.gspx", 4)]
        public void StatusUpdateRefusesRuiteOrders(string url, int wmsTypeId)
        {
            // Each page refuses its own WMS type (9 for in-stock, 4 for out-stock) row by row. It
            // answers IsSuccess false, with a Data entry whose ErrCode is the order Number and
            // whose Message says status updates are not supported.
            var json = Run(url, "UpdateStaus", "{objList:[{WMSTypeID:" + wmsTypeId + ",Number:'N1',WMSOrderCode:'W1'}]}").Json;
            Assert.False((bool)json["IsSuccess"]);
            Assert.Equal("N1 锐特WMS不支持状态更新", json["Data"][0]["ErrCode"] + " " + json["Data"][0]["Message"]);
        }
    }
}
