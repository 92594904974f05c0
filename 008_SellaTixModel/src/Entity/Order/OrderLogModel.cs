/*
 * One log entry for a bill: its content text and a timestamp that defaults to the local
 * DateTime.Now taken when the object is constructed, unless a value is assigned.
 */
using System;

namespace SellaTix.Model.Entity.Order
{
    [Serializable]
    public class OrderLogModel
    {
        #region 属性

        public long BillID { get; set; }
        /// <summary>
        /// 日志时间
        /// </summary>
        private DateTime logTime = DateTime.Now;
        /// <summary> 日志时间戳 </summary>
        public DateTime LogTime { get { return logTime; } set { logTime = value; } }

        /// <summary> 日志内容 </summary>
        public string Content { get; set; }
        #endregion
    }
}
