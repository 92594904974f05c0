/*
 * Declares goods sync operations that answer with ResultData. DoSync and DoDeleteSync take lists
 * of string keys, with isTypeId false and barTypeId 1 unless the caller passes others.
 */
using System.Collections.Generic;
using Carpa.Web.Script;
using SellaTix.Model.Model;

namespace SellaTix.Interface
{
    /// <summary>
    /// Goods sync module (BusinessType.GoodsSync).
    /// </summary>
    public interface IGoodsSyncBLL
    {
        ResultData QueryCategoryListData(IHashObject pageParams);

        ResultData DoSync(List<string> syncList, bool isTypeId = false, int barTypeId = 1);

        ResultData DoDeleteSync(List<string> deleteSyncList, bool isTypeId = false);
    }
}
