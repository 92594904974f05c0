/*
 * Base for query parameter models, adding a run-query flag and a reporting-call flag to DBModel.
 */
using System;

namespace SellaTix.Model.PageParam
{
    [Serializable]
    public class BaseQueryParams : DBModel
    {
        ///执行查询
        public Boolean DoQuery { get; set; }
        ///报表调用
        public Boolean IsReporting { get; set; }
    }
}
