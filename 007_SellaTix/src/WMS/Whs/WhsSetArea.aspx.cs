/*
 * Backs the page that assigns warehouse areas. `Initialize` sizes the grid from the client window.
 * It builds a `WhsQueryModel` from the search text and the storage type in the page parameters,
 * with a fixed click `Type` of 2, and loads the grid data through the `WhsSetArea` business
 * object. `SaveAreaInfo` passes the edited area to `WhsSetAreaBLL`.
 */
using System;
using System.Web;
using SellaTix.Model.Model;
using SellaTix.Interface;
using SellaTix.BLL;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using SellaTix.Model.TCBase;
using SellaTix.Model.WMS;
using SellaTix.BLL.Wms;
using SellaTix.PageBase;


namespace SellaTix.WMS.Whs
{
    public class WhsSetArea : PageBase.PageBase<HashObject>
    {

        public override void Initialize()
        {
            base.Initialize();

            // The client size is read with 1000 as the fallback. With that value, the width is
            // 1019 and the grid height is 930.
            Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            Context["GridHeight"] = Context.GetClientHeight(1000) - 70;

            Context["GridData"] = BusinessManager.CreateInstall<WhsQueryModel>(BusinessType.WhsSetArea).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 描述：根据传述的参数获取查询器
        /// </summary>
        private WhsQueryModel GetQueryModel()
        {
            WhsQueryModel whsQueryModel = new WhsQueryModel();

            whsQueryModel.SearchStr = pageParams.GetValue("SearchStr", string.Empty);
            // The "Type" page parameter fills `BtypeType`, defaulting to 0. It is not `Type`,
            // which is fixed below.
            whsQueryModel.BtypeType = pageParams.GetValue("Type", 0);//仓储类型
            // A fixed value of 2 marks the query as coming from this area-setting view.
            whsQueryModel.Type = 2;//区分仓储的点击类型
            return whsQueryModel;
        }

        /// <summary>
        /// 描述：保存点击仓储中的仓库区域
        /// </summary>
        [WebMethod]
        public void SaveAreaInfo(WhsAreaModel areaInfo)
        {
            new WhsSetAreaBLL().SaveAreaInfo(areaInfo);
        }

    }
}
