/*
 * Validates a WMS stock-change report and then hands the whole report to
 * StockChangeBLL.DealStockChange in one call. Items are grouped by OrderCode, and every group must
 * pass the check before anything is processed, so one bad order rejects the entire report.
 */
using System;
using System.Linq;
using StructureMap;
using SellaTix.Model.Api.WMS;
using System.Web;
using SellaTix.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.BLL.Wms.StockChange;

namespace SellaTix.InternalApi.ApiHandle.WMS
{
    /// <summary>
    /// 库存异动
    /// </summary>
    [Pluggable("WMS_StockChange_Report")]
    public class StockChangeReportHandle : AbstractApiHandle<StockChangeReportModel>
    {
        protected override ApiResponse DoExecute()
        {
            try
            {
                LogUtils.InfoFormat("接受到库存异动数据{0}", StringHelper.SerializeJson(ApiParam));

                // Example: an order with +5 in warehouse A and -5 in warehouse B passes. An order
                // with only positive lines, or with increases in two different warehouses, fails.
                // Lines with zero quantity are ignored by both checks.
                var lg = ApiParam.Data.Items.GroupBy(i => i.OrderCode);
                foreach (var item in lg)
                {
                    //自检，单据只加一个仓库，只减一个仓库
                    if (item.Where(i => i.Quantity > 0).Select(i => i.WarehouseCode).Distinct().Count() == 1)
                    {
                        if (item.Where(i => i.Quantity < 0).Select(i => i.WarehouseCode).Distinct().Count() == 1)
                        {
                            continue;
                        }
                    }
                    // Reached only when a group fails either check. Returning here means
                    // DealStockChange is never called for any order in the report.
                    return new PublicResponse
                    {
                        Code = -1,
                        Message = "处理库存异动通知失败，数据错误"

                    };
                }

                new StockChangeBLL().DealStockChange(ApiParam.Data);
            }
            catch (Exception ex)
            {
                // Exceptions from validation or processing are logged with their message only and
                // answered with code -1.
                LogUtils.Error("处理库存异动通知失败" + ex.Message);
                return new PublicResponse
                {
                    Code = -1,
                    Message = "处理库存异动通知失败"

                };
            }

            return new PublicResponse
            {
                Code = 0,
                Message = "库存异动通知处理成功"

            };
        }
    }
}
