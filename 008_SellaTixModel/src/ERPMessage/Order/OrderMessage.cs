/*
 * Order message holding an integer BType and two long values, ID and OldID.
 */
using SellaTix.Model.ERPMessage.Base;
using Newtonsoft.Json;

namespace SellaTix.Model.ERPMessage.Order
{
    public class OrderMessage
    {
        public int BType { get; set; }
        public long ID { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long OldID { get; set; }
    }
}
