/*
 * Records which driver the logistics center assigned to a shipment against the matching local
 * bill. One overload takes a single outbound order code plus dispatch data, looks up the bill and
 * writes the driver. The other walks a list of order rows, asks the remote "wms.dispatchinfo.get"
 * service for each shipped order's driver, and writes it. Both run their work inside
 * CreateDbHelper and report back through a ResultData, whose CustomData holds the failure message.
 */
using System;
using System.Collections.Generic;
using SellaTix.Model.Model;
using SellaTix.Model.Response;
using SellaTix.Interface;
using StructureMap;
using SellaTix.DAL.Wms.DispatchFeedback;
using SellaTix.Model.WMS.DispatchFeedback;
using SellaTix.DAL;
using Carpa.Web.Script;
using SellaTix.Utils;
using SellaTix.Model.Entity;
using SellaTix.Model.Entity.Wms;

namespace SellaTix.BLL.Wms.DispatchFeedback
{
    [AutoCreateDAL]
    public class DispatchFeedbackBLL : BLLParent<DispatchFeedbackDAL>
    {
        /// <summary>
        /// Supplies the DAL instance that the DAL property used by both overloads refers to, built
        /// through DataAccessFactory.
        /// </summary>
        protected override DispatchFeedbackDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<DispatchFeedbackDAL>();
        }

        /// <summary>
        /// 物流中心调度回传信息
        /// </summary>
        /// <param name="outOrderCode">物流中心出库单号</param>
        /// <param name="dispatch">物流中心调度单数据</param>
        /// <returns></returns>
        public SellaTix.Model.Model.ResultData UpdateDispatch(string outOrderCode, IHashObject dispatch)
        {
            SellaTix.Model.Model.ResultData result = new SellaTix.Model.Model.ResultData();
            CreateDbHelper(db =>
            {
                WmsOutOrderQueryParams queryParams = new WmsOutOrderQueryParams() { OutOrderCode = outOrderCode };
                IHashObject wmsOutOrder = DAL.GetWmsOutOrder(queryParams);
                // A missing order becomes an empty HashObject, whose BillNO reads as 0, so the
                // check below reports "出库单不存在" for both a missing order and a zero bill number.
                if (wmsOutOrder == null) wmsOutOrder = new HashObject();
                if (wmsOutOrder == null || wmsOutOrder.GetValue<long>("BillNO") == 0)
                {
                    result.IsSuccess = false;
                    result.CustomData = "出库单不存在";
                }
                else
                {
                    // BillNO was read as a long for the existence check and is read again as a
                    // string here for the update call.
                    string billNo = wmsOutOrder.GetValue<string>("BillNO", null);
                    // The driver key is accepted as "Driver" first and "driver" otherwise; if
                    // neither key is present, an empty string is written.
                    string driver = dispatch.ContainsKey("Driver") ? dispatch.GetValue<string>("Driver", string.Empty) : dispatch.GetValue<string>("driver", string.Empty);
                    try
                    {
                        // A false return sets a generic message, and any exception is caught, so
                        // the caller always gets a ResultData instead of an exception.
                        result.IsSuccess = DAL.UpdateDispatchDriver(billNo, "11", "00000", driver, 3);
                        if (!result.IsSuccess)
                        {
                            result.CustomData = "更新数据库失败";
                        }
                    }
                    catch (Exception ex)
                    {
                        result.IsSuccess = false;
                        result.CustomData = "更新数据库失败，" + ex.Message;
                    }
                }
            });
            return result;
        }

        public SellaTix.Model.Model.ResultData UpdateDispatch(List<HashObject> objList)
        {
            SellaTix.Model.Model.ResultData result = new SellaTix.Model.Model.ResultData();
            CreateDbHelper(db =>
            {
                foreach (var item in objList)
                {
                    if (item["OutStockStatus"].ToString() == "否")
                        continue; //说明物流中心这边的出库单没有发货，就不过去拿司机信息了           

                    WmsDispatchInfoGetEntity entity = new WmsDispatchInfoGetEntity();
                    entity.WmsOfflineOrderCode = item["WMSOrderCode"].ToString();
                    // One HTTP POST is made per shipped row, carrying the WMS order code and the
                    // logged-in company's info.
                    string strResultData = HttpHelper.DoPost(StringHelper.SerializeJson(entity), "wms.dispatchinfo.get", LoginHelper.GetCompanyInfo(true));
                    var apiDispatchinfoResult = StringHelper.DeserializeJson<Model.Response.Wms.WmsDispatchInfoGetResponse>(strResultData);
                    // A row is updated only when the call returns Code 0 and a non-empty Driver;
                    // any other row is passed over without recording an error.
                    if (apiDispatchinfoResult.Code == 0)
                    {
                        if (!string.IsNullOrEmpty(apiDispatchinfoResult.Driver))
                        {
                            string vchCode = item.GetValue<string>("vchcode");
                            string vchType = item.GetValue<string>("vchType");
                            // Unlike the single-order overload, the bill code and type come from
                            // the row and the operator is the current session user.
                            DAL.UpdateDispatchDriver(vchCode, vchType, SessionManager.UserID, apiDispatchinfoResult.Driver, 3);
                        }
                    }
                }
                // Success is set once the loop ends; the result of each UpdateDispatchDriver call
                // is not checked.
                result.IsSuccess = true;
            });
            return result;
        }
    }
}
