using System;
using Carpa.Web.Ajax;
using System.Collections.Generic;
using SellaTix.Model.ExpressPrint;

namespace SellaTix.Model.Entity.ExpressPrint
{
    /// <summary>
    /// 更新快递单数据，用于快递单打印成功之后，对快递单数据状态改变进行更新（即入库和发货都走完），以及防止快递单多次使用
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OfflinePrintLogisticsNoUpdateEntity : DBModel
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
