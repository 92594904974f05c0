/*
 * Grid page for stored senders, tied to the SenderInfo business type, with Save forwarding a
 * record id to SenderInfoBLL.SaveStt.
 */
using Carpa.Web.Ajax;
using SellaTix.BLL;
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Utils;

namespace SellaTix.ExpressPrint
{
    /// <summary> 
    /// 寄件人信息
    /// </summary>
    public class SenderInfo:GridPageParent<SenderInfoQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.SenderInfo;
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        public override SenderInfoQueryModel GetQueryParams()
        {
            var queryModel = base.GetQueryParams();
            // Adds the SearchStr page parameter to the query model built by the base class, using
            // an empty string when it is absent.
            queryModel.SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty);
            return queryModel;
        }

        [WebMethod]
        public ResultData Save(int id)
        {
            return new SenderInfoBLL().SaveStt(id);
        }
    }
}
