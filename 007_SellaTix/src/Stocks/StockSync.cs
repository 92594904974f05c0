/*
 * Serves the stock-sync grid page and pushes chosen stock rows to StockSyncBLL in batches.
 * Initialize puts the warehouse list, the ZiYouXiang product flag and the warehouse-platform
 * setting into Context. DoSync sends each batch, logs the request and the reply, gathers per-goods
 * errors and stops at the first batch whose code is not 0.
 */
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Stocks;
using SellaTix.Model;
using SellaTix.Model.Entity.Stocks;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Stocks;
using SellaTix.PageBase;
using SellaTix.Utils;
using Newtonsoft.Json;

namespace SellaTix.Stocks
{
    [NeedLogin]
    public class StockSync : GridPageParent<StockSyncQueryModel>
    {
        public override BusinessType GetBusinessType()
        {
            return BusinessType.StockSync;
        }

        public override void Initialize()
        {
            base.Initialize();
            var whsItems = new StockSyncBLL().GetWhs();
            this.Context["ziyouxiang"] = DefaultSetting.Product == ERPProduct.ZiYouXiang;
            this.Context["WhsItems"] = whsItems;
            this.Context["IsOpenWhsPt"] = new StockSyncBLL().GetWhsPtConfig();
        }

        [WebMethod]
        public ResultData DoSync(IEnumerable<MStockSyncRequst> updataCollection)
        {
            List<StockError> ErrorList = new List<StockError>();
            var isSuccess = true;
            StockSyncResponse response = null;

            // Rows are grouped by (index + 1) / 100. Indices 0 to 98 form a first batch of 99
            // rows, and each later batch holds 100; for example, indices 99 and 198 both fall in
            // batch 1.
            var collection = updataCollection
                .Select((v, i) => new {group = (i + 1) / 100, value = v})
                .GroupBy(x => x.group).Select(x => x.Select(t => t.value));
            foreach (var item in collection)
            {
                LogUtils.Info("手动同步库存明细:" + JsonConvert.SerializeObject(item ?? Enumerable.Empty<object>()) + ".");
                response = new StockSyncBLL().DoSync(item);
                LogUtils.Info("手动同步库存响应:" + response.Body + ".");
                isSuccess = isSuccess && response.Code == 0;
                if (response?.Stocks?.Any() == true)
                {
                    ErrorList.AddRange(response.Stocks);
                }

                // Stopping here leaves later batches unsent. isSuccess is already false, so the
                // result reports this batch's code and message.
                if (response.Code != 0)
                {
                    break;
                }
            }
            // With an empty collection no batch runs, and the result is a success with empty
            // CustomData. A failure gives text like "5,msg" followed by one Goods_ErpID:Message
            // line per collected error.
            return new ResultData
            {
                IsSuccess = isSuccess,
                CustomData = isSuccess ? string.Empty : $"{response?.Code},{response?.Message}\r\n{(ErrorList == null || !ErrorList.Any() ? string.Empty : string.Join("\r\n", ErrorList.Select(x => x.Goods_ErpID + ":" + x.Message)))}"
            };

        }

        [WebMethod]
        public ResultData DoSyncLockStock()
        {
            return new StockSyncBLL().DoSyncLockStock();
        }
    }
}
