/*
 * Downloads e-shop orders through a remote API and stores them locally. Bill numbers are fetched
 * for a time range or a given code, and numbers already in the database are removed by checking
 * them against the DAL in batches. The rest are downloaded in chunks, saved, and their returned
 * IDs are passed to background bill creation. AutoDownloadOrder runs this whole chain in order:
 * DownloadBillNO, then DownloadOrderByBillNO for each chunk, then AutoDownCreateBill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Script;
using System.Data;
using SellaTix.Model.Model;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using StructureMap;
using SellaTix.Model.Response.Order;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.BLL.Base;
using System.Threading.Tasks;

namespace SellaTix.BLL.Order
{
    [PluggableAttribute("EShopOrderDownload")]
    [AutoCreateDAL]
    public class EShopOrderDownloadBLL : BLL.Report.SpReportBLLParent<DAL.Order.EShopOrderDownloadDAL, SellaTix.Model.Entity.Order.EShopOrderDownloadModel>
    {
        /// <summary>
        /// The list query is not available through this class, so any caller that reaches it gets
        /// NotSupportedException.
        /// </summary>
        public override void QueryListData(SellaTix.Model.Entity.Order.EShopOrderDownloadModel queryParams, Model.Model.ResultData result)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>
        public SellaTix.Model.Model.ResultData SaveOrderData(OrderGetResponse response, int type)
        {
            SellaTix.Model.Model.ResultData re = new SellaTix.Model.Model.ResultData();
            // An empty or missing order list returns a fresh ResultData without opening a database
            // scope.
            if (response.Orders == null || response.Orders.Count == 0)
            {
                return re;
            }
            // The DAL call runs inside the database scope that CreateDbHelper provides, and its
            // result replaces the empty default.
            CreateDbHelper(db =>
            {
                re = DAL.SaveOrderData(response, type);
            });
            return re;
        }
        /// <summary>
        /// 根据单号判断是否已经存在
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        public SellaTix.Model.Model.ResultData CheckExistOrder(List<string> orders)
        {
            SellaTix.Model.Model.ResultData re = new SellaTix.Model.Model.ResultData();
            DataTable dt = new DataTable();
            // Numbers are checked in batches of 1000, so 2500 numbers take three DAL calls
            // covering 1000, 1000 and 500.
            var onceCount = 1000;
            CreateDbHelper(db =>
            {
                var source = orders.ToList();
                for (int i = 0; i < source.Count; i += onceCount)
                {
                    List<string> list = new List<string>();
                    // The batch is taken from a copy of the caller's list, so the RemoveAll below
                    // does not shift it while the loop runs.
                    list = source.Skip(i).Take(onceCount).ToList();
                    dt = DAL.CheckExistOrder(list);
                    List<string> billNOs = new List<string>();
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            billNOs.Add(dr["BillNO"].ToString());
                        }
                    }
                    // Found numbers are dropped from the original list, not the copy, so later
                    // batches are still read from the unchanged copy.
                    orders.RemoveAll(o => billNOs.Contains(o));
                }

            });
            re.Data = orders;
            if (orders.Count > 0)
            {
                re.IsSuccess = true;
            }
            return re;
        }


        /// <summary>
        /// 根据调用方式
        /// </summary>
        /// <param name="param"></param> key  BillCode,EShopBillCode(调一种方式) StartTime EndTime OrderType
        /// <returns></returns>
        public SellaTix.Model.Model.ResultData DownloadBillNO(HashObject param)
        {
            List<string> orderCode = new List<string>();
            // A code is added only when it is non-empty, so an empty BillCode leaves OrderCodes as
            // an empty list.
            if (!string.IsNullOrEmpty(param["BillCode"].ToString()))
            {
                orderCode.Add(param["BillCode"].ToString());
            }
            List<string> orderSourceCode = new List<string>();
            if (!string.IsNullOrEmpty(param["EShopBillCode"].ToString()))
            {
                orderSourceCode.Add(param["EShopBillCode"].ToString());
            }
            // The dates are re-formatted to "yyyy-MM-dd HH:mm:ss" for the request, and OrderType
            // is mapped to the API status string by ConvertOrderType.
            OrderBillNOGetEntity downParam = new OrderBillNOGetEntity
            {
                StartTime = Convert.ToDateTime(param["StartTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                EndTime = Convert.ToDateTime(param["EndTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                EShopID = 0,
                EShopName = "",
                OrderStatus = ConvertOrderType(Convert.ToInt32(param["OrderType"])),
                OrderCodes = orderCode,
                OrderSourceCodes = orderSourceCode
            };
            return DownloadBillNO(downParam);
        }
       
        
        /// <summary>
        /// 根据时间获取订单单据号
        /// </summary>
        /// <param name="downParam"></param>
        /// <returns></returns>
        private SellaTix.Model.Model.ResultData DownloadBillNO(OrderBillNOGetEntity downParam)
        {
            SellaTix.Model.Model.ResultData re = new Model.Model.ResultData();
            // Posts the serialized query to the "erp.billno.get" method using the current company
            // information.
            var res = HttpHelper.DoPost(StringHelper.SerializeJson(downParam), "erp.billno.get", LoginHelper.GetCompanyInfo(true));
            OrderBillNOGetResponse response = StringHelper.DeserializeJson<OrderBillNOGetResponse>(res);
            // A non-zero Code is treated as a failure, and the response Message becomes
            // CustomData.
            if (response.Code == 0)
            {
                SellaTix.Model.Model.ResultData result = CheckExistOrder(response.BillNOs);
                // When every returned number already exists locally, CheckExistOrder reports
                // failure, and this is reported as having no order data.
                if (result.IsSuccess)
                {
                    re.IsSuccess = true;
                    re.Data = result.Data;
                }
                else
                {
                    re.IsSuccess = false;
                    re.CustomData = "无订单数据";
                }
            }
            else
            {
                re.IsSuccess = false;
                re.CustomData = response.Message.ToString();
            }
            return re;
        }

        /// <summary>
        /// 通过单号下载订单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public SellaTix.Model.Model.ResultData DownloadOrderByBillNO(List<string> param, int page, int pageSize, int orderType, int downloadType)
        {
            SellaTix.Model.Model.ResultData re = new Model.Model.ResultData();
            // The very wide time range means the bill numbers passed in decide which orders are
            // returned.
            var res = HttpHelper.DoPost(StringHelper.SerializeJson(new OrderGetEntity()
            {
                Page=page,
                PageSize=pageSize,
                StartTime="1900-01-01 00:00:00",
                EndTime="2100-01-01 00:00:00",
                OrderStatus=ConvertOrderType(orderType),
                BillNOs=param
            }), "erp.deliveryorder.get", LoginHelper.GetCompanyInfo(true));
            OrderGetResponse response = StringHelper.DeserializeJson<OrderGetResponse>(res);
            // SaveOrderData returns an empty ResultData when the response has no orders.
            re = new BLL.Order.EShopOrderDownloadBLL().SaveOrderData(response, downloadType);
            return re;
        }

        /// <summary>
        /// 自动下载
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public SellaTix.Model.Model.ResultData AutoDownloadOrder(OrderBillNOGetEntity param)
        {
            SellaTix.Model.Model.ResultData re = new Model.Model.ResultData();
            //先获取订单单据号
            re = DownloadBillNO(param);
            if (re.IsSuccess)
            {
                List<long> ids = new List<long>();

                // Only the "delivered" status gives type 1. Every other status gives 0.
                int type = param.OrderStatus == "delivered" ? 1 : 0;
                List<string> bills = new List<string>();
                bills = re.Data as List<string>;
                //api限制一次最下载100个
                List<List<string>> lsbills = new List<List<string>>();
                int z = 99;
                // Splits the bill numbers into chunks of 99. The window ends at z and starts at j,
                // and both move by 99 each pass, so 250 numbers give chunks of 99, 99 and 52.
                for (int j = 0; j < bills.Count; j += 99)
                {
                    List<string> tempList = new List<string>();
                    tempList = bills.Take(z).Skip(j).ToList();
                    z += 99;
                    lsbills.Add(tempList);
                }

                foreach (List<string> item in lsbills)
                {
                    // Each chunk is requested as page 1 with a page size of 100, which is enough
                    // for a 99-number chunk.
                    var result = DownloadOrderByBillNO(item, 1, 100, type, 1);
                    if (result.IsSuccess)
                    {
                        // On success, Data is read as a List<long> of saved IDs and added to the
                        // running batch.
                        ids.AddRange(result.Data as List<long>);
                    }
                    // Once 5000 or more IDs have gathered, they are handed to bill creation, which
                    // keeps each batch bounded.
                    if (ids.Count >= 5000)
                    {
                        //超过一定数量就开始生成单据
                        List<long> downids = new List<long>();
                        // The IDs are copied into a new list before Clear, because
                        // AutoDownCreateBill uses the list on a background task and clearing a
                        // shared list would empty its input.
                        downids = ids.Take(ids.Count).ToList();
                        AutoDownCreateBill(downids, type);
                        ids.Clear();
                    }
                }
                // Any remainder under the threshold is sent after the loop. This list is not
                // cleared afterwards.
                if (ids.Count > 0)
                {
                    AutoDownCreateBill(ids, type);
                }
                // The overall result is reported as successful no matter how the individual chunk
                // downloads went.
                re.IsSuccess = true;
            }
            else
            {
                re.IsSuccess = false;
                re.Data = new List<string>();
            }
            return re;
        }
        /// <summary>
        /// 下载完生成单据
        /// </summary>
        public void AutoDownCreateBill(List<long> billIDs, int orderType)
        {
            // Starts bill creation on a separate task and returns at once, without waiting for it
            // to finish.
            Task.Factory.StartNew(() => {
                new BLL.Order.CreateBillBLL().AutoDownCreateBill(billIDs, orderType); });
        }

        /// <summary>
        /// 订单类型转换
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string ConvertOrderType(int type)
        {
            //1普通订单2换货订单3退货单4退款单5售后订单
            switch (type)
            {
                case (int)OrderType.Delivered:
                    return "delivered";
                case (int)OrderType.Return:
                    return "return";
                case (int)OrderType.Refund:
                    return "refund";
                case (int)OrderType.Exchange:
                    return "exchange";
                // Any value not matched above, including the after-sale type, maps to
                // "aftsaleall".
                default:
                    return "aftsaleall";
            }

        }
    }
}
