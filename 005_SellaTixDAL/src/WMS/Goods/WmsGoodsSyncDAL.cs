/*
 * Marks ERP goods for sync by building one WmsGoodsModel per given ERP goods ID, with UPFlag 1 and
 * the supplied WMS account. It then hands the list to DBUtils.InsertList for table Plu_WMSGoods,
 * naming WMSGoodsID in the column array argument.
 */
using System.Collections.Generic;
using SellaTix.Model.WMS.Goods;
using SellaTix.Utils;

namespace SellaTix.DAL.Wms.Goods
{
    public class WmsGoodsSyncDAL : DALParent
    {
        /// <summary>
        /// 标记待同步的成品
        /// </summary>
        /// <param name="erpList">erp成立id集合</param>
        /// <param name="wmsAccountId"></param>
        public void UpdateFlag(List<string> erpList, int wmsAccountId)
        {
            // An empty list returns at once, so InsertList is never called.
            if (erpList.Count == 0)
            {
                return;
            }
            List<WmsGoodsModel> list = new List<WmsGoodsModel>();

            foreach (var s in erpList)
            {
                list.Add(new WmsGoodsModel()
                {
                    GoodsERPID = s,
                    UPFlag = 1,
                    WMSAccountID = wmsAccountId
                });
            }
            DBUtils.InsertList(this, "Plu_WMSGoods", list, new string[] { "WMSGoodsID" });

        }

    }
}
