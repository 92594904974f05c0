/*
 * Receives ERP change notifications and hands each one to an ErpMessageBLL method chosen by
 * ApiParam.Category, passing the message Data and the Type value through unchanged. Before that,
 * categories 11 to 20 are checked against the sync options in SysConfig.ConfigData. A notification
 * for a sync mode that is not enabled is answered with a message and never applied. Categories 21
 * and 22 skip this check and go straight to the business layer, and any category without a case in
 * the switch gets code -1.
 */
using SellaTix.BLL.Base;
using SellaTix.BLL.ErpMessage;
using SellaTix.BLL.SysSet;
using SellaTix.Model;
using SellaTix.Model.Api.ErpMessage;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Linq;

namespace SellaTix.InternalApi.ApiHandle.ErpMessage
{
    /// <summary>
    /// ERP消息通知
    /// </summary>
    [Pluggable("PlugIn_ERP_Message")]
    public class ErpMessageHandle : AbstractERPApiHandle<ErpMessageBody>
    {
        protected override ApiResponse DoExecute()
        {
            PublicResponse result = null;

            // Either list may be null. The ?. and ?? false below make a null list behave the same
            // as an empty one: no option is enabled.
            var lstBaseSync = SysConfig.ConfigData.BaseSyncWay;
            
            var lstStockSync = SysConfig.ConfigData.StockSyncWay;

            //禁用同步方式后则不再接收推送过来的实时资料
            if (this.ApiParam.Category >= 11 && this.ApiParam.Category <= 18)
            {
                // In categories 11 to 18, Type 0 needs the NewAdd option and Type 1 needs
                // BaseInfoRealTimeUpdate, while any other Type passes. Example: Category 16 and
                // Type 1, with only NewAdd configured, returns the real-time message and never
                // reaches the switch.
                if (!(lstBaseSync?.Any(x => x == BaseSyncWay.NewAdd) ?? false) && this.ApiParam.Type == 0)
                {
                    // Only Message is set here, so Code keeps the PublicResponse default, unlike
                    // the explicit -1 given to unsupported categories.
                    var responseMsg = new PublicResponse { Message = "未配置基础资料新增同步" };
                    result = responseMsg;
                    return responseMsg;

                }
                if (!(lstBaseSync?.Any(x => x == BaseSyncWay.BaseInfoRealTimeUpdate) ?? false) && this.ApiParam.Type == 1)
                {
                    var responseMsg = new PublicResponse { Message = "未配置基础资料实时同步" };
                    result = responseMsg;
                    return responseMsg;

                }
            }
            else if (this.ApiParam.Category == 19)
            {
                // Stock messages ignore Type, so the StockRealTimeUpdate entry in the stock list
                // decides on its own.
                if (!(lstStockSync?.Any(x => x == StockSyncWay.StockRealTimeUpdate) ?? false))
                {
                    var responseMsg = new PublicResponse { Message = "未配置库存实时同步" };
                    result = responseMsg;
                    return responseMsg;

                }
            }
            else if (this.ApiParam.Category == 20)
            {
                // Serial-number messages are checked against the base-data list, not the stock
                // list.
                if (!(lstBaseSync?.Any(x => x == BaseSyncWay.SerialRealTimeUpdate) ?? false))
                {
                    var responseMsg = new PublicResponse { Message = "未配置序列号实时同步" };
                    result = responseMsg;
                    return responseMsg;

                }
            }
            // Category 11 passes the check above but has no case here, so it ends in the default
            // branch.
            var bll = new ErpMessageBLL();
            switch (this.ApiParam.Category)
            {
                case 16://仓库消息
                    result = bll.WhsMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 17://原仓消息
                    result = bll.WhsPtMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 18://商品消息
                    result = bll.GoodsMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 19://库存消息
                    result = bll.StockMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 15://客户消息
                    result = bll.BtypeMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 12://会计科目消息
                    result = bll.AtypeMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 13://员工消息
                    result = bll.EmpMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 14://操作员消息
                    result = bll.OperatorMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 20://序列号消息
                    result = bll.SerialNumMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 21://单据消息
                    result = bll.BillMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                case 22://单据更新库存消息
                    result = bll.UpdateStockByBillMessage(this.ApiParam.Data, this.ApiParam.Type);
                    break;
                default:
                    // Any category below 12 or above 22 is answered with code -1 instead of an
                    // exception.
                    result = new PublicResponse()
                    {
                        Code = -1,
                        Message = "不支持的操作"
                    };
                    break;

            }
            return result;
        }
    }
}
