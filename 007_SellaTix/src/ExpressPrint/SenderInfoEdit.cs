/*
 * Backs the sender edit form, loading a sender by id and saving the bound model through
 * SenderInfoBLL.
 */
using Carpa.Web.Ajax;
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using Carpa.Web.Script;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 寄件人编辑
    /// </summary>
    public class SenderInfoEdit :Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            var senderID = pageParams.GetValue<int>("SenderID", 0);
            // A SenderID of 0 or an absent one opens a blank new sender with an editable name; for
            // an existing sender the name is made read-only.
            Context["SenderData"] = senderID==0?new HashObject(): new SenderInfoBLL().GetSender(senderID);
            Context["NameReadonly"] = senderID != 0;
        }

        [WebMethod]
        public ResultData Save(SenderInfoModel sender)
        {
            return new SenderInfoBLL().Save(sender);
        }
    }
}
