using System.Collections.Generic;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// 组装模板
    /// </summary>
    public class AllMouldModel
    {
        /// <summary>
        /// 模板
        /// </summary>
        public List<LogisticsMouldModel> AllMould { get; set; }

        /// <summary>
        /// 物流类型
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 类型 云模板1 本地模板2
        /// </summary>
        public int IsSys { get; set; }
    }
}
