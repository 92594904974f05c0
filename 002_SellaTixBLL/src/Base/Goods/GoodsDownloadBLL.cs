/*
 * Downloads item listings from a remote service through HttpHelper.DoPost commands, stores them
 * through the download DAL, and sends ERP goods back to the remote side for matching. Download
 * requests pages of 'ali.item.get' until the reported total is covered, then checks for duplicates
 * and over-long names before inserting in batches of 99. ReplaceToGoods first has a
 * product-specific DAL turn the chosen rows into ERP goods, then posts the resulting goods IDs in
 * batches of 99 through 'ali.item.match', building each batch with GetMatchParam.
 * DefaultSetting.Product decides which DAL and which column names are used throughout.
 */
using SellaTix.BLL;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.Base.Goods;
using SellaTix.Interface;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.Entity.Goods.GoodsDownload;
using SkuInfo = SellaTix.Model.Entity.Goods.GoodsDownload.SkuInfo;
using UnitInfo = SellaTix.Model.Entity.Goods.GoodsDownload.UnitInfo;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Goods;
using SellaTix.Utils;
using Carpa;
using Carpa.Logging;
using Carpa.Web.Script;
using Newtonsoft.Json;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.BLL.Base.Goods
{
    /// <summary>
    /// Built on DbReportBLLParent with GoodsDownloadDAL, which supplies the DAL property used by
    /// Download, QueryListData and the Grossprofit/Jiagu branch of ReplaceToGoods.
    /// </summary>
    [PluggableAttribute("GoodsDownload")]
    [AutoCreateDAL]
    public class GoodsDownloadBLL : DbReportBLLParent<GoodsDownloadDAL, GoodsDownloadModel>, IGoodsDownloadBLL
    {
        public void Export(IHashObjectList list)
        {
            CreateDbHelper(db =>
            {
                // Export always goes through FenXiaoGoodsDownloadDAL, whatever the product
                // setting, and passes the current session user.
                new FenXiaoGoodsDownloadDAL(db).Export(list, SessionManager.UserID);
            });
        }

        /// <summary>
        /// 阿里巴巴1688商品下载老数据
        /// </summary>
        public ResultData Download(int isOk)
        {
            var result = new ResultData();
            var cmd = "ali.item.get";
            // Page size 99 must match the hard-coded 99 used when inserting batches further down,
            // because the insert loop reuses the page count computed here.
            var param = new GoodsGetEntity() { Page = 1, PageSize = 99, ReturnType = 1 };
            // iNo counts request attempts and page holds the total page count; page stays 0 until
            // a non-empty response arrives.
            int iNo = 0, page = 0;
            var datas = new List<SellaTix.Model.Response.Goods.GoodsInfo>();
            do
            {
                var postData = JsonConvert.SerializeObject(param);
                // An empty response leaves param.Page unchanged, so the next attempt asks for the
                // same page again, yet iNo still advances.
                var response = HttpHelper.DoPost(postData, cmd, LoginHelper.GetCompanyInfo(true));
                if (!string.IsNullOrEmpty(response))
                {
                    var info = JsonConvert.DeserializeObject<AliItemGetResponse>(response);
                    // Codes 0 and -1 both count as success.
                    var isSuccess = info.Code == 0 || info.Code == -1;
                    result.IsSuccess = isSuccess;
                    // An empty first page ends the whole download at once with the no-goods
                    // message and nothing is stored.
                    if (isSuccess && info?.Goods.Count == 0)
                    {
                        result.CustomData = (isSuccess && info != null && info.Goods.Count == 0 ? "暂无商品信息下载！" : info.Message);
                        return result;
                    }
                    if (!isSuccess)
                    {
                        result.CustomData = info.Message;
                        return result;
                    }
                    // Ceiling division of Total by PageSize: Total 250 gives 250 / 99 = 2 with
                    // remainder 52, so page = 3, and the loop makes three requests.
                    page = (info.Total % param.PageSize == 0 ? info.Total / param.PageSize : (info.Total / param.PageSize) + 1);
                    datas.AddRange(info.Goods);
                    param.Page++;
                    result.CustomData = "下载成功！";
                }
                iNo++;
            } while (page > 0 && page > iNo);
            if (datas?.Any() ?? false)
            {
                CreateDbHelper(db =>
                {
                    // If every downloaded item already exists, the no-goods message replaces the
                    // success message and nothing is inserted.
                    if (DAL.AllExistItems(datas))
                    {
                        result.CustomData = "暂无商品信息下载！";
                    }
                    else
                    {
                        // With isOk 0 the first name over 100 (as measured by GetStringLength)
                        // sets Data to "1" and leaves the lambda before any insert; a nonzero isOk
                        // skips this check and stores the names as they are.
                        if (isOk == 0)
                        {
                            foreach (var item in datas)
                            {
                                var goodsname = item.GoodsName ?? string.Empty;
                                if (goodsname.GetStringLength() > 100)
                                {
                                    result.CustomData = string.Format("商品【{0}】长度已超出限制，是否自动截断？", goodsname);
                                    result.Data = "1";
                                    return;
                                }
                            }
                        }
                        // Inserts in slices of 99 using the page count; for 250 items the slices
                        // are 0–98, 99–197 and 198–249.
                        for (int iLoop = 1; iLoop <= page; iLoop++)
                        {
                            if (page <= 0) break;
                            var addItems = datas.Skip((iLoop - 1) * 99).Take(99).ToList();
                            DAL.AddAliItem(addItems);
                        }
                    }
                });
            }
            return result;
        }

        /// <summary>
        /// 分页查询数据源
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns>返回数据源</returns>
        public override IPagerDataSource PageDataSource(GoodsDownloadModel queryParams)
        {
            // The pager calls back into QueryListData for each page request.
            return new GridDbPagerSource<GoodsDownloadModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 根据查询条件返回对象
        /// </summary>
        public override ResultData QueryListData(GoodsDownloadModel queryParams, DbHelper dbHelper)
        {
            ResultData result = new ResultData();
            CreateDbHelper(db =>
            {
                // Both QueryListData overloads put the same DAL result into Data; this one returns
                // a new ResultData, the next fills the one the caller passes in.
                result.Data = DAL.QueryListData(queryParams);
            });
            return result;
        }

        public override void QueryListData(GoodsDownloadModel queryParams, ResultData result)
        {
            CreateDbHelper(db =>
            {
                result.Data = DAL.QueryListData(queryParams);
            });
        }

        public ResultData ReplaceToGoods(string ptypeId, string parId)
        {
            ResultData result = new ResultData();
            CreateDbHelper(db =>
            {
                try
                {
                    // Collects unmatched items; the same list is handed to the DAL call below and
                    // then gets the remote match results appended.
                    var matchItems = new List<GoodsInfoResponse>();
                    //先匹配Erp系统
                    string addPTypeId = string.Empty;
                    // Grossprofit and Jiagu use this class's DAL, and any other product uses
                    // FenXiaoGoodsDownloadDAL; both return a comma-separated list of new goods
                    // IDs.
                    if (DefaultSetting.Product == ERPProduct.Grossprofit || DefaultSetting.Product == ERPProduct.Jiagu)
                    {
                        addPTypeId = DAL.ReplaceToGoods(ptypeId, matchItems, parId, SessionManager.UserID);
                    }
                    else
                    {
                        addPTypeId = new FenXiaoGoodsDownloadDAL(db).ReplaceToGoods(ptypeId, matchItems, parId, SessionManager.UserID);
                    } 
                    //再匹配1688系统
                    if (!string.IsNullOrEmpty(addPTypeId))
                    {
                        // Empty entries are dropped and duplicates removed before batching.
                        var arrTypeId = addPTypeId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();

                        int iLoop = 1;
                        // Ceiling division into batches of 99: 150 IDs give 150 / 99 = 1 remainder
                        // 51, so iPage = 2.
                        var iPage = (arrTypeId.Length % 99 == 0 ? arrTypeId.Length / 99 : arrTypeId.Length / 99 + 1);
                        for (int j = 1; j <= iPage; j++)
                        {
                            if (iPage <= 0) break;
                            // iLoop advances together with j, so batch j takes items (j-1)*99 to
                            // j*99-1.
                            var addItems = arrTypeId.Skip((iLoop - 1) * 99).Take(99).ToArray();
                            var cmd = "ali.item.match";
                            var param = new AliItemMatchEntity();
                            // This slice comes from the caller's ptypeId, not deduplicated, at the
                            // same positions as the batch of new IDs; GetMatchParam uses it
                            // positionally for Furniture, so the two lists must line up.
                            var batchTypeId = string.Join(",", ptypeId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Skip((iLoop - 1) * 99).Take(99));
                            param.Items = GetMatchParam(batchTypeId, new GoodsSyncModel() { PTypeID = string.Join(",", addItems) });
                            var postData = JsonConvert.SerializeObject(param);
                            var itemRespose = HttpHelper.DoPost(postData, cmd, LoginHelper.GetCompanyInfo(true));
                            if (!string.IsNullOrEmpty(itemRespose))
                            {
                                GoodsSyncResponse response = JsonConvert.DeserializeObject<GoodsSyncResponse>(itemRespose);
                                // Items are added only when the code is neither 0 nor -1, so only
                                // the other codes put entries into matchItems.
                                if (!(response.Code == 0 || response.Code == -1))
                                {
                                    matchItems.AddRange(response.Items.Select(a =>
                                    new GoodsInfoResponse()
                                    {
                                        GoodsCode = a.GoodsCode,
                                        GoodsName = a.GoodsName,
                                        Message = a.Message
                                    }));
                                }
                            }
                            iLoop++;
                        }
                    }
                    // Success means no entry was collected, either from the DAL or from any batch.
                    result.IsSuccess = matchItems.Count == 0;
                    result.Data = matchItems;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message + ex.StackTrace);
                    // The rethrown exception carries only the message; the original stack trace is
                    // kept only in the log line above.
                    throw new Exception(ex.Message);
                }
            });
            
            return result;
        }

        /// <summary>
        /// 组装匹配参数
        /// </summary>
        public List<SellaTix.Model.Entity.Goods.GoodsDownload.GoodsInfo> GetMatchParam(string ptypeId, GoodsSyncModel queryParams)
        {
            var goodsList = new List<SellaTix.Model.Entity.Goods.GoodsDownload.GoodsInfo>();
            // The lambda gets the database helper and a FenXiaoGoodsSyncDAL made by the factory in
            // the last argument; that DAL is used only outside the Grossprofit/Jiagu branch.
            CreateDbHelper<FenXiaoGoodsSyncDAL>((db, dal) =>
            {
                DataTable dtGoods = new DataTable();
                DataTable dtSkus = new DataTable();
                // For Grossprofit and Jiagu dtUnits stays empty here and is loaded again for each
                // goods row below.
                DataTable dtUnits = new DataTable();
                if (DefaultSetting.Product == ERPProduct.Grossprofit || DefaultSetting.Product == ERPProduct.Jiagu)
                {
                    dtGoods = new GoodsSyncDAL(db).QueryListDataAgain(queryParams, false, 0);
                    dtSkus = new GoodsSyncDAL(db).QuerySkus(queryParams, false, 0);
                }
                else
                {
                    dtGoods = dal.GetGoodsList(queryParams, false, 0);
                    dtSkus = dal.GetSkuList(queryParams, false, 0);
                    dtUnits = dal.GetUnintList(queryParams);
                }
                int iCount = 0;
                foreach (DataRow dr in dtGoods.Rows)
                {
                    if (DefaultSetting.Product == ERPProduct.Grossprofit || DefaultSetting.Product == ERPProduct.Jiagu)
                    {
                        // Only Grossprofit and Jiagu skip a row whose ptypeid was already added,
                        // since their query can return the same goods more than once.
                        if (goodsList.Exists(a => a.ErpID == dr["ptypeid"].ToString()))
                        {
                            continue;
                        }
                    }
                    var add = new SellaTix.Model.Entity.Goods.GoodsDownload.GoodsInfo();
                    if (DefaultSetting.Product == ERPProduct.Furniture)
                    {
                        var parTypeId = ptypeId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (parTypeId == null)
                        {
                            throw new Exception("保存失败，原因：参数已丢失！");
                        }
                        // For Furniture the GoodsID is taken by position from ptypeId: the n-th
                        // goods row that is not skipped gets the n-th ID, and too few IDs throw an
                        // index exception.
                        var typeId = parTypeId[iCount];
                        add = new SellaTix.Model.Entity.Goods.GoodsDownload.GoodsInfo()
                        {
                            GoodsID = Convert.ToInt64(typeId),
                            GoodsCode = dr["goodscode"].ToString(),
                            ErpID = dr["erpid"].ToString(),
                            GoodsName = dr["goodsname"].ToString(),
                        };
                    }
                    else
                    {
                        add = new SellaTix.Model.Entity.Goods.GoodsDownload.GoodsInfo()
                        {
                            GoodsID = Convert.ToInt64(dr["qqdid"].ToString()),
                            GoodsCode = dr["pusercode"].ToString(),
                            ErpID = dr["ptypeid"].ToString(),
                            GoodsName = dr["pfullname"].ToString(),
                        };
                    }


                    // Every SKU row is compared with every goods row; the key is ptypeid for
                    // Grossprofit/Jiagu and typeId otherwise.
                    foreach (DataRow dtSku in dtSkus.Rows)
                    {
                        if (DefaultSetting.Product == ERPProduct.Grossprofit || DefaultSetting.Product == ERPProduct.Jiagu)
                        {
                            if (dtSku["ptypeid"].ToString() == dr["ptypeid"].ToString())
                            {
                                var sku = new SkuInfo()
                                {
                                    SkuCode = dtSku["SkuCode"].ToString(),
                                    ErpID = dtSku["ERPID"].ToString(),
                                    SkuName = dtSku["SkuName"].ToString()
                                };
                                add.Skus.Add(sku);
                            }
                        }
                        else
                        {
                            if (dtSku["typeId"].ToString() == dr["typeId"].ToString())
                            {
                                var sku = new SkuInfo()
                                {
                                    SkuCode = dtSku["skucode"].ToString(),
                                    ErpID = dtSku["erpid"].ToString(),
                                    SkuName = dtSku["skuname"].ToString()
                                };
                                add.Skus.Add(sku);
                            }
                        }

                    }
                    if (DefaultSetting.Product == ERPProduct.Grossprofit || DefaultSetting.Product == ERPProduct.Jiagu)
                    {
                        // Grossprofit and Jiagu fetch units per goods by ptypeid and attach every
                        // row returned, while other products filter the preloaded unit table by
                        // typeId.
                        dtUnits = new GoodsSyncDAL(db).GetGoodsUnit(dr["ptypeid"].ToString());
                        foreach (DataRow dtUnit in dtUnits.Rows)
                        {
                            var unit = new UnitInfo()
                            {
                                UnitName = dtUnit["unitName"].ToString(),
                                ErpID = dtUnit["unitErpId"].ToString(),
                            };
                            add.SecondaryUnit.Add(unit);
                        }
                        goodsList.Add(add);
                    }
                    else
                    {
                        foreach (DataRow dtUnit in dtUnits.Rows)
                        {
                            if (dtUnit["typeId"].ToString() == dr["typeId"].ToString())
                            {
                                var unit = new UnitInfo()
                                {
                                    UnitName = dtUnit["unitName"].ToString(),
                                    ErpID = dtUnit["erpid"].ToString()
                                };
                                add.SecondaryUnit.Add(unit);
                            }
                        }
                        goodsList.Add(add);
                    }


                    // iCount counts only rows that were added, because skipped duplicates continue
                    // before this line, which keeps it in step with the Furniture ID list.
                    iCount++;
                }
            }, () => DataAccessFactory.CreateDAL<FenXiaoGoodsSyncDAL>());
            return goodsList;
        }
    }
}
