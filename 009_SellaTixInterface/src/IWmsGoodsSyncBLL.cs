/*
 * Declares WMS goods sync. DoSync takes string keys with a WMSAccountInfo, and barTypeId is 1 when
 * omitted. The category list query reads its parameters from an IHashObject.
 */
using System.Collections.Generic;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;

namespace SellaTix.Interface
{
    /// <summary>
    /// WMS goods sync module (BusinessType.WmsGoodsSync).
    /// </summary>
    public interface IWmsGoodsSyncBLL
    {
        ResultData DoSync(List<string> syncList, WMSAccountInfo accountInfo, int barTypeId = 1);

        ResultData QueryCategoryListData(IHashObject pageParams);
    }
}
