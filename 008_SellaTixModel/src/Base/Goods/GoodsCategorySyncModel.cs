using System;

namespace SellaTix.Model.Base.Goods
{
    /// <summary>
    /// 货品类别下载实体
    /// </summary>
    [Serializable]
    public class GoodsCategorySyncModel
    {
        /// <summary>
        /// 货品类别ID
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 父级货品类别ID
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// 货品类别名称
        /// </summary>
        public string PFullname { get; set; }

    }
}
