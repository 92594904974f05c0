// Stand-in for Carpa's ITreeNode: only the members this project calls.
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A node of a tree, with the nodes under it.
    /// </summary>
    public interface ITreeNode
    {
        IList<ITreeNode> ChildNodes { get; }
    }
}
