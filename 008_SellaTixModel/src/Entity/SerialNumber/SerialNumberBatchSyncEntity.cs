using System;
using System.Collections.Generic;

using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.SerialNumber
{
    /// <summary>
    /// 串号同步
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SerialNumberBatchSyncEntity
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string ActionType { get;set; }
        /// <summary>
        /// 条目
        /// </summary>
        public List<SerialData> Items { get;set; }
    }

    /// <summary>
    /// SerialData串号信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SerialData
    {
        /// <summary>
        /// 货品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 货品编号
        /// </summary>
        public string GoodsErpID { get; set; }
        /// <summary>
        /// 仓库编号
        /// </summary>
        public string WhsErpID { get; set; }
        /// <summary>
        /// SKU编号
        /// </summary>
        public string SKUErpID { get; set; }
        /// <summary>
        /// WhsPT编号
        /// </summary>
        public string WhsPtErpID { get; set; }
        /// <summary>
        /// 串号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get;set;}

    }
}
