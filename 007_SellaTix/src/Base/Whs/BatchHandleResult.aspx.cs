/*
 * Result dialog for batch jobs: Initialize turns the dataSource parameter into typed
 * BatchErrorMessage rows and chooses the caption of the code column from the type parameter.
 */
using System;
using System.Collections.Generic;
using Carpa.Web;
using Carpa.Web.Script;
using SellaTix.Model.Base.Whs;
using SellaTix.Utils;
using System.Web.Services;
using SellaTix.Model.Model;
using SellaTix.BLL.Base.BType;
using SellaTix.Model.Enumeration;
using SellaTix.Interface;
using SellaTix.BLL;
using SellaTix.BLL.Base.Goods;


namespace SellaTix.Base.Whs
{
	public partial class BatchHandleResult : Carpa.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();
            
            Context["dataSource"] = StringHelper.DeserializeJson<List<BatchErrorMessage>>(StringHelper.SerializeJson(pageParams["dataSource"]));
            // Whs, WhsPt and WMS select the captions for warehouse code, storage location code and
            // order number. Any other type, including a missing one that Convert.ToString turns
            // into an empty string, gets the serial number caption.
            if (Convert.ToString(pageParams["type"]) == "Whs")
            {
                Context["Code"] = "仓库编码";
            }
            else if (Convert.ToString(pageParams["type"]) == "WhsPt")
            {
                Context["Code"] = "货位编码";
            }
            else if (Convert.ToString(pageParams["type"]) == "WMS")
            {
                Context["Code"] = "订单编号";
            }
            else
            {
                Context["Code"] = "序列号";
            }
            // Both keys are optional: ServiceTypeName defaults to the OrderOutStockManage type
            // name shown, and IsShowButton defaults to false.
            Context["ServiceTypeName"] = pageParams.ContainsKey("ServiceTypeName") ? pageParams["ServiceTypeName"] : "SellaTix.WMS.OrderOutStock.OrderOutStockManage";
            Context["IsShowButton"] = pageParams.ContainsKey("IsShowButton") ? pageParams["IsShowButton"] : false;
        }
	}
}
