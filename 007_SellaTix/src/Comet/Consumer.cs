/*
 * Exposes message acknowledgement to the page script: ACK hands a message key to
 * MessageAsyncHandler, and Disconnect passes straight through to that handler's Disconnect.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.Comet;

namespace SellaTix.Comet
{
    public class Consumer : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public  void ACK(string msgKey)
        {
            MessageAsyncHandler.ACK(msgKey);
        }

        public void Disconnect() {
            MessageAsyncHandler.Disconnect();           
        }

    }
}
