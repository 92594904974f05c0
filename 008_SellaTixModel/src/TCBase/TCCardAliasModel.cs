/*
 * Adds a shop ID, EShopID, to the shared search strings for card alias queries.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCCardAliasModel : TCBaseQueryModel
    {
        public int EShopID { get; set; }
    }
}
