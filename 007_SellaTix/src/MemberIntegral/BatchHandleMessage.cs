/*
 * Page setup that converts the required dataSource parameter into a typed list of save-error
 * entries through a JSON round trip.
 */
using System.Collections.Generic;
using SellaTix.PageBase;
using Carpa.Web.Script;
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;

namespace SellaTix.MemberIntegral
{
    public class BatchHandleMessage:Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["dataSource"] = pageParams["dataSource"].SerializeJson().DeserializeJson<List<SaveVipCardErrorEntity>>();
        }
    }
}
