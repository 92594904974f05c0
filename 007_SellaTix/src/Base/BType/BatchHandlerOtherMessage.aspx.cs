/*
 * Shows batch errors: Initialize serializes the loosely typed dataSource page parameter to JSON
 * and back, which turns it into a typed List of Model.Base.BType.Error for the view.
 */
using System.Collections.Generic;
using Carpa.Web;
using Carpa.Web.Script;
using SellaTix.Model.Base.BType;
using SellaTix.Utils;

namespace SellaTix.Base.BType
{
    public partial class BatchHandlerOtherMessage : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["dataSource"] = StringHelper.DeserializeJson<List<Model.Base.BType.Error>>(StringHelper.SerializeJson(pageParams["dataSource"]));
        }
    }
}
