/*
 * Reads e-shop order bills and their detail lines for reconciliation, with one list query per ERP
 * back end (方正思, 分销E, 微商在线) that differ in the employee, bill-index and product tables they join.
 * Each list method gets a filter fragment from GetWhereSql, which returns SQL text and also
 * registers its parameters on Db. It then adds the paging parameters and runs a template whose {0}
 * is that fragment and {1} is the sort expression checked by GetSafeOrderField. The detail methods
 * fetch the lines of one bill.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using SellaTix.Utils;
using System.Dynamic;
using SellaTix.Model;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;

namespace SellaTix.DAL.Order
{
    public class OrderReconciliationDAL : DALParent
    {
        /// <summary>
        /// Returns every shop configuration row, ordered by EShopID; the list queries join this
        /// same table on EShopID to show EShopName.
        /// </summary>
        public DataTable GetEShopList()
        {
            string sql = @"
            SELECT EShopID, EShopName, EShopType, BTypeID, GoodsID, FinanceID FROM Plu_SS_BillCreateCfg ORDER BY EShopID";
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 查询方正思电商订单列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public object GetFZSEShopOrderManageList(OrderReconciliationModel queryParams)
        {
            // Data holds every matching bill, and PageData numbers those rows and keeps one page.
            // The cross join copies the total count into RowCount on each returned row, so one
            // result carries both the page and the overall count. For PageNo 3 and PageSize 20,
            // rows with ROWID 41 through 60 are returned. Mult is a constant 0 column.
            StringBuilder sb = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, bill.BillDate, OrderCode, 
                bill.ElyID, e.fullname AS ElyName, e.usercode AS ElyCode, OrderType, DownType, OrderStatus, b.Number ,ErrMsg 
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.Employee e ON bill.ElyID = e.Rec
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                LEFT JOIN dlyndx b ON br.LCBillNO = b.VchCode AND br.LCBillType = b.VchType
	            WHERE 1=1  {0}   

            ),PageData AS
            (  
	            SELECT * FROM (SELECT COUNT(1) AS [RowCount] FROM Data) A
	            CROSS JOIN(
		            SELECT	ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
		            data.* FROM Data
	            ) B
	            WHERE B.ROWID > (@PageNo - 1) * @PageSize
	            AND B.ROWID <= @PageNo * @PageSize
            )
            SELECT data.*,  0 Mult FROM PageData data");

            // Runs before the paging parameters are added; the filter parameters it registers on
            // Db are needed by the final ExecuteSQL.
            string whereSql = GetWhereSql(queryParams, ERPProduct.方正思);
            if (string.IsNullOrEmpty(queryParams.OrderField))
            {
                // The default is written back to queryParams, so the caller also sees BillID as
                // the sort field afterwards.
                queryParams.OrderField = "BillID";
            }
            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);
            return Db.ExecuteSQL(string.Format(sb.ToString(),whereSql, GetSafeOrderField(queryParams.OrderField)));
        }

        /// <summary>
        /// 分销E 订单查询
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public object GetFXEShopOrderManageList(OrderReconciliationModel queryParams)
        {

            // Fills placeholder {2}; by default the linked ERP bill number is looked up in
            // BillIndex only.
            var t2 = "LEFT JOIN BillIndex b ON br.LCBillNO = b.BillNumberId AND br.LCBillType = b.BillType";
            if (queryParams.IsOrder)
            {
                // With IsOrder set, OrderIndex rows are unioned with BillIndex, so relations that
                // point at order documents also resolve to a BillCode.
                t2 = "LEFT JOIN(SELECT BillCode,BillType,BillNumberID FROM BillIndex UNION ALL SELECT BillCode,BillType,BillNumberID FROM OrderIndex) b ON br.LCBillNO = b.BillNumberId AND br.LCBillType = b.BillType";
            }
            // Unlike the 方正思 query, Data joins the detail lines, so each bill appears once per
            // detail row, and RowCount and paging count those rows. ItemName is empty when ItemId
            // is '0', taken from xw_SelfData when ItemType is 0, and otherwise taken from
            // CustomReferenceValue with 'я' replaced by '/'.
            StringBuilder sb = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, bill.BillDate, OrderCode, 
                bill.ElyID, e.fullname AS ElyName, e.usercode AS ElyCode, OrderType, DownType, OrderStatus, b.BillCode Number ,ErrMsg 
                ,ed.GoodsID, GoodsName,ed.Qty,ed.Price,ed.Total, ed.UnitID, UnitQty, ed.IsGift
                ,p.UserCode AS GoodsNO,  pu.FullName AS Unit,ed.ItemId,ItemName= CASE WHEN ed.ItemId='0' THEN '' WHEN ed.ItemType = 0  THEN
				(SELECT FullName FROM xw_SelfData WHERE _Id= ed.ItemId)
				ELSE (SELECT REPLACE(FullName,'я','/') FROM CustomReferenceValue WHERE id= ed.ItemId ) END
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.employee e ON bill.ElyID = e.Eid
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                {2}
                LEFT JOIN Plu_EShopOrderDetail ed ON bill.BillID=ed.BillID
                LEFT JOIN ptype p ON ed.GoodsID = p.Pid
                LEFT JOIN dbo.PType_Units_Ext ue ON p.typeId=ue.PtypeID AND( ed.UnitId<>0 AND ed.UnitID=ue.UnitsId OR ed.UnitId=0 AND ue.IsDefaultUnit=1)
                LEFT JOIN dbo.PType_Units pu ON ue.UnitsId = pu.UnitsId
	            WHERE 1=1  {0}   

            ),PageData AS
            (  
	            SELECT * FROM (SELECT COUNT(1) AS [RowCount] FROM Data) A
	            CROSS JOIN(
		            SELECT	ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
		            data.* FROM Data
	            ) B
	            WHERE B.ROWID > (@PageNo - 1) * @PageSize
	            AND B.ROWID <= @PageNo * @PageSize
            )
            SELECT data.*,  0 Mult FROM PageData data");
            string whereSql = GetWhereSql(queryParams, ERPProduct.分销E);
            if (string.IsNullOrEmpty(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }
            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);
            return Db.ExecuteSQL(string.Format(sb.ToString(),whereSql, GetSafeOrderField(queryParams.OrderField),t2));
        }

        /// <summary>
        /// 查询微商在线电商订单列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable GetEShopOrderManageList(OrderReconciliationModel queryParams)
        {
            // Uses the same paging shape as the other list queries, also with one row per detail
            // line. Employees are joined on etypeid, the unit by matching Ordid to the detail's
            // UnitID, and the item name from kwtype.
            StringBuilder sb = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, BillDate, OrderCode, 
                bill.ElyID, e.efullname AS ElyName, e.eusercode AS ElyCode, OrderType, DownType, OrderStatus, b.Number,ErrMsg, GoodsID, GoodsName
                ,Qty,Price,Total, ed.UnitID, UnitQty, Remark, ed.IsGift
                ,p.pusercode AS GoodsNO,  pu.Unit1 AS Unit,kw.kwfullname ItemName  
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.employee e ON bill.ElyID = e.etypeid
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                LEFT JOIN dbo.Dlyndx b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType
                LEFT JOIN Plu_EShopOrderDetail ed ON bill.BillID=ed.BillID
                LEFT JOIN ptype p ON ed.GoodsID = p.ptypeid
                LEFT JOIN xw_PtypeUnit pu ON pu.PTypeId = ed.GoodsID AND pu.Ordid = ed.UnitID
                LEFT JOIN kwtype kw ON ed.ItemID=kw.kwtypeid
	            WHERE 1=1  {0}   

            ),PageData AS
            (  
	            SELECT * FROM (SELECT COUNT(1) AS [RowCount] FROM Data) A
	            CROSS JOIN(
		            SELECT	ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
		            data.* FROM Data
	            ) B
	            WHERE B.ROWID > (@PageNo - 1) * @PageSize
	            AND B.ROWID <= @PageNo * @PageSize
            )
            SELECT data.*,  0 Mult FROM PageData data");

            string whereSql = GetWhereSql(queryParams, ERPProduct.微商在线);
            if (string.IsNullOrEmpty(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }
            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);
            return Db.ExecuteSQL(string.Format(sb.ToString(), whereSql, GetSafeOrderField(queryParams.OrderField)));
        }

        /// <summary>
        /// 排序字段只允许列名、逗号、空格及 ASC/DESC
        /// </summary>
        /// <param name="orderField"></param>
        /// <returns></returns>
        private static string GetSafeOrderField(string orderField)
        {
            // The pattern accepts only letters, digits, underscore, whitespace, commas, dots and
            // square brackets. "CreateTime DESC, BillID" passes unchanged, while "BillID-1" fails
            // on the hyphen and falls back to BillID, as null or empty input does.
            if (string.IsNullOrEmpty(orderField) || !Regex.IsMatch(orderField, @"^[\w\s,\.\[\]]+$"))
            {
                return "BillID";
            }
            return orderField;
        }

        /// <summary>
        /// 获取查询条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        private string GetWhereSql(OrderReconciliationModel queryParams, ERPProduct product)
        {
            // Every condition starts with AND because the templates place the result after WHERE
            // 1=1, so an empty result leaves the query unfiltered.
            StringBuilder sbWhere = new StringBuilder();
            if (queryParams.EShopID != null && queryParams.EShopID.Length>0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in queryParams.EShopID)
                {
                    // Each ID is written into the SQL text with a trailing comma that is trimmed
                    // afterwards; for IDs 3 and 7 the clause becomes AND bill.EShopID IN (3,7). A
                    // null or empty array adds no shop filter.
                    sb.AppendFormat("{0},", item);

                }
                sbWhere.AppendFormat("  AND bill.EShopID IN ({0})", sb.ToString().TrimEnd(','));
            }
            if (!string.IsNullOrEmpty(queryParams.OrderCode))
            {
                sbWhere.Append(" AND bill.OrderCode = @OrderCode"); Db.AddParameter("@OrderCode", queryParams.OrderCode);
            }
            if (!string.IsNullOrEmpty(queryParams.EShopBillCode))
            {
                sbWhere.Append(" AND bill.EShopBillCode = @EShopBillCode"); Db.AddParameter("@EShopBillCode", queryParams.EShopBillCode);
            }
            // DateTime.MinValue marks an unset bound, so either date can be omitted on its own;
            // both bounds are inclusive.
            if (queryParams.StartDate != DateTime.MinValue)
            {
                sbWhere.Append(" AND bill.BillDate >= @StartDate"); Db.AddParameter("@StartDate", queryParams.StartDate);
            }
            if (queryParams.EndDate != DateTime.MinValue)
            {
                sbWhere.AppendLine(" AND bill.BillDate <= @EndDate"); Db.AddParameter("@EndDate", queryParams.EndDate);
            }
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                // In the 分销E query the derived alias b exposes BillCode, while the other queries
                // join dlyndx, whose bill number column is Number.
                if(product== ERPProduct.分销E) sbWhere.AppendLine(" AND b.BillCode=@BillCode");
                else  sbWhere.AppendLine(" AND b.Number = @BillCode");
                Db.AddParameter("@BillCode", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                // The incoming ElyID is matched against Employee.typeid and mapped to the key each
                // query joins on: EID for 分销E and Rec for 方正思. For any other product it is
                // compared with bill.ElyID directly.
                if (product == ERPProduct.分销E)
                    sbWhere.AppendLine(" AND bill.ElyID =(SELECT EID FROM Employee WHERE typeid= @ElyID)"); 
                else if(product == ERPProduct.方正思)
                    sbWhere.AppendLine(" AND bill.ElyID =(SELECT Rec FROM Employee WHERE typeid= @ElyID)");
                else
                    sbWhere.AppendLine(" AND bill.ElyID = @ElyID"); 
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            // OrderStatus 9 skips the status filter, and OrderType 0 skips the type filter below;
            // any other value filters for equality.
            if (queryParams.OrderStatus != 9)
            {
                sbWhere.AppendLine(" AND bill.OrderStatus = @OrderStatus"); Db.AddParameter("@OrderStatus", queryParams.OrderStatus);
            }
            if (queryParams.OrderType != 0)
            {
                sbWhere.AppendLine(" AND bill.OrderType = @OrderType"); Db.AddParameter("@OrderType", queryParams.OrderType);
            }
            return sbWhere.ToString();
        }


        /// <summary>
        /// 获取商品明细资料
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetDetailDataFZS(long billID)
        {
            // Unit is Unit1 when UnitID is 0 and Unit2 otherwise. ItemName joins the color and
            // size names with a hyphen and uses empty text for a missing side, so a line with
            // color Red and no size gives "Red-", and a line with neither gives "-".
            string sql = @"
            SELECT ed.BillID, GoodsID, GoodsName,Qty,Price,Total, ed.UnitID, UnitQty, ed.Remark, ed.IsGift,
            p.UserCode AS GoodsNO, CASE WHEN ed.UnitID=0 THEN p.Unit1 ELSE p.Unit2 END AS Unit,ed.ItemId,ISNULL(c.Name,'')+'-'+ISNULL(s.Name,'') ItemName
            FROM Plu_EShopOrderDetail ed
            LEFT JOIN ptype p ON ed.GoodsID = p.Rec
            LEFT JOIN Color c ON ed.ItemID=c.ColorID
            LEFT JOIN Size s ON ed.ItemID2=s.SizeID
            WHERE ed.BillID = @BillID
            ";
            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Returns the detail lines of one bill with the same unit rule as GetDetailDataFZS, but
        /// joins no color or size tables, so ItemName is always empty.
        /// </summary>
        public DataTable GetDetailDataCM(long billID)
        {
            string sql = @"
            SELECT ed.BillID, GoodsID, GoodsName,Qty,Price,Total, ed.UnitID, UnitQty, Remark, ed.IsGift,
            p.UserCode AS GoodsNO,  CASE WHEN ed.UnitID=0 THEN p.Unit1 ELSE p.Unit2 END AS Unit,'' ItemName
            FROM Plu_EShopOrderDetail ed
            LEFT JOIN ptype p ON ed.GoodsID = p.rec
            WHERE ed.BillID = @BillID
            ";
            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }
    }
}
