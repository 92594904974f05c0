using SellaTix.Model.Base.Goods;
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.Goods
{
    /// <summary>
    /// WMS同步ERP饿商品数据
    /// </summary>
    [Serializable()]
    public class WmsGoodsSyncModel : GoodsSyncModel
    {
    }
}
