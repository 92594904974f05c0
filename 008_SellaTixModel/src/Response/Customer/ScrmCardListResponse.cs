using System.Collections.Generic;

namespace SellaTix.Model.Response.Customer
{
    /// <summary>
    /// Does not derive from ApiResponse, so it has no Code or Message. Data is null until set.
    /// </summary>
    public class ScrmCardListResponse
    {
        public IList<ScrmCardResult> Data { set; get; }
    }

    public class ScrmCardResult
    {
        /// <summary>
        /// 创建时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string CreateTime { set; get; }
        /// <summary>
        /// 创建方式[Add:添加, Link:导入]
        /// </summary>
        public string GrantType { set; get; }
        /// <summary>
        /// 卡详情地址
        /// </summary>
        public string CardUrl { set; get; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { set; get; }
        /// <summary>
        /// 卡别名
        /// </summary>
        public string CardAlias { set; get; }
        /// <summary>
        /// Defaults to false when the reply leaves it out.
        /// </summary>
        public bool IsAvailable { set; get; }
    }
}
