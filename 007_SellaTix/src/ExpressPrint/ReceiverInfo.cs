/*
 * Grid page for stored receivers, tied to the ReceiverInfo business type. Delete and Save each
 * take only a record id and return the ReceiverInfoBLL result, with Save going through SaveStt.
 */
using Carpa.Web.Ajax;
using SellaTix.BLL;
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.PageBase;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 收件人信息
    /// </summary>
    public class ReceiverInfo : GridPageParent<ReceiverInfoQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.ReceiverInfo;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public ResultData Delete(int id)
        {
            return new ReceiverInfoBLL().Delete(id);
        }

        [WebMethod]
        public ResultData Save(int id)
        {
            return new ReceiverInfoBLL().SaveStt(id);
        }

    }
}
