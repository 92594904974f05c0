using System;
using Carpa.Web.Script;
using Carpa.Web.Script.UI;
using Carpa.Web.UI.Report;

namespace SellaTix.Utils.Controls
{
    /// <summary>
    /// This button is declared as an "Action" child of a Report.
    /// </summary>
    [ChildType(new Type[] { typeof(Report) }, TypeName = "Action")]
    public class CallaRaPrintButton : Button
    {
        protected override string GetScriptNamespace()
        {
            return "SellaTix.Utils.Controls";
        }

        protected override string GetScriptTypeName()
        {
            return "CallaRaPrintButton";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // The client script comes from the SellaTix.Utils embedded resource, whose type name
            // must match GetScriptTypeName.
            Page.RegisterScriptResourceInclude("SellaTix.Utils", "Controls/CallaRaPrintButton.js");
        }
    }
}
