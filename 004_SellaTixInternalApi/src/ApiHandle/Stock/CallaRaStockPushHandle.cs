/*
 * Passes the pushed stock list to StockPushBLL.StockPush and maps the result to a PublicResponse.
 * Success gives code 0 with a fixed message; failure gives code -1 with the result's CustomData
 * text, or an empty string when CustomData is null.
 */
using StructureMap;
using SellaTix.Model.Api.Callara;
using System.Web;
using SellaTix.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.BLL.Wms.OrderOutStock;
using SellaTix.BLL.Stocks;

namespace SellaTix.InternalApi.ApiHandle.Stock
{
    /// <summary>
    /// 全渠道库存推送
    /// </summary>
    [Pluggable("CallaRa_Stock_Push")]
    public class CallaRaStockPushHandle : AbstractApiHandle<StockPushModel>
    {
        protected override ApiResponse DoExecute()
        {

           
            var result = new StockPushBLL().StockPush(this.ApiParam.Stocks);


            return new PublicResponse
            {
                Code = result.IsSuccess ? 0 : -1,
                Message = result.IsSuccess ? "库存推送成功" : (result.CustomData?.ToString() ?? string.Empty),
            };

        }
    }
}
