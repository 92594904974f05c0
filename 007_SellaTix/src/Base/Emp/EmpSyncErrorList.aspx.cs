/*
 * Error list for employee sync: each EmpErrorMessage row has a clerk code, a clerk name and a
 * message, and Initialize builds these rows from the dataSource page parameter by serializing it
 * to JSON and reading it back.
 */
using System.Collections.Generic;
using Carpa.Web;
using Carpa.Web.Script;
using SellaTix.Utils;

namespace SellaTix.Base.Emp
{
    public class EmpErrorMessage
    {
        public string ClerkCode { get; set; }

        public string ClerkName { get; set; }

        public string Message { get; set; }
    }

    public partial class EmpSyncErrorList : Carpa.Web.Script.Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["dataSource"] = StringHelper.DeserializeJson<List<EmpErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"]));
        }
    }
}
