/*
 * Reuses BTypeSync unchanged: the business type, the grid setup and both sync web methods are
 * inherited, and Initialize only defers to the base.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Base.BType;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.PageBase;
using SellaTix.Utils;
namespace SellaTix.Base.BType
{
    public partial class BTypeNewSync : BTypeSync
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
