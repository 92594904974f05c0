/*
 * Backs a page that copies the DetailUrl, Vchcode and Orderid page parameters into Context, each
 * defaulting to an empty string when absent. Its one web method hands a voucher code to
 * AliOrderManageBLL.HandleAliPreOrderStatus and returns that ResultData.
 */
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;
using SellaTix.BLL.Order;
using SellaTix.Model.Enumeration;
using SellaTix.PageBase;
using Carpa.Web.Ajax;
using SellaTix.Model.Model;

namespace SellaTix.Order
{
    public partial class AliOrderPayGenericPage : PageBase<HashObject>
    {
        /// <summary>
        /// 业务
        /// </summary>
        private AliOrderManageBLL ebll = new AliOrderManageBLL();


        public override void Initialize()
        {
            base.Initialize();

            Context["DetailUrl"] = pageParams.GetValue<string>("DetailUrl", "");
            Context["Vchcode"] = pageParams.GetValue<string>("Vchcode", "");
            Context["Orderid"] = pageParams.GetValue<string>("Orderid", "");
        }

        /// <summary>
        ///  下载订单
        /// </summary>
        /// <param name="vchcode">单据编号</param>
        /// <returns></returns>
        [WebMethod]
        public ResultData GetAliOrderInfo(string vchcode)
        {
            return ebll.HandleAliPreOrderStatus(vchcode);
        }
    }
}
