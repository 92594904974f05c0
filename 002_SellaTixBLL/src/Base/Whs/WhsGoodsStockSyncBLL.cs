/*
 * Reads goods stock for a warehouse through the DAL and pushes stock quantities to a remote
 * inventory service in pages of 99. QueryListData feeds a paged grid through PageDataSource, and
 * two getters read warehouse configuration flags. GoodsSync converts the given rows, posts each
 * page, and gathers the stock entries that the service reports back as failed.
 */
using System;
using System.Collections.Generic;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Model.Model;
using SellaTix.Model.Response;
using SellaTix.Utils;
using StructureMap;
using SellaTix.DAL.Base.Whs;
using Carpa.Web.Script;
using Newtonsoft.Json;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Response.Goods;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Response.Stocks;
using System.Linq;

namespace SellaTix.BLL.Base.Whs
{
    [Pluggable("WhsGoodsStockSync")]
    [AutoCreateDAL]
    public class WhsGoodsStockSyncBLL : DbReportBLLParent<WhsGoodsStockSyncDAL, WhsSyncModel>
    {
        public override IPagerDataSource PageDataSource(WhsSyncModel queryParams)
        {
            // The grid pager calls QueryListData, passing its own helper for each page request.
            return new GridDbPagerSource<WhsSyncModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 获取库存数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override ResultData QueryListData(WhsSyncModel queryParams, DbHelper db)
        {
            var result = new ResultData();
            // The stock type from system configuration replaces whatever the caller set, before
            // the DAL query runs.
            queryParams.StockType = SysConfig.ConfigData.StockType;
            result.Data = DAL.GetGoodsStockData(queryParams, db);
            return result;
        }

        /// <summary>
        /// 获取仓库参数配置-云POS门店-电商库存：与云POS-库存同步包括可用共享库存同步(并且开启电商可售库存相关设置)
        /// </summary>
        /// <returns></returns>
        public bool GetCrvConfig()
        {
            // Stays false unless the DAL call inside the helper sets it; GetWhsPtConfig below
            // works the same way.
            var flag = false;
            CreateDbHelper(db => {
                flag = DAL.GetCrvConfig();
            });
            return flag;
        }

        /// <summary>
        /// 获取仓库参数配置-云POS门店-平台管理的共享库存：与云POS-库存同步不包括可用共享库存同步
        /// </summary>
        /// <returns></returns>
        public bool GetWhsPtConfig()
        {
            var flag = false;
            CreateDbHelper(db => {
                flag = DAL.GetWhsPtConfig();
            });
            return flag;
        }

        /// <summary>
        /// 同步库存
        /// </summary>
        /// <returns></returns>
        public ResultData GoodsSync(List<HashObject> list)
        {
            var result = new ResultData();

            try
            {
                var stockList = new List<StockInfo>();
                StockInfo stockInfo = new StockInfo();
                foreach (var item in list)
                {
                    // GoodsErpID must be present. A null position or SKU becomes an empty string,
                    // and a null Qty becomes 0.
                    stockList.Add(new StockInfo() { Goods_ErpID = item["GoodsErpID"].ToString(), Position_ErpID = item["Position_ErpID"] == null ? "" : item["Position_ErpID"].ToString(), Sku_ErpID = item["Sku_ErpID"] == null ? "" : item["Sku_ErpID"].ToString(), ValidQty = item["Qty"] == null ? 0 : Convert.ToDecimal(item["Qty"]) });
                }
                var paging = new List<List<StockInfo>>();
                // skip is the end bound and i the start. i = 0 takes items 0–98, and i = 99 takes
                // 99–197. So 250 items give pages of 99, 99 and 52.
                int skip = 99;
                for (var i = 0; i < stockList.Count; i += 99)
                {
                    var newList = new List<StockInfo>();
                    newList = stockList.Take(skip).Skip(i).ToList();
                    skip += 99;
                    paging.Add(newList);
                }
                // An empty input list produces no pages and no request, and the ResultData is
                // returned as it was constructed.
                var failedStocks = new List<StockError>();
                // Every page uses the warehouse ErpID taken from the first row's ktypeid.
                foreach (var newItem in paging)
                {
                    //库存实体entity，Response的TOKEN跟公司信息相关，需先调用登录接口
                    var entity = new StockSyncEntity() { Whs_ErpID = list[0]["ktypeid"].ToString(), Stocks = newItem };
                    //调用服务端接口，请求上传
                    var syncResponse = StringHelper.DeserializeJson<StockSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "erp.inventory.synchronize", LoginHelper.GetCompanyInfo(true)));
                    //从服务器返回的结果：Code:0成功，其他失败
                    if (syncResponse.Code == 0)
                    {
                        // Failed stocks from every page are collected, and the status stays
                        // failed once any page reports failures.
                        if (syncResponse.Stocks.Count <= 0)
                        {
                            result.IsSuccess = failedStocks.Count == 0;
                        }
                        else
                        {
                            result.IsSuccess = false;
                            failedStocks.AddRange(syncResponse.Stocks);
                            result.Data = failedStocks;
                        }
                    }
                    else
                    {
                        // A non-zero code stops the remaining pages, and pages already posted are
                        // not undone.
                        throw new Exception(syncResponse.Message);
                    }
                }
                return result;
            }
            catch (Exception ex) {
                // Every error is logged with its stack trace and rethrown with a prefixed message,
                // so callers get an exception rather than a failed ResultData.
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("库存同步失败,原因：{0}", ex.Message));
            }
        }
    }
}
