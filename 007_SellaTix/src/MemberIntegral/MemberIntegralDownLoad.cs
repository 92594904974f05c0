/*
 * Grid page for downloading member points. Initialize puts a default seven-day time window and the
 * shop list into Context before the base setup runs. GetQueryParams reads only DoQuery from the
 * page parameters. DoCreateLogs hands points records to the page's BLL field and returns nothing.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.MemberIntegral;
using SellaTix.Model;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.Enumeration;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.PageParam;
using SellaTix.Model.Response.Customer;
using SellaTix.PageBase;
using System;
using System.Collections.Generic;
using System.Data;

namespace SellaTix.MemberIntegral
{
    /// <summary>
    /// 会员积分下载
    /// </summary>
    public class MemberIntegralDownLoad : GridPageParent<SellaTix.Model.MemberIntegral.MemberIntegralDownLoadModel>
    {
        MemberIntegralDownLoadBLL bll = new MemberIntegralDownLoadBLL();
        public override void Initialize()
        {
            // The start is midnight seven days back and the stop is 23:59:59 today, so the window
            // spans eight calendar days including today.
            Context["StartTime"] = new DateTime(DateTime.Now.AddDays(-7).Year, DateTime.Now.AddDays(-7).Month, DateTime.Now.AddDays(-7).Day, 0, 0, 0);
            Context["StopTime"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            #region 会员服务配置 电商列表
            Eshop = new MemberShipCfgBLL().GetEShopList();

            Context["EShopItems"] = Eshop;
            #endregion
            // Here the base setup runs last, after Context and the Eshop field are filled.
            base.Initialize();
        }

        public override BusinessType GetBusinessType()
        {
            return BusinessType.MemberIntegralDownLoad;
        }

        public override MemberIntegralDownLoadModel GetQueryParams()
        {
            MemberIntegralDownLoadModel data = new MemberIntegralDownLoadModel();
            // DoQuery is false when the page parameter is absent.
            data.DoQuery = pageParams.GetValue<bool>("DoQuery", false);
            return data;
        }

        /// <summary>
        /// Set in Initialize to the same table placed in Context under EShopItems.
        /// </summary>
        DataTable Eshop = null;

        /// <summary>
        /// 活动数据供统计接口定时生成积分记录
        /// </summary>
        /// <param name="param"></param>
        [WebMethod()]
        public void DoCreateLogs(List<CustomerAddLogParam> param)
        {
            // The records are passed unchanged, and no result is returned to the caller.
            bll.PointsRecordLog(param);
        }
    }
}
