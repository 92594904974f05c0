using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Goods
{
    /// <summary>
    /// Name and code filters are both lists. ReturnType starts at 1, the plain type, unless another
    /// value is set.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class GoodsGetEntity
    {
        /// <summary>
        /// 获取第几页数据
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// 每页获取的数量
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 标题名称
        /// </summary>
        public List<string> GoodsName { get; set; }

        /// <summary>
        /// 货品编码
        /// </summary>
        public List<string> GoodsCode { get; set; }

        /// <summary>
        /// 带条码--1为普通；2为条码；3为序列号
        /// </summary>
        public int ReturnType { get; set; } = 1;
    }
}
