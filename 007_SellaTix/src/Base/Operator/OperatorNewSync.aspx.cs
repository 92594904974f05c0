/*
 * Reuses OperatorSync unchanged: the query-field list, both sync web methods and GetQQDUrl are
 * inherited, and Initialize only defers to the base.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;

using SellaTix.BLL;
using SellaTix.BLL.Base.Operator;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using System.Web.UI;
using SellaTix.Utils;

namespace SellaTix.Base.Operator
{
    public partial class OperatorNewSync : OperatorSync
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
