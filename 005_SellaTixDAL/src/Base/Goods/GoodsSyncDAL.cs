/*
 * Turns query rows into goods objects for broadcast or WMS push. Each method loads goods rows with
 * QueryListDataAgain and SKU rows with QuerySkus from the same model. For each product it then
 * attaches every SKU row that has the same ptypeid, skipping product ids that are already in the
 * result. The broadcast path also adds units from GetGoodsUnit. The WMS path first writes the flag
 * into the model, so both of its queries filter on it.
 */
using SellaTix.Interface.Base.Goods;
using SellaTix.Model;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Goods;
using SellaTix.Utils;
using Carpa.Web.Script;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Base.Goods
{
    public partial class GoodsSyncDAL : DALParent
    {
        /// <summary>
        /// 获取用于广播推送的列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public virtual List<SellaTix.Model.Entity.Goods.GoodsInfo> QuerySyncList(GoodsSyncModel queryParams)
        {
            List<SellaTix.Model.Entity.Goods.GoodsInfo> goodsList = new List<SellaTix.Model.Entity.Goods.GoodsInfo>();
            DataTable dtGoods = new DataTable();
            // This is the non-WMS call, so the upload flag is filtered on ptype.UpFlag.
            dtGoods = QueryListDataAgain(queryParams);
            DataTable dtSku = QuerySkus(queryParams);

            foreach (DataRow dr in dtGoods.Rows)
            {
                // A product id already in the list is skipped, so only the first of any duplicate
                // goods rows is kept.
                if (goodsList.Exists(a => a.ERPID == dr["ptypeid"].ToString())) continue;
                SellaTix.Model.Entity.Goods.GoodsInfo goods = new SellaTix.Model.Entity.Goods.GoodsInfo()
                {
                    CategoryName = string.Empty,
                    ERPID = dr["ptypeid"].ToString(),
                    GoodsCode = dr["pusercode"].ToString(),
                    GoodsName = dr["pfullname"].ToString(),
                    IsService = dr["Ptypetype"].ToString() == "1" ? 1 : 0,
                    IsValid = dr["isStop"].ToString() == "1" ? "N" : "Y",
                    Remark = dr["pcomment"].ToString(),
                    Spec = dr["Standard"].ToString(),
                    Model = dr["Type"].ToString(),
                    StockUnit = dr["BaseUnit"].ToString()
                };
                // Every SKU row is scanned for every product, matched by ptypeid as text.
                foreach (DataRow r in dtSku.Rows)
                {
                    if (r["ptypeid"].ToString() == dr["ptypeid"].ToString())
                    {
                        // In pre-sale uploads each SKU carries all four prices from the goods row.
                        // Otherwise it carries only the sale price and the full barcode text.
                        if (queryParams.IsUploadPreSale)
                        {
                            //条码取第一个
                            string barcode = string.IsNullOrEmpty(r["barcode"].ToString()) ? "" : r["barcode"].ToString();
                            if (!string.IsNullOrEmpty(barcode))
                            {
                                // Only the first barcode is kept: "111,222" becomes "111".
                                barcode = barcode.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)?.First() ?? string.Empty;
                            }

                            SellaTix.Model.Entity.Goods.SkuInfo sku = new SellaTix.Model.Entity.Goods.SkuInfo()
                            {
                                ERPID = r["ERPID"].ToString(),
                                Price1 = Convert.ToSingle(dr["saleprice"].ToString()),
                                Price2 = Convert.ToSingle(dr["preprice1"].ToString()),
                                Price3 = Convert.ToSingle(dr["preprice2"].ToString()),
                                Price4 = Convert.ToSingle(dr["preprice3"].ToString()),
                                SkuCode = r["SkuCode"].ToString(),
                                SkuName = r["SkuName"].ToString(),
                                BarCode = barcode,
                            };
                            goods.Skus.Add(sku);
                        }
                        else
                        {
                            SellaTix.Model.Entity.Goods.SkuInfo sku = new SellaTix.Model.Entity.Goods.SkuInfo()
                            {
                                ERPID = r["ERPID"].ToString(),
                                Price1 = Convert.ToSingle(dr["saleprice"].ToString()),
                                SkuCode = r["SkuCode"].ToString(),
                                SkuName = r["SkuName"].ToString(),
                                BarCode = string.IsNullOrEmpty(r["barcode"].ToString()) ? "" : r["barcode"].ToString(),
                            };
                            goods.Skus.Add(sku);
                        }
                    }
                }
                //辅助单位
                foreach (DataRow dru in this.GetGoodsUnit(dr["ptypeid"].ToString()).Rows)
                {
                    // Only the first unit marked as base is kept, and later base rows are skipped.
                    // Non-base units are always added.
                    if (goods.SecondaryUnit.Exists(a => a.IsBase == "Y") && dru["IsBase"].ToString() == "1") continue;
                    string barcode = string.IsNullOrEmpty(dru["barcode"].ToString()) ? "" : dru["barcode"].ToString();
                    // The length is measured in bytes under Encoding.Default. Longer values go
                    // through StringHelper.SubString with a limit of 50.
                    barcode = System.Text.Encoding.Default.GetBytes(barcode).Length > 50 ? StringHelper.SubString(barcode, 50) : barcode;
                    SellaTix.Model.Entity.Goods.SecondaryUnit secondaryUnit = new SellaTix.Model.Entity.Goods.SecondaryUnit()
                    {
                        BarCode = barcode,
                        ERPID = dru["unitErpId"].ToString(),
                        Rate = Convert.ToSingle(dru["rate"].ToString()),
                        UnitName = dru["unitName"].ToString(),
                        IsBase = dru["IsBase"].ToString() == "1" ? "Y" : "N",
                        Price1 = Convert.ToSingle(dru["saleprice"].ToString()),
                        Price2 = Convert.ToSingle(dru["preprice1"].ToString()),
                        Price3 = Convert.ToSingle(dru["preprice2"].ToString()),
                        Price4 = Convert.ToSingle(dru["preprice3"].ToString()),
                    };
                    goods.SecondaryUnit.Add(secondaryUnit);
                }
                goodsList.Add(goods);
            }
            return goodsList;
        }

        /// <summary>
        /// 获取wms推送的列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public virtual List<WMSGoodsInfo> GetWMSGoodsList(GoodsSyncModel queryParams, int flag, int accountId)
        {
            List<WMSGoodsInfo> goodsList = new List<WMSGoodsInfo>();
            // The flag is written onto the caller's model, so both queries below filter on it and
            // the caller sees the change.
            queryParams.UpFlag = flag;
            DataTable dtGoods = new DataTable();
            // WMS mode joins Plu_WMSGoods for accountId, and the flag is read from that table.
            dtGoods = QueryListDataAgain(queryParams, true, accountId);
            DataTable dtSku = QuerySkus(queryParams, true, accountId);

            foreach (DataRow dr in dtGoods.Rows)
            {
                if (goodsList.Exists(a => a.ERPID == dr["ptypeid"].ToString())) continue;

                WMSGoodsInfo goods = new WMSGoodsInfo()
                {
                    CategoryName = string.Empty,
                    ERPID = dr["ptypeid"].ToString(),
                    GoodsCode = dr["pusercode"].ToString(),
                    GoodsName = dr["pfullname"].ToString(),
                    IsService = dr["Ptypetype"].ToString() == "1" ? 1 : 0,
                    IsValid = dr["isStop"].ToString() == "1" ? "N" : "Y",
                    Remark = dr["pcomment"].ToString(),
                    Spec = dr["Standard"].ToString(),
                    Model = dr["Type"].ToString(),
                    BarCode = dr["BarCode"].ToString(),
                    RetailPrice = dr["saleprice"].ToDecimal(),
                    StockUnit = dr["BaseUnit"].ToString(),
                    Spell = dr["pnamepy"].ToString(),
                    Area = dr["Area"].ToString(),
                    BrandName = dr["ppfullname"].ToString(),
                    BrandCode=dr["ppusercode"].ToString(),
                    BrandErpID = dr["pptypeid"].ToString(),
                    FuZhuUnitQty = Convert.ToDecimal(dr["FuZhuUnitQty"]),
                };

                foreach (DataRow r in dtSku.Rows)
                {
                    if (r["ptypeid"].ToString() == dr["ptypeid"].ToString())
                    {
                        WMSSkuInfo sku = new WMSSkuInfo()
                        {
                            ERPID = r["ERPID"].ToString(),
                            Price1 = Convert.ToSingle(dr["saleprice"].ToString()),
                            Price2 = Convert.ToSingle(dr["preprice1"].ToString()),
                            Price3 = Convert.ToSingle(dr["preprice2"].ToString()),
                            Price4 = Convert.ToSingle(dr["preprice3"].ToString()),
                            SkuCode = r["SkuCode"].ToString(),
                            SkuName = r["SkuName"].ToString(),
                            BarCode = string.IsNullOrEmpty(dr["barcode"].ToString()) ? "" : dr["barcode"].ToString(),
                            ShelfLife = dtGoods.Columns.Contains("UsefulLifeDay") ? dr["UsefulLifeDay"].ToInt() : 0,
                            NoneSku = string.IsNullOrEmpty(r["Kwtypeid"]?.ToString()),
                        };
                        goods.Skus.Add(sku);
                    }
                }
                goodsList.Add(goods);
            }
            return goodsList;
        }
    }
}
