/*
 * Writes dispatch information from the WMS back to the ERP outbound bill named by OutOrderCode.
 * The update is delegated to DispatchFeedbackBLL.UpdateDispatch, and its outcome is mapped to code
 * 0 or -1.
 */
using StructureMap;
using SellaTix.Model.Api.WMS;
using System.Web;
using SellaTix.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.BLL.Wms.DispatchFeedback;
using SellaTix.BLL.Wms.OrderOutStock;

namespace SellaTix.InternalApi.ApiHandle.WMS
{
    /// <summary>
    /// 调度回写
    /// </summary>
    [Pluggable("WMS_DispatchTA_FeedbackMsg")]
    public class DispatchTAFeedbackMsgHandle : AbstractApiHandle<DispatchTAFeedbackMsgModel>
    {
        protected override ApiResponse DoExecute()
        {
            // The incoming dispatch data is logged as JSON before the update, so it is recorded
            // even if saving fails. When _logGroup is null nothing is logged.
            _logGroup?.InfoAsync("调度信息回写erp，出库单号：{0}，调度信息：{1}",
                ApiParam.OutOrderCode,
                Newtonsoft.Json.JsonConvert.SerializeObject(ApiParam.DispatchTA));
            PublicResponse response = new PublicResponse();
            var result = new DispatchFeedbackBLL()
                .UpdateDispatch(ApiParam.OutOrderCode, ApiParam.DispatchTA);

            if (result.IsSuccess)
            {
                response.Code = 0;
                response.Message = "保存成功";
            }
            else
            {
                response.Code = -1;
                // There is no empty-string fallback here, so the failure message is null when the
                // result has no CustomData.
                response.Message = result.CustomData?.ToString();
                _logGroup?.InfoAsync("调度信息回写erp，保存失败：{0}", response.Message);
            }

            return response;
        }
    }
}
