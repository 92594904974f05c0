using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Base.Account
{
    /// <summary>
    /// 账户余额下载实体
    /// </summary>
    [Serializable]
    public class AccountSyncModel : DbQueryParams
    {
        /// <summary>
        /// 0未上传 1上传成功 2上传失败,-1代表全部
        /// </summary>
        public int IsSync { get; set; }
        /// <summary>
        /// 查询结果列 查询结果列
        /// </summary>
        public int ColumnName { get; set; }
        /// <summary>
        /// 查询结果的值
        /// </summary>
        public string Value { get; set; }
    }
}
