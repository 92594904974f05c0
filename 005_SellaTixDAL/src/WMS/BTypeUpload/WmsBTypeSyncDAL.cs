/*
 * Records ERP ids for a WMS account. It builds one WmsBTypeModel per id, each with UPFlag 1, and
 * hands the list to DBUtils.InsertList for Plu_WMSBTypeInfo.
 */
using SellaTix.Model.WMS.BTypeUpload;
using System.Collections.Generic;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    public class WmsBTypeSyncDAL : DALParent
    {


        /// <summary>
        /// 更新同步标志位.
        /// </summary>
        /// <param name="erpList"></param>
        /// <param name="wmsAccountId"></param>
        public void UpdateFlag(List<string> erpList, int wmsAccountId)
        {
            // An empty list returns before any database call; a null list throws on Count.
            if (erpList.Count == 0) return;

            var result = new List<WmsBTypeModel>();

            foreach (var item in erpList)
            {
                result.Add(new WmsBTypeModel()
                {
                    BTypeERPID = item,
                    UPFlag = 1,
                    WMSAccountID = wmsAccountId,
                });
            }

            // WMSBTypeID is named in the list passed as InsertList's exclusion argument.
            string[] excludeList = { "WMSBTypeID" };
            DBUtils.InsertList<WmsBTypeModel>(this, "Plu_WMSBTypeInfo", result, excludeList);
        }


    }
}
