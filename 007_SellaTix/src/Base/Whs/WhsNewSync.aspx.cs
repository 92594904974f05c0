/*
 * Reuses WhsSync unchanged: the grid data, the dropdown and all its sync web methods are
 * inherited, and Initialize only defers to the base.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;

using SellaTix.BLL;
using SellaTix.BLL.Base.Whs;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.PageBase;
using SellaTix.Utils;

namespace SellaTix.Base.Whs
{
    public partial class WhsNewSync : WhsSync
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
