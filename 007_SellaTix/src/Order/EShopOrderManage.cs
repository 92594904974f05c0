/*
 * Report page for online shop business sync. Initialize sizes the layout from query-string or
 * client dimensions and sets display precision. It also decides per product edition whether and
 * how the item column appears, sets default filters and the title, and decides whether the post
 * and stock-bill controls show. Detail lookup, deletion, draft ID retrieval and stock bill
 * creation are forwarded to a shared EShopOrderManageBLL field. BillPost posts each draft through
 * CreateBillBLL and reports the drafts whose ID changed. GetQueryParams marks the query as an
 * order query when the configured sale bill type is SellOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using SellaTix.Utils;
using Carpa.Web.Script;
using Carpa.Web.Ajax;
using SellaTix.Model.Entity.Order;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;
using StructureMap;
using SellaTix.Interface;
using SellaTix.Model.Model;
using SellaTix.Model.ERPMessage.Order;
using SellaTix.BLL.Order;
using SellaTix.Utils;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;


namespace SellaTix.Order
{
    [NeedLogin]
    public class EShopOrderManage : ReportPageParent<EShopOrderManageModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            if (!String.IsNullOrEmpty(Request.QueryString["width"]))
            {
                // A width passed in the query string is reduced by 20; otherwise 19 is added to
                // Context.GetClientWidth(1000).
                Context["DefaultWidth"] = int.Parse(Request.QueryString["width"]) - 20;
            }
            else
            {
                Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            }
            if (!String.IsNullOrEmpty(Request.QueryString["height"]))
            {
                // For example, height=800 gives DefaultHeight 770 and GridHeight 800/2-152 = 248;
                // int.Parse throws on non-numeric text.
                Context["DefaultHeight"] = int.Parse(Request.QueryString["height"]) - 30;
                Context["GridHeight"] = int.Parse(Request.QueryString["height"]) / 2 - 152;
            }
            else
            {
                Context["DefaultHeight"] = Context.GetClientHeight(700);
                Context["GridHeight"] = Context.GetClientHeight(1000) / 2 - 140;
            }
            Context["EShopItems"] = ebll.GetEShopList();
            Context["QtyDit"] = 4;
            Context["PriceDit"] = 8;
            Context["TotalDit"] = 2;
            bool itemColumnVisible = true;
            string itemColumnName = "自由项";
            // isBranch covers the ShopClient and ShopChain editions and gates both stock-bill
            // flags at the end of this method.
            bool isBranch = DefaultSetting.Product == ERPProduct.ShopClient || DefaultSetting.Product == ERPProduct.ShopChain;
            //是否显示辉煌口味信息
            if (DefaultSetting.Product == ERPProduct.PJExt || DefaultSetting.Product == ERPProduct.PL)
            {
                // For these editions the column shows only when the version check returns 4.
                itemColumnVisible = ProductUtils.CheckLorveViaVersion() == 4;
                itemColumnName = "口味";
            }
            //是否显示分支机构颜色尺码信息及显示信息的判断
            else if (DefaultSetting.Product == ERPProduct.Branch || DefaultSetting.Product == ERPProduct.LiteStore)
            {
                itemColumnName = "颜色尺码";
            }
            else
            {
                // Editions outside both groups hide the item column, while Branch and LiteStore
                // keep it visible under the colour-size label.
                itemColumnVisible = false;
            }
            Context["ItemColumnVisible"] = itemColumnVisible;
            Context["itemColumnName"] = itemColumnName;
            //查询条件的默认值
            IHashObject dataSource = new HashObject();
            // The default filter covers the last 30 days as yyyy-MM-dd text, including both ends.
            dataSource["StartDate"] = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            dataSource["EndDate"] = DateTime.Now.ToString("yyyy-MM-dd");
            dataSource["OrderStatus"] = 9;
            dataSource["StockOrderStatus"] = 9;
            dataSource["OrderType"] = 0;
            Context["data"] = dataSource;
            string title = "网店业务同步";
            string titleStr = Request.QueryString["title"];
            if (!string.IsNullOrEmpty(titleStr))
            {
                title = titleStr;
            }
            Context["Title"] = title;
            // The post button shows only for the Retail edition, when manual bill generation is
            // configured and LimitBLL.GetLimit(JurID.SaleBillAdd) is true.
            bool showBtn = (DefaultSetting.Product == ERPProduct.Retail)
                && SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.GenerateManual)
                && LimitBLL.GetLimit(JurID.SaleBillAdd);
            Context["ShowPost"] = showBtn;
            // Relies on an EShop_CreateBill value that must already be in Context, since this
            // method never sets it.
            Context["EShop_CreateStockBill"] = isBranch && SysConfig.ConfigData.StockType == 3 && Convert.ToBoolean(Context["EShop_CreateBill"]);
            Context["StockBillVisible"] = isBranch && SysConfig.ConfigData.StockType == 3;
        }
        public override BusinessType GetBusinessType()
        {
            return Model.Enumeration.BusinessType.EShopOrderManage;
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
        /// <summary>
        /// Initialized with the page instance, so every web method uses the same BLL object.
        /// </summary>
        private EShopOrderManageBLL ebll = new EShopOrderManageBLL();
        protected override MenuID GetMenuID()
        {
            return MenuID.EShop_BussSync;
        }

        /// <summary>
        /// 获取有效订单包含的draftIds
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<long> GetDraftIDs()
        {
            // Returns null, not an empty list, when manual generation is not configured.
            if (!SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.GenerateManual))
                return null;
            IBillHandle billHandle = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());
            // The product-specific handler runs its delivery-bill step before the draft IDs are
            // read.
            billHandle.GetDeliveryBills();
            return ebll.GetDraftIDs();
        }

        /// <summary>
        /// 过账网店零售单据
        /// </summary>
        /// <param name="drafIDs"></param>
        [WebMethod]
        public ResultData BillPost(List<long> drafIDs)
        {
            ResultData o = new ResultData();
            //分店连账情况
            IBillHandle billHandle = ObjectFactory.GetNamedInstance<IBillHandle>(DefaultSetting.Product.ToString());
            List<OrderMessage> msg = new List<OrderMessage>();
            CreateBillBLL bll = new CreateBillBLL();

            for (int i = 0; i < drafIDs.Count; i++)
            {
                long id = drafIDs[i];
                BillPostData data = new BillPostData
                {
                    BillType = (int)Model.Enumeration.BusinessType.NoMapping,
                    DraftID = id
                };
                // DirectPost may change DraftID in data; only successful posts whose ID changed
                // are reported, pairing the new ID with OldID.
                if (bll.DirectPost(data) && data.DraftID != id)
                {
                    msg.Add(new OrderMessage() { ID = data.DraftID, OldID = id });
                }
            }
            // The collected old and new draft IDs go back in Data.
            o.Data = msg;
            return o;
        }


        public override EShopOrderManageModel GetQueryParams()
        {
            EShopOrderManageModel q = base.GetQueryParams();
            // The flag is recomputed from the current config on every query, not stored with the
            // page.
            q.IsOrder = BLL.SysSet.SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            return q;
        }


        /// <summary>
        /// VIP电商表体生成调拨单或退货单
        /// </summary>
        /// <param name="billID"></param>
        /// <param name="orderType">1:生成调拨单;2:生成退货单</param>
        /// <returns></returns>
        [WebMethod]
        public ResultData CreateStockBill(long billID, int orderType)
        {
            // Passes orderType straight to the BLL, which receives 1 or 2 as documented above.
            return ebll.CreateStockBill(billID, orderType);
        }
    }
}
