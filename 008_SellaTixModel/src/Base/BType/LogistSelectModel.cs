using SellaTix.Model.TCBase;
using System;

namespace SellaTix.Model.Base.BType
{
    /// <summary>
    /// MRC05010BLL.aspx-往来单位物流信息-查询实体
    /// </summary>
    [Serializable]
    public class LogistSelectModel : TCBaseQueryModel
    {
        /// <summary>
        /// 往来单位物流信息ｉｄ
        /// </summary>
        public int LogistID { get; set; }
        /// <summary>
        /// 往来单位编号
        /// </summary>
        public string LogistCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string LogistName { get; set; }
    }
}
