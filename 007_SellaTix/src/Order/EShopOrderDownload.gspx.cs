/*
 * Backs the online shop order download page. Initialize sets a default time range covering today
 * from 00:00:00 to 23:59:59. Two web methods forward requests to a new EShopOrderDownloadBLL on
 * each call: one downloads bill numbers, the other downloads orders by bill number with paging.
 */
using System;
using System.Collections.Generic;

using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.Order;
using SellaTix.Model.Model;

namespace SellaTix.Order
{
    [NeedLogin]
    public partial class EShopOrderDownload : Page
    {

        public override void Initialize()
        {
            Context["StartTime"] = Convert.ToDateTime(DateTime.Now.Date.ToString("yyyy-MM-dd") + " 00:00:00");
            Context["EndTime"] = Convert.ToDateTime(DateTime.Now.Date.ToString("yyyy-MM-dd") + " 23:59:59");

            base.Initialize();
        }


        [WebMethod]
        public ResultData DownloadBillNO(HashObject param)
        {
            return new SellaTix.BLL.Order.EShopOrderDownloadBLL().DownloadBillNO(param);
        }

        [WebMethod]
        public ResultData DownloadOrderByBillNO(List<string> param,int page,int pageSize,int orderType)
        {
            return new SellaTix.BLL.Order.EShopOrderDownloadBLL().DownloadOrderByBillNO(param, page, pageSize, orderType,0);
        }
    }
}
