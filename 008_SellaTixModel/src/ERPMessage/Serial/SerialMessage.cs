/*
 * Serial-number message made of plain string fields for the warehouse, the goods ID and name, and
 * the serial itself.
 */
using Carpa.Web.Ajax;

namespace SellaTix.Model.ERPMessage.Serial
{
    /// <summary>
    /// 序列号
    /// </summary>
    public class SerialMessage
    {
        public string whsID { get; set; }
        public string whsPtID { get; set; }
        public string goodsName { get; set; }
        public string goodsID { get; set; }
        public string serial { get; set; }
    }
}
