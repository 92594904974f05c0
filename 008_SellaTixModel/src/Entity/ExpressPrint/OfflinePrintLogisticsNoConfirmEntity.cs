using System;
using Carpa.Web.Ajax;
using System.Collections.Generic;
using SellaTix.Model.ExpressPrint;

namespace SellaTix.Model.Entity.ExpressPrint
{
    /// <summary>
    /// 成功打印回写
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OfflinePrintLogisticsNoConfirmEntity : DBModel
    {
        /// <summary>
        /// 公共参数
        /// </summary>
        public ExpressParam param { get; set; }

        /// <summary>
        /// 快递单数据对象
        /// </summary>
        public List<PrintData> reqeustDataList { get; set; }
    }
}
