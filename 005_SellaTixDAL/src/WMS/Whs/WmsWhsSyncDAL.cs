/*
 * Records ERP warehouse ids for a WMS account as flagged rows.
 */
using Carpa.Web.Script;
using SellaTix.Model.WMS.Whs;
using System.Collections.Generic;

namespace SellaTix.DAL.Wms.Whs
{
    public class WmsWhsSyncDAL : DALParent
    {
        /// <summary>
        /// An empty list returns without touching the database. Otherwise each id becomes a
        /// WmsWhsModel with UPFlag 1 and the given account id, passed to DBUtils.InsertList for
        /// Plu_WMSWhsInfo.
        /// </summary>
        public void UpdateFlag(List<string> erpList, int wmsAccountId)
        {
            if (erpList.Count == 0)
            {
                return;
            }

            List<WmsWhsModel> list = new List<WmsWhsModel>();
            foreach (var erp in erpList)
            {
                list.Add(new WmsWhsModel()
                {
                    WhsERPID = erp,
                    UPFlag = 1,
                    WMSAccountID = wmsAccountId
                });
            }

            string[] increaseOrUpdate = new[] { nameof(WmsWhsModel.WMSWhsID) }; //自增列
            DBUtils.InsertList<WmsWhsModel>(this, "Plu_WMSWhsInfo", list, increaseOrUpdate);
        }
    }
}
