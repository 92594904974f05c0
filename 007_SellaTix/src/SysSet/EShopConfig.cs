/*
 * Builds the data for a system settings page and saves its edits. Initialize loads stored settings
 * into a SysSetGridModel, then places lists, flags and comma-joined "value=caption" option strings
 * into Context, trimming several enum lists according to the configured ERPProduct. Save hands the
 * edited model to the business object held in bll and, on success, clears SysConfig's config data
 * and calls ServiceManager.DealTimer. QqdEShopConfig derives from this class and runs this
 * Initialize before adding its own entries.
 */
using System;
using System.Collections.Generic;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Carpa.Web.Ajax;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.AutoService.Manager;

namespace SellaTix.SysSet
{
    [NeedLogin]
    public class EShopConfig : Page
    {
        /// <summary>
        /// Created once per page instance through SysSetManager for BusinessType.SysSet; supplies
        /// the shop and account lists in Initialize and performs Save.
        /// </summary>
        private ISysSetBLL<SysSetGridModel> bll = SellaTix.BLL.SysSetManager.CreateInstall<SysSetGridModel>(BusinessType.SysSet);

        public override void Initialize()
        {
            base.Initialize();
            // True only for the FenXiao product; reused for IsFenXiao and to choose the upload
            // count unit list at the end.
            var isQueryChannel = Utils.DefaultSetting.Product == ERPProduct.FenXiao;
            Context["DefaultWidth"] = Context.GetClientWidth(860);
            Context["DefaultHeight"] = Context.GetClientHeight(480);
            SysSetGridModel result = new SysSetGridModel();
            IHashObject temp = (new SysSetBLL()).QueryListData();
            // The raw hash temp stays in use after this copy, because StockType is read from it
            // below.
            ConvertUtils.ConvertProperties<SysSetGridModel>(temp, result);
            Context["DataSource"] = result;
            Context["EShopItems"] = bll.GetEShopList();
            Context["AlEShopItems"] = bll.GetAlEShopList();
            Context["IsLorveVia"] = Utils.DefaultSetting.Product == ERPProduct.ScanPrint || Utils.DefaultSetting.Product == ERPProduct.SaleEcommerce;
            Context["PRTypeItems"] = EnumDescription.GetDropdownList(typeof(PriceType), false);
            // A stored StockType of 2 sets IsQueryStock; every other value leaves it false.
            Context["IsQueryStock"] = temp.GetValue<int>("StockType") == 2;
            Context["IsFenXiao"] = isQueryChannel;
            Context["IsQianFang"] = Utils.DefaultSetting.Product == ERPProduct.Material;
            Context["AccountItems"] = bll.GetAccountList();
           
            IEnumerable<EnumDescription> ie = EnumDescription.GetAllFields(typeof(BillCreateHandleWay));
            // Summary options are materialised and sorted by EnumRank, so each later filter works
            // on a fixed array.
            IEnumerable<EnumDescription> ies = EnumDescription.GetAllFields(typeof(BillCreateSummary)).OrderBy(a => a.EnumRank).ToArray();
            if (Utils.DefaultSetting.Product == ERPProduct.Material)
            {
                ie = ie.Where(a => a.EnumDisplayText != "BillReport").ToArray();
                
            }
            if (Utils.DefaultSetting.Product == ERPProduct.FenXiao)
            {
                ies = ies.Where(a => !new string[] { "LogisticCompany", "LogisticNo" }.Contains(a.EnumDisplayText)).OrderBy(a => a.EnumRank).ToArray();
               
            }
            else
            {
                // Products other than FenXiao lose the NonPriceAsGift handling option; FenXiao
                // keeps it but drops LogisticCompany and LogisticNo from the summary list instead.
                ie = ie.Where(a => a.EnumDisplayText != "NonPriceAsGift");
            }
            
            // Each option becomes "EnumValue=EnumCaption", joined by commas; values 0 and 1 with
            // captions A and B give "0=A,1=B".
            Context["BillCreateSummary"] = string.Join(",", ies.Select(a => string.Format("{0}={1}", a.EnumValue, a.EnumCaption)));
            // GoPost is removed here for every product, after the product-specific filters, and
            // the handling ways are sorted by EnumRank only at this point.
            Context["BillCreateHandleWay"] = string.Join(",", ie.Where(a => a.EnumDisplayText != "GoPost").OrderBy(a => a.EnumRank).Select(a => string.Format("{0}={1}", a.EnumValue, a.EnumCaption)));

            var IEStockType = EnumDescription.GetAllFields(typeof(StockType));
            var IEBaseSyncWay = EnumDescription.GetAllFields(typeof(BaseSyncWay));
            // Sync way 2 is hidden for ScanPrint, SaleEcommerce and Valvilix2.
            int[] IgnoreArr = new int[] { 2 };
            switch (Utils.DefaultSetting.Product)
            {
                case ERPProduct.ScanPrint:
                case ERPProduct.SaleEcommerce:                    
                case ERPProduct.Valvilix2:
                    IEBaseSyncWay = IEBaseSyncWay.Where(a => !IgnoreArr.Any(b => b == a.EnumValue)).ToArray();
                    break;
                case ERPProduct.Material:
                    // Material drops sync ways 0, 1 and 2, a wider cut than the other listed
                    // products.
                    IEBaseSyncWay = IEBaseSyncWay.Where(a => !new int[3] { 0, 1, 2 }.Any(b => b == a.EnumValue)).ToArray();
                    break;
                case ERPProduct.Valvilix1:
                    IEBaseSyncWay = IEBaseSyncWay.Where(a => !new int[] { 2 }.Any(b => b == a.EnumValue)).ToArray();
                    // Valvilix1 keeps only stock types 0 and 2.
                    IEStockType = IEStockType.Where(a => new int[] { 0, 2 }.Any(b => b == a.EnumValue)).ToArray();
                    break;
            }
            Context["StockTypes"] = string.Join(",", IEStockType.Select(a => string.Format("{0}={1}", a.EnumValue, a.EnumCaption)));
            var strBaseSync = string.Join(",", IEBaseSyncWay.Select(a => string.Format("{0}={1}", a.EnumValue, a.EnumCaption)));
            Context["BaseSyncWay"] = strBaseSync;
           
            
            Context["IsCaimao"] = Utils.DefaultSetting.Product == ERPProduct.CaiMao || Utils.DefaultSetting.Product == ERPProduct.WaiMao;
            Context["IsValviLixS"] = Utils.DefaultSetting.Product == ERPProduct.Valvilix2;
            Context["IsValviLixNet"] = Utils.DefaultSetting.Product == ERPProduct.Valvilix1;
            // FenXiao uses its own upload count unit enum; every other product uses
            // LorveViaAlUploadCountUnit.
            Context["AlUploadCountUnitItems"] = !isQueryChannel? EnumDescription.GetDropdownList(typeof(LorveViaAlUploadCountUnit), false):
                EnumDescription.GetDropdownList(typeof(FenXiaoAlUploadCountUnit), false);
            // Fixed at 500 regardless of product.
            Context["MaxRowCount"] = 500;
        }

        [WebMethod()]
        public ResultData Save(SysSetGridModel model)
        {
            ResultData data = new ResultData();
            try
            {
                // Only a successful result clears SysConfig's config data and calls
                // ServiceManager.DealTimer; a failed result is returned as is, and any exception
                // is rethrown to the caller.
                data = bll.Save(model);
                if (data.IsSuccess)
                {
                    SysConfig.ClearConfigData();
                    ServiceManager.DealTimer();
                }
                return data;
            }
            catch (Exception ex)
            {
                data = new ResultData { CustomData = ex.Message };
                throw ex;
            }
        }
    }
}
