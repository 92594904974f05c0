/*
 * Error list for operator sync: each OperatorErrorMessage row has an operator code, an operator
 * name and a message, and Initialize builds these rows from the dataSource page parameter by
 * serializing it to JSON and reading it back.
 */
using System.Collections.Generic;
using Carpa.Web;
using Carpa.Web.Script;
using SellaTix.Utils;
namespace SellaTix.Base.Operator
{
    public class OperatorErrorMessage
    {
        public string OperatorCode { get; set; }

        public string OperatorName { get; set; }

        public string Message { get; set; }
    }

    public partial class OperatorSyncErrorList : Carpa.Web.Script.Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["dataSource"] = StringHelper.DeserializeJson<List<OperatorErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"]));
        }
    }
}
