/*
 * Grid page for uploading member points. After the base setup, Initialize stores a default
 * seven-day time window and the shop list in Context. The web methods forward full sync, member
 * counting and upload requests to BLLs. Points work goes through the page's
 * MemberIntegralUploadBLL field, while the member count comes from a new MemberUploadBLL.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.MemberIntegral;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Model;
using SellaTix.Model.PageParam;
using SellaTix.Model.Response.Customer;
using SellaTix.PageBase;
using System;
using System.Data;
using System.Web;

namespace SellaTix.MemberIntegral
{
    /// <summary>
    /// 会员积分上传
    /// </summary>
    public class MemberIntegralUpload : GridPageParent<SellaTix.Model.MemberIntegral.MemberIntegralUploadModel>
    {
        MemberIntegralUploadBLL bll = new MemberIntegralUploadBLL();
        public override void Initialize()
        {
            base.Initialize();
            // Same window as the download page: midnight seven days back up to 23:59:59 today,
            // using server local time.
            Context["StartTime"] = new DateTime(DateTime.Now.AddDays(-7).Year, DateTime.Now.AddDays(-7).Month, DateTime.Now.AddDays(-7).Day, 0, 0, 0);
            Context["StopTime"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            // The shop table is fetched from MemberShipCfgBLL, the same source used by the member
            // service configuration page.
            DataTable dt = new MemberShipCfgBLL().GetEShopList();
            Context["EShopItems"] = dt;
        }
        public override BusinessType GetBusinessType()
        {
            return BusinessType.MemberIntegralUpload;
        }
        /// <summary>
        /// 全量同步
        /// </summary>
        /// <param name="start"></param>
        /// <param name="eshopId"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData AllPointsSync(int start, int eshopId)
        {
            // start and eshopId are passed unchanged, and the BLL decides what to do with them and
            // what result to return.
            return bll.AllPointsSync(start, eshopId);
        }

        /// <summary>
        /// 根据所选网店获取会员数
        /// </summary>
        /// <param name="eshopId"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData GetMemberCount(int eshopId)
        {
            // The count is wrapped in the Data field of a new ResultData; the result's other
            // fields keep their defaults.
            return new ResultData()
            {
                Data = new MemberUploadBLL().GetMemberCount(eshopId)
            };
        }
        [WebMethod()]
        public ResultData DoUpload(SellaTix.Model.MemberIntegral.MemberIntegralUploadModel model)
        {
            // The upload model is passed unchanged, and the BLL result is returned as it is.
            return bll.DoUpload(model);
        }
    }
}
