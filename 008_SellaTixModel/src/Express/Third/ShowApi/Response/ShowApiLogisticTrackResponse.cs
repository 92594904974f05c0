using System;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;

namespace SellaTix.Model.Express.Third.ShowApi.Response
{
    /// <summary>
    /// 物流追踪响应
    /// </summary>
    [Serializable]
    public class ShowApiLogisticTrackResponse
    {

       /// <summary>
        /// 快递公司名
        /// </summary>
        [JsonProperty(PropertyName = "expTextName")]
        public string ExpTextName { get; set; }

        /// <summary>
        /// 快递公司拼音
        /// </summary>
        [JsonProperty(PropertyName = "expSpellName")]
        public string ExpSpellName { get; set; }

        /// <summary>
        /// 快递单号
        /// </summary>
        [JsonProperty(PropertyName = "mailNo")]
        public string MailNo { get; set; }

        /// <summary>
        /// 最后一条物流信息时间
        /// </summary>
        [JsonProperty(PropertyName = "update")]
        public string Update { get; set; }

        /// <summary>
        /// 距离最后一条物流信息的时间间隔，X分钟前
        /// </summary>
        [JsonProperty(PropertyName = "updateStr")]
        public string UpdateStr{ get; set; }

        /// <summary>
        /// 快递公司服务电话
        /// </summary>
        [JsonProperty(PropertyName = "tel")]
        public string Tel { get; set; }

        /// <summary>
        /// 物流信息条数
        /// </summary>
        [JsonProperty(PropertyName = "dataSize")]
        public int DataSize { get; set; }

        /// <summary>
        /// 物流状态，2：在途中 3：签收 4：问题件 5：转单
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 返回码 0表示成功
        /// </summary>
        [JsonProperty(PropertyName = "ret_code")]
        public int RetCode { get; set; }

        /// <summary>
        /// 快递单号格式正确则返回true 否则返回false
        /// </summary>
        [JsonProperty(PropertyName = "flag")]
        public bool Flag { get; set; }

        /// <summary>
        /// 返回消息 flag为false时返回的原因注释
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }

        /// <summary>
        /// 快递公司网站一天内查询次数达到上限后的提示
        /// </summary>
        [JsonProperty(PropertyName = "queryTimes")]
        public string QueryTimes { get; set; }

        /// <summary>
        /// 物流详细信息
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public SortedSet<DeliveryEntry> Data { get; set; } = new SortedSet<DeliveryEntry>(new DeliveryEntrySortComparer(true));

        /// <summary>
        /// 可能的快递公司列表
        /// </summary>
        [JsonProperty(PropertyName = "possibleExpList")]
        public List<PossibleExpress> PossibleExpList { get; set; } = new List<PossibleExpress>();


        #region 内部类

        /// <summary>
        /// Orders DeliveryEntry items by Time for the SortedSet in Data. Because a SortedSet keeps
        /// only one of any items that compare equal, entries with the same Time are then ordered
        /// by Context, so only entries that match in both Time and Context keep just one.
        /// </summary>
        public class DeliveryEntrySortComparer : IComparer<DeliveryEntry>
        {
            /// <summary>
            /// Defaults to false, so an instance built without the flag sorts oldest first.
            /// </summary>
            private bool desc;
            /// <summary>
            /// Time is a DateTime, not a string, so the case-insensitive part never applies. The
            /// values fall through to ordinary DateTime comparison.
            /// </summary>
            System.Collections.CaseInsensitiveComparer caseiComp = new System.Collections.CaseInsensitiveComparer();

            /// <summary>
            /// Gives ascending order. Data uses the other constructor with true instead.
            /// </summary>
            public DeliveryEntrySortComparer() { }

            /// <summary>
            /// Pass true for newest first, which is what Data uses, or false for oldest first.
            /// </summary>
            public DeliveryEntrySortComparer(bool isdesc)
            {
                desc = isdesc;
            }

            /// <summary>
            /// x and y are dereferenced without a check, so a null entry added to the set throws
            /// NullReferenceException.
            /// </summary>
            public int Compare(DeliveryEntry x, DeliveryEntry y)
            {
                int result;
                if (this.desc)
                {
                    // Arguments are swapped so that later times sort first. For example, 10:00
                    // comes before 09:00.
                    result = caseiComp.Compare(y.Time, x.Time);
                }
                else
                {
                    // Natural order, so 09:00 comes before 10:00.
                    result = caseiComp.Compare(x.Time, y.Time);
                }
                return result != 0 ? result : string.CompareOrdinal(x.Context, y.Context);
            }

        }
        #endregion
    }

    /// <summary>
    /// 可能快递响应
    /// </summary>
    [Serializable]
    public class PossibleExpress
    {

        /// <summary>
        /// 快递公司简称
        /// </summary>
        [JsonProperty(PropertyName = "simpleName")]
        public string SimpleName { get; set; }

        /// <summary>
        /// 快递公司名称
        /// </summary>
        [JsonProperty(PropertyName = "expName")]
        public string ExpName { get; set; }

    }

    /// <summary>
    /// 物流明细
    /// </summary>
    [Serializable]
    public class DeliveryEntry
    {

        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public DateTime Time { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "context")]
        public string Context { get; set; }
    }
}
