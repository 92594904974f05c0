/*
 * Receiver selection page: exposes SearchStr and ShowMut from the page parameters and fills
 * GridData from the ReceiverInfo business object with a filtered query.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;

namespace SellaTix.TCBase
{
    public class TCReceiver : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<ReceiverInfoQueryModel>(BusinessType.ReceiverInfo).PageDataSource(this.GetQueryModel());
        }

        /// <summary>
        /// Besides the search text, every query sets Stt to true; ShowMut does not affect the
        /// query.
        /// </summary>
        private ReceiverInfoQueryModel GetQueryModel()
        {
            return new ReceiverInfoQueryModel
            {
                SearchStr = this.pageParams.GetValue("SearchStr", string.Empty),
                Stt = true
            };
        }        
    }
}
