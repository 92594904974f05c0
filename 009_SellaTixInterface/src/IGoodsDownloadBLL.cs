/*
 * Declares goods download operations: Export takes a hash-object list and returns nothing, while
 * Download and ReplaceToGoods answer with ResultData.
 */
using Carpa.Web.Script;
using SellaTix.Model.Model;

namespace SellaTix.Interface
{
    /// <summary>
    /// Goods download module (BusinessType.GoodsDownload).
    /// </summary>
    public interface IGoodsDownloadBLL
    {
        void Export(IHashObjectList list);

        ResultData Download(int isOk);

        ResultData ReplaceToGoods(string ptypeId, string parId);
    }
}
