/*
 * Goods query parameters: the shared search strings plus a SearchFW boolean switch.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCGoodsModel : TCBaseQueryModel
    {
        public bool SearchFW { get; set; }
    }
}
