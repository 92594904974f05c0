/*
 * Adds Start, which is -1 whenever the caller leaves it unset.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCShopModel : TCBaseQueryModel
    {
        public int Start { get; set; } = -1;
    }
}
