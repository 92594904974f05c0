/*
 * Turns a WMS inbound confirmation into an OrderStatus for the ERP inbound bill and passes it to
 * OrderInStockBLL.OrderInStock. It returns code 0 on success, or -1 with the result's CustomData
 * text, falling back to an empty string.
 */
using System;
using StructureMap;
using SellaTix.Model.Api.WMS;
using System.Web;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.Model;
using SellaTix.BLL.Wms.OrderInStock;
using SellaTix.Model.Response.Wms;

namespace SellaTix.InternalApi.ApiHandle.WMS
{
    /// <summary>
    /// 入库单确认
    /// </summary>
    [Pluggable("WMS_InOrder_Confirm")]
    public class InOrderConfirmHandle : AbstractApiHandle<InOrderConfirmModel>
    {
        /// <summary>
        /// Hands the confirmed lines to the inbound bill, as StockOutConfirmHandle does for outbound.
        /// </summary>
        protected override ApiResponse DoExecute()
        {
            var paramNew = new OrderStatus();
            paramNew.ErpOrderCode = ApiParam.InOrderCode;
            // ConfirmTime is today's date at midnight, formatted as a string in the current
            // culture, not the time the WMS confirmed.
            paramNew.ConfirmTime = DateTime.Now.Date.ToString();
            // Order lines are assigned as already-typed objects, whereas the outbound handler
            // parses its lines from a JSON string.
            paramNew.DetailInfo = ApiParam.OrderLines;

            LogUtils.InfoFormat("WMS入库接口信息（接口自动调用回传）：{0}", StringHelper.SerializeJson(paramNew));
            var result = new OrderInStockBLL().OrderInStock(paramNew, 1);
            return new PublicResponse
            {
                Code = result.IsSuccess ? 0 : -1,
                Message = result.IsSuccess ? "入库单确认成功" : (result.CustomData?.ToString() ?? string.Empty),
            };
        }
    }
}
