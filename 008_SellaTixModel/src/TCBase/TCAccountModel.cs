/*
 * Account query parameters: the shared search strings plus a string user ID.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCAccountModel : TCBaseQueryModel
    {
        public string UserID { get; set; }
    }
}
