/*
 * Compares and pushes stock between the database rows read through StockSyncDAL and a remote
 * inventory service reached with HttpHelper.DoPost. QueryListData builds a comparison report: it
 * reads database stock, pages through erp.inventory.query via RequestStock, and joins the two sets
 * on goods, SKU, warehouse and, for some products, location. The push paths (bill messages, goods
 * messages, the timestamp-driven AutoGoodsStockSync and ErpGoodsStockSync for posted codes)
 * collect database rows, cut them into batches of about a hundred, send each batch through DoSync
 * and merge the item errors the service returns. AutoGoodsStockSync keeps a database timestamp in
 * a file between runs, so each run starts from the mark the previous one saved. DoSyncLockStock,
 * GetWhs and GetWhsPtConfig are single calls to the service or the DAL.
 */
using Carpa.Web.Script;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using SellaTix.DAL;
using SellaTix.DAL.Stocks;
using SellaTix.Model;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Stocks;
using SellaTix.Utils;
using Newtonsoft.Json;
using StructureMap;
using System.IO;
using SellaTix.Model.SysSet;
using SellaTix.BLL.SysSet;
using SellaTix.Model.ERPMessage.Stocks;

namespace SellaTix.BLL.Stocks
{
    /// <summary>
    /// 库存同步
    /// </summary>
    [PluggableAttribute("StockSync")]
    [AutoCreateDAL]
    public class StockSyncBLL : Report.DbReportBLLParent<StockSyncDAL, StockSyncQueryModel>
    {
        /// <summary>
        /// Gives a DAL from DataAccessFactory only when the class carries AutoCreateDALAttribute,
        /// inherited attributes included because the second argument is true; in every other case
        /// the method returns null. StockSyncBLL carries the attribute, so this path yields a
        /// StockSyncDAL.
        /// </summary>
        protected override StockSyncDAL CreateDAL()
        {
            var attrs = GetType().GetCustomAttributes(typeof (AutoCreateDALAttribute), true);
            if (attrs == null)
            {
                return null;
            }
            else if (attrs.Length > 0)
            {
                return DataAccessFactory.CreateDAL<StockSyncDAL>();
            }
            return null;
        }

        #region 库存查询(发送软件时)

        /// <summary>
        /// 库存查询
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="result"></param>
        public override void QueryListData(StockSyncQueryModel queryParams, ResultData result)
        {
            // ms collects the rows the service returns, while localStocks below holds the database
            // rows; the two sets are joined further down.
            var ms = new List<Model.Response.Stocks.StockData>();
            // Any StockType sent by the caller is replaced by the configured one, so the database
            // query always follows the system setting.
            queryParams.StockType = SysConfig.ConfigData.StockType;

            var totalCount = 0;
            // The DAL fills totalCount next to the rows; it decides below whether the service is
            // asked once per row or once for the whole filter.
            var localStocks = DAL.QueryErpStock(queryParams, out totalCount);
            if (localStocks != null && localStocks.Any())
            {
                // Integer division. With totalCount 25000 and 200 database rows, 250 > 200, so the
                // service is asked once per row with that row's warehouse, location, goods and SKU
                // IDs; with totalCount 5000 and the same 200 rows, 50 is not greater, so one paged
                // request by the query's warehouse and location covers everything.
                if (totalCount / 100 > localStocks.Count())
                {
                    foreach (var localStockItem in localStocks)
                    {
                        // Each call pages until the service's count is reached; a page with a
                        // non-zero Code throws, so the whole query fails instead of returning part
                        // of the rows.
                        var stocks = RequestStock(localStockItem.WhsErpID, localStockItem.WhsPtErpID,
                            localStockItem.GoodsErpID, localStockItem.SKUErpID);
                        if (stocks != null && stocks.Any())
                        {
                            ms.AddRange(stocks);
                        }
                    }
                }
                else
                {
                    // Goods and SKU are passed as null, so RequestStock leaves those filters out
                    // and the reply may hold rows with no database counterpart.
                    var stocks = RequestStock(queryParams.WhsErpID, queryParams.WhsptErpID, null, null);
                    if (stocks != null && stocks.Any())
                    {
                        ms.AddRange(stocks);
                    }
                }
                
            }
            else
            {
                // Without database rows no join runs and result.Data is left as it was.
                return;
            }

            LogUtils.Info("查库存结果(本地)" + JsonConvert.SerializeObject(localStocks));
            LogUtils.Info("查库存结果(接口)" + JsonConvert.SerializeObject(ms));

            // A filter made only of '%' wildcards counts as empty here. With no goods code, goods
            // name or warehouse filter the service rows drive the result through a left join;
            // otherwise the database rows drive it through an inner join.
            if (string.IsNullOrWhiteSpace(queryParams?.GoodsErpCode?.Trim('%'))
                && string.IsNullOrWhiteSpace(queryParams?.GoodsErpName?.Trim('%'))
                && string.IsNullOrWhiteSpace(queryParams.WhsErpID))
            {
                var query = from r in ms
                            join l in localStocks on new
                                                       {
                                                           // Null IDs become empty strings so a null on one
                                                           // side matches an empty value on the other. The
                                                           // location ID takes part in the key only for the
                                                           // five listed products; for any other product both
                                                           // sides use an empty string, so rows that differ
                                                           // only by location still match.
                                                           GoodsErpID = r.GoodsErpID ?? string.Empty,
                                                           SKUErpID = r.SKUErpID ?? string.Empty,
                                                           WhsErpID = r.WhsErpID ?? string.Empty,
                                                           WhsPtErpID =
                                                               DefaultSetting.Product ==
                                                               ERPProduct.VisionNCUSTOM
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.SymezoYY
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.LanraniaNC65
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.jalraria
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.VisionNCUSTOM2
                                                                   ? (r.WhsPtErpID ?? string.Empty)
                                                                   : string.Empty
                                                       }
                                                       equals
                                                       new
                                                           {
                                                               // The product list here must stay identical to the
                                                               // one in the left-hand key; if they diverge,
                                                               // location counts on one side only and rows stop
                                                               // matching.
                                                               GoodsErpID = l.GoodsErpID ?? string.Empty,
                                                               SKUErpID = l.SKUErpID ?? string.Empty,
                                                               WhsErpID = l.WhsErpID ?? string.Empty,
                                                               WhsPtErpID =
                                                               DefaultSetting.Product ==
                                                               ERPProduct.VisionNCUSTOM
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.SymezoYY
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.LanraniaNC65
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.jalraria
                                                               || DefaultSetting.Product ==
                                                               ERPProduct.VisionNCUSTOM2
                                                                   ? (l.WhsPtErpID ?? string.Empty)
                                                                   : string.Empty
                                                           }
                                                       into og
                                                       from o2 in og.DefaultIfEmpty(new MErpStock
                                                                                        {
                                                                                            GoodsErpID = r.GoodsErpID,
                                                                                            WhsErpID = r.WhsErpID,
                                                                                            SKUErpID = r.SKUErpID,
                                                                                            WhsPtErpID = r.WhsPtErpID,
                                                                                            ErpQty = decimal.Zero
                                                                                        })
                                select
                                    new
                                        {
                                            // Service rows without a database match get the
                                            // DefaultIfEmpty row, so ErpQty is 0 and Freeitem and
                                            // BaseUnitName stay unset; with OnlyDiffQty such a row
                                            // shows whenever the service Qty is non-zero.
                                            EnableNum = r.EnableNum,
                                            GoodsCode = r.GoodsCode,
                                            GoodsErpID = r.GoodsErpID,
                                            GoodsName = r.GoodsName,
                                            Qty = r.Qty,
                                            SKUCode = r.SKUCode,
                                            SKUErpID = r.SKUErpID,
                                            SKUName = r.SKUName,
                                            WhsCode = r.WhsCode,
                                            WhsErpID = r.WhsErpID,
                                            WhsName = r.WhsName,
                                            WhsPtCode = r.WhsPtCode,
                                            WhsPtErpID = r.WhsPtErpID,
                                            WhsPtName = r.WhsPtName,
                                            ErpQty = o2.ErpQty,
                                            Freeitem = o2.Freeitem,
                                            BaseUnitName = o2.BaseUnitName
                                        };
                // Distinct compares anonymous-type values field by field, so a service row matched
                // by several identical database rows appears once.
                var res = query.Distinct();

                if (queryParams.OnlyDiffQty)
                {
                    // Keeps rows where the database quantity differs from the service Qty: ErpQty
                    // 5 with Qty 5 is dropped, ErpQty 5 with Qty 3 is kept.
                    res = res.Where(x => x.ErpQty != x.Qty);
                }
                // The anonymous rows become the DataTable handed back through result.Data.
                result.Data = ConvertUtils.ListToDataTable(res);
            }
            else
            {
                // Enumerating og without DefaultIfEmpty makes this an inner join: database rows
                // with no service match are dropped, and a database row matching several service
                // rows yields one row per match.
                var query = from l in localStocks
                            join r in ms on new
                                                {
                                                    GoodsErpID = l.GoodsErpID ?? string.Empty,
                                                    SKUErpID = l.SKUErpID ?? string.Empty,
                                                    WhsErpID = l.WhsErpID ?? string.Empty,
                                                    WhsPtErpID =
                                                        DefaultSetting.Product == ERPProduct.VisionNCUSTOM
                                                        || DefaultSetting.Product == ERPProduct.SymezoYY
                                                        || DefaultSetting.Product == ERPProduct.LanraniaNC65
                                                        || DefaultSetting.Product == ERPProduct.jalraria
                                                        || DefaultSetting.Product == ERPProduct.VisionNCUSTOM2
                                                            ? (l.WhsPtErpID ?? string.Empty)
                                                            : string.Empty
                                                }
                                                equals
                                                new
                                                    {
                                                        GoodsErpID = r.GoodsErpID ?? string.Empty,
                                                        SKUErpID = r.SKUErpID ?? string.Empty,
                                                        WhsErpID = r.WhsErpID ?? string.Empty,
                                                        WhsPtErpID =
                                                        DefaultSetting.Product == ERPProduct.VisionNCUSTOM
                                                        || DefaultSetting.Product == ERPProduct.SymezoYY
                                                        || DefaultSetting.Product == ERPProduct.LanraniaNC65
                                                        || DefaultSetting.Product == ERPProduct.jalraria
                                                        || DefaultSetting.Product == ERPProduct.VisionNCUSTOM2
                                                            ? (r.WhsPtErpID ?? string.Empty)
                                                            : string.Empty
                                                    }
                                                    into og
                                                    from o2 in og
                                select
                                    new
                                        {
                                            // All fields come from the service row except ErpQty,
                                            // Freeitem and BaseUnitName, which come from the
                                            // database row, the same split as in the other branch.
                                            EnableNum = o2.EnableNum,
                                            GoodsCode = o2.GoodsCode,
                                            GoodsErpID = o2.GoodsErpID,
                                            GoodsName = o2.GoodsName,
                                            Qty = o2.Qty,
                                            SKUCode = o2.SKUCode,
                                            SKUErpID = o2.SKUErpID,
                                            SKUName = o2.SKUName,
                                            WhsCode = o2.WhsCode,
                                            WhsErpID = o2.WhsErpID,
                                            WhsName = o2.WhsName,
                                            WhsPtCode = o2.WhsPtCode,
                                            WhsPtErpID = o2.WhsPtErpID,
                                            WhsPtName = o2.WhsPtName,
                                            ErpQty = l.ErpQty,
                                            Freeitem=l.Freeitem,
                                            BaseUnitName=l.BaseUnitName
                                        };

                // As in the other branch, duplicates collapse and OnlyDiffQty compares the
                // database ErpQty with the service Qty.
                var res = query.Distinct();
                if (queryParams.OnlyDiffQty)
                {
                    res = res.Where(x => x.ErpQty != x.Qty);
                }
                result.Data = ConvertUtils.ListToDataTable(res);
            }
        }

        #endregion

        #region 库存同步接口(单据时)

        /// <summary>
        /// Pushes current ERP stock for the goods on the given bills. The result depends on item
        /// errors in the replies and on each batch's Code. Any error or non-zero Code gives Code -1
        /// with the first error's message, if any; otherwise Code is 0.
        /// </summary>
        internal PublicResponse ErpGoodsStockByBillMessage(IEnumerable<StockByBillMessage> message)
        {
            // outs gathers the rows for every bill type before any batch is sent.
            List<MStockSyncRequst> outs = new List<MStockSyncRequst>();
            CreateDbHelper(db =>
            {
                // Grouping by Btype lets each bill type be read with one DAL query carrying all of
                // its IDs.
                var grpMsg = message.GroupBy(x => x.Btype);
                foreach (var dt in grpMsg)
                {
                    var stockByBillMessages = DAL.QueryErpStockByBill(dt.Select(x => x.ID), dt.Key);
                    outs.AddRange(stockByBillMessages);
                }
            });
            
            // With no rows nothing is sent and Code 0 is returned.
            if (outs.Any())
            {
                var endlocal = outs;
                int i = 0;
                // i is captured and incremented once per element while grouping, so the key is
                // (index + 1) / 100: indexes 0 to 98 get key 0, 99 to 198 key 1, and so on; 250
                // rows give batches of 99, 100 and 51. The query is lazy and i keeps counting, so
                // it must be enumerated only once.
                var data = from v in endlocal?? Enumerable.Empty<MStockSyncRequst>()
                           group v by (i+++1)/100 into x
                           select x.Select(t => t);
                LogUtils.Info($"消息同步库存这里一共:{(endlocal?.Count() ?? 0)}条.");
                var all = new List<StockError>();
                bool result = true;
                // Starts as Code -1 so that, before any batch reply arrives, the value reads as a
                // failure.
                StockSyncResponse data1 = new StockSyncResponse() { Code = -1 };
                foreach (var items in data)
                {
                    // Each batch is its own request through a new StockSyncBLL; a failing batch
                    // does not stop the later ones.
                    data1 = new StockSyncBLL().DoSync(items);
                    // && binds tighter than ?:, so this is result && (data1?.Code == 0); a null
                    // reply counts as failure, and once false the flag stays false for the
                    // remaining batches.
                    result = result && data1?.Code == 0 ? true : false;
                    // Item errors from every batch are merged, whatever that batch's Code is.
                    if (data1?.Stocks?.Any() == true)
                        all.AddRange(data1.Stocks);
                    // The message follows the running flag, so after one failed batch every later
                    // batch is logged as failed too.
                    string r = result
                                   ? $"消息同步库存{items.Count()}条,成功."
                                   : $"消息同步有失败.Code:{data1?.Code},Msg:{data1?.Message},数量:{data1?.Stocks?.Count()}";
                    LogUtils.Info(r);

                }
                data1.Stocks = all;
                LogUtils.Info($"消息同步同步库存【结束】.");

                if (all.Any() || !result)
                {
                    // The first item error's message is used; without item errors the last batch's
                    // Message is.
                    return new PublicResponse() { Code = -1, Message = all.FirstOrDefault()?.Message ?? data1?.Message };
                }

            }
            else
            {
                LogUtils.Info($"根据单据跟新库存没有查询到数据.");
            }
            return new PublicResponse() { Code = 0 };
        }
        #endregion

        #region 库存解锁接口

        /// <summary>
        /// Posts an empty StockLockEntity to erp.stocklock.synchronize; only Code 0 counts as
        /// success, any other Code puts the service message into CustomData.
        /// </summary>
        public ResultData DoSyncLockStock()
        {
            ResultData result = new ResultData();
            var content = StringHelper.SerializeJson(new StockLockEntity());
            var plainStr = HttpHelper.DoPost(content, "erp.stocklock.synchronize",
                                             LoginHelper.GetCompanyInfo(true));
            var data = StringHelper.DeserializeJson<StockLockResponse>(plainStr);
            if (data.Code == 0)
            {
                result.IsSuccess = true;
            }
            else
            {
                result.CustomData = data.Message;
                result.IsSuccess = false;
            }
            return result;
        }
        #endregion

        #region 库存同步
        
        /// <summary>
        /// Sends one batch to erp.batchinventory.synchronize. Only five fields per row go out and
        /// Qty is filled from ErpQty, so the service receives the database quantity; the batching
        /// callers above and below pass their groups here.
        /// </summary>
        public StockSyncResponse DoSync(IEnumerable<MStockSyncRequst> item)
        {
            HashObject data = new HashObject();
            data["stocks"] =item.Select(x=>new   {
                GoodsErpID=x.GoodsErpID,    WhsErpID=x.WhsErpID,    SKUErpID=x.SKUErpID,    WhsPtErpID=x.WhsPtErpID,    Qty=x.ErpQty
            });
            var content = StringHelper.SerializeJson(data);
            var plainStr = HttpHelper.DoPost(content, "erp.batchinventory.synchronize",
                                             LoginHelper.GetCompanyInfo(true));
            // The raw reply is kept in Body so callers can log it next to the parsed Code, as
            // AutoGoodsStockSync does.
            var data1 = StringHelper.DeserializeJson<StockSyncResponse>(plainStr);
            data1.Body = plainStr;
            return data1;
        }

        #endregion 库存同步

        #region 自动库存同步接口

        /// <summary>
        /// 自动库存同步接口
        /// </summary>
        /// <returns></returns>
        public StockSyncResponse AutoGoodsStockSync()
        {
            
            // Works incrementally: the number saved in LastTimestamp.bat marks where the previous
            // run stopped, and the database's current @@DBTS becomes the next mark.
            LogUtils.Info($"自动同步库存【开始】.");
            var qm = new StockSyncQueryModel()
                         {
                             StockType = SysConfig.ConfigData.StockType
                         };
            // The mark file lives under the application's base directory, in its data folder.
            string fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (@"data\LastTimestamp.bat"));
            long maxTs = 0;
            CreateDbHelper(db =>
            {
                // @@DBTS is SQL Server's last-used rowversion value for the database, cast to
                // bigint to fit a long; maxTs stays 0 when the scalar is null or DBNull.
                var obj = db.ExecuteScalerSQL("SELECT cast(@@DBTS AS bigint)");
                if (obj != null && obj != DBNull.Value)
                {
                    maxTs = Convert.ToInt64(obj);
                }
            });
            
            
            
            // A missing file or unparsable text leaves LastTimestamp unset.
            if (File.Exists(fn))
            {
                long lastTs = 0;
                string tsStr = File.ReadAllText(fn);
                if (long.TryParse(tsStr, out lastTs))
                {
                    qm.LastTimestamp = lastTs;
                }
            }

            // On a first run or a zero mark nothing is synced: the current mark is saved and null
            // returned, so the next run has a starting point.
            if (!qm.LastTimestamp.HasValue || qm.LastTimestamp.Value==0)
            {
                LogUtils.Info($"自动同步库存【结束，时间戳不存在】.");
                File.WriteAllText(fn, maxTs.ToString());
                return null;
            }
            LogUtils.Info($"自动同步库存【时间戳参数】.{JsonConvert.SerializeObject(qm)}");
            IEnumerable<MStockSyncRequst> list = null;
            
            CreateDbHelper(db =>
            {
                
                var totalCount = 0;
                // qm carries only StockType and LastTimestamp, which is what separates this read
                // from the report query.
                var dt = DAL.QueryErpStock(qm, out totalCount);
                // Both Qty and ErpQty take the database quantity; a null result becomes an empty
                // sequence so the batching below still works.
                list = dt?.Select(x => new MStockSyncRequst()
                {
                    ErpQty = x.ErpQty,
                    GoodsErpID = x.GoodsErpID,
                    Qty = x.ErpQty,
                    SKUErpID = x.SKUErpID,
                    WhsErpID = x.WhsErpID,
                    WhsPtErpID = x.WhsPtErpID
                })?? Enumerable.Empty<MStockSyncRequst>();
            });
            var all = new List<StockError>();
            bool result = true;
            // With no rows the loop never runs: result stays true and all stays empty, so the mark
            // still moves forward while the returned response keeps this Code -1.
            StockSyncResponse data = new StockSyncResponse() { Code = -1 };
            int i = 0;
            // Same batching as for bill messages: 99 rows in the first batch, 100 in each later
            // one, enumerated once.
            var data1 = from v in list?? Enumerable.Empty<MStockSyncRequst>()
                        group v by (i++ + 1) / 100 into x 
                        select x.Select(t => t);
            LogUtils.Info($"自动同步库存这里一共:{(list?.Count() ?? 0)}条.");
            foreach (var item in data1)
            {
                // Each batch is logged as JSON before sending, and the raw reply body after.
                LogUtils.Info($"自动同步库存明细:" + JsonConvert.SerializeObject(item ?? Enumerable.Empty<object>()) + ".");
                data = new StockSyncBLL().DoSync(item);
                // Evaluates as result && (data?.Code == 0); a null reply or any non-zero Code
                // turns the flag false for good.
                result = result && data?.Code == 0 ? true : false;
                if (data?.Stocks?.Any()==true)
                    all.AddRange(data.Stocks);
                LogUtils.Info($"自动同步库存响应:" + data?.Body + ".");
                string r = result
                               ? $"自动同步库存{item.Count()}条,成功."
                               : $"自动同步有失败.Code:{data?.Code},Msg:{data?.Message},数量:{data?.Stocks?.Count()}";
                LogUtils.Info(r);

            }
            // The mark is written after all batches, only when every batch succeeded.
            if (result && !all.Any())
                File.WriteAllText(fn, maxTs.ToString());
            // The response returned is the last batch's reply, with its Stocks replaced by the
            // item errors of all batches.
            data.Stocks = all;
            LogUtils.Info($"自动同步库存【结束】.");
            return data;
        }

        #endregion

        #region 获取仓库信息

        /// <summary>
        /// Reads warehouses with an empty WhsSyncModel filter and returns one anonymous object per
        /// row, ID and name as strings.
        /// </summary>
        public IEnumerable<object> GetWhs()
        {
            List<object> whs = new List<object>();
            CreateDbHelper(db =>
            {
                var whsInfo = DAL.GetWhsList(new WhsSyncModel());

                foreach (DataRow whsInfoItem in whsInfo.Rows)
                {
                    string whsID = whsInfoItem["WhsID"].ToString();
                    string whsName = whsInfoItem["WhsName"].ToString();
                    // A table without a UseWhsPt column reports 1 for every warehouse.
                    int useWhsPt = whsInfo.Columns.Contains("UseWhsPt") ? Convert.ToInt32(whsInfoItem["UseWhsPt"]) : 1;
                    whs.Add(new
                                {
                                    WhsID = whsID,
                                    WhsName = whsName,
                                    UseWhsPt = useWhsPt,
                                });
                }
            });
            return whs;
        }

        #endregion

        #region 消息主动推送

        /// <summary>
        /// For each message with a GoodsID, reads database stock for that goods and the message's
        /// warehouse, then pushes the collected rows in batches; item errors or a failed batch give
        /// Code -1.
        /// </summary>
        public PublicResponse ErpGoodsStockMessage(IEnumerable<StockMessage> message)
        {
            List<MStockSyncRequst> list = new List<MStockSyncRequst>();
            CreateDbHelper(db =>
            {
                foreach (var goods in message)
                {
                    // Messages with a blank GoodsID are skipped; WhsID is passed on as given.
                    if (!string.IsNullOrWhiteSpace(goods.GoodsID))
                    {
                        var qm = new StockSyncQueryModel()
                        {
                            StockType = SysConfig.ConfigData.StockType,
                            MessageGoodsID=goods.GoodsID,
                            MessageWhsID=goods.WhsID
                        };
                        var totalCount = 0;
                        var dt = DAL.QueryErpStock(qm, out totalCount);
                        // Qty and ErpQty both take the database quantity, as in the automatic
                        // sync.
                        var item = dt?.Select(x => new MStockSyncRequst()
                        {
                            ErpQty = x.ErpQty,
                            GoodsErpID = x.GoodsErpID,
                            Qty = x.ErpQty,
                            SKUErpID = x.SKUErpID,
                            WhsErpID = x.WhsErpID,
                            WhsPtErpID = x.WhsPtErpID
                        }) ?? Enumerable.Empty<MStockSyncRequst>();
                        if (item!=null&&item.Any())
                        {
                            list.AddRange(item);
                        }
                    }
                   
                }
               
            });
            // When no message produced rows, nothing is sent and Code 0 is returned.
            if (list.Any())
            {
                var endlocal = list;
                int i = 0;
                // Same batching as the other push paths: keys from (index + 1) / 100, enumerated
                // once.
                var data = from v in endlocal ?? Enumerable.Empty<MStockSyncRequst>()
                           group v by (i++ + 1) / 100 into x
                           select x.Select(t => t);
                LogUtils.Info($"消息同步库存这里一共:{(endlocal?.Count() ?? 0)}条.");
                   var all = new List<StockError>();
                   bool result = true;
                   StockSyncResponse data1 = new StockSyncResponse() { Code = -1 };
                   foreach (var items in data)
                   {
                       data1 = new StockSyncBLL().DoSync(items);
                       // Reads as result && (data1?.Code == 0); once one batch fails the flag
                       // stays false.
                       result = result && data1?.Code == 0 ? true : false;
                       if (data1?.Stocks?.Any() == true)
                           all.AddRange(data1.Stocks);
                       string r = result
                                      ? $"消息同步同步库存{items.Count()}条,成功."
                                      : $"消息同步有失败.Code:{data1?.Code},Msg:{data1?.Message},数量:{data1?.Stocks?.Count()}";
                       LogUtils.Info(r);

                   }
                   data1.Stocks = all;
                   LogUtils.Info($"消息同步同步库存【结束】.");

                   // Item errors or a non-zero batch Code make the result a failure.
                   if (all.Any() || !result)

                   {
                       // The first item error's message, or else the last batch's Message, becomes
                       // the response message.
                       return new PublicResponse() { Code = -1, Message = all.FirstOrDefault()?.Message ?? data1?.Message };
                   }
            }
            return new PublicResponse() { Code = 0 };
        }

        #endregion

        #region 库存同步接口

        /// <summary>
        /// Pushes database stock for the given codes; with StockType 2 it returns Code -1 at once,
        /// without reading or sending anything.
        /// </summary>
        public StockSyncResponse ErpGoodsStockSync(long[] vcCodes)
        {
            int stockType = SysConfig.ConfigData.StockType;
            LogUtils.Info($"过账同步库存【开始】stockType:{stockType},vcCodes.{string.Join(",",vcCodes)}");
            if (SysConfig.ConfigData.StockType == 2)
            {
                return new StockSyncResponse()
                    {
                        Code = -1
                    };
            }

            IEnumerable<MStockSyncRequst> list = null;
            CreateDbHelper(db =>
            {
               
                // The DAL receives the codes together with the configured stock type read above.
                list = DAL.GetErpGoodsStock(vcCodes, stockType);
            });

            LogUtils.Info($"查出来的库存.{JsonConvert.SerializeObject(list)}");

                var all = new List<StockError>();
                bool result = true;
                // If the DAL gives no rows, no batch runs and this Code -1 response is returned
                // with empty Stocks.
                StockSyncResponse data = new StockSyncResponse() { Code = -1 };
                int i = 0;
                // Same batching: 99 rows first, then 100 per batch, enumerated once.
                var s1 = from v in list ?? Enumerable.Empty<MStockSyncRequst>()
                         group v by (i++ + 1) / 100 into x
                         select x.Select(t => t);
                LogUtils.Info($"过账同步库存这里一共:{(list?.Count() ?? 0)}条.");
                   foreach (var item in s1)
                   {
                       data = new StockSyncBLL().DoSync(item);
                       // Reads as result && (data?.Code == 0); the flag here only drives the log
                       // text.
                       result = result && data?.Code == 0 ? true : false;
                       if (data?.Stocks?.Any() == true)
                           all.AddRange(data.Stocks);
                       string ss = result
                                      ? $"过账同步库存{item.Count()}条,成功."
                                      : $"过账同步库存.Code:{data?.Code},Msg:{data?.Message},数量:{data?.Stocks?.Count()}";
                       LogUtils.Info(ss);
                   }
               
                data.Stocks = all;
            
                LogUtils.Info($"过账同步库存【结束】.");
                // The caller gets the last batch's reply, so Code reflects that batch alone, while
                // Stocks holds the item errors of every batch.
                return data;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Pages through erp.inventory.query and concatenates every page's rows; blank filters are
        /// left out of the request.
        /// </summary>
        private IList<StockData> RequestStock(string whsErpID, string whsPtErpID,
                                              string goodsErpID, string skuErpID)
        {
            var resultStocks = new List<StockData>();

            int currentPage = 0;
            int pageSize = 100;
            int stockTotalCount = 0;

            var paras = new HashObject();
            // One paras object is reused for every page; only "page" changes between requests.
            paras["pagesize"] = pageSize;
            
            if (!string.IsNullOrWhiteSpace(whsErpID))
            {
                paras["whserpid"] = whsErpID;
            }

            if (!string.IsNullOrWhiteSpace(whsPtErpID))
            {
                paras["whspterpid"] = whsPtErpID;
            }

            if (!string.IsNullOrWhiteSpace(goodsErpID))
            {
                paras["goodserpid"] = goodsErpID;
            }

            if (!string.IsNullOrWhiteSpace(skuErpID))
            {
                paras["skuerpid"] = skuErpID;
            }

            // The first pass always runs; afterwards a page is fetched while pages fetched × 100
            // is below the reported total. For a total of 250, pages 1, 2 and 3 are fetched (100 <
            // 250, 200 < 250, 300 ≥ 250); a total of 0 means a single request.
            while (currentPage == 0 || currentPage * pageSize < stockTotalCount)
            {
                currentPage++;
                paras["page"] = currentPage;
                var req2 = StringHelper.SerializeJson(paras);
                var resultPlainStr = HttpHelper.DoPost(req2, "erp.inventory.query", LoginHelper.GetCompanyInfo(true));

                var response = StringHelper.DeserializeJson<StockQueryResponse>(resultPlainStr);

                // A non-zero Code throws CallaRaException with the service message, or an empty
                // one, and drops the rows gathered so far.
                if (response.Code != 0)
                {
                    throw new CallaRaException(response.Message??"");
                }

                // The total is taken from every reply, so the latest value decides whether another
                // page is fetched.
                stockTotalCount = response.StockTotalCount;

                if (response?.Stocks?.Any() == true)
                {
                    resultStocks.AddRange(response.Stocks);
                }
            }
            return resultStocks;
        }

        /// <summary>
        /// 返回仓库中条码的配置，true表示使用，节省发送报文体积
        /// </summary>
        /// <returns></returns>
        public bool GetWhsPtConfig()
        {
            // result stays false unless the DAL call inside CreateDbHelper sets it.
            bool result=false;
            CreateDbHelper(db =>
            {
                result = DAL.GetWhsPtConfig();
            });
            return result;
        }

        #endregion 公共方法
    }
}
