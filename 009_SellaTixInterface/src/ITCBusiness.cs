using Carpa.Web.Script;

namespace SellaTix.Interface
{
    /// <summary>
    /// Business module that BusinessManager.CreateTCInstall resolves for tree pages.
    /// </summary>
    public interface ITCBusiness
    {
        /// <summary>
        /// 获得组织树数据
        /// </summary>
        ITreeNode GetTreeData();
    }
}
