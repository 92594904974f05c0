/*
 * Base message type that gives derived ERP messages a single string ID.
 */
using SellaTix.Model.ERPMessage.Base;

namespace SellaTix.Model.ERPMessage.Base
{
    #region
    public class BaseMessage
    {
        public string ID { get; set; }
    }
    #endregion
}
