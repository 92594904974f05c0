using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 售货出库
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsStockoutOrderCreateEntity : DBModel
    {
        /// <summary>
        /// 出库单信息(一个单位可能一次下达多个零售订单)
        /// </summary>
        public List<StockoutOrderCreateModel> orders { get; set; }
    }
}
