/*
 * Looks up one WMS outbound-order row in Plu_WMSOutOrder from optional filters, and leaves the
 * driver update to each pluggable subclass. GetWmsOutOrder registers a named parameter on Db for
 * every filter it uses. It joins the matching conditions with AND into the WHERE slot of the SQL
 * template and returns the row that SelectFirstRow yields.
 */
using Carpa.Web.Script;
using SellaTix.Model.WMS.DispatchFeedback;
using StructureMap;
using System;
using System.Collections.Generic;

namespace SellaTix.DAL.Wms.DispatchFeedback
{
    [PluginFamily]
    public abstract class DispatchFeedbackDAL : DALParent
    {
        /// <summary>
        /// 更新调度司机
        /// </summary>
        /// <param name="billId">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <param name="operatorId"></param>
        /// <param name="driver">司机</param>
        /// <returns></returns>
        public abstract bool UpdateDispatchDriver(string billId, string billType, string operatorId, string driver, int? retry = 0);


        /// <summary>
        /// 获取出库单
        /// </summary>
        /// <param name="queryFields"></param>
        /// <returns></returns>
        public virtual IHashObject GetWmsOutOrder(WmsOutOrderQueryParams queryFields)
        {
            // The {0} slot receives either a full WHERE clause or an empty string.
            string sql = @"SELECT OutOrderID, BillNO, BillType, WhsID, WMSType, OutOrderCode, WMSOutOrderID, Status, LogistBTypeID, SyncStatus FROM dbo.Plu_WMSOutOrder {0}";
            List<string> whereList = new List<string>();
            // Numeric filters count only when greater than zero, so 0 or a negative value means no
            // filter on that column; string filters are skipped when null or whitespace.
            if (queryFields.BillNO > 0)
            {
                whereList.Add("BillNO=@BillNO");
                Db.AddParameter("@BillNO", queryFields.BillNO);
            }
            if (queryFields.BillType > 0)
            {
                whereList.Add("BillType=@BillType");
                Db.AddParameter("@BillType", queryFields.BillType);
            }
            if (queryFields.WhsID > 0)
            {
                whereList.Add("WhsID=@WhsID");
                Db.AddParameter("@WhsID", queryFields.WhsID);
            }
            if (queryFields.WMSType > 0)
            {
                whereList.Add("WMSType=@WMSType");
                Db.AddParameter("@WMSType", queryFields.WMSType);
            }
            if (!string.IsNullOrWhiteSpace(queryFields.OutOrderCode))
            {
                whereList.Add("OutOrderCode=@OutOrderCode");
                Db.AddParameter("@OutOrderCode", queryFields.OutOrderCode);
            }
            if (!string.IsNullOrWhiteSpace(queryFields.WMSOutOrderID))
            {
                whereList.Add("WMSOutOrderID=@WMSOutOrderID");
                Db.AddParameter("@WMSOutOrderID", queryFields.WMSOutOrderID);
            }
            if (queryFields.Status > 0)
            {
                whereList.Add("Status=@Status");
                Db.AddParameter("@Status", queryFields.Status);
            }
            if (queryFields.LogistBTypeID > 0)
            {
                whereList.Add("LogistBTypeID=@LogistBTypeID");
                Db.AddParameter("@LogistBTypeID", queryFields.LogistBTypeID);
            }
            // Only true adds SyncStatus=@SyncStatus, so false leaves the column unfiltered and
            // rows of either status can match.
            if (queryFields.SyncStatus)
            {
                whereList.Add("SyncStatus=@SyncStatus");
                Db.AddParameter("@SyncStatus", queryFields.SyncStatus);
            }
            // Example: BillNO 1001 and WMSType 2 set, the rest empty, gives WHERE BillNO=@BillNO
            // AND WMSType=@WMSType; with no filters the whole table is queried.
            string whereStr = whereList.Count > 0 ? "WHERE " + String.Join(" AND ", whereList) : String.Empty;

            // The SELECT has no ORDER BY, so when several rows match, this query does not fix
            // which one comes back.
            return Db.SelectFirstRow(String.Format(sql, whereStr));
        }


    }
}
