/*
 * Operator selection page: copies the SearchStr and ShowMut page parameters into Context, with
 * empty-string and false defaults, and fills GridData from TCOperatorBLL using the same search
 * text. The text is stored under TCSearchStr rather than SearchStr.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.TCBase;
using SellaTix.Model.Base.Operator;
using SellaTix.BLL.TCBase;

namespace SellaTix.TCBase
{
    public class TCOperator : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["TCSearchStr"] = this.pageParams.GetValue("SearchStr", string.Empty);
            Context["ShowMut"] = this.pageParams.GetValue("ShowMut", false);
            Context["GridData"] = new TCOperatorBLL().PageDataSource(new OperatorDbQueryModel { TCSearchStr = this.pageParams.GetValue("SearchStr", string.Empty) });
        }
    }
}
