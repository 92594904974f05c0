using System;
using Carpa.Web.Script;

namespace SellaTix.Model.Model
{
    /// <summary>
    /// 统一数据返回Model
    /// Hash结构
    /// </summary>
    [Serializable]
    public class ResultHash
    {
       

        #region Property Funciton
        /// <summary>
        /// 执行过程中是否遇到异常
        /// </summary>
        public Exception ExResult { get; set; }

        /// <summary>
        /// 自定义消息，通常在发生异常的情况下，提示用户的操作方式。
        /// </summary>
        public string CustomData { get; set; }

        /// <summary>
        /// 后台程序处理结果
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 后台返回数据
        /// </summary>
        public IHashObject  Data { get; set; }

        /// <summary>
        /// 自定义错误码
        /// </summary>
        public int ErrorCode { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// A new instance has IsSuccess false, ErrorCode 0 and the references null. Serializing it
        /// needs the IHashObject in Data to be serializable as well.
        /// </summary>
        public ResultHash()
        {
        }
        #endregion
    }
}
