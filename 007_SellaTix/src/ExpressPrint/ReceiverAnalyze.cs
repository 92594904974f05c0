/*
 * Backs the address parsing page: the initial data is the page parameters or an empty object, and
 * Analyze hands the submitted address text to ReceiverAnalyzeBLL.
 */
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using Carpa.Web.Ajax;
using Carpa.Web.Script;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 智能地址解析
    /// </summary>
    public class ReceiverAnalyze : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Data"] = pageParams ?? new HashObject();
        }

        [WebMethod]
        public ResultData Analyze(HashObject obj)
        {
            var inAddress = obj.GetValue<string>("address", string.Empty);
            var needHTel = obj.GetValue<bool>("needHTel", false);
            var needMTel = obj.GetValue<bool>("needMTel", false);
            var needReceiver = obj.GetValue<bool>("needReceiver", false);
            var strictMode = obj.GetValue<bool>("strictMode", false);
            CustomNode[] customNodes = null;
            // Missing flags default to false and a missing address to an empty string; the custom
            // nodes from the out parameter are not returned to the caller.
            return new ReceiverAnalyzeBLL().AnalyzeReceiver(inAddress, out customNodes, needReceiver, needMTel,
                strictMode);
        }
    }
}
