using System.Collections.Generic;

namespace SellaTix.Model.Response.WhsPT
{
    /// <summary>
    /// 仓位同步返回
    /// </summary>
    public class WhsPtSyncResponse : ApiResponse
    {
        /// <summary>
        /// 仓位集合
        /// </summary>
        public List<WhsPtError> Positons
        {
            get { return positons; }
            // The setter can replace the list with null.
            set { positons = value; }
        }
        /// <summary>
        /// Starts empty, so a sync with no failed positions returns an empty Positons list without
        /// a null check.
        /// </summary>
        private List<WhsPtError> positons = new List<WhsPtError>();
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    public class WhsPtError
    {
        /// <summary>
        /// 仓位编码
        /// </summary>
        public string PositonCode { get; set; }

        /// <summary>
        /// 仓位名称
        /// </summary>
        public string PositonName { get; set; }
        
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
