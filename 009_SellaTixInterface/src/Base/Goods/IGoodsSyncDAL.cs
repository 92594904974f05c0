using System.Collections.Generic;
using System.Data;
using Carpa.Web.Script;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.WMS.Goods;

namespace SellaTix.Interface.Base.Goods
{
    /// <summary>
    /// Goods sync data access, created per product by DataAccessFactory.
    /// </summary>
    public interface IGoodsSyncDAL : IDataAccessDAL
    {
        DataTable QueryListData(GoodsSyncModel queryParams);

        DataTable QueryGoodsCategoryList(IHashObject pageParams);

        List<GoodsInfo> QuerySyncList(GoodsSyncModel queryParams);

        /// <summary>
        /// Sets UpFlag of the listed goods to tag; callers that pass no tag mark them uploaded (1).
        /// </summary>
        void UpdateData(List<GoodsInfo> list, int tag = 1);

        DataTable QueryGoodsUpFlag(List<string> erpId);

        List<WMSGoodsInfo> GetWMSGoodsList(GoodsSyncModel queryParams, int flag, int accountId);
    }
}
