/*
 * Points download page. Initialize sets default ranges covering the last six days through the end
 * of today, the shop list and the month's day count. The web methods either list membership card
 * types or, after FormValid, ask MemberIntegralDownLoadBLL for a record count or a page of points
 * records for one item kind. FormValid checks the required times, shop selection, stored
 * configuration, the order of the times and a span of at most seven days. It throws a plain
 * Exception on the first failure.
 */
using System;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Utils;
using Carpa.Web.Ajax;
using SellaTix.BLL;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Model;
using SellaTix.BLL.MemberIntegral;
using System.Globalization;
using System.Threading;


namespace SellaTix.MemberIntegral
{
    /// <summary>
    /// 积分下载
    /// </summary>
    public class PointsDown : Page<HashObject>
    {
        /// <summary>
        /// 页面初始加载
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //查询条件 
            HashObject hashObject = new HashObject();
            // Start values are bare short dates (midnight) while end values add 23:59:59, so the
            // range covers whole days; for today D it runs from D-6 00:00 to D 23:59:59, seven
            // calendar days.
            hashObject["EndTime"] = DateTime.Now.ToShortDateString() + " 23:59:59";//结束时间当前时间
            hashObject["StartTime"] = DateTime.Now.AddDays(-6).ToShortDateString(); ; //开始时间推迟6天时间
            hashObject["CreateEndTime"] = DateTime.Now.ToShortDateString() + " 23:59:59";//结束时间当前时间
            hashObject["CreateStartTime"] = DateTime.Now.AddDays(-6).ToShortDateString(); ; //开始时间推迟6天时间
            //赋值给前台查询条件
            Context["DataSource"] = hashObject;
            //网店集合 
            Context["EShopItems"] = new MemberShipCfgBLL().GetEShopList();

            // Uses the UI culture's calendar for the current year and month; in a 31-day month,
            // for example, Days is 31 and MinDate is midnight 31 days back.
            Calendar cal = Thread.CurrentThread.CurrentUICulture.Calendar;
            int days = cal.GetDaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            Context["Days"] = days;

            Context["Today"] = DateTime.Now.ToShortDateString() + " 23:59:59";
            Context["MinDate"] = DateTime.Now.AddDays(0 - days).Date;
        }

        

        /// <summary>
        /// 取得会员卡种
        /// </summary>
        /// <param name="eShopId"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetMemberShipList(int eShopId)
        {
            return new MemberDownLoadBLL().GetMemberShipList(eShopId);
        }

        /// <summary>
        /// 取得会员卡种
        /// </summary>
        /// <param name="eShopId"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetMemberShipList(int eShopId, bool isSave)
        {
            // Overload of the same web method name that also passes the isSave flag to the BLL.
            return new MemberDownLoadBLL().GetMemberShipList(eShopId, isSave);
        }

        /// <summary>
        /// 根据查询条件，反馈查询结果总条数信息
        /// </summary>
        /// <param name="param">查询条件</param>
        /// <param name="item">
        /// 1-积分抵现，
        /// 2-消费积分，
        /// 3-消费增值，
        /// 4-积分兑换,
        /// 5-优惠券兑换,
        /// 6-累计消费金额,
        /// 7-累计获得积分,
        /// 8-累订单数,
        /// 9-累计使用积分,
        /// 10-累订单消费的积分,
        /// 11-累计退款金额
        /// </param>
        /// <returns></returns>
        [WebMethod]
        public ResultData GetPointsCount(MemberIntegralDownloadParam param,Item item)
        {
            string startTime;
            string endTime;
            int eShopId;
            // FormValid throws on bad input and otherwise hands back the shop id and the raw time
            // strings; the BLL receives the times as text, not as the parsed dates.
            FormValid(param, out eShopId, out startTime, out endTime);

            //参数准备完毕
            //执行查询
            MemberIntegralDownLoadBLL bll = new MemberIntegralDownLoadBLL();

            return bll.GetPointsCount(eShopId, item, startTime, endTime);
        }

        /// <summary>
        /// 根据查询条件，反馈查询结果总条数信息
        /// </summary>
        /// <param name="param">查询条件</param>
        /// <param name="item">
        /// 1-积分抵现，
        /// 2-消费积分，
        /// 3-消费增值，
        /// 4-积分兑换,
        /// 5-优惠券兑换,
        /// 6-累计消费金额,
        /// 7-累计获得积分,
        /// 8-累订单数,
        /// 9-累计使用积分,
        /// 10-累订单消费的积分,
        /// 11-累计退款金额
        /// </param>
        /// <returns></returns>
        [WebMethod]
        public ResultData DownloadPoints(MemberIntegralDownloadParam param, Item item)
        {
            string startTime;
            string endTime;
            int eShopId;
            // The page number comes from item, while the page size comes from param.
            int pageNo = item.PageNo;
            int pageSize = param.PageSize;
            FormValid(param, out eShopId, out startTime, out endTime);

            //参数准备完毕
            //执行查询
            MemberIntegralDownLoadBLL bll = new MemberIntegralDownLoadBLL();

            return bll.DownloadPoints(eShopId,item,pageNo,pageSize, startTime, endTime);
        }

        private void FormValid(MemberIntegralDownloadParam param, out int eShopId, out string startTime, out string endTime)
        {
            eShopId = param.EShopID;
            startTime = param.StartTime;
            endTime = param.EndTime;
            int QueryInterval = 7;
            if (string.IsNullOrWhiteSpace(startTime))
                throw new Exception("请选择开始时间");

            if (string.IsNullOrWhiteSpace(endTime))
                throw new Exception("请选择结束时间");

            // DateTime.Parse throws on unparsable text, and this happens before the shop and
            // configuration checks.
            DateTime startTimeDate = DateTime.Parse(param.StartTime);
            DateTime endTimeDate = DateTime.Parse(param.EndTime);

            // Only 0 is rejected here; any other id goes on to the configuration lookup.
            if (eShopId == 0)
                throw new Exception("请选择网店");

            MemberShipCfgModel config = new MemberShipCfgBLL().GetConfig(eShopId);
            if (config == null)
                throw new Exception("网店未配置，请先配置后再进行下载");

            if (endTimeDate < startTimeDate)
                throw new Exception("结束时间不能早于开始时间");

            // A span of exactly seven days passes. A start of D 00:00 with an end of D+7 00:00 is
            // allowed, but an end of D+7 00:00:01 fails because start plus seven days is then
            // earlier.
            if (startTimeDate.AddDays(QueryInterval) < endTimeDate)
                throw new Exception("只能下载时间间隔为" + QueryInterval + "天以内的积分记录");
        }
    }


}
