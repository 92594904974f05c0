using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Emp
{
    /// <summary>
    /// 业务员、【自定义属性】导购员、配送员同步返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class EmpSyncResponse : ApiResponse
    {   /// <summary>
        /// 营业员、【自定义属性】导购员
        /// </summary>
        public List<EmpError> Clerks { get; set; } = new List<EmpError>();
    }

    /// <summary>
    /// 错误明细
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class EmpError
    {
        /// <summary>
        /// Erp_ID
        /// </summary>
        public string ErpId { get; set; }
        /// <summary>
        /// 营业员编码
        /// </summary>
        public string ClerkCode { get; set; }

        /// <summary>
        /// 营业员名称
        /// </summary>
        public string ClerkName { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
