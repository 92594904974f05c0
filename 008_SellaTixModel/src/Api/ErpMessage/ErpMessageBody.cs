namespace SellaTix.Model.Api.ErpMessage
{
    using System;

    /// <summary>
    /// 钉钉推送消息体
    /// </summary>
    public class ErpMessageBody : BaseModel
    {
        /// <summary>
        /// 消息类型(0-确认消息；1-审核消息；2-业务通知)
        /// </summary>
        public int Category { get; set; }

        /// <summary>
        /// 消息细分类型(category=2时为：0-网店、1-监控、2-库存预警)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 消息内容(需要model.type.toString 再次转换)
        /// </summary>
        public string Data { get; set; }
    }
}
