using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Stocks
{
    /// <summary>
    /// 库存锁定状态
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockLockEntity : DBModel
    {
    }
}
