/*
 * Query parameters for listing employees to sync: page and size, a search column and text, UpFlag
 * defaulting to -1 (all states), and ErpIds, which starts empty rather than null.
 */
using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Base.Emp
{
    [Serializable]
    public class EmpSyncDbQueryModel : DbQueryParams
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public EmpSyncQueryColumns SearchField { get; set; }
        public string SearchText { get; set; }
        /// <summary>
        /// 0未上传 1上传成功 2上传失败,-1代表全部
        /// </summary>
        public int UpFlag { get; set; } = -1;
        public bool IsMsgApi { get; set; }

        public List<string> ErpIds { get; set; } = new List<string>();
    }
}
