/*
 * Backs the receiver edit form, loading an existing receiver by id and saving the bound model
 * through ReceiverInfoBLL.
 */
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using Carpa.Web.Ajax;
using Carpa.Web.Script;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 收件人编辑
    /// </summary>
    public class ReceiverInfoEdit : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            var receiverID = pageParams.GetValue<int>("ReceiverID", 0);
            // A missing or zero ReceiverID yields an empty object, so the form opens blank for a
            // new receiver.
            Context["ReceiverData"] = receiverID == 0 ? new HashObject() : new ReceiverInfoBLL().GetReceiver(receiverID);
        }

        [WebMethod]
        public ResultData Save(ReceiverInfoModel sender)
        {
            return new ReceiverInfoBLL().Save(sender);
        }
    }
}
