/*
 * Progress dialog for batch stock or serial-number sync: Initialize removes duplicate bill
 * numbers, stores their count as TotalBill, and passes the caller's handler settings on to the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web;
using Carpa.Web.Script;

namespace SellaTix.Base.Whs
{
    public partial class BatchOtherHandlerMessage : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            object[] billNoListObj = pageParams["BillNoList"] as object[];
            // Distinct uses default equality, so bill numbers A1, A2, A1 give a TotalBill of 2.
            IEnumerable<object> data = billNoListObj.Distinct();
            Context["BillNoList"] = data;
            Context["TotalBill"] = data.Count();
            Context["HandlerType"] = pageParams["HandlerType"];
            bool isShowButton = false;
            // Only the HandSyncStockByStockID handler gets the stock title; any other handler gets
            // the serial-number sync title.
            Context["Title"] = pageParams["HandlerType"].ToString() == "HandSyncStockByStockID" ? "库存" : "序列号同步";
            Context["ServiceTypeName"] = pageParams["ServiceTypeName"];
            Context["Ely"] = pageParams["Ely"];
            Context["IsShowButton"] = isShowButton;
        }
    }
}
