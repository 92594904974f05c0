// Stand-in for Carpa's MenuNode and RootMenuNode: only the members this project calls.
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// An entry of the client's menu, with the entries under it.
    /// </summary>
    public class MenuNode
    {
        private readonly List<MenuNode> childNodes = new List<MenuNode>();

        public MenuNode(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>Draws a separator before the entry.</summary>
        public bool BeginGroup { get; set; }

        public string Icon { get; set; }

        /// <summary>The value handed to the click handler.</summary>
        public object Param { get; set; }

        /// <summary>The name of the client function run on click.</summary>
        public string OnClick { get; set; }

        public IList<MenuNode> ChildNodes
        {
            get { return childNodes; }
        }

        public void AddChild(MenuNode node)
        {
            childNodes.Add(node);
        }
    }

    /// <summary>
    /// The invisible top of a menu; its children are the menu bar.
    /// </summary>
    public class RootMenuNode : MenuNode
    {
        public RootMenuNode()
            : base(string.Empty)
        {
        }
    }
}
