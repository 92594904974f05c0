/*
 * Backs the order reconciliation report page. Initialize first runs the ReportPageParent chain,
 * which sets defaults, loads grid data and loads permissions for the menu from GetMenuID. It then
 * sizes the page from optional width and height query values, fills the shop drop-down and decides
 * by ERP product whether the item column appears and under what heading. It finishes by setting
 * the default filter. GetDetailData and DoDeleteBill pass ids straight to the EShopOrderManageBLL
 * field.
 */
using System;
using System.Collections.Generic;

using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Entity.Order;
using SellaTix.BLL.Order;
using SellaTix.PageBase;
using SellaTix.Utils;
using SellaTix.BLL;

namespace SellaTix.Order
{
    [NeedLogin]
    public partial class OrderReconciliation : ReportPageParent<OrderReconciliationModel>
    {
        #region 成员变量
        /// <summary>
        /// 订单管理业务
        /// </summary>
        private EShopOrderManageBLL ebll = new EShopOrderManageBLL();
        #endregion

        #region 页面事件

        public override void Initialize()
        {
            base.Initialize();

            if (!string.IsNullOrEmpty(Request.QueryString["width"]))
            {
                // Overrides the width PageBase set. The query value must be integer text for
                // int.Parse; for example, width=1200 gives 1180.
                Context["DefaultWidth"] = int.Parse(Request.QueryString["width"]) - 20;
            }
            else
            {
                Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            }
            if (!string.IsNullOrEmpty(Request.QueryString["height"]))
            {
                Context["DefaultHeight"] = int.Parse(Request.QueryString["height"]) - 30;
                // With height=800 the page gets 770 and the grid gets 800 / 2 - 152 = 248, using
                // integer arithmetic.
                Context["GridHeight"] = int.Parse(Request.QueryString["height"]) / 2 - 152;
            }
            else
            {
                Context["DefaultHeight"] = Context.GetClientHeight(700);
                Context["GridHeight"] = Context.GetClientHeight(1000) / 2 - 140;
            }
            //绑定网店项目下拉数据
            Context["EShopItems"] = ebll.GetEShopList();
            //设置显示数量的小数位数
            Context["QtyDit"] = 4;
            //设置显示单价的小数位数
            Context["PriceDit"] = 8;
            //设置显示金额的小数位数
            Context["TotalDit"] = 2;

            bool itemColumnVisible = true;
            string itemColumnName = "自由项";

            if (DefaultSetting.Product == ERPProduct.Retail
                || DefaultSetting.Product == ERPProduct.RetailSmall)
            {
                // For the two retail products, the column shows only when the version check
                // returns the Flavor value.
                itemColumnVisible = ProductUtils.CheckLorveViaVersion() == (int)SoftVersion.Flavor;

                itemColumnName = "口味";
            }
            else if (DefaultSetting.Product == ERPProduct.Warehouse
                || DefaultSetting.Product == ERPProduct.WarehouseSmall)
            {
                itemColumnName = "颜色尺码";
            }
            else
            {
                // Products other than retail and warehouse never show the item column.
                itemColumnVisible = false;
            }

            Context["ItemColumnVisible"] = itemColumnVisible;
            Context["itemColumnName"] = itemColumnName;

            IHashObject Vm = new HashObject();

            var start = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            var end = DateTime.Now.ToString("yyyy-MM-dd");
            Vm["StartDate"] = start;
            Vm["EndDate"] = end;
            Vm["OrderStatus"] = 9;
            Vm["OrderType"] = 0;
            Context["data"] = Vm;
        }

        public override BusinessType GetBusinessType()
        {
            return BusinessType.OrderReconciliation;
        }
        
        [WebMethod]
        public IHashObject GetDetailData(long billID)
        {
            return ebll.GetDetailData(billID);
        }

        [WebMethod]
        public void DoDeleteBill(List<long> billIDs)
        {
            ebll.DeleteBill(billIDs);
        }
        #endregion


        /// <summary>
        /// ReportPageParent.GetLimit uses this menu id to load the operation permissions it
        /// publishes to Context.
        /// </summary>
        protected override SellaTix.Model.Enumeration.MenuID GetMenuID()
        {
            return MenuID.EShop_Recon;
        }
    }
}
