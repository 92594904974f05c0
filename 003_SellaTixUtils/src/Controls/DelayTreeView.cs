/*
 * A server-side tree view whose behaviour is driven by the client script DelayTreeView.js.
 * InitScript registers that script and passes the ParentNodeShowCheckBox flag to it. It also
 * passes the names of two client handlers, one for node-expand clicks and one for checkbox clicks.
 */
using Carpa.Web.Script;
using Carpa.Web.Script.UI;

namespace SellaTix.Utils.Controls
{
    public class DelayTreeView : TreeView, ITreeNode
    {
        #region Event

        /// <summary>
        /// Holds the client-side function name that is registered as the nodeExpandedClick script
        /// event.
        /// </summary>
        private string onExpandedClick;

        public string OnExpandedClick
        {
            get { return this.onExpandedClick; }
            set { this.onExpandedClick = value; }
        }

        /// <summary>
        /// Holds the client function name that is registered as the treeNodeCheckBoxClick script
        /// event.
        /// </summary>
        private string onCheckBoxClick;

        public string OnTreeNodeCheckBoxClick
        {
            get { return this.onCheckBoxClick; }
            set { this.onCheckBoxClick = value; }
        }

        #endregion

        protected override string GetScriptNamespace()
        {
            return "SellaTix.Utils.Controls";
        }

        protected override string GetScriptTypeName()
        {
            return "DelayTreeView";
        }

        /// <summary>
        /// Starts as true, so parent nodes show checkboxes unless a page turns this off.
        /// </summary>
        private bool parentNodeShowCheckBox = true;

        public bool ParentNodeShowCheckBox
        {
            get
            {
                return parentNodeShowCheckBox;
            }
            set
            {
                parentNodeShowCheckBox = value;
            }
        }

        protected override void InitScript()
        {
            base.InitScript();
            // The script type name given to the client is "DelayTreeView", which is expected to be
            // defined by this embedded script.
            this.Page.RegisterScriptResourceInclude("SellaTix.Utils", "Controls/DelayTreeView.js");
            this.AddScriptProperty("parentNodeShowCheckBox", parentNodeShowCheckBox, true);
            this.AddScriptEvent("nodeExpandedClick", this.onExpandedClick);
            this.AddScriptEvent("treeNodeCheckBoxClick", this.onCheckBoxClick);
        }
    }
}
