/*
 * Adds a general search string and an exact-match search string to DbQueryParams.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCBaseQueryModel : DbQueryParams
    {
        ///搜索内容
        public String SearchStr { get; set; }
        ///搜索内容(精确匹配)
        public String ExactSearchStr { get; set; }
    }
}
