/*
 * Sender selection page built like TCReceiver: SearchStr and ShowMut go to Context, and GridData
 * comes from the SenderInfo business object.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;

namespace SellaTix.TCBase
{
    public class TCSender : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            Context["GridData"] = SellaTix.BLL.BusinessManager.CreateInstall<SenderInfoQueryModel>(BusinessType.SenderInfo).PageDataSource(this.GetQueryModel());
        }

        /// <summary>
        /// Adds Stt = true to every query alongside the search text, which defaults to empty.
        /// </summary>
        private SenderInfoQueryModel GetQueryModel()
        {
            return new SenderInfoQueryModel
            {
                SearchStr = this.pageParams.GetValue("SearchStr", string.Empty),
                Stt = true
            };
        }       
    }
}
