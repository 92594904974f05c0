using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Base.BType
{
    /// <summary>
    /// 往来单位下载实体
    /// </summary>
    [Serializable]
    public class BTypeSyncModel : DbQueryParams
    {
        /// <summary>
        /// 0未上传 1上传成功 2上传失败,-1代表全部
        /// </summary>
        public int IsSync { get; set; }
        /// <summary>
        /// 查询结果列 查询结果列
        /// 2往来单位名称BTypeName
        /// </summary>
        public int ColumnName { get; set; }
        /// <summary>
        /// 查询结果的值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// These filters can be combined with FindType and FindText.
        /// </summary>
        public string BTypeCode { get; set; }
        public string BTypeID { get; set; }
        /// <summary>
        /// Unlike the other sync queries, UpFlag has no -1 default here and starts at 0.
        /// </summary>
        public int UpFlag { get; set; }
        /// <summary>
        /// 查询方式
        /// </summary>
        public BTypeQueryColumns FindType { get; set; }
        /// <summary>
        /// 查询内容
        /// </summary>
        public string FindText { get; set; }
    }
}
