/*
 * Turns a WMS outbound confirmation into an OrderStatus for the ERP outbound bill and passes it to
 * OrderOutStockBLL.OrderOutStock. It answers code 0 on success, or -1 with the result's CustomData
 * text, falling back to an empty string.
 */
using System;
using System.Collections.Generic;
using StructureMap;
using SellaTix.Model.Api.WMS;
using System.Web;
using SellaTix.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.BLL.Wms.OrderOutStock;
using SellaTix.Model.Response.Wms;

namespace SellaTix.InternalApi.ApiHandle.WMS
{
    /// <summary>
    /// 出库单确认
    /// </summary>
    [Pluggable("WMS_StockOut_Confirm")]
    public class StockOutConfirmHandle : AbstractApiHandle<StockOutConfirmModel>
    {

        protected override ApiResponse DoExecute()
        {
            var paramNew = new OrderStatus();
            paramNew.ErpOrderCode = ApiParam . OutOrderCode;
            // ConfirmTime is today's date at midnight in the current culture's format, not the
            // time the WMS shipped.
            paramNew.ConfirmTime =DateTime.Now. Date.ToString();
            // LogisticsInfo and OrderLine arrive as JSON strings. There is no try/catch here, so a
            // malformed string throws out of DoExecute instead of producing a code -1 response.
            paramNew.LogistInfo = StringHelper.DeserializeJson<List<OrderLogist>>(ApiParam.LogisticsInfo);
            paramNew.DetailInfo = StringHelper.DeserializeJson<List<OrderDetail>>(ApiParam .OrderLine);
            
            LogUtils.InfoFormat("WMS出库接口信息（接口自动调用回传）：{0}", StringHelper.SerializeJson(paramNew));
            var result = new OrderOutStockBLL().OrderOutStock(paramNew,1);
            return new PublicResponse
            {
                Code = result .IsSuccess? 0 : -1,
                Message = result.IsSuccess?"出库单确认成功":(result.CustomData?.ToString()??string .Empty),
            };

           

        }




    }
}
