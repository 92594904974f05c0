// Stand-in for Carpa's TreeView control: only the members this project calls.
using System.Collections.Generic;

namespace Carpa.Web.Script.UI
{
    /// <summary>
    /// A tree control; it is the root of the nodes it shows.
    /// </summary>
    public class TreeView : Control
    {
        private readonly List<ITreeNode> childNodes = new List<ITreeNode>();

        public IList<ITreeNode> ChildNodes
        {
            get { return childNodes; }
        }
    }
}
