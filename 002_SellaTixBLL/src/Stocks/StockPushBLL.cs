/*
 * Takes a pushed batch of stock rows, drops rows without a SKU or warehouse ID, and then either
 * creates a sale order or updates the existing one, depending on what the DAL reports. A static
 * flag, checked and set under a lock, turns away a push that arrives while another is still
 * running.
 */
using Carpa.Web.Script;
using SellaTix.DAL.Stocks;
using SellaTix.Model.Api.Callara;
using SellaTix.Model.Model;
using SellaTix.Utils;
using System;
using System.Collections.Generic;

namespace SellaTix.BLL.Stocks
{
	/// <summary>
    /// 幫client端推送，需要大量庫存做後端處理
	/// </summary>
	[AutoCreateDAL]
    public class StockPushBLL : BLLParent<StockPushDAL>
	{
		public static object locObj = new object();
		/// <summary>
		/// This is shared by every instance, so at most one push is processed at a time across the
		/// process.
		/// </summary>
		private static bool isPushing = false;



		public ResultData StockPush(List<Stock> stocks)
		{
            ResultData result = new ResultData();
			lock (locObj)
			{
				if (isPushing)
				{
					// The caller gets this message without IsSuccess being set here.
					result.CustomData = "上次推送数据处理中";
					return result;
				}
				else
					isPushing = true;
			}
			bool isExists = true;
			try
			{
				//過濾空ID的item
				stocks.RemoveAll(s => string.IsNullOrEmpty(s.SKUID) || string.IsNullOrEmpty(s.WhsID));

                CreateDbHelper(db => { isExists = DAL.CheckSaleOrderExists(); });
				if (!isExists)
				{
					CreateSaleOrder(stocks);
				}
				else
				{
					UpdateSaleOrder(stocks);
				}
				result.IsSuccess = true;
			}
			catch (Exception ex)
			{
				result.CustomData = string.Format("处理推送库存出错：{0}", ex.Message);

			}
			// This is reached after both success and a caught exception, so a failed push does not
			// block later ones.
			isPushing = false;
			return result;
		}

        /// <summary>
        /// 将销货单数量扣除记录已扣除的数量
        /// </summary>
		public void UpdateSaleOrder(List<Stock> stocks)
		{
			if (stocks.Count > 0)
				CreateDbHelper(db => DAL.UpdateSaleOrder(stocks));
		}

		public void CreateSaleOrder(List<Stock> stocks)
		{
			if (stocks.Count == 0)
				return;
            ResultData result = new ResultData();
			// The bill handler is resolved by name, using the string form of
			// DefaultSetting.Product.
			SellaTix.Interface.IBillHandle interfacess = StructureMap.ObjectFactory.GetNamedInstance<SellaTix.Interface.IBillHandle>(DefaultSetting.Product.ToString());
			interfacess.CreateSaleOrder(stocks);
		}
	}
}
