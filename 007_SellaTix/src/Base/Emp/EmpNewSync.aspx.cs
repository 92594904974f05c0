/*
 * Reuses EmpSync unchanged: the business type, the query-field list and both sync web methods are
 * inherited, and Initialize only defers to the base.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;

using SellaTix.BLL;
using SellaTix.BLL.Base.Emp;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using System.Web.UI;
using SellaTix.Utils;

namespace SellaTix.Base.Emp
{
    public partial class EmpNewSync : EmpSync
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
