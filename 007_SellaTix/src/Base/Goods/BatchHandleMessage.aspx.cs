/*
 * Progress dialog for batch goods handling: Initialize copies the caller's page parameters into
 * the view context. It removes duplicate ids from TypeIDList, stores their count as Total, and
 * turns an optional dataSource into typed ErrorMessage rows.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Script;
using Carpa.Web;
using SellaTix.Utils;
using System.Linq;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;

namespace SellaTix.Base.Goods
{
    public partial class BatchHandleMessage : Carpa.Web.Script.Page<HashObject>
    {
        private Interface.IGoodsSyncBLL goodsBll = (Interface.IGoodsSyncBLL)BusinessManager.CreateInstall<Model.Base.Goods.GoodsSyncModel>(BusinessType.GoodsSync);

        public override void Initialize()
        {
            base.Initialize();

            object[] typeListObj = pageParams["TypeIDList"] as object[];
            // Distinct uses each element's default equality, so an id list of 3, 5, 3 gives two
            // entries and a Total of 2.
            IEnumerable<object> data = typeListObj.Distinct(); 
            Context["ParID"] = pageParams.GetValue<string>("ParID", string.Empty);
            Context["TypeIDList"] = data;
            Context["Total"] = data.Count();
            Context["HandlerType"] = pageParams["HandlerType"];
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            // BarTypeID is 1 when the caller leaves it out.
            Context["BarTypeID"] = pageParams.GetValue<int>("BarTypeID", 1);
            // Without a dataSource key the view gets an empty list, not null.
            Context["dataSource"] = pageParams.Keys.Contains("dataSource") ? 
                StringHelper.DeserializeJson<List<ErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"]))
                : new List<ErrorMessage>();
            Context["BatchHandlerMax"] = 50;
        }

        public class ErrorMessage
        {
            public string GoodsCode { get; set; }

            public string Message { get; set; }
        }
    }
}
