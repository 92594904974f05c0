/*
 * Queries self-pickup orders. The request entity is serialized to JSON and posted under the
 * erp.selfextractorder.query API name, together with the company info from LoginHelper. The reply
 * is then deserialized into a SelfExtractOrderQueryResponse.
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
    /// 获取自提订单
    /// </summary>
    [Pluggable("SelfExtractOrder_Query")]
    public class SelfExtractOrderQueryHandle : AbstractERPApiHandle<SelfExtractOrderQueryEntity>
    {
        /// <summary>
        /// API名字
        /// </summary>
        private string apiName = "erp.selfextractorder.query";

        protected override ApiResponse DoExecute()
        {
            SelfExtractOrderQueryResponse response = new SelfExtractOrderQueryResponse();
            try
            {
                var result= HttpHelper.DoPost(StringHelper.SerializeJson(this.ApiParam), this.apiName, LoginHelper.GetCompanyInfo(true));
                response = StringHelper.DeserializeJson<SelfExtractOrderQueryResponse>(result);
                // A remote code of -1003 has its message replaced with a prompt to rebind the
                // company, and all other codes pass through unchanged. The ?. guards against a
                // reply that deserializes to null.
                if (response?.Code==-1003)
                {
                    response.Message = "业务同步中心绑定全渠道公司已失效,请重新绑定！";
                }
                // The raw reply is logged at error level on every call that gets this far, not
                // only on failure.
                LogUtils .ErrorFormat("自提订单查询结果：【{0}】", result);
            }
            catch (Exception e)
            {
                LogUtils.ErrorFormat("自提订单查询接口发生错误。提示信息：{0}，详细错误信息：{1}", e.Message, e.ToString());
                // OrderList is cleared so that a failed call never returns orders together with
                // the error code.
                response.Code = (int)StatusCode.Program_Inner_Error;
                response.Message = "程序内部错误。原因：" + e.Message;
                response.OrderList = null;
            }
            return response;
        }
    }
}
