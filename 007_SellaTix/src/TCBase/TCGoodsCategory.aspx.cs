/*
 * Shows a goods category tree and lets the client replace goods. Two business objects are created
 * per page instance from BusinessManager: one for goods sync, used to read category data, and one
 * for goods download, used to save replacements. Initialize stores PTypeID and builds the first
 * tree through GetTreeData, which clients can also call directly as a web method.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Interface;
using SellaTix.Model.Base.BType;
using SellaTix.Model.TCBase;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Base.Goods;
using SellaTix.PageBase;
using SellaTix.Model.Model;

namespace SellaTix.TCBase
{
    public class TCGoodsCategory : PageBase<HashObject>
    {
        /// <summary>
        /// The factory result is cast to the interface, so the cast throws an InvalidCastException
        /// if the object created for that business type does not implement it.
        /// </summary>
        private IGoodsSyncBLL goodsBll = (IGoodsSyncBLL)BusinessManager.CreateInstall<GoodsSyncModel>(BusinessType.GoodsSync);

        private IGoodsDownloadBLL downBll = (IGoodsDownloadBLL)BusinessManager.CreateInstall<GoodsDownloadModel>(BusinessType.GoodsDownload);
        public override void Initialize()
        {
            base.Initialize();
            Context["PTypeID"] = pageParams.GetValue<string>("PTypeID", string.Empty);
            // The whole pageParams object is passed as the tree query, so any request parameter
            // can reach QueryCategoryListData.
            Context["DataTableTree"] = GetTreeData(pageParams);
        }

        /// <summary>
        /// 加载调用js服务生成树
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public ITreeNode GetTreeData(IHashObject param)
        {
            // The query's Data payload is cast to ITreeNode; a payload of another type makes the
            // cast throw.
            return (ITreeNode)this.goodsBll.QueryCategoryListData(param).Data;
        }


        /// <summary>
        /// 保存替换商品
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultData ReplaceToGoods(string ptypeId, string parId)
        {
            // Both IDs must be non-empty; a null or empty value throws before the download
            // business object is called.
            if (string.IsNullOrEmpty(ptypeId) || string.IsNullOrEmpty(parId))
            {
                throw new System.Exception("保存失败，原因：参数不合法！");
            }
            return this.downBll.ReplaceToGoods(ptypeId, parId);
        }
    }
}
