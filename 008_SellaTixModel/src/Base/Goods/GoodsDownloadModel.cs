using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Base.Goods
{
    /// <summary>
    /// 货品下载实体
    /// </summary>
    [Serializable]
    public class GoodsDownloadModel: DbQueryParams
    {
        /// <summary>
        /// 查询方式
        /// </summary>
        public GoodsDownloadFindType FindType { get; set; }
        /// <summary>
        /// 查询内容
        /// </summary>
        public string FindText { get; set; }
    }
}
