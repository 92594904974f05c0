/*
 * Pushes local warehouses, storage positions, stock quantities and serial numbers to an ERP
 * service and records which rows it accepted; it also answers a paged warehouse list query. Most
 * sync methods follow one path: a DAL query returns a DataTable, each row is mapped to a request
 * item, the items are cut into batches of 99, and each batch is posted as JSON through
 * HttpHelper.DoPost to a named ERP method with the company info from LoginHelper. The reply lists
 * only rejected items. Accepted warehouses and positions are then marked through UpdateWhsData or
 * UpdateWhsPtData, and rejected ones are gathered as BatchErrorMessage entries in ResultData.Data.
 * In the manual paths a batch that fails as a whole throws, and the catch logs it and rethrows it
 * with a prefixed message. The auto paths record such failures in a PublicResponse summary in
 * CustomData, and WhsPtSync and WhsPtAutoSync turn every exception into a failed result.
 */
using SellaTix.DAL.Base.Whs;
using SellaTix.Model;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Model.Entity.Whs;
using SellaTix.Model.Entity.WhsPT;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Goods;
using SellaTix.Model.Response.Stocks;
using SellaTix.Model.Response.Whs;
using SellaTix.Model.Response.WhsPT;
using SellaTix.Utils;
using SellaTix.Model.ERPMessage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Response.SerialNumber;
using SellaTix.Model.Entity.SerialNumber;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;
using SellaTix.Model.ERPMessage.Base;
using SellaTix.BLL.SysSet;

namespace SellaTix.BLL.Base.Whs
{
    /// <summary>
    /// The base class DbReportBLLParent, typed to WhsSyncDAL, supplies this.DAL. The list query and
    /// every sync method read and write through it, most of them inside a CreateDbHelper callback.
    /// </summary>
    [SellaTix.BLL.AutoCreateDAL]
    [StructureMap.Pluggable("WhsSync")]
    public class WhsSyncBLL : SellaTix.BLL.Report.DbReportBLLParent<WhsSyncDAL, WhsSyncModel>
    {
        /// <summary>
        /// 取DataSource
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override Carpa.Web.Script.IPagerDataSource PageDataSource(WhsSyncModel queryParams)
        {
            // The pager source gets QueryListData as its callback, so grid paging calls back into
            // this class with the same query model and a DbHelper of its own.
            return new GridDbPagerSource<WhsSyncModel>(queryParams, this.QueryListData);

        }

        /// <summary>
        /// 取得数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override ResultData QueryListData(WhsSyncModel queryParams, Carpa.Web.Script.DbHelper db)
        {
            var result = new ResultData();
            // The caller's DbHelper is passed on to GetWhsList, so the query runs on the
            // connection the pager supplies and not on one opened here.
            result.Data = this.DAL.GetWhsList(queryParams, db);
            return result;
        }

        /// <summary>
        /// 仓库新增或修改同步
        /// </summary>
        /// <param name="objList">集合主键</param>
        public ResultData WhsAddOrUpdateSync(List<string> objList,string handle)
        {
            // re is the caller-facing result, and messageRe is the summary returned in CustomData.
            // messageErrors holds the per-warehouse rejections as BaseResponse items for that
            // summary.
            var re = new ResultData();
            var messageRe = new PublicResponse();
            var messageErrors = new List<BaseResponse>();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    // The literal "atuo" picks the auto query here and in the later branches.
                    if (handle == "atuo")
                    {
                        // The auto query and the manual query take the same key list. Both must
                        // return every column read below, since the DataRow indexer throws on a
                        // missing column.
                        dt = this.DAL.GetWhsData4Auto(objList);
                    }
                    else
                    {
                        dt = this.DAL.GetWhsData(objList);
                    }
                    
                    var item = new WhsInfo();
                    var objs = new List<WhsInfo>();
                    var ObjsTemp = new List<WhsInfo>();
                    // list collects BatchErrorMessage entries across all batches and is never
                    // cleared. Later batches therefore see earlier rejections through list.Count.
                    var list = new List<BatchErrorMessage>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // IsValid is inverted into a flag: a stored 1 is sent as N, and any other
                        // value, including a DBNull that turns into an empty string, is sent as Y.
                        // WhsType and PostCode are always sent empty.
                        objs.Add(item = new WhsInfo()
                        {
                            WhsCode = dr["WhsCode"].ToString(),
                            WhsName = dr["WhsName"].ToString(),
                            LinkMan = dr["LinkMan"].ToString(),
                            WhsType = string.Empty,
                            Tel = dr["Tel"].ToString(),
                            Address = dr["Address"].ToString(),
                            PostCode = string.Empty,
                            Remark = dr["Remark"].ToString(),
                            IsValid = dr["IsValid"].ToString() == "1"?"N":"Y",
                            ErpID = dr["ErpID"].ToString()
                        });
                    }
                    // Cuts objs into batches of 99. m runs 99, 198, 297 while i runs 0, 99, 198,
                    // so Take(m).Skip(i) yields items i to m-1. For 250 warehouses that gives
                    // batches of 99, 99 and 52. With no rows there are no batches, so no request
                    // is sent and re keeps its initial values.
                    var listParam = new List<List<WhsInfo>>();
                    int m = 99;
                    for (int i = 0; i < objs.Count; i += 99)
                    {
                        List<WhsInfo> t = new List<WhsInfo>();
                        t = objs.Take(m).Skip(i).ToList();
                        m += 99;
                        listParam.Add(t);
                    }
                    foreach (var listitem in listParam)
                    {
                        var obj = new WhsSyncEntity()
                        {
                            ActionType = "addorupdate",
                            Warehouses = listitem
                        };
                        // Each batch is one addorupdate request to erp.warehouse.synchronize. The
                        // reply lists only rejected warehouses, so an empty Warehouses list means
                        // the whole batch was accepted.
                        var msg = StringHelper.DeserializeJson<WhsSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.warehouse.synchronize", LoginHelper.GetCompanyInfo(true)));
                        // A Code of 0 or a nonempty rejection list is handled item by item. A
                        // nonzero Code with an empty list means the batch failed as a whole and
                        // goes to the else branch.
                        if (msg.Code == 0 || msg.Warehouses.Count != 0)
                        {
                            if (msg.Warehouses.Count <= 0)
                            {
                                // A clean batch keeps the -1 of an earlier batch's rejections.
                                if (messageErrors.Count == 0) messageRe.Code = 0;
                                // Every warehouse of this batch is marked with 1 in the database,
                                // and only after the ERP accepted all of them.
                                this.DAL.UpdateWhsData(listitem, 1);
                                // && binds tighter than ||, so this reads as: BY, YST or JDI, or
                                // KD or XT only when StockType is 3. Only these cases sync the
                                // batch's positions as well. Positions are never synced for a
                                // batch that had any rejection.
                                if (
                                    (DefaultSetting.Product == ERPProduct.BY || DefaultSetting.Product == ERPProduct.YST || DefaultSetting.Product == ERPProduct.JDI) || (DefaultSetting.Product == ERPProduct.KD || DefaultSetting.Product == ERPProduct.XT) && SysConfig.ConfigData.StockType == 3)
                                {
                                    // WhsPtSync loads the positions of just this batch's
                                    // warehouses and posts them in its own batches. Its failures
                                    // come back in its result and not as exceptions, so a position
                                    // failure does not stop later warehouse batches.
                                    var resultDataIn = WhsPtSync(listitem, "addorupdate");
                                    // Data reflects the last batch that reached this point, and
                                    // IsSuccess stays false once any warehouse was rejected.
                                    re.IsSuccess = resultDataIn.IsSuccess && list.Count == 0;
                                    if (!resultDataIn.IsSuccess && resultDataIn.Data != null)
                                    {
                                        re.Data = new
                                        {
                                            WhsPt = resultDataIn.Data
                                        };
                                    }
                                }
                                else
                                {
                                    // Without a position sync, success depends only on whether
                                    // this batch or an earlier one rejected any warehouse.
                                    re.IsSuccess = list.Count == 0;
                                }
                            }
                            else
                            {
                                if (handle == "atuo")
                                {
                                    re.IsSuccess = false;
                                    re.Data = msg;
                                }
                                // Each rejected code is matched against the batch by WhsCode and
                                // recorded twice: in list for Data and in messageErrors for the
                                // summary. A rejection whose code is not in the batch still adds
                                // an error entry but removes nothing.
                                var updateList = new List<WhsInfo>();
                                foreach (var item2 in msg.Warehouses)
                                {
                                    foreach (var item3 in listitem)
                                    {
                                        if (item3.WhsCode == item2.WhsCode)
                                        {
                                            updateList.Add(item3);
                                        }
                                    }
                                    list.Add(new BatchErrorMessage() { ErrCode = item2.WhsCode, Message = item2.Message });
                                    messageErrors.Add(new BaseResponse { ID = item2.WhsCode, ErrMsg = item2.Message });
                                }
                                // Removing the matches from the batch list itself leaves only
                                // accepted warehouses for the update. For example, a batch of 99
                                // with 2 rejections marks 97 with 1. If all were rejected, no
                                // update runs.
                                listitem.RemoveAll(o => updateList.Contains(o));
                                if (listitem.Count > 0)
                                {
                                    this.DAL.UpdateWhsData(listitem, 1);
                                }
                                if (messageErrors.Count > 0)
                                {
                                    messageRe.Code = -1;
                                }

                                re.IsSuccess = false;
                                // Data carries the rejections of all batches so far. A later clean
                                // batch keeps IsSuccess false because list is not empty, but it
                                // may replace this Data with WhsPt errors.
                                re.Data = new
                                {
                                    Whs = list
                                };
                            }

                        }
                        else
                        {
                            // In auto mode a batch that fails as a whole sets Code to -1, drops
                            // every item error gathered so far from the summary, and the loop goes
                            // on. A later clean batch then finds messageErrors empty and sets Code
                            // back to 0. Manual mode aborts the remaining batches by throwing
                            // instead.
                            if (handle == "atuo")
                            {
                                messageRe.Code = -1;
                                messageErrors = new List<BaseResponse>();
                            }
                            else
                            {
                                // The throw leaves the CreateDbHelper callback and reaches the
                                // catch below. Batches sent before it stay synced on the ERP side
                                // and marked locally.
                                throw new Exception(msg.Message);
                            }
                        }
                        // Message is overwritten for every batch, so the summary keeps only the
                        // last batch's message.
                        messageRe.Message = msg.Message;
                    }

                });
                // ErrorItems is copied once after all batches. In auto mode it lists only the
                // rejections gathered since the last whole-batch failure.
                messageRe.ErrorItems = new List<BaseResponse>(messageErrors);
                re.CustomData = messageRe;
            }
            catch (Exception ex)
            {
                // Every exception is logged with its stack trace, including a whole-batch failure
                // thrown above. It is then rethrown as a new Exception whose message wraps the
                // original in a fixed prefix, and the original is not kept as the inner exception.
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("仓库同步失败,原因：{0}", ex.Message));
            }
            return re;
        }

        /// <summary>
        /// 仓库删除同步
        /// </summary>
        /// <param name="objList">集合主键</param>
        public ResultData WhsDeleteSync(List<string> objList, string handle)
        {
            // This follows WhsAddOrUpdateSync with the delete action but builds no PublicResponse
            // summary. In auto mode it also throws on a batch that fails as a whole.
            var re = new ResultData();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    if (handle == "atuo")
                    {
                        dt = this.DAL.GetWhsData4Auto(objList);
                    }
                    else
                    {
                        dt = this.DAL.GetWhsData(objList);
                    }
                    var item = new WhsInfo();
                    var objs = new List<WhsInfo>();
                    var ObjsTemp = new List<WhsInfo>();
                    var list = new List<BatchErrorMessage>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only WhsCode and ErpID are read from each row. The other WhsInfo fields
                        // stay unset in the delete request.
                        objs.Add(item = new WhsInfo()
                        {
                            WhsCode = dr["WhsCode"].ToString(),
                            ErpID = dr["ErpID"].ToString()
                        });
                    }
                    // This uses the same 99-item batching as the add path, so 100 warehouses give
                    // batches of 99 and 1.
                    var listParam = new List<List<WhsInfo>>();
                    int m = 99;
                    for (int i = 0; i < objs.Count; i += 99)
                    {
                        List<WhsInfo> t = new List<WhsInfo>();
                        t = objs.Take(m).Skip(i).ToList();
                        m += 99;
                        listParam.Add(t);
                    }
                    foreach (var listitem in listParam)
                    {
                        var obj = new WhsSyncEntity()
                        {
                            ActionType = "delete",
                            Warehouses = listitem
                        };
                        var msg = StringHelper.DeserializeJson<WhsSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.warehouse.synchronize", LoginHelper.GetCompanyInfo(true)));
                        if (msg.Code == 0 || msg.Warehouses.Count != 0)
                        {
                            if (msg.Warehouses.Count <= 0)
                            {
                                // Accepted deletions are marked with 0, where the add path writes
                                // 1.
                                this.DAL.UpdateWhsData(listitem, 0);
                                // This is the same product check as the add path. Here the
                                // positions of the deleted warehouses are sent with the delete
                                // action.
                                if (
                                    (DefaultSetting.Product == ERPProduct.BY || DefaultSetting.Product == ERPProduct.YST || DefaultSetting.Product == ERPProduct.JDI) || (DefaultSetting.Product == ERPProduct.KD || DefaultSetting.Product == ERPProduct.XT) && SysConfig.ConfigData.StockType == 3)
                                {
                                    var resultDataIn = WhsPtSync(listitem, "delete");
                                    re.IsSuccess = resultDataIn.IsSuccess && list.Count == 0;
                                    if (!resultDataIn.IsSuccess && resultDataIn.Data != null)
                                    {
                                        re.Data = new
                                        {
                                            WhsPt = resultDataIn.Data
                                        };
                                    }
                                }
                                else
                                {
                                    re.IsSuccess = list.Count == 0;
                                }
                            }
                            else
                            {
                                // Rejected warehouses are matched by WhsCode and kept out of the 0
                                // update. They appear only in the error list returned in Data.
                                var updateList = new List<WhsInfo>();
                                foreach (var item2 in msg.Warehouses)
                                {
                                    foreach (var item3 in listitem)
                                    {
                                        if (item3.WhsCode == item2.WhsCode)
                                        {
                                            updateList.Add(item3);
                                        }
                                    }
                                    list.Add(new BatchErrorMessage() { ErrCode = item2.WhsCode, Message = item2.Message });

                                }
                                listitem.RemoveAll(o => updateList.Contains(o));
                                if (listitem.Count > 0)
                                {
                                    this.DAL.UpdateWhsData(listitem, 0);
                                }
                                re.IsSuccess = false;
                                re.Data = new
                                {
                                    Whs = list
                                };
                            }

                        }
                        else
                        {
                            // Any whole-batch failure stops the remaining batches, whatever handle
                            // is, and reaches the catch below.
                            throw new Exception(msg.Message);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                // The message is wrapped in a fixed prefix in the same way as in the add path.
                throw new Exception(string.Format("仓库同步失败,原因：{0}", ex.Message));
            }
            return re;
        }

        /// <summary>
        /// 仓位增加同步
        /// </summary>
        /// <param name="objList">集合</param>
        /// <param name="type">请求的同步类型(delete or addorupdate)</param>
        public ResultData WhsPtSync(List<WhsInfo> objList, string type)
        {
            // Unlike the warehouse syncs, this method opens no CreateDbHelper scope of its own and
            // never throws. Every failure ends in the catch below as a failed result.
            var re = new ResultData();
            try
            {
                var dt = new DataTable();
                // Positions are fetched for the warehouses passed in, so a warehouse batch of 99
                // can yield any number of positions. They are batched again below.
                dt = this.DAL.GetWhsPtData(objList);
                var item = new WhsPtInfo();
                var objs = new List<WhsPtInfo>();
                var ObjsTemp = new List<WhsPtInfo>();
                var list = new List<BatchErrorMessage>();
                foreach (DataRow dr in dt.Rows)
                {
                    // WhsPtType is parsed with Convert.ToInt32, so an empty or non-numeric cell
                    // throws and the whole call ends as a failure in the catch. IsValid is
                    // inverted the same way as for warehouses.
                    objs.Add(item = new WhsPtInfo()
                    {
                        PositonCode = dr["PositonCode"].ToString(),
                        PositonName = dr["PositonName"].ToString(),
                        Whs_ErpID = dr["WhsErpID"].ToString(),
                        WhsPtType = Convert.ToInt32(dr["WhsPtType"].ToString()),
                        Remark = dr["Remark"].ToString(),
                        IsValid = dr["IsValid"].ToString() == "1" ? "N" : "Y",
                        ErpID = dr["ErpID"].ToString()
                    });
                }
                // This uses the same 99-item batching as the warehouse paths: 150 positions give
                // batches of 99 and 51.
                var listParam = new List<List<WhsPtInfo>>();
                int m = 99;
                for (int i = 0; i < objs.Count; i += 99)
                {
                    List<WhsPtInfo> t = new List<WhsPtInfo>();
                    t = objs.Take(m).Skip(i).ToList();
                    m += 99;
                    listParam.Add(t);
                }
                foreach (var listitem in listParam)
                {


                    var obj = new WhsPtSyncEntity()
                    {
                        ActionType = type,
                        Positons = listitem
                    };
                    // Positions go to erp.positon.synchronize with the action passed in.
                    // Rejections come back in Positons, keyed by PositonCode.
                    var msg = StringHelper.DeserializeJson<WhsPtSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.positon.synchronize", LoginHelper.GetCompanyInfo(true)));
                    if (msg.Code == 0 || msg.Positons.Count != 0)
                    {
                        if (msg.Positons.Count <= 0)
                        {
                            // Accepted positions are marked 0 on delete and 1 for any other
                            // action, matching the warehouse marks.
                            this.DAL.UpdateWhsPtData(listitem, type == "delete" ? 0 : 1);
                            // This per-batch flag is overwritten after the loop, where only the
                            // collected rejections decide it.
                            re.IsSuccess = true;
                        }
                        else
                        {
                            // Rejected positions are matched by PositonCode, recorded in list, and
                            // removed from the batch, so only accepted positions get marked.
                            var updateList = new List<WhsPtInfo>();
                            foreach (var item2 in msg.Positons)
                            {
                                foreach (var item3 in listitem)
                                {
                                    if (item3.PositonCode == item2.PositonCode)
                                    {
                                        updateList.Add(item3);
                                    }
                                }
                                list.Add(new BatchErrorMessage() { ErrCode = item2.PositonCode, Message = item2.Message });
                            }
                            listitem.RemoveAll(o => updateList.Contains(o));
                            if (listitem.Count > 0)
                            {
                                this.DAL.UpdateWhsPtData(listitem, type == "delete" ? 0 : 1);
                            }
                            re.IsSuccess = false;
                        }
                    }
                    else
                    {
                        // A whole-batch failure throws into this method's own catch. Earlier
                        // batches stay marked, and the caller sees only IsSuccess false with the
                        // fixed text.
                        throw new Exception(msg.Message);
                    }
                }
                // Success means no position was rejected in any batch. Data then holds an empty
                // list, which the warehouse syncs do not copy, because they read Data only when
                // IsSuccess is false.
                re.IsSuccess = list.Count > 0 ? false : true;
                re.Data = list;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                // On this path Data is not set by the method, and CustomData gets a fixed text.
                re.IsSuccess = false;
                re.CustomData = "货位同步失败";
            }
            return re;
        }

        /// <summary>
        /// 货位自动同步
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ResultData WhsPtAutoSync(List<string> objList, string type)
        {
            // errorList feeds Data, and messageErrors feeds the summary in CustomData. batchFailed
            // remembers a whole-batch failure after messageErrors has been reset.
            var re = new ResultData();
            var messageRe = new PublicResponse();
            var errorList = new List<BatchErrorMessage>();
            var messageErrors = new List<BaseResponse>();
            var batchFailed = false;
            try
            {
                // For KD or XT without StockType 3, nothing is queried or sent and the call
                // reports success with an empty error list. This is the negation of the KD/XT half
                // of the warehouse syncs' product check.
                if ((DefaultSetting.Product == ERPProduct.KD || DefaultSetting.Product == ERPProduct.XT) && SysConfig.ConfigData.StockType != 3) 
                {
                    re.IsSuccess = true;
                    re.Data = errorList;
                    return re;
                }
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    // Positions come from the auto query for the given keys, not from a warehouse
                    // list as in WhsPtSync.
                    dt = this.DAL.GetWhsPtData4Auto(objList);
                    var item = new WhsPtInfo();
                    var objs = new List<WhsPtInfo>();
                    var ObjsTemp = new List<WhsPtInfo>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A WhsPtType that does not parse throws here, and the catch turns the
                        // whole call into a failure before any batch is sent.
                        objs.Add(item = new WhsPtInfo()
                        {
                            PositonCode = dr["PositonCode"].ToString(),
                            PositonName = dr["PositonName"].ToString(),
                            Whs_ErpID = dr["WhsErpID"].ToString(),
                            WhsPtType = Convert.ToInt32(dr["WhsPtType"].ToString()),
                            Remark = dr["Remark"].ToString(),
                            IsValid = dr["IsValid"].ToString() == "1" ? "N" : "Y",
                            ErpID = dr["ErpID"].ToString()
                        });
                    }
                    // Batches of 99 are built as elsewhere: 200 positions give 99, 99 and 2.
                    var listParam = new List<List<WhsPtInfo>>();
                    int m = 99;
                    for (int i = 0; i < objs.Count; i += 99)
                    {
                        List<WhsPtInfo> t = new List<WhsPtInfo>();
                        t = objs.Take(m).Skip(i).ToList();
                        m += 99;
                        listParam.Add(t);
                    }
                    foreach (var listitem in listParam)
                    {


                        var obj = new WhsPtSyncEntity()
                        {
                            ActionType = type,
                            Positons = listitem
                        };
                        // The request JSON is logged before posting and is serialized again for
                        // the post itself.
                        LogUtils.InfoFormat("货位消息处理json{0}", StringHelper.SerializeJson(obj));
                        var msg = StringHelper.DeserializeJson<WhsPtSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.positon.synchronize", LoginHelper.GetCompanyInfo(true)));
                        if (msg.Code == 0 || msg.Positons.Count != 0)
                        {
                            if (msg.Positons.Count <= 0)
                            {
                                this.DAL.UpdateWhsPtData(listitem, type == "delete" ? 0 : 1);
                                // The summary returns to Code 0 only if no rejection and no
                                // whole-batch failure has been seen so far, so a clean batch
                                // cannot hide an earlier problem.
                                if (messageErrors.Count == 0 && !batchFailed) messageRe.Code = 0;
                                re.IsSuccess = true;
                            }
                            else
                            {
                                re.IsSuccess = false;
                                re.Data = msg;
                                // Rejected positions are matched by PositonCode and added both to
                                // errorList and to the summary's messageErrors. They are then
                                // removed, so only accepted positions are marked.
                                var updateList = new List<WhsPtInfo>();
                                foreach (var item2 in msg.Positons)
                                {
                                    foreach (var item3 in listitem)
                                    {
                                        if (item3.PositonCode == item2.PositonCode)
                                        {
                                            updateList.Add(item3);
                                        }
                                    }
                                    errorList.Add(new BatchErrorMessage() { ErrCode = item2.PositonCode, Message = item2.Message });
                                    messageErrors.Add(new BaseResponse { ID = item2.PositonCode, ErrMsg = item2.Message });
                                }
                                listitem.RemoveAll(o => updateList.Contains(o));
                                if (listitem.Count > 0)
                                {
                                    this.DAL.UpdateWhsPtData(listitem, type == "delete" ? 0 : 1);
                                }
                                if (messageErrors.Count > 0)
                                {
                                    messageRe.Code = -1;
                                }
                                re.IsSuccess = false;
                            }
                        }
                        else
                        {
                            // A whole-batch failure clears the summary's item errors but not
                            // errorList. Data then still lists earlier rejections while ErrorItems
                            // does not, and the loop continues with the next batch.
                            messageRe.Code = -1;
                            batchFailed = true;
                            messageErrors = new List<BaseResponse>();
                        }
                        // Only the last batch's message survives in the summary.
                        messageRe.Message = msg.Message;
                    }
                    // This is set inside the callback after the loop, from the item errors left
                    // since the last whole-batch failure.
                    messageRe.ErrorItems = new List<BaseResponse>(messageErrors);
                });

                // Per-item errors and a batch that failed as a whole both make the result fail.
                re.IsSuccess = errorList.Count > 0 || batchFailed ? false : true;
                re.Data = errorList;
                re.CustomData = messageRe;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                // On any exception the result fails and CustomData becomes a fixed text in place
                // of the PublicResponse summary.
                re.IsSuccess = false;
                re.CustomData = "货位同步失败";
            }
            return re;
        }

        /// <summary>
        /// 大库存同步
        /// </summary>
        /// <param name="objList">集合主键</param>
        public ResultData HandStockSync(List<string> objList)
        {
            // Stock rows for the given keys and the configured StockType are posted in 99-item
            // batches to erp.batchinventory.synchronize. Unlike the warehouse paths, no local row
            // is marked afterwards.
            var re = new ResultData();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    dt = this.DAL.GetStockData(objList, SysConfig.ConfigData.StockType);
                    // With no rows the call fails with a fixed message in CustomData and nothing
                    // is posted. No exception is thrown, so IsSuccess false is the only signal.
                    if (dt.Rows.Count == 0)
                    {
                        re.IsSuccess = false;
                        re.CustomData = "库存数据为空";
                    }
                    else
                    {
                        var item = new StockBatchInfo();
                        var objs = new List<StockBatchInfo>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // A DBNull cell turns into an empty string, so Sku_ErpID is then sent
                            // empty and ValidQty as 0. A nonempty Qty is parsed with
                            // Convert.ToDecimal, and an unparsable one throws into the catch.
                            objs.Add(item = new StockBatchInfo()
                            {
                                Whs_ErpID = dr["WhsErpID"].ToString(),
                                Goods_ErpID = dr["GoodsErpID"].ToString(),
                                Position_ErpID = dr["Position_ErpID"].ToString(),
                                Sku_ErpID = string.IsNullOrEmpty(dr["Sku_ErpID"].ToString()) ? "" : dr["Sku_ErpID"].ToString(),
                                ValidQty = string.IsNullOrEmpty(dr["Qty"].ToString()) ? 0 : Convert.ToDecimal(dr["Qty"].ToString()),
                            });
                        }

                        var listParam = new List<List<StockBatchInfo>>();
                        // failedStocks collects rejected stock entries from all batches. re.Data
                        // refers to this same list, so rejections from later batches show up in it
                        // too.
                        var failedStocks = new List<StockError>();
                        int m = 99;
                        // Batches of 99 are built as in the warehouse paths: 198 rows give two
                        // full batches.
                        for (int i = 0; i < objs.Count; i += 99)
                        {
                            List<StockBatchInfo> t = new List<StockBatchInfo>();
                            t = objs.Take(m).Skip(i).ToList();
                            m += 99;
                            listParam.Add(t);
                        }
                        foreach (var listitem in listParam)
                        {
                            var obj = new StockBatchSyncEntity()
                            {
                                Stocks = listitem

                            };

                            var msg = StringHelper.DeserializeJson<StockSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.batchinventory.synchronize", LoginHelper.GetCompanyInfo(true)));
                            if (msg.Code == 0 || msg.Stocks.Count != 0)
                            {
                                if (msg.Stocks.Count <= 0)
                                {
                                    // IsSuccess stays false once any batch reported item errors.
                                    re.IsSuccess = failedStocks.Count == 0;
                                }
                                else
                                {
                                    re.IsSuccess = false;
                                    // The ERP's rejected StockError items are added to the result
                                    // unchanged.
                                    failedStocks.AddRange(msg.Stocks);
                                    re.Data = failedStocks;
                                }
                            }
                            else
                            {
                                // A whole-batch failure stops the remaining batches. Earlier
                                // batches have already been sent.
                                throw new Exception(msg.Message);
                            }
                        }
                    }
                    
                });

                // This return sits inside the try, so on failure the caller gets the wrapped
                // exception and no result.
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("库存同步失败,原因：{0}", ex.Message));
            }
        }

        /// <summary>
        /// Data holds the strings that GetStockByWhsCode finds for the given keys. IsSuccess is
        /// true only when at least one came back, so an empty lookup reads as failure.
        /// </summary>
        public ResultData GetStockByWhsCode(List<string> objList)
        {
            var re = new ResultData();
            var serialNum = new List<string>();
            CreateDbHelper(db =>
            {
                serialNum = this.DAL.GetStockByWhsCode(objList);
                re.Data = serialNum;
                re.IsSuccess = serialNum.Count > 0 ? true : false;
            });
            return re;
        }

        /// <summary>
        /// 库存手动同步
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public ResultData HandSyncStockByStockID(List<string> objList)
        {
            // The row mapping is the same as in HandStockSync, but the rows are selected by
            // explicit stock keys and all of them go out in one request without 99-item batching.
            var re = new ResultData();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    dt = this.DAL.GetStockByStockID(objList, SysConfig.ConfigData.StockType);
                    // With no rows, the call returns a failure with a fixed message and sends no
                    // request, as in HandStockSync.
                    if (dt.Rows.Count == 0)
                    {
                        re.IsSuccess = false;
                        re.CustomData = "库存数据为空";
                    }
                    else
                    {
                        var item = new StockBatchInfo();
                        var list = new List<BatchErrorMessage>();
                        var objs = new List<StockBatchInfo>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            objs.Add(item = new StockBatchInfo()
                            {
                                Whs_ErpID = dr["WhsErpID"].ToString(),
                                Goods_ErpID = dr["GoodsErpID"].ToString(),
                                Position_ErpID = dr["Position_ErpID"].ToString(),
                                Sku_ErpID = string.IsNullOrEmpty(dr["Sku_ErpID"].ToString()) ? "" : dr["Sku_ErpID"].ToString(),
                                ValidQty = string.IsNullOrEmpty(dr["Qty"].ToString()) ? 0 : Convert.ToDecimal(dr["Qty"].ToString()),
                            });
                        }
                        // Every row is sent in one StockBatchSyncEntity, so a large selection
                        // becomes one large request.
                        var obj = new StockBatchSyncEntity()
                        {
                            Stocks = objs

                        };

                        var msg = StringHelper.DeserializeJson<StockSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.batchinventory.synchronize", LoginHelper.GetCompanyInfo(true)));
                        if (msg.Code == 0 || msg.Stocks.Count != 0)
                        {
                            if (msg.Stocks.Count <= 0)
                            {
                                re.IsSuccess = true;
                            }
                            else
                            {
                                foreach (var item1 in msg.Stocks)
                                {
                                    // Rejections are reported by Goods_ErpID. Two rejected stocks
                                    // of the same goods in different warehouses or positions
                                    // therefore show the same code.
                                    list.Add(new BatchErrorMessage() { ErrCode = item1.Goods_ErpID, Message = item1.Message });
                                }
                                re.IsSuccess = false;
                            }
                        }
                        else
                        {
                            throw new Exception(msg.Message);
                        }
                        // The final flag depends only on the rejection list and overrides the
                        // per-branch flags set above.
                        re.IsSuccess = list.Count > 0 ? false : true;
                        re.Data = list;
                    }
                });
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("库存同步失败,原因：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 手动同步序列号
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public ResultData HandSyncSerialNum(List<string> objList)
        {
            // Serial-number rows for the keys and the configured StockType are sent with
            // addorupdate in 99-item batches, and rejections are reported by serial.
            var re = new ResultData();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    var item = new SerialData();
                    var items = new List<SerialData>();
                    var list = new List<BatchErrorMessage>();
                    dt = this.DAL.GetSerialNumData(objList, SysConfig.ConfigData.StockType);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row becomes one SerialData. HandSyncSerialNumBySerial and
                        // SycnSerialNum use the same column mapping.
                        items.Add(item = new SerialData()
                        {
                            GoodsErpID = dr["GoodsErpID"].ToString(),
                            GoodsName = dr["GoodsName"].ToString(),
                            WhsErpID = dr["WhsErpID"].ToString(),
                            WhsPtErpID = dr["WhsPTErpID"].ToString(),
                            SKUErpID = dr["SKUErpID"].ToString(),
                            Remark = dr["Remark"].ToString(),
                            Serial = dr["SerialNum"].ToString()
                        });
                    }
                    // The 99-item batching matches the other paths. With no rows no request is
                    // sent.
                    var listParam = new List<List<SerialData>>();
                    int m = 99;
                    for (int i = 0; i < items.Count; i += 99)
                    {
                        List<SerialData> t = new List<SerialData>();
                        t = items.Take(m).Skip(i).ToList();
                        m += 99;
                        listParam.Add(t);
                    }
                    foreach (var listitem in listParam)
                    {
                        var obj = new SerialNumberBatchSyncEntity()
                        {
                            ActionType = "addorupdate",
                            Items = listitem

                        };

                        // erp.serialnumber.batch.synchronize returns only the rejected serials in
                        // Items.
                        var msg = StringHelper.DeserializeJson<SerialNumberSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.serialnumber.batch.synchronize", LoginHelper.GetCompanyInfo(true)));
                        if (msg.Code == 0 || msg.Items.Count != 0)
                        {
                            if (msg.Items.Count <= 0)
                            {
                                re.IsSuccess = true;
                            }
                            else
                            {
                                foreach (var item1 in msg.Items)
                                {
                                    list.Add(new BatchErrorMessage() { ErrCode = item1.Serial, Message = item1.Message });
                                }
                                re.IsSuccess = false;
                            }
                        }
                        else
                        {
                            // A whole-batch failure stops the remaining batches and is rethrown
                            // with the serial-number prefix.
                            throw new Exception(msg.Message);
                        }
                    }
                    // With no rows the loop never runs, and the call still reports success with an
                    // empty list.
                    re.IsSuccess = list.Count > 0 ? false : true;
                    re.Data = list;
                });
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("序列号同步失败,原因：{0}", ex.Message));
            }
        }

        /// <summary>
        /// Each given serial is synced on its own, and the action comes from the local database: a
        /// serial that CheckSerialIsExist still finds is sent as addorupdate, and one it no longer
        /// finds is sent as delete.
        /// </summary>
        public ResultData MessageSerialNumSync(List<SerialData> list)
        {
            var re = new ResultData();
            var messageRe = new PublicResponse();
            var messageErrors = new List<BaseResponse>();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    var item = new SerialData();
                    var items = new List<SerialData>();
                    var errorList = new List<BatchErrorMessage>();
                    // items is refilled for each serial and reset at the end of the loop, so every
                    // request carries exactly one SerialData. Ten serials mean ten posts.
                    foreach (var seriaItem in list)
                    {
                        // The existence check is made for each serial separately and uses the
                        // configured StockType.
                        bool IsExist = this.DAL.CheckSerialIsExist(seriaItem.Serial, SysConfig.ConfigData.StockType);
                        
                        items.Add(seriaItem);
                        var obj = new SerialNumberBatchSyncEntity()
                        {
                            ActionType = IsExist ? "addorupdate" : "delete",
                            Items = items
                        };

                        var msg = StringHelper.DeserializeJson<SerialNumberSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.serialnumber.batch.synchronize", LoginHelper.GetCompanyInfo(true)));
                        // The request is logged after the post. If DoPost throws, this log line is
                        // skipped.
                        LogUtils.InfoFormat("MessageSerialNumSync:{0}", StringHelper.SerializeJson(obj));
                        if (msg.Code == 0 || msg.Items.Count != 0)
                        {
                            if (msg.Items.Count <= 0)
                            {
                                re.IsSuccess = true;
                            }
                            else
                            {
                                foreach (var item1 in msg.Items)
                                {
                                    // Each rejection goes both to errorList, returned in Data, and
                                    // to messageErrors for the summary in CustomData.
                                    errorList.Add(new BatchErrorMessage() { ErrCode = item1.Serial, Message = item1.Message });
                                    messageErrors.Add(new BaseResponse { ID = item1.Serial, ErrMsg = item1.Message });
                                }
                                if (messageErrors.Count > 0)
                                {
                                    messageRe.Code = -1;
                                }
                                re.IsSuccess = false;
                            }
                        }
                        else
                        {
                            messageRe.Code = -1;
                            messageErrors = new List<BaseResponse>();
                            // A whole-batch failure aborts the remaining serials. The ones posted
                            // before it stay synced on the ERP side.
                            throw new Exception(msg.Message);
                        }

                        items = new List<SerialData>();

                    }
                    // Success means no serial was rejected. An empty input list gives success with
                    // no post.
                    re.IsSuccess = errorList.Count > 0 ? false : true;
                    messageRe.ErrorItems = new List<BaseResponse>(messageErrors);
                    re.CustomData = messageRe;
                    re.Data = errorList;
                });
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("序列号同步失败,原因：{0}", ex.Message));
            }
        }

        /// <summary>
        /// Data holds the serials that the DAL finds for the given keys and the configured
        /// StockType. IsSuccess is true only when at least one was found.
        /// </summary>
        public ResultData GetSerialNumByWhsCode(List<string> objList)
        {
            var re = new ResultData();
            var serialNum = new List<string>();
            CreateDbHelper(db =>
            {
                serialNum = this.DAL.GetSerialNumByWhsCode(objList, SysConfig.ConfigData.StockType);
                re.Data = serialNum;
                re.IsSuccess = serialNum.Count > 0 ? true : false;
            });
            return re;
        }

        /// <summary>
        /// This works like HandSyncSerialNum but selects rows by serial and sends them as one
        /// request without batching. With no matching rows, a request with an empty item list is
        /// still posted.
        /// </summary>
        public ResultData HandSyncSerialNumBySerial(List<string> objList)
        {
            var re = new ResultData();
            try
            {
                var dt = new DataTable();
                CreateDbHelper(db =>
                {
                    var item = new SerialData();
                    var items = new List<SerialData>();
                    var list = new List<BatchErrorMessage>();
                    dt = this.DAL.GetSerialNumDataBySerial(objList, SysConfig.ConfigData.StockType);
                    foreach (DataRow dr in dt.Rows)
                    {
                        items.Add(item = new SerialData()
                        {
                            GoodsErpID = dr["GoodsErpID"].ToString(),
                            GoodsName = dr["GoodsName"].ToString(),
                            WhsErpID = dr["WhsErpID"].ToString(),
                            WhsPtErpID = dr["WhsPTErpID"].ToString(),
                            SKUErpID = dr["SKUErpID"].ToString(),
                            Remark = dr["Remark"].ToString(),
                            Serial = dr["SerialNum"].ToString()
                        });
                    }
                    var obj = new SerialNumberBatchSyncEntity()
                    {
                        ActionType = "addorupdate",
                        Items = items

                    };

                    var msg = StringHelper.DeserializeJson<SerialNumberSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.serialnumber.batch.synchronize", LoginHelper.GetCompanyInfo(true)));
                    if (msg.Code == 0 || msg.Items.Count != 0)
                    {
                        if (msg.Items.Count <= 0)
                        {
                            re.IsSuccess = true;
                        }
                        else
                        {
                            foreach (var item1 in msg.Items)
                            {
                                // Rejected serials are gathered as errors keyed by Serial, and the
                                // flag below derives success from them alone.
                                list.Add(new BatchErrorMessage() { ErrCode = item1.Serial, Message = item1.Message });
                            }
                            re.IsSuccess = false;
                        }
                    }
                    else
                    {
                        throw new Exception(msg.Message);
                    }

                    re.IsSuccess = list.Count > 0 ? false : true;
                    re.Data = list;
                });
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("序列号同步失败,原因：{0}", ex.Message));
            }
        }
        /// <summary>
        /// This returns the integer that the DAL's CheckIsCommVersion reports, read inside a
        /// CreateDbHelper scope. The value is not interpreted here.
        /// </summary>
        public int CheckIsCommVersion()
        {
            int tag = 0;
            CreateDbHelper(db =>
            {         
                tag = this.DAL.CheckIsCommVersion();                
            });
            return tag;
        }

        /// <summary>
        /// 序列号同步
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ResultData SycnSerialNum( DataTable dt, string type)
        {
            // This works on a DataTable the caller has already loaded and opens no CreateDbHelper
            // scope of its own. The action string is passed to the ERP unchanged.
            var re = new ResultData();
            try
            {
                var item = new SerialData();
                var items = new List<SerialData>();
                var list = new List<BatchErrorMessage>();
                
                // The table must provide the same columns as the serial queries above, because the
                // DataRow indexer throws on a missing one.
                foreach (DataRow dr in dt.Rows)
                {
                    items.Add(item = new SerialData()
                    {
                        GoodsErpID = dr["GoodsErpID"].ToString(),
                        GoodsName = dr["GoodsName"].ToString(),
                        WhsErpID = dr["WhsErpID"].ToString(),
                        WhsPtErpID = dr["WhsPTErpID"].ToString(),
                        SKUErpID = dr["SKUErpID"].ToString(),
                        Remark = dr["Remark"].ToString(),
                        Serial = dr["SerialNum"].ToString()
                    });
                }
                var listParam = new List<List<SerialData>>();
                int m = 99;
                // Rows are cut into batches of 99 as in the other paths. An empty table sends
                // nothing.
                for (int i = 0; i < items.Count; i += 99)
                {
                    List<SerialData> t = new List<SerialData>();
                    t = items.Take(m).Skip(i).ToList();
                    m += 99;
                    listParam.Add(t);
                }
                foreach (var listitem in listParam)
                {
                    var obj = new SerialNumberBatchSyncEntity()
                    {
                        ActionType = type,
                        Items = listitem

                    };

                    var msg = StringHelper.DeserializeJson<SerialNumberSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(obj), "erp.serialnumber.batch.synchronize", LoginHelper.GetCompanyInfo(true)));
                    if (msg.Code == 0 || msg.Items.Count != 0)
                    {
                        if (msg.Items.Count <= 0)
                        {
                            re.IsSuccess = true;
                        }
                        else
                        {
                            foreach (var item1 in msg.Items)
                            {
                                list.Add(new BatchErrorMessage() { ErrCode = item1.Serial, Message = item1.Message });
                            }
                            re.IsSuccess = false;
                        }
                    }
                    else
                    {
                        // A whole-batch failure stops the remaining batches. The rejection list is
                        // lost because the exception replaces the result.
                        throw new Exception(msg.Message);
                    }
                }
                // Success means no serial was rejected in any batch.
                re.IsSuccess = list.Count > 0 ? false : true;
                re.Data = list;
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                // The message gets a prefix here, so DeleteSerialNum's catch wraps it a second
                // time.
                throw new Exception(string.Format("序列号同步失败,原因：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 删除序列号
        /// </summary>
        /// <param name="vchcodes"></param>
        /// <returns></returns>
        public ResultData DeleteSerialNum(List<long> vchcodes)
        {
            // Failure reaches the caller only as an exception, because neither SycnSerialNum
            // result is read.
            var re = new ResultData();
            try
            {
                var dtDelete = new DataTable();
                var dtAdd = new DataTable();
                CreateDbHelper(db =>
                {
                    var item = new SerialData();
                    var items = new List<SerialData>();
                    var list = new List<BatchErrorMessage>();

                    // Deletions for vchcodes are sent first and additions second. A serial present
                    // in both tables therefore ends up added on the ERP side. If the delete pass
                    // throws, the add pass never runs.
                    dtDelete = this.DAL.GetDeleteSerialNum(vchcodes);
                    SycnSerialNum(dtDelete, "delete");

                    dtAdd = this.DAL.GetAddSerialNum(vchcodes);
                    SycnSerialNum(dtAdd, "addorupdate");
     
                });
                return re;
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                // Errors from SycnSerialNum arrive already prefixed, so the caller sees both
                // prefixes in front of the original message.
                throw new Exception(string.Format("序列号删除失败,原因：{0}", ex.Message));
            }
        }
    }
}
