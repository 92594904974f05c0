/*
 * Uploads selected goods to a WMS as item records, sending one "wms.item.sync" post per SKU, and
 * serves the goods grid with a readable enabled/disabled column. DoSync checks that an owner
 * account is chosen, finds its warehouses, and loads two goods lists from the goods-sync DAL (flag
 * 0 and flag 1). It then passes both lists through AddUpdate, which calls ExecuteSync for each
 * SKU. Both passes share one error list and one list of succeeded ERP ids. After an "add" or
 * "query" pass, the succeeded ids are written back through DAL.UpdateFlag, and the errors, sorted
 * by code, become result.Data.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Base.Goods;
using SellaTix.BLL.Report;
using SellaTix.BLL.SysSet;
using SellaTix.DAL.Base.Goods;
using SellaTix.DAL.Wms.Goods;
using SellaTix.Interface;
using SellaTix.Interface.Base.Goods;
using SellaTix.Model;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.Entity.Wms;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Goods;
using SellaTix.Model.Response.Wms;
using SellaTix.Model.WMS;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS.Goods;
using SellaTix.Utils;
using Newtonsoft.Json;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace SellaTix.BLL.WMS.Goods
{
	[AutoCreateDAL, Pluggable("WmsGoodsSync")]
	public class WmsGoodsSyncBLL : DbReportBLLParent<WmsGoodsSyncDAL, WmsGoodsSyncModel>, IWmsGoodsSyncBLL
	{
		public ResultData DoDeleteSync(List<string> deleteSyncList)
		{
			return null;
		}

		public ResultData DoSync(List<string> syncList, WMSAccountInfo accountInfo, int barTypeId = 1)
		{
			// An account ID of 0 means no owner was selected, so nothing is sent.
			if (accountInfo?.WMSAccountID == 0)
			{
				throw new Exception("WMS商品上传失败，原因：请选择货主名称！");
			}
			ResultData result = new ResultData();
            // The warehouse lookup is a remote call made before any database work. At least one
            // warehouse is required, and only the first one is used later.
            IEnumerable<WMSWarehouseGetInfo> wmsList = QueryWmsWareHouse(accountInfo.WMSAccountID);

            if (wmsList.Count() == 0)
            {
                throw new Exception("WMS商品上传失败，原因：未找到全渠道仓库！");
            }
			CreateDbHelper(delegate (Carpa.Web.Script.DbHelper db)
			{
				try
				{
					var wareHouse = wmsList.FirstOrDefault();

					List<GoodsInfoResponse> errors = new List<GoodsInfoResponse>();
					List<string> successs = new List<string>();

					// Only the flag 0 list receives the caller's barTypeId. The flag 1 list always
					// uses the default of 1.
					var goodsList = GetGoodsList(syncList, db, 0, accountInfo, barTypeId);

					var unGoodsList = GetGoodsList(syncList, db, 1, accountInfo);

					// With WMSGoodsCheck at 0, goods are sent as "add"; with any other value they
					// are sent as "query".
					var action = SysConfig.ConfigData.WMSGoodsCheck == 0 ? "add" : "query";

					//新增和修改
					AddUpdate(errors, successs, accountInfo, result, wareHouse, goodsList, action);

					//停用
					AddUpdate(errors, successs, accountInfo, result, wareHouse, unGoodsList, "update");


					// The sort key is the SKU code that ExecuteSync stores as GoodsCode. IsSuccess
					// is true only when neither pass recorded a failure.
					result.Data = errors.OrderBy(a => a.GoodsCode).ToList();
					result.IsSuccess = errors.Count == 0;
				}
				catch (Exception ex)
				{
					// Only the message is kept in the rethrown exception. The stack trace goes to
					// the log.
					LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
					throw new Exception(string.Format("WMS商品上传失败，原因：{0}！", ex.Message));
				}
			});
			return result;
		}

		/// <summary>
		/// Joins the ids with commas, so ["11","12"] becomes "11,12". The query runs on its own
		/// DbHelper created through DataAccessFactory, not on the db argument. For vendor 22 under
		/// the FenXiao product, every Remark is set to "0" and BrandCode and PricingCategory are
		/// filled from the custom columns "品牌" and "计价货类".
		/// </summary>
		private List<WMSGoodsInfo> GetGoodsList(List<string> syncList, DbHelper db, int flag, WMSAccountInfo account, int barTypeId = 1)
		{
			List<WMSGoodsInfo> goodsList = new List<WMSGoodsInfo>();
			GoodsSyncModel queryParams = new GoodsSyncModel();
			queryParams.PTypeID = String.Join(",", syncList);
			queryParams.BarTypeId = barTypeId.ToString();
			queryParams.UserID = SessionManager.UserID;
			CreateDbHelper<IGoodsSyncDAL>((DbHelper dbHelper, IGoodsSyncDAL goodsDal) =>
			{
				goodsList = goodsDal.GetWMSGoodsList(queryParams, flag, account.WMSAccountID);
			}, () => SellaTix.DAL.DataAccessFactory.CreateDAL<IGoodsSyncDAL>());

			//分销的需要增加品牌编码和计价货类
			if (account.WMSVendorID == 22
				&& DefaultSetting.Product == ERPProduct.FenXiao)
			{
				goodsList.ForEach(x => x.Remark = "0");
				CreateDbHelper<FenXiaoGoodsSyncDAL>((DbHelper dbHelper, FenXiaoGoodsSyncDAL goodsDal) =>
				{
					goodsDal.GetCustomColumn(goodsList, "品牌", "BrandCode");
					goodsDal.GetCustomColumn(goodsList, "计价货类", "PricingCategory");
				}, () => SellaTix.DAL.DataAccessFactory.CreateDAL<FenXiaoGoodsSyncDAL>());
			}

			return goodsList;
		}

		private void AddUpdate(List<GoodsInfoResponse> errors, List<string> successs, WMSAccountInfo accountInfo, ResultData result, WMSWarehouseGetInfo wareHouse, List<WMSGoodsInfo> goodsList, string action)
		{
			// An empty list returns before UpdateFlag, so nothing is flagged for that pass.
			if (goodsList.Count == 0)
			{
				return;
			}

			//全渠道等产品的商品编码与sku编码用中划线连接
			var en = new List<ERPProduct>();
			en.Add(ERPProduct.QuanQuDao);
			en.Add(ERPProduct.ZaldaLioMaoyi);
			// For goods code G1 and SKU S2, the id is "G1-S2" for QuanQuDao or ZaldaLioMaoyi and
			// "G1_S2" otherwise. A NoneSku entry sends just "G1". ItemName joins the names with
			// the same separator.
			var goodsCodeFlag = en.Contains(DefaultSetting.Product) ? "-" : "_";

			List<ItemSyncEntity> itemSyncList = new List<ItemSyncEntity>();
			foreach (var goodsInfo in goodsList)
			{
				foreach (var skuItem in goodsInfo.Skus)
				{
					// Builds one request per SKU. ShipperCode is used as both the owner code and
					// the supplier code, and the warehouse code comes from the first warehouse
					// found.
					var request = new ItemSyncEntity()
					{
						ActionType = action,
						Item = new WmsItemInfo()
						{
							ItemId = skuItem.NoneSku ? goodsInfo.GoodsCode : goodsInfo.GoodsCode + goodsCodeFlag + skuItem.SkuCode,
							ItemCode = skuItem.NoneSku ? goodsInfo.GoodsCode : goodsInfo.GoodsCode + goodsCodeFlag + skuItem.SkuCode,

							ItemType = "ZC",
							Remark = goodsInfo.Remark,
							GoodsCode = skuItem.NoneSku ? goodsInfo.GoodsCode : goodsInfo.GoodsCode + goodsCodeFlag + skuItem.SkuCode,
							BarCode = skuItem.BarCode,
							ErpID = skuItem.ERPID,
							RetailPrice = goodsInfo.RetailPrice.ToString(),
							StockUnit = goodsInfo.StockUnit,
							IsValid = goodsInfo.IsValid,
							ItemName = skuItem.NoneSku ? goodsInfo.GoodsName : goodsInfo.GoodsName + goodsCodeFlag + skuItem.SkuName,
							IsSku = "N",
							Def1 = skuItem.Def1,
							ShelfLife = skuItem.ShelfLife,
							Spell = goodsInfo.Spell,
							Spec = goodsInfo.Spec,
							Model = goodsInfo.Model,
							OriginAddress = goodsInfo.Area,
							BrandErpID = goodsInfo.BrandErpID,
							BrandCode = goodsInfo.BrandCode,
							PricingCategory = goodsInfo.PricingCategory,
							BrandName = goodsInfo.BrandName,
                            FuZhuUnitQty = goodsInfo.FuZhuUnitQty,
                            Volume=goodsInfo.Volume
						},
						OwnerCode = accountInfo.ShipperCode,
						UserID = accountInfo.UserID,
						SupplierCode = accountInfo.ShipperCode,
						SupplierName = accountInfo.ShipperName,
						WarehouseCode = wareHouse.WMSWhsCode,
						WmsType = accountInfo.WMSTypeID,

					};

					// The goods' ERPID is recorded on success, while a failure is reported under
					// the SKU code and SKU name.
					ExecuteSync(errors, successs, request, goodsInfo.ERPID, skuItem.SkuCode, skuItem.SkuName, true);
				}
			}

			//更新状态
			if (action == "add" || action == "query")
			{
				// UpdateFlag gets the shared success list, which holds every id that has succeeded
				// in this DoSync so far.
				DAL.UpdateFlag(successs, accountInfo.WMSAccountID);
			}
		}

		/// <summary>
		/// Treats a null response or any nonzero Code as a failure. The error message is Msg, with
		/// the missing-barcode phrase replaced by 商品条码不能为空！, or Message when Msg is empty.
		/// Successes are de-duplicated by erpId, because a goods item with several SKUs succeeds
		/// once per SKU. Returns true when the call failed.
		/// </summary>
		private bool ExecuteSync(List<GoodsInfoResponse> errors, List<string> successs, ItemSyncEntity request, string erpId, string goodsCode, string name, bool isGoods = false)
		{
			string response = HttpHelper.DoPost(SellaTix.Utils.StringHelper.SerializeJson(request), "wms.item.sync", LoginHelper.GetCompanyInfo(true));
			var itemSync = SellaTix.Utils.StringHelper.DeserializeJson<ItemSyncResponse>(response);
			if (itemSync?.Code != 0)
			{
				if (isGoods)
				{
					errors.Add(new GoodsInfoResponse()
					{
						GoodsCode = goodsCode,
						GoodsName = name,
						Message = !string.IsNullOrEmpty(itemSync?.Msg) ? itemSync?.Msg?.Replace("必填字段/request/item/barCode缺少内容;", "商品条码不能为空！") : itemSync?.Message
					});
				}
			}
			else
			{
				if (!successs.Exists(a => a == erpId))
				{
					successs.Add(erpId);
				}
			}
			// Read with ?., so a null response logs empty values after the error has already
			// been recorded.
			LogUtils.InfoFormat("【WMS商品同步*请求*参数】：{0}", itemSync?.RequestInfo);
			LogUtils.InfoFormat("【WMS商品同步&响应&参数】：{0}", itemSync?.ResponseInfo);

			return itemSync?.Code != 0;
		}

		/// <summary>
		/// 查询全渠道仓库
		/// </summary>
		/// <returns></returns>
		public IEnumerable<WMSWarehouseGetInfo> QueryWmsWareHouse(int wmsAccountId)
		{
			// Requests only the first page of up to 99 warehouses for the account. A null list
			// comes back as an empty sequence.
			WMSWhsGetEntity getEntity = new WMSWhsGetEntity()
			{
				Page = 1,
				PageSize = 99,
				WMSAccountID = wmsAccountId
			};
			var resData = HttpHelper.DoPost(JsonConvert.SerializeObject(getEntity), "erp.wms.warehouse.get", LoginHelper.GetCompanyInfo(true));
			var result = JsonConvert.DeserializeObject<WMSWhsGetResponse>(resData);
			var wmsWhsList = result.WMSWhsList;
			return wmsWhsList ?? Enumerable.Empty<WMSWarehouseGetInfo>();
        }

        public ResultData QueryCategoryListData(IHashObject pageParams)
        {
            // Hands the call to a new GoodsSyncBLL instance.
            return new GoodsSyncBLL().QueryCategoryListData(pageParams);
        }

        #region 重写方法

        public override IPagerDataSource PageDataSource(WmsGoodsSyncModel queryParams)
        {
            return new GridDbPagerSource<WmsGoodsSyncModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 按照查询参数查询
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="dbHelper"></param>
        /// <returns></returns>
        public override ResultData QueryListData(WmsGoodsSyncModel queryParams, DbHelper dbHelper)
        {
            ResultData rbResult = new ResultData();

            // The query runs on its own DbHelper, not on the dbHelper argument. UserID is
            // overwritten with the session user before the query.
            CreateDbHelper<IGoodsSyncDAL>(delegate (DbHelper db, IGoodsSyncDAL dal)
            {
                DataTable dt = new DataTable();
                queryParams.UserID = SessionManager.UserID;
                dt = dal.QueryListData(queryParams);

                if (dt != null && dt?.Rows?.Count > 0)
                {
                    // isStopStr is added only when rows exist. An isStop value of 1 shows 已停用 and
                    // any other value shows 已启用. A null or empty table is returned unchanged.
                    dt.Columns.Add("isStopStr");
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["isStopStr"] = (dr["isStop"].ToInt() == 1 ? "已停用" : "已启用");
                    }
                }

                rbResult.Data = dt;
            }, () => SellaTix.DAL.DataAccessFactory.CreateDAL<IGoodsSyncDAL>());

            return rbResult;

        }

        /// <summary>
        /// Left empty. The grid uses the DbHelper overload through PageDataSource.
        /// </summary>
        public override void QueryListData(WmsGoodsSyncModel queryParams, ResultData result)
        {
        }
        #endregion

    }
}
