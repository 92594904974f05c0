/*
 * Describes the reply to a warehouse sync: an ApiResponse extended with a list of per-warehouse
 * entries. Each entry gives the warehouse code and name with an error message. Both classes carry
 * the Carpa EntityClass attribute with LowerCaseKey set.
 */
using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Whs
{
    /// <summary>
    /// 仓库同步返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WhsSyncResponse : ApiResponse
    {
        /// <summary>
        /// 仓库集合
        /// </summary>
        public List<WhsError> Warehouses
        {
            get { return warehouses; }
            set { warehouses = value; }
        }
        /// <summary>
        /// Starts as an empty list, so entries can be added without a null check, though the setter
        /// can still replace it.
        /// </summary>
        private List<WhsError> warehouses = new List<WhsError>();

    }

    /// <summary>
    /// 错误明细
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WhsError
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WhsCode { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WhsName { get; set; }
       
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
