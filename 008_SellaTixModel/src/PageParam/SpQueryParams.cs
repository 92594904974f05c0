/*
 * Adds paging and ordering inputs to the base query flags: page number, page size, sort field and
 * a descending switch.
 */
using System;

namespace SellaTix.Model.PageParam
{
    [Serializable]
    public class SpQueryParams : BaseQueryParams
    {
        public Int32 PageNo { get; set; }
        public Int32 PageSize { get; set; }
        public String OrderField { get; set; }
        public Boolean IsOrderDesc { get; set; }
    }
}
