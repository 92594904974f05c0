/*
 * Pushes ERP goods to an external platform and reports per-item results, and also serves the goods
 * list and category tree for the sync screen. DoSync and AutoSync load goods through the GoodsSync
 * DAL, split them into batches of 99, drop goods whose barcodes exceed 20 bytes, post each batch
 * to erp.items.synchronize as an addorupdate action, and call UpdateData for goods the platform
 * did not report back. DoDeleteSync runs the same batch-and-post loop with a delete action. Each
 * operation does its database work inside a CreateDbHelper callback with a DAL from
 * DataAccessFactory, with the session user id written into the query. Errors are gathered as
 * GoodsInfoResponse entries keyed by goods code, and exceptions are logged and rethrown with a
 * sync-failure message.
 */
namespace SellaTix.BLL.Base.Goods
{
    using Carpa.Logging;
    using Carpa.Web.Script;

    using SellaTix.BLL.SysSet;
    using SellaTix.DAL;
    using SellaTix.DAL.Base.Goods;
    using SellaTix.Interface;
    using SellaTix.Interface.Base.Goods;
    using SellaTix.Model.Base.Goods;
    using SellaTix.Model.Entity.Goods;
    using GoodsInfo = SellaTix.Model.Entity.Goods.GoodsInfo;
    using SellaTix.Model.Enumeration;
    using SellaTix.Model.Model;
    using SellaTix.Model.Response.Goods;
    using SellaTix.Model.SysSet;
    using SellaTix.Utils;

    using StructureMap;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// 商品同步业务逻辑
    /// </summary>
    [Pluggable("GoodsSync"), AutoCreateDAL]
    public class GoodsSyncBLL : BLL.Report.DbReportBLLParent<DAL.Base.Goods.GoodsSyncDAL, GoodsSyncModel>, IGoodsSyncBLL
    {
        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="result"></param>
        public override void QueryListData(GoodsSyncModel queryParams, ResultData result)
        {
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="dbHelper"></param>
        /// <returns></returns>
        public override ResultData QueryListData(GoodsSyncModel queryParams, DbHelper dbHelper)
        {
            ResultData result = new ResultData();

            // The callback runs with a DAL built by the factory delegate; the session user id is
            // written into the caller's query model before the query, so the model passed in is
            // changed as a side effect.
            this.CreateDbHelper<IGoodsSyncDAL>((DbHelper db, IGoodsSyncDAL dal) =>
            {
                queryParams.UserID = SessionManager.UserID;
                result.Data = dal.QueryListData(queryParams);
            }, () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>());

            return result;
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <returns></returns>
        public ResultData QueryCategoryListData(IHashObject pageParams)
        {
            ResultData result = new ResultData();

            this.CreateDbHelper<IGoodsSyncDAL>((DbHelper db, IGoodsSyncDAL dal) =>
            {
                ITreeNode nodes = null;
                DataTable categoryList = new DataTable();
                // The category query receives the session user id under the key UserId, added
                // directly to the caller's page parameter object.
                pageParams["UserId"] = SessionManager.UserID;
                categoryList = dal.QueryGoodsCategoryList(pageParams);
                // Builds a tree from the table with pfullname as node text, ptypeid as node key
                // and ParID as parent key, taking rows whose ParID is 0 as the top level.
                nodes = new Carpa.Web.Script.DbTreeDataSource(categoryList, "pfullname", "ptypeid", "ParID", 0);
                // When the first pass gives no children, the tree is rebuilt with rows whose ParID
                // is "root" as the top level. A table whose first-level rows carry ParID "root"
                // yields an empty tree on pass one and a filled tree on pass two. A null tree is
                // left as is.
                if (nodes != null && nodes.ChildNodes?.Count == 0)
                {
                    nodes = new Carpa.Web.Script.DbTreeDataSource(categoryList, "pfullname", "ptypeid", "ParID", "root");
                }

                result.Data = nodes;
            },
            () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>());

            return result;
        }
        /// <summary>
        /// 自动同步商品
        /// </summary>
        public long AutoSync(long xiwaMaxNumber)
        {
            try
            {
                this.CreateDbHelper<IGoodsSyncDAL>((db, dal) =>
                {
                    List<GoodsInfoResponse> errors = new List<GoodsInfoResponse>();
                    List<GoodsInfo> goodsList = new List<GoodsInfo>();
                    GoodsSyncModel gsm = new GoodsSyncModel();
                    // The first query carries no type ids, only the user, the pre-sale flag and
                    // the xiwaMaxNumber passed in. An empty user id is used when no session is
                    // logged in. Pre-sale upload is on only when the configured sync ways include
                    // SyncGoodsPreSalePrice.
                    gsm.PTypeID = string.Empty;
                    gsm.UserID = SessionManager.IsLogin ? SessionManager.UserID : string.Empty;
                    gsm.IsUploadPreSale = SysConfig.ConfigData.BaseSyncWay.Exists(a => a == BaseSyncWay.SyncGoodsPreSalePrice);
                    gsm.IsTypeId = false;
                    gsm.XiWaMaxNumber = xiwaMaxNumber;

                    DataTable dt = dal.QueryListData(gsm);

                    if (dt != null && dt.Rows?.Count > 0)
                    {
                        // Reads the typeId column of every returned row. The sequence is lazy, so
                        // each Skip/Take and the Count in the loop condition enumerate the rows
                        // again.
                        var typeIds = dt.Select().Select(a => a["typeId"].ToString());

                        // Type ids go to QuerySyncList 20 at a time as one comma-joined string.
                        // With 45 ids, rows 1 takes ids 0–19, rows 2 takes 20–39 and rows 3 takes
                        // 40–44. Then rows becomes 4, and because 45 > 60 is false the loop ends.
                        int rows = 1, pagesize = 20;

                        do
                        {
                            gsm.PTypeID = string.Join(",", typeIds.Skip((rows - 1) * pagesize).Take(pagesize));
                            var goods = dal.QuerySyncList(gsm);
                            goodsList.AddRange(goods);
                            rows++;
                        } while (typeIds.Count() > (rows - 1) * pagesize);

                        Log.InfoFormat("自动同步商品，待同步{0}条.", goodsList?.Count ?? 0);

                        // This return leaves only the callback, so AutoSync returns the
                        // xiwaMaxNumber it was given, unchanged.
                        if (goodsList?.Count == 0)
                        {
                            return;
                        }

                        //组成两个列表循环提交
                        List<List<GoodsInfo>> goodsSyncList = new List<List<GoodsInfo>>();
                        // Splits the goods into batches of at most 99 by ceiling division. With
                        // 250 goods, total = 250/99 + 1 = 3, giving batches of 99, 99 and 52. With
                        // 198 goods, total is exactly 2. Each batch is a new list.
                        int size = 99;
                        int total = goodsList.Count % size == 0 ? goodsList.Count / size : goodsList.Count / size + 1;
                        for (int i = 1; i <= total; i++)
                        {
                            List<GoodsInfo> newlist = goodsList.Skip((i - 1) * size).Take(size).ToList();
                            goodsSyncList.Add(newlist);
                        }

                        int index = 0;

                        foreach (var current in goodsSyncList)
                        {
                            // For these two products, every SKU code is prefixed with its goods
                            // code and a hyphen before upload. For example, goods A01 with SKU 02
                            // is sent as A01-02.
                            if (DefaultSetting.Product == ERPProduct.Cabinet || DefaultSetting.Product == ERPProduct.YongYouRestaurant)
                            {
                                current.ForEach(a => a.Skus.ForEach(b => b.SkuCode = a.GoodsCode + "-" + b.SkuCode));
                            }
                            // Barcode length is counted in bytes of Encoding.Default, so a
                            // multibyte character can count more than once. Each goods with any
                            // SKU barcode over 20 bytes gets one error entry and is removed from
                            // this batch. A batch emptied this way is skipped without sending a
                            // request.
                            if (current.Exists(a => a.Skus.Exists(b => System.Text.Encoding.Default.GetBytes(b.BarCode).Length > 20)))
                            {
                                List<GoodsInfo> list = current.Where(a => a.Skus.Exists(b => System.Text.Encoding.Default.GetBytes(b.BarCode).Length > 20)).ToList();
                                foreach (var it in list)
                                {
                                    errors.Add(new GoodsInfoResponse()
                                    {
                                        GoodsCode = it.GoodsCode,
                                        Message = "商品条码的长度不能超过20个字符",
                                    });
                                }

                                current.RemoveAll(a => a.Skus.Exists(b => System.Text.Encoding.Default.GetBytes(b.BarCode).Length > 20));

                                if (!(current != null && current.Any()))
                                {
                                    continue;
                                }
                            }

                            // Each remaining batch is posted as an addorupdate action to the
                            // erp.items.synchronize method, with company info from
                            // LoginHelper.GetCompanyInfo(true). The JSON reply is read as a
                            // GoodsSyncResponse.
                            GoodsSyncEntity gse = new GoodsSyncEntity()
                            {
                                ActionType = "addorupdate",
                                Items = current
                            };

                            string response = HttpHelper.DoPost(StringHelper.SerializeJson(gse), "erp.items.synchronize", LoginHelper.GetCompanyInfo(true));

                            GoodsSyncResponse result = StringHelper.DeserializeJson<GoodsSyncResponse>(response);

                            // Codes 0 and -1 both mean the platform processed the batch. Any other
                            // code marks every item in the batch as failed with the platform's
                            // message, adding them to the error list collected so
                            // far.
                            if (result.Code != 0 && result.Code != -1)
                            {
                                // An empty platform message is kept as is. Otherwise its
                                // required-barcode text is replaced with a readable "barcode
                                // cannot be empty" message, and the result is attached to every
                                // goods code and name in the batch.
                                errors.AddRange(gse.Items.Select(a => new GoodsInfoResponse()
                                {
                                    GoodsCode = a.GoodsCode,
                                    GoodsName = a.GoodsName,
                                    Message = string.IsNullOrEmpty(result?.Message) ? result?.Message : result?.Message?.Replace("必填字段/request/item/barCode缺少内容;", "商品条码不能为空！")
                                }).ToList());
                            }
                            else
                            {
                                // The response Items are read as the failed goods, matched by
                                // goods code. Every goods in the batch that is absent from that
                                // list is passed to UpdateData as synced.
                                dal.UpdateData(current.Where(a => !result.Items.Exists(b => b.GoodsCode == a.GoodsCode)).ToList());

                                // Only code 0 with an empty item list counts as a clean batch.
                                // Otherwise the returned items become the errors. When there are
                                // no items, for example code -1 with none, every goods in the
                                // batch is recorded with the response message, even though
                                // UpdateData has already run for them.
                                if (!(result?.Code == 0 && result?.Items?.Count == 0))
                                {
                                    if (result?.Items?.Count > 0)
                                    {
                                        errors.AddRange(result.Items);
                                    }
                                    else
                                    {
                                        errors.AddRange(current.Select(a => new GoodsInfoResponse()
                                        {
                                            GoodsCode = a.GoodsCode,
                                            GoodsName = a.GoodsName,
                                            Message = result.Message
                                        }));
                                    }


                                    index++;
                                }
                            }
                        }

                        // The success count is the goods loaded minus all error entries, so
                        // barcode rejections and rejected batches are both subtracted. Error
                        // details are serialized with ToJson.
                        Log.InfoFormat("自动同步商品，同步成功：{0}条，失败：{1}条，失败详情：{2}.", goodsList.Count - (errors?.Count ?? 0), errors?.Count ?? 0, errors.ToJson());

                        // The new watermark is the largest XiWaMaxNumber among goods that have no
                        // error entry with the same goods code. Because the callback assigns the
                        // captured parameter, this value reaches the return statement below.
                        xiwaMaxNumber = goodsList.Where(a => errors != null && !errors.Any(b => b.GoodsCode == a.GoodsCode)).Max(a => a.XiWaMaxNumber);
                    }
                },
                () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>());
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message + ex.StackTrace);
                // The failure is logged with its stack trace and replaced by a new exception whose
                // message starts with a sync-failed notice. The original exception is not attached
                // as the inner exception.
                throw new Exception(string.Format("同步失败,原因：{0}", ex.Message));
            }

            return xiwaMaxNumber;
        }

        /// <summary>
        /// 获取数据源
        /// </summary>
        /// <param name="queryParams">查询条件</param>
        /// <returns></returns>
        public override IPagerDataSource PageDataSource(GoodsSyncModel queryParams)
        {
            // Wraps the query model and the QueryListData method group in a GridDbPagerSource that
            // serves the grid's paged data.
            return new GridDbPagerSource<GoodsSyncModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 商品同步
        /// </summary>
        /// <param name="syncList"></param>
        /// <returns></returns>
        public ResultData DoSync(List<string> syncList, bool isTypeId = false, int barTypeId = 1)
        {
            // An empty selection returns early with only a prompt in CustomData, without touching
            // the database. A null list throws at this Count.
            if (syncList.Count == 0)
            {
                return new ResultData { CustomData = "请勾选需要同步的商品！" };
            }

            ResultData result = new ResultData();

            try
            {
                this.CreateDbHelper<IGoodsSyncDAL>((DbHelper db, IGoodsSyncDAL dal) =>
                {
                    List<GoodsInfoResponse> errors = new List<GoodsInfoResponse>();

                    // GetGoodsList loads the goods for the selected ids and passes isTypeId and
                    // barTypeId into the query model.
                    List<GoodsInfo> goodsList = GetGoodsList(syncList, db, isTypeId, barTypeId);

                    // Each selected id with no loaded goods whose ERPID matches it is reported as
                    // an error, with the id itself as the goods code. For example, selecting 5 ids
                    // and loading 4 matching goods yields one such entry.
                    if (goodsList?.Count < syncList.Count)
                    {
                        errors.AddRange(syncList.Where(a => !(goodsList?.Any(b => b.ERPID == a) == true)).Select(a => new GoodsInfoResponse()
                        {
                            GoodsCode = a,
                            Message = "同步失败，原因：请检查商品是否已被删除或不属于该账套！"
                        }).ToList());
                    }

                    //组成两个列表循环提交
                    List<List<GoodsInfo>> goodsSyncList = new List<List<GoodsInfo>>();
                    int size = 99;
                    int total = goodsList.Count % size == 0 ? goodsList.Count / size : goodsList.Count / size + 1;
                    for (int i = 1; i <= total; i++)
                    {
                        List<GoodsInfo> newlist = goodsList.Skip((i - 1) * size).Take(size).ToList();
                        goodsSyncList.Add(newlist);
                    }

                    int index = 0;

                    // Batch handling mirrors AutoSync: SKU prefixing for the two products, removal
                    // of goods with barcodes over 20 bytes, and one addorupdate post per non-empty
                    // batch.
                    foreach (var current in goodsSyncList)
                    {
                        if (DefaultSetting.Product == ERPProduct.Cabinet || DefaultSetting.Product == ERPProduct.YongYouRestaurant)
                        {
                            current.ForEach(a => a.Skus.ForEach(b => b.SkuCode = a.GoodsCode + "-" + b.SkuCode));
                        }
                        if (current.Exists(a => a.Skus.Exists(b => System.Text.Encoding.Default.GetBytes(b.BarCode).Length > 20)))
                        {
                            List<GoodsInfo> list = current.Where(a => a.Skus.Exists(b => System.Text.Encoding.Default.GetBytes(b.BarCode).Length > 20)).ToList();
                            foreach (var it in list)
                            {
                                errors.Add(new GoodsInfoResponse()
                                {
                                    GoodsCode = it.GoodsCode,
                                    Message = "商品条码的长度不能超过20个字符",
                                });
                            }

                            current.RemoveAll(a => a.Skus.Exists(b => System.Text.Encoding.Default.GetBytes(b.BarCode).Length > 20));

                            if (!(current != null && current.Any()))
                            {
                                continue;
                            }
                        }


                        GoodsSyncEntity gse = new GoodsSyncEntity()
                        {
                            ActionType = "addorupdate",
                            Items = current
                        };

                        string response = HttpHelper.DoPost(StringHelper.SerializeJson(gse), "erp.items.synchronize", LoginHelper.GetCompanyInfo(true));

                        GoodsSyncResponse syncResult = StringHelper.DeserializeJson<GoodsSyncResponse>(response);

                        // Unlike AutoSync, the platform message is attached without rewriting and
                        // index is not incremented here. The added errors still make IsSuccess
                        // false.
                        if (syncResult.Code != 0 && syncResult.Code != -1)
                        {
                            errors.AddRange(gse.Items.Select(a => new GoodsInfoResponse()
                            {
                                GoodsCode = a.GoodsCode,
                                GoodsName = a.GoodsName,
                                Message = syncResult.Message
                            }).ToList());
                        }
                        else
                        {
                            // As in AutoSync, goods missing from the response items go to
                            // UpdateData. Any batch other than code 0 with no items adds errors
                            // and increments index.
                            dal.UpdateData(current.Where(a => !syncResult.Items.Exists(b => b.GoodsCode == a.GoodsCode)).ToList());

                            if (!(syncResult?.Code == 0 && syncResult?.Items?.Count == 0))
                            {
                                if (syncResult?.Items?.Count > 0)
                                {
                                    errors.AddRange(syncResult.Items);
                                }
                                else
                                {
                                    errors.AddRange(current.Select(a => new GoodsInfoResponse()
                                    {
                                        GoodsCode = a.GoodsCode,
                                        GoodsName = a.GoodsName,
                                        Message = syncResult.Message
                                    }));
                                }


                                index++;
                            }
                        }
                    }

                    // Errors are returned sorted by goods code, so entries from missing ids,
                    // barcode checks and platform replies are interleaved.
                    result.Data = errors.OrderBy(a => a.GoodsCode).ToList();

                    // Success needs both no unclean batch and no error of any kind, including
                    // missing ids and barcode rejections. CustomData carries the matching success
                    // or failure text.
                    result.IsSuccess = index == 0 && errors.Count == 0;

                    result.CustomData = result.IsSuccess ? "商品同步成功" : "商品同步失败";
                },
                () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>());
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("同步失败,原因：{0}", ex.Message));
            }

            return result;
        }

        /// <summary>
        /// 获取未上传的商品数据
        /// </summary>
        /// <returns></returns>
        public List<GoodsInfo> GetGoodsList(List<string> syncList, DbHelper db, bool isTypeId = false, int barTypeId = 1)
        {
            //查询出需要提交的商品数据集合
            List<GoodsInfo> goodsList = new List<GoodsInfo>();
            GoodsSyncModel gsm = new GoodsSyncModel();
            // The selected ids are sent as one comma-joined PTypeID string, and barTypeId is
            // stored on the model as a string.
            gsm.PTypeID = string.Join(",", syncList);
            gsm.UserID = SessionManager.IsLogin ? SessionManager.UserID : string.Empty;
            gsm.IsUploadPreSale = SysConfig.ConfigData.BaseSyncWay.Exists(a => a == BaseSyncWay.SyncGoodsPreSalePrice);
            gsm.IsTypeId = isTypeId;
            gsm.BarTypeId = barTypeId.ToString();
            // The query runs in its own CreateDbHelper callback with a DAL from the factory. The
            // method returns the list that callback assigns, or the empty list created above if it
            // assigns none.
            this.CreateDbHelper<IGoodsSyncDAL>((DbHelper dbHelper, IGoodsSyncDAL dal) =>
                 {
                     goodsList = dal.QuerySyncList(gsm);
                 },
                () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>()
            );

            return goodsList;
        }

        /// <summary>
        /// 商品删除同步
        /// </summary>
        /// <param name="deleteSyncList"></param>
        /// <returns></returns>
        public ResultData DoDeleteSync(List<string> deleteSyncList, bool isTypeId = false)
        {
            // The same early return as DoSync: an empty selection gets only a prompt in
            // CustomData.
            if (deleteSyncList.Count == 0)
            {
                return new ResultData { CustomData = "请勾选需要删除同步的商品！" };
            }

            ResultData result = new ResultData();

            try
            {
                this.CreateDbHelper<IGoodsSyncDAL>((DbHelper db, IGoodsSyncDAL dal) =>
                {
                    List<GoodsInfoResponse> errors = new List<GoodsInfoResponse>();

                    GoodsSyncModel gsm = new GoodsSyncModel();
                    gsm.PTypeID = string.Join(",", deleteSyncList);
                    gsm.UserID = SessionManager.IsLogin ? SessionManager.UserID : string.Empty;
                    gsm.IsTypeId = isTypeId;
                    // Unlike GetGoodsList, this query model sets IsDeleted and carries neither the
                    // pre-sale flag nor a barcode type.
                    gsm.IsDeleted = true;

                    DataTable dt = new DataTable();
                    dt = dal.QueryListData(gsm);

                    //查询出需要提交的商品数据集合
                    List<GoodsInfo> goodsList = new List<GoodsInfo>();
                    // Each row becomes a minimal GoodsInfo, with its name from pfullname and its
                    // code from pusercode. ERPID comes from the Rec column for the five listed
                    // products and from ptypeid otherwise, so for those products the selected ids
                    // are compared against Rec values below.
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        goodsList.Add(new GoodsInfo()
                        {
                            GoodsName = dataRow["pfullname"].ToString(),
                            GoodsCode = dataRow["pusercode"].ToString(),
                            ERPID = DefaultSetting.Product == ERPProduct.YongYouChaoShi || DefaultSetting.Product == ERPProduct.Cabinet
                            || DefaultSetting.Product == ERPProduct.YongYouRestaurant || DefaultSetting.Product == ERPProduct.EasingCheng
                            || DefaultSetting.Product == ERPProduct.easingHZTX ? dataRow["Rec"].ToString() : dataRow["ptypeid"].ToString()
                        });
                    }

                    if (goodsList?.Count < deleteSyncList.Count)
                    {
                        errors.AddRange(deleteSyncList.Where(a => !(goodsList?.Any(b => b.ERPID == a) == true)).Select(a => new GoodsInfoResponse()
                        {
                            GoodsCode = a,
                            Message = "删除同步失败，原因：请检查商品是否已被删除或不属于该账套！"
                        }).ToList());
                    }

                    //组成两个列表循环提交
                    List<List<GoodsInfo>> goodsSyncList = new List<List<GoodsInfo>>();
                    int size = 99;
                    int total = goodsList.Count % size == 0 ? goodsList.Count / size : goodsList.Count / size + 1;
                    for (int i = 1; i <= total; i++)
                    {
                        List<GoodsInfo> newlist = goodsList.Skip((i - 1) * size).Take(size).ToList();
                        goodsSyncList.Add(newlist);
                    }

                    int index = 0;

                    foreach (var current in goodsSyncList)
                    {
                        // Deletes skip the SKU prefixing and barcode checks, and post each batch
                        // of up to 99 as a delete action to the same endpoint.
                        GoodsSyncEntity gse = new GoodsSyncEntity()
                        {
                            ActionType = "delete",
                            Items = current
                        };

                        string response = HttpHelper.DoPost(StringHelper.SerializeJson(gse), "erp.items.synchronize", LoginHelper.GetCompanyInfo(true));

                        GoodsSyncResponse syncResult = StringHelper.DeserializeJson<GoodsSyncResponse>(response);

                        // A rejected batch records every item with the platform message and
                        // increments index, which makes IsSuccess false.
                        if (syncResult.Code != 0 && syncResult.Code != -1)
                        {
                            errors.AddRange(gse.Items.Select(a => new GoodsInfoResponse()
                            {
                                GoodsCode = a.GoodsCode,
                                GoodsName = a.GoodsName,
                                Message = syncResult.Message
                            }).ToList());
                            index++;
                        }
                        else
                        {
                            // Goods not reported back are passed to UpdateData with a second
                            // argument of 0; no other UpdateData call in this class passes one.
                            dal.UpdateData(current.Where(a => !syncResult.Items.Exists(b => b.GoodsCode == a.GoodsCode)).ToList(), 0);

                            if (!(syncResult?.Code == 0 && syncResult?.Items?.Count == 0))
                            {
                                if (syncResult?.Items?.Count > 0)
                                {
                                    errors.AddRange(syncResult.Items);
                                }
                                else
                                {
                                    errors.AddRange(current.Select(a => new GoodsInfoResponse()
                                    {
                                        GoodsCode = a.GoodsCode,
                                        GoodsName = a.GoodsName,
                                        Message = syncResult.Message
                                    }));
                                }


                                index++;
                            }
                        }
                    }

                    // Errors keep their insertion order here. IsSuccess depends only on index, so
                    // missing-id errors alone leave it true, and no CustomData message is set.
                    result.Data = errors;
                    result.IsSuccess = index == 0;
                },
                () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>());
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("同步失败,原因：{0}", ex.Message));
            }

            return result;
        }

        /// <summary>
        /// 根据编码查询商品删除标记
        /// </summary>
        /// <param name="ErpId"></param>
        /// <returns></returns>
        public List<GoodsUpFlagModel> GetGoodsUpFlag(List<string> ErpId)
        {
            // Looks up flags for the given ERP ids through QueryGoodsUpFlag and maps the table
            // rows to GoodsUpFlagModel with DataTableToList. The empty list is returned if the
            // callback assigns none.
            List<GoodsUpFlagModel> list = new List<GoodsUpFlagModel>();
            this.CreateDbHelper<IGoodsSyncDAL>((DbHelper db, IGoodsSyncDAL dal) =>
            {
                DataTable dt = new DataTable();
                dt = dal.QueryGoodsUpFlag(ErpId);
                list = dt.DataTableToList<GoodsUpFlagModel>();
            },
            () => DataAccessFactory.CreateDAL<IGoodsSyncDAL>());

            return list;
        }
    }
}
