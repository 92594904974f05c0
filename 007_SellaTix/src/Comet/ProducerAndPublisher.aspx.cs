/*
 * Producer page: each call to Produce builds a message from a fixed prefix and the server's
 * current time, passes it to MessageAsyncHandler.AddMsg and returns the same text to the caller.
 */
using System;
using Carpa.Web.Ajax;
using System.Data.SqlClient;
using Carpa.Web.Script;
using Carpa.Web;
using SellaTix.Utils;
using SellaTix.Model.Base.Whs;
using SellaTix.Model;
using SellaTix.BLL.Base.Whs;
using SellaTix.BLL;
using SellaTix.BLL.Comet;

namespace SellaTix.Comet
{
    public partial class Producer : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public string Produce()
        {
            string msg = "产品" + DateTime.Now.ToString();
            MessageAsyncHandler.AddMsg(msg);

            return msg;
        }
    }
}
