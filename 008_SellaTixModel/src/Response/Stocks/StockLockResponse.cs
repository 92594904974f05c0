using Carpa.Web.Ajax;
using System;

namespace SellaTix.Model.Response.Stocks
{   
    /// <summary>
    /// 库存锁定解锁返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockLockResponse : ApiResponse
    {
        

    }
}
