/*
 * Serves a member download page. Initialize supplies the shop list and a default one-day date
 * range. DownloadMember and GetMemberCount share one pipeline: each builds a CustomerDownloadParam
 * from the posted hash and rejects bad paging or date input in ThrowIfDownloadParamInvalid. Each
 * then requires a stored shop configuration and posts the parameters as JSON to the API named by
 * the parameter object. DownloadMember saves any returned members and reports the remote total,
 * fetched and saved counts, while GetMemberCount requests one row just to read the total.
 * Validation and network errors become Failed results; anything else is logged and returned as
 * Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Utils;
using System.Net;
using Carpa.Web.Ajax;
using SellaTix.BLL;
using SellaTix.Model;
using SellaTix.Model.Model;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.Response.Customer;
using SellaTix.Model.MemberIntegral;
using SellaTix.BLL.MemberIntegral;


namespace SellaTix.MemberIntegral
{
    /// <summary>
    /// 会员下载
    /// </summary>
    public class MemberDown : PageBaseWithResult<HashObject>
    {
        /// <summary>
        /// Used by the catch-all handlers of both web methods to record unexpected exceptions.
        /// </summary>
        private readonly LogGroup logGroup;

        public MemberDown()
        {
            this.logGroup = new LogGroup();
        }

        /// <summary>
        /// 页面初始加载
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            //网店集合 
            var eShopDataTable = new MemberShipCfgBLL().GetEShopList();

            //查询条件 
            IHashObject dataSource = new HashObject();
            // The default range runs from yesterday midnight to today midnight; for example at
            // 15:00 on day D, StartTime is D-1 00:00 and EndTime is D 00:00.
            dataSource["EndTime"] = DateTime.Now.Date;
            dataSource["StartTime"] = DateTime.Now.AddDays(-1).Date; //开始时间推迟1天时间
            // With no shops, EShopID is left out of the defaults; otherwise the first row's shop
            // is preselected.
            if (eShopDataTable.Rows.Count > 0)
            {
                dataSource["EShopID"] = eShopDataTable.Rows[0]["EShopID"];
            }

            //赋值给前台查询条件
            Context["DataSource"] = dataSource;
            Context["EShopItems"] = eShopDataTable;
        }

        /// <summary>
        /// Evaluated on every access rather than cached in a field, and handed to HttpHelper.DoPost
        /// with each request.
        /// </summary>
        private CompanyInfo CallaRaCompany
        {
            get
            {
                return LoginHelper.GetCompanyInfo(true);
            }
        }

        /// <summary>
        /// The checks run in order and the first failure throws, so only one message comes back at
        /// a time. It rejects a zero or negative shop, page number or page size, blank or
        /// unparsable times, equal times, and an end before the start.
        /// </summary>
        private void ThrowIfDownloadParamInvalid(CustomerDownloadParam param)
        {
            if (param.EShopID <= 0)
                throw new WebMethodParamInvalidException("请选择网店");

            if (param.PageNo <= 0)
                throw new WebMethodParamInvalidException("页码不能为空");

            if (param.PageSize <= 0)
                throw new WebMethodParamInvalidException("每页条数不能为空");

            DateTime start;
            if (string.IsNullOrWhiteSpace(param.CreatedAtStart) || !DateTime.TryParse(param.CreatedAtStart, out start))
                throw new WebMethodParamInvalidException("请选择开始时间");

            DateTime end;
            if (string.IsNullOrWhiteSpace(param.CreatedAtEnd) || !DateTime.TryParse(param.CreatedAtEnd, out end))
                throw new WebMethodParamInvalidException("请选择结束时间");

            // Both the text and the parsed values are compared, because a time written with and
            // without leading zeros differs as text but parses to the same value.
            if (param.CreatedAtStart == param.CreatedAtEnd || start == end)
                throw new WebMethodParamInvalidException("开始时间不能等于结束时间");

            if (end < start)
                throw new WebMethodParamInvalidException("结束时间不能早于开始时间");
        }

        /// <summary>
        /// Throws a plain Exception, so the callers' catch-all logs it and returns an Error result
        /// rather than a Failed one.
        /// </summary>
        private void ThrowIfEShopIsNotConfigured(int eShopId)
        {
            var cfgBll = new MemberShipCfgBLL();
            MemberShipCfgModel config = cfgBll.GetConfig(eShopId);
            if (config == null)
                throw new Exception("网店未配置，请先配置后再进行下载");
        }

        private CustomerListResponse GetMembers(CustomerDownloadParam downloadParam)
        {
            // Serializes the parameter object as the request body, posts it to the endpoint named
            // by ApiName with the company info, and deserializes the reply into
            // CustomerListResponse.
            return HttpHelper.DoPost(StringHelper.SerializeJson(downloadParam), downloadParam.ApiName, CallaRaCompany).DeserializeJson<CustomerListResponse>();
        }

        /// <summary>
        /// 根据查询条件下载会员
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultData DownloadMember(HashObject param)
        {
            try
            {
                // The shop type is fixed to EShopType.Youzan; a missing PageNo or PageSize
                // defaults to 0 and is then rejected by validation.
                var downloadParam = new CustomerDownloadParam
                {
                    EShopID = param.GetValue("EShopID", 0),
                    EShopType = EShopType.Youzan,
                    PageNo = param.GetValue("PageNo", 0),
                    PageSize = param.GetValue("PageSize", 0),
                    CreatedAtStart = param.GetValue<string>("StartTime"),
                    CreatedAtEnd = param.GetValue<string>("EndTime"),
                    IsMember = param.GetValue<int>("IsMember"),
                };
                // Validation runs before the configuration lookup, so malformed input is answered
                // without that lookup.
                ThrowIfDownloadParamInvalid(downloadParam);
                ThrowIfEShopIsNotConfigured(downloadParam.EShopID);

                CustomerListResponse apiResponse = GetMembers(downloadParam);

                // A nonzero Code counts as failure only when a message comes with it. A null
                // response also fails, and the ?. operator passes a null message to the format.
                if (apiResponse == null || (apiResponse.Code != 0 && !string.IsNullOrWhiteSpace(apiResponse.Message)))
                    return Failed(0, "下载失败，{0}", apiResponse?.Message);

                List<EShopCustomerModel> returnList = apiResponse.ReturnList ?? new List<EShopCustomerModel>();


                // Starts as the fetched count, so an empty page reports 0 saved without calling
                // SaveDownloadedMembers.
                var savedResultOfMember = returnList.Count;
                if (returnList.Count > 0)
                {
                    savedResultOfMember = new MemberDownLoadBLL().SaveDownloadedMembers(downloadParam.EShopID, returnList);
                }

                // RemotCount is apiResponse.Total, the same figure GetMemberCount returns, while
                // DownedDataCount counts only the rows on this page.
                var downloadResult = new
                {
                    RemotCount = apiResponse.Total,
                    DownedDataCount = returnList.Count,
                    ResultCode = apiResponse.Code,
                    ResultMessage = apiResponse.Message,
                    SavedDataCount = savedResultOfMember,
                };
                return Success(downloadResult, "下载完成");
            }
            catch (WebMethodParamInvalidException webException)
            {
                // Parameter and network errors become Failed results without logging; every other
                // exception goes to the logged Error path below.
                return Failed(0, webException.Message);
            }
            catch (WebException webException)
            {
                return Failed(0, webException.Message);
            }
            catch (Exception e)
            {
                logGroup.ErrorAsync("【会员下载】未处理的异常。{0}", e.ToString());
                return Error(0, e.Message);
            }
        }

        [WebMethod]
        public ResultData GetMemberCount(HashObject param)
        {
            try
            {
                // PageNo and PageSize are forced to 1, so only a single row is requested and only
                // Total is used from the reply.
                var downloadParam = new CustomerDownloadParam
                {
                    EShopID = param.GetValue("EShopID", 0),
                    EShopType = EShopType.Youzan,
                    PageNo = 1,
                    PageSize = 1,
                    CreatedAtStart = param.GetValue<string>("StartTime"),
                    CreatedAtEnd = param.GetValue<string>("EndTime"),
                    IsMember = param.GetValue<int>("IsMember"),
                };
                ThrowIfDownloadParamInvalid(downloadParam);
                ThrowIfEShopIsNotConfigured(downloadParam.EShopID);

                CustomerListResponse apiResponse = GetMembers(downloadParam);

                if (apiResponse == null || (apiResponse.Code != 0 && !string.IsNullOrWhiteSpace(apiResponse.Message)))
                    return Failed(0, "下载失败，{0}", apiResponse?.Message);

                return Success(apiResponse.Total);
            }
            catch (WebMethodParamInvalidException webException)
            {
                return Failed(0, webException.Message);
            }
            catch (WebException webException)
            {
                return Failed(0, webException.Message);
            }
            catch (Exception e)
            {
                logGroup.ErrorAsync("【查询会员数量】未处理的异常。{0}", e.ToString());
                return Error(0, e.Message);
            }
        }
    }
}
