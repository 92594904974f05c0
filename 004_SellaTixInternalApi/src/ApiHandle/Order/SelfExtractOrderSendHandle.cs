/*
 * Confirms shipment of a self-pickup order by posting the serialized request under the
 * erp.selfextractorder.send API name and returning the deserialized SelfExtractOrderSendResponse.
 * If the post or the parse throws, the assignment never completes. The response created up front
 * is then marked Program_Inner_Error, has OrderCode cleared, and the exception is logged.
 */
using SellaTix.BLL;
using SellaTix.Model;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.Order;
using SellaTix.Utils;
using StructureMap;
using System;

namespace SellaTix.InternalApi.ApiHandle.Order
{
    /// <summary>
    /// 发货确认接口
    /// </summary>
    [Pluggable("SelfExtractOrder_Send")]
    public class SelfExtractOrderSendHandle : AbstractERPApiHandle<SelfExtractOrderSendEntity>
    {
        /// <summary>
        /// API名字
        /// </summary>
        private string apiName = "erp.selfextractorder.send";

        protected override ApiResponse DoExecute()
        {

            SelfExtractOrderSendResponse response = new SelfExtractOrderSendResponse();
            try
            {
                // Unlike the query handler, a remote code such as -1003 is passed through with the
                // remote message unchanged.
                response = StringHelper.DeserializeJson<SelfExtractOrderSendResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(this.ApiParam), this.apiName, LoginHelper.GetCompanyInfo(true)));
            }
            catch (Exception e)
            {

                LogUtils.ErrorFormat("自提订单发货确认接口发生错误。提示信息：{0}，详细错误信息：{1}", e.Message, e.ToString());
                response.Code = (int)StatusCode.Program_Inner_Error;
                response.Message = "程序内部错误。原因：" + e.Message;
                response.OrderCode = null;
            }
            return response;
        }
    }
}
