/*
 * Grid page for syncing goods. One IGoodsSyncBLL from BusinessManager loads the category tree for
 * Initialize and handles the sync and delete-sync web methods. GoodsExport reads an uploaded Excel
 * file and hands its rows to a separately created IGoodsDownloadBLL. Initialize also puts product
 * flags, the FindColumns dropdown and the pre-sale price option into the view context, and resizes
 * the grid when CombineQqd is 1. The nested FileInfo type is what the client's upload is bound to.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Base.Goods;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.Goods;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System.Web;
using System.IO;
using System.Web.UI;
namespace SellaTix.Base.Goods
{
    public partial class GoodsSync : GridPageParent<GoodsSyncModel>
    {
        /// <summary>
        /// Created per page object and shared by Initialize and both sync web methods.
        /// </summary>
        private IGoodsSyncBLL goodsBll = (IGoodsSyncBLL)BusinessManager.CreateInstall<GoodsSyncModel>(BusinessType.GoodsSync);

        public override BusinessType GetBusinessType()
        {
            return BusinessType.GoodsSync;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The query gets an empty HashObject, and only the Data part of its result is kept.
            Context["DataTableTree"] = goodsBll.QueryCategoryListData(new HashObject()).Data;
            Context["IsFenXiao"] = DefaultSetting.Product == ERPProduct.FenXiao;
            Context["IsFZS"] = DefaultSetting.Product == (ERPProduct.ValviLixS);
            Context["IsQianFang"] = DefaultSetting.Product == (ERPProduct.QianFang);
            Context["IsFZNet"] = DefaultSetting.Product == (ERPProduct.ValviLixNet);
            Context["IsCaimaoNet"] = DefaultSetting.Product == (ERPProduct.CaiMaoNet);
            Context["IsCaimao"] = DefaultSetting.Product == (ERPProduct.CaiMao);
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(FindColumns), false);
            // True only when the configured BaseSyncWay list contains SyncGoodsPreSalePrice.
            Context["IsShowPreSale"] = SysConfig.ConfigData.BaseSyncWay.Exists(a => a == BaseSyncWay.SyncGoodsPreSalePrice);

            if (SysConfig.ConfigData.CombineQqd == 1)
            {
                // A missing isAll value is read as an empty string, so only isAll=1 keeps the
                // default size.
                bool isAll = (Request.QueryString["isAll"] ?? string.Empty) == "1";
                if (!isAll)
                {
                    // Example: a client height of 900 gives 900 / 2 - 30 = 420 by integer
                    // division.
                    Context["DefaultHeight"] = (Context.GetClientHeight(700) / 2) - 30;
                    Context["DefaultWidth"] = Context.GetClientWidth(700) + 10;
                }
            }
        }

        [WebMethod]
        public ResultData GoodsExport(FileInfo info)
        {
            ResultData result = new ResultData();
            // Only the file name suffix is checked, and EndsWith compares case-sensitively here,
            // so a name ending in .XLSX gets the wrong-format message.
            if (!info.GoodsExportFile.FileName.EndsWith(".xls") && !info.GoodsExportFile.FileName.EndsWith(".xlsx"))
            {
                return new ResultData { IsSuccess = false, CustomData = "不正确的Excel文件格式" };
            }
            else
            {
                //Map实际使用
                IHashObjectList list = Utils.ExcelReader.Create(info.GoodsExportFile.InputStream)
                .Read(0, 0, new Dictionary<string, string>
                {   {"UserCode","商品编号"},
                    {"FullName","商品全名"},
                    {"Type","型号"},
                    {"Standard","规格"},
                    {"Unit1","基本单位"},
                    {"BarCode","条码"},
                    {"Price","零售价"},
                    {"Price2","预设售价1"},
                    {"Price3","预设售价2"},
                    {"Price4","预设售价3"},
                    {"Price5","辅1零售价"},
                    {"Comment","简名"}
                });

                // The rows read above, with Chinese column headers mapped to fields such as
                // UserCode, BarCode and Price, go to a BLL created for the GoodsDownload business
                // type.
                IGoodsDownloadBLL downGoodsBll = (IGoodsDownloadBLL)BusinessManager.CreateInstall<GoodsDownloadModel>(BusinessType.GoodsDownload);
                // On an exception its message goes into CustomData and IsSuccess is never set to
                // true, so the client gets a result object rather than an error.
                try
                {
                    downGoodsBll.Export(list);
                    result.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    result.CustomData = ex.Message;
                }

                return result;
            }
        }

        [WebMethod]
        public ResultData DoDeleteGoodsSync(List<string> param)
        {
            return goodsBll.DoDeleteSync(param, false);
        }

        [WebMethod]
        public ResultData DoGoodsSync(List<string> param, int barTypeId)
        {
            // barTypeId comes from the client; like DoDeleteGoodsSync, this passes false as the
            // second argument.
            return goodsBll.DoSync(param, false, barTypeId);
        }

        public class FileInfo
        {
            /// <summary>
            /// GoodsExport reads both the FileName and the InputStream of this upload.
            /// </summary>
            public HttpPostedFile GoodsExportFile;
        }
    }
}
