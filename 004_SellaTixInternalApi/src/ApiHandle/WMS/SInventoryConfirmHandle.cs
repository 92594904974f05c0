/*
 * Hands a WMS stocktaking confirmation to OrderInventoryBLL.DealInventory and reports code 0 when
 * that call returns without throwing.
 */
using System;
using StructureMap;
using SellaTix.Model.Api.WMS;
using System.Web;
using SellaTix.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.BLL.Wms.OrderInventory;

namespace SellaTix.InternalApi.ApiHandle.WMS
{
    /// <summary>
    /// 盘点单确认
    /// </summary>
    [Pluggable("WMS_Inventory_Confirm")]
    public class SInventoryConfirmHandle : AbstractApiHandle<InventoryConfirmModel>
    {
        protected override ApiResponse DoExecute()
        {
            try
            {
                new OrderInventoryBLL().DealInventory(ApiParam.Data);
            }
            catch (Exception ex)
            {
                // Any exception becomes code -1 with a fixed message. Only ex.Message is appended
                // to the log, so the stack trace is not recorded.
                LogUtils.Error("处理盘点单失败" + ex.Message);
                return new PublicResponse
                {
                    Code = -1,
                    Message = "处理盘点单失败"

                };
            }

            return new PublicResponse
            {
                Code = 0,
                Message = "盘点确认成功"

            };
        }
    }
}
