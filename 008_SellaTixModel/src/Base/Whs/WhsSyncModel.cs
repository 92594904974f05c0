/*
 * Warehouse query parameters on DbQueryParams: a search column and text, warehouse code, upload
 * flag, stock type, KTypeID and a ShowUpload switch.
 */
using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Base.Whs
{
    /// <summary>
    /// 仓库资料下载实体
    /// </summary>
    [Serializable]
    public class WhsSyncModel : DbQueryParams
    {
        /// <summary>
        /// Defaults are ShowUpload false, WhsCode empty and UpFlag -1, the value the employee and
        /// goods query models document as all states.
        /// </summary>
        private bool showUpload = false;
        private string whsCode= string.Empty;
        private int upFlag = -1;

        public bool ShowUpload { get => showUpload; set => showUpload = value; }
        /// <summary>
        /// 仓库编号,
        /// </summary>
        public string WhsCode { get => whsCode; set => whsCode = value; }
        /// <summary>
        /// 查询方式
        /// </summary>
        public WhsQueryColumns FindType { get; set; }
        /// <summary>
        /// 查询内容
        /// </summary>
        public string FindText { get; set; }
        public int UpFlag { get => upFlag; set => upFlag = value; }
        /// <summary>
        /// 5账户期初 6非账户期初
        /// </summary>
        public int StockType { get; set; }

        public string KTypeID { get; set; }
    }
}
