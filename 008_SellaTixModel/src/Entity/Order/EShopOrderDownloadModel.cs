using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.Entity.Order
{
    /// <summary>
    /// 订单下载查询条件Model
    /// </summary>
    [Serializable]
    public class EShopOrderDownloadModel : SpQueryParams
    {
    }
}
