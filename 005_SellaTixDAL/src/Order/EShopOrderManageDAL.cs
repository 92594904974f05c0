/*
 * Reads and deletes e-shop orders held in Plu_EShopOrderBill and its related tables, for several
 * ERP back ends chosen by ERPProduct. The paged list methods each build a CTE query that differs
 * only in which employee, bill-index and stock tables it joins. They share GetWhereSql for the
 * filter clause and IsSafeOrderField for the sort expression. GetWhereSql returns SQL text and
 * also registers the matching parameters through AddParameter, so it must run before the query it
 * belongs to is executed, together with the paging parameters. The detail, buyer and log readers
 * each take one BillID and return rows for that single order.
 */
using SellaTix.Model;
using SellaTix.Model.Entity;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using SellaTix.Utils;

using Carpa.Web.Script;

using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace SellaTix.DAL.Order
{
    /// <summary>
    /// 网店订单管理
    /// </summary>
    public class EShopOrderManageDAL : DALParent
    {
        /// <summary>
        /// 获取所有店铺(基础资料没有授权的店铺在前台无法显示，所以这里需要在获取店铺的时候不过滤)
        /// </summary>
        /// <returns></returns>
        public DataTable GetEShopList()
        {
            // Returns every row of the shop configuration table sorted by EShopID, with its
            // BTypeID, GoodsID and FinanceID columns; no WHERE clause is applied.
            string sql = @"
            SELECT EShopID, EShopName, EShopType, BTypeID, GoodsID, FinanceID FROM Plu_SS_BillCreateCfg ORDER BY EShopID";

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        public void DeleteBill(List<long> billIDs)
        {
            // Joining with "),(" turns the IDs into row constructors: [5, 9, 12] becomes
            // 5),(9),(12, which the format below wraps as VALUES(5),(9),(12), one row per ID. A
            // duplicate ID gives a duplicate row, and each joined DELETE still removes a matching
            // target row only once.
            string strBillIDs = string.Join("),(", billIDs);
            string sql = string.Format(@"DECLARE @BillIDList TABLE(BillID BIGINT) INSERT INTO @BillIDList VALUES({0})
                                        ",strBillIDs);
            // The first statement prunes the ID list, not the bill table. It drops from
            // @BillIDList every ID whose bill has a non-zero OrderStatus or StockOrderStatus, so
            // the later statements delete only bills with both statuses at 0. The detail extension
            // and serial rows are reached through Plu_EShopOrderDetail, so they are deleted before
            // the detail rows; once the details are gone those joins would find nothing.
            sql += @"DELETE @BillIDList FROM Plu_EShopOrderBill b  WITH(NOLOCK) INNER JOIN @BillIDList l ON l.BillID=b.BillID WHERE OrderStatus<>0 OR StockOrderStatus<>0
                    DELETE b FROM Plu_EShopOrderBill b INNER JOIN @BillIDList l ON l.BillID = b.BillID 
                    DELETE bi FROM Plu_EShopOrderBuyInfo bi INNER JOIN @BillIDList l ON l.BillID=bi.BillID  
                    DELETE dw FROM Plu_EShopOrderDetail_WhsPt dw INNER JOIN Plu_EShopOrderDetail d ON d.DID = dw.DID INNER JOIN @BillIDList l ON d.BillID=l.BillID 
                    DELETE ser FROM Plu_EShopOrderDetail_Serial ser INNER JOIN Plu_EShopOrderDetail d ON d.DID=ser.DID INNER JOIN @BillIDList l ON d.BillID=l.BillID 
                    DELETE d FROM Plu_EShopOrderDetail d INNER JOIN @BillIDList l ON l.BillID = d.BillID 
                    DELETE m FROM Plu_EShopMulAccounts m INNER JOIN @BillIDList l ON l.BillID = m.BillID  ";

            // The whole batch runs in one transaction, so an order is never left half deleted. Any
            // failure rolls back every DELETE and is rethrown as CallaRaException with the
            // database message attached.
            try
            {
                Db.BeginTransaction();
                Db.ExecuteNonQuerySQL(sql);
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rollback is attempted only when HasBegunTransaction reports an open transaction,
                // which covers a failure inside BeginTransaction itself.
                if (Db.HasBegunTransaction)
                    Db.RollbackTransaction();
                throw new CallaRaException("删除订单失败", string.Format("删除订单失败：{0}", ex.Message));
            }
        }
        /// <summary>
        /// 返回订单列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public object GetFZSEShopOrderManageList(EShopOrderManageModel queryParams)
        {
            // Alias b must expose Number, VchType and VchCode, because the SELECT reads b.Number
            // and GetWhereSql filters on b.Number for this product.
            var lefrJion = "LEFT JOIN dbo.Dlyndx b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType";
            if (queryParams.IsOrder)
            {
                // With IsOrder set, DlyndxOrder rows are appended by UNION ALL, so a relation that
                // points at an order-type bill still resolves a Number; without it, such relations
                // leave Number NULL under the LEFT JOIN.
                lefrJion = "LEFT JOIN(SELECT Number,VchType,VchCode FROM Dlyndx UNION ALL SELECT Number,VchType,VchCode FROM DlyndxOrder) b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType ";
            }
            // {0} receives the WHERE fragment and {1} the sort expression. Data holds every
            // filtered row, and PageData cross joins the total count onto each numbered row and
            // keeps one page. Example: PageNo 3 with PageSize 20 keeps ROWID 41 to 60, and each of
            // those rows carries the full filtered count in RowCount. A page past the end returns
            // no rows, so RowCount is unavailable then.
            var cmdText = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, bill.BillDate, OrderCode, 
                bill.ElyID, e.fullname AS ElyName, e.usercode AS ElyCode, OrderType, DownType, OrderStatus, b.Number ,ErrMsg 
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.Employee e ON bill.ElyID = e.Rec
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                " + lefrJion + @"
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

            // Called before the paging parameters are added, because it registers its own filter
            // parameters. ValviLixS selects the b.Number bill-code filter and the Rec-based
            // employee lookup.
            var where = GetWhereSql(queryParams, ERPProduct.ValviLixS);

            // The sort text is spliced into the SQL, so it is accepted only when
            // IsSafeOrderField's pattern matches; otherwise, or when it is empty, BillID is used.
            // The fallback is written back into queryParams, so the caller sees the changed
            // OrderField.
            if (string.IsNullOrEmpty(queryParams.OrderField) || !IsSafeOrderField(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }



            Db.AddParameter("@PageSize", queryParams.PageSize);
            // PageNo is 1-based: PageNo 1 keeps ROWID 1 through PageSize.
            Db.AddParameter("@PageNo", queryParams.PageNo);

            return Db.ExecuteSQL(string.Format(cmdText.ToString(), where, queryParams.OrderField));
        }

        /// <summary>
        /// Same paging shape as the list method above, using the CaiMao filter variant. It also
        /// joins Plu_EShopStockBillRelation to a second Dlyndx alias, bs, to return the stock bill
        /// number as StockBillCode along with StockOrderStatus.
        /// </summary>
        public object GetCMEShopOrderManageList(EShopOrderManageModel queryParams)
        {
            var lefrJion = "LEFT JOIN dbo.Dlyndx b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType";
            if (queryParams.IsOrder)
            {
                lefrJion = "LEFT JOIN(SELECT Number,VchType,VchCode FROM Dlyndx UNION ALL SELECT Number,VchType,VchCode FROM DlyndxOrder) b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType ";
            }
            var cmdText = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, bill.BillDate, OrderCode, bs.Number StockBillCode,
                bill.ElyID, e.fullname AS ElyName, e.usercode AS ElyCode, OrderType, DownType, OrderStatus, b.Number ,ErrMsg,StockOrderStatus 
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.Employee e ON bill.ElyID = e.Rec
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID 
                " + lefrJion + @"
                LEFT JOIN dbo.Plu_EShopStockBillRelation brs ON brs.BillID = bill.BillID
                LEFT JOIN dbo.Dlyndx bs ON brs.LCBillNO = bs.Vchcode AND brs.LCBillType = bs.VchType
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

            // CaiMao takes the Rec-based employee branch and the b.Number bill-code filter in
            // GetWhereSql.
            var where = GetWhereSql(queryParams, ERPProduct.CaiMao);

            if (string.IsNullOrEmpty(queryParams.OrderField) || !IsSafeOrderField(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }

            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);

            return Db.ExecuteSQL(string.Format(cmdText.ToString(), where, queryParams.OrderField));
        }


        public DataTable GetBillRelation(long billID)
        {
            Db.AddParameter("billID", billID);
            // The subquery reads this order's LCBillNO, and the outer query returns every relation
            // row that shares it. This lists all orders linked to the same target bill, including
            // the given order's own row.
            return Db.ExecuteSQL("SELECT BillID,LCBillNO FROM dbo.Plu_EShopBillRelation WHERE LCBillNO=(SELECT LCBillNO FROM Plu_EShopBillRelation WHERE BillID=@BillID)");
        }

        public bool ExistStockBill(long billID, int type)
        {
            Db.AddParameter("billID", billID);
            // Returns true when at least one stock bill relation row exists for the order.
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM Plu_EShopStockBillRelation WHERE BillID=@BillID") > 0;
        }

        public List<long> GetDraftIDs(List<int> postTypes)
        {

            // Each entry of postTypes is an index into this list, so 0 maps to 11, 1 to 45 and 2
            // to 36; any other index throws ArgumentOutOfRangeException. Example: postTypes [2, 0]
            // gives billTypes [36, 11].
            List<int> list = new List<int>() { 11, 45, 36 };
            List<int> billTypes = new List<int>();
            foreach (var type in postTypes)
            {
                billTypes.Add(list[type]);
            }
            List<long> ids = new List<long>();
            // Returns the distinct target bill numbers linked to orders with OrderStatus 1 and one
            // of the mapped bill types. LCBillNO values of 0 or below are excluded, and the mapped
            // integers are concatenated into the IN list.
            string sql = @"SELECT DISTINCT LCBillNO FROM dbo.Plu_EShopOrderBill b INNER JOIN dbo.Plu_EShopBillRelation r ON r.BillID = b.BillID
                        WHERE b.OrderStatus=1 AND r.LCBillNO>0 AND r.LCBillType IN(" + string.Join(",", billTypes) + ")";
            foreach (DataRow dr in Db.ExecuteSQL(sql).Rows)
            {
                // Column 0 is LCBillNO, converted to long.
                ids.Add(Convert.ToInt64(dr[0]));
            }
            return ids;
        }

        /// <summary>
        /// 返回订单列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public object GetFXEShopOrderManageList(EShopOrderManageModel queryParams)
        {
            // The employee is joined on e.Eid and the bill index is BillIndex keyed by
            // BillNumberId. Alias b therefore exposes BillCode, which the SELECT renames to Number
            // so the column set matches the other list methods.
            var lefrJion = "LEFT JOIN BillIndex b ON br.LCBillNO = b.BillNumberId AND br.LCBillType = b.BillType";
            if (queryParams.IsOrder)
            {
                // With IsOrder set, OrderIndex rows are appended so that order-type bills also
                // resolve a BillCode.
                lefrJion = "LEFT JOIN(SELECT BillCode,BillType,BillNumberID FROM BillIndex UNION ALL SELECT BillCode,BillType,BillNumberID FROM OrderIndex) b ON br.LCBillNO = b.BillNumberId AND br.LCBillType = b.BillType";
            }
            var cmdText = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, bill.WhsID, CreateTime, bill.BillDate, OrderCode, 
                bill.ElyID, e.fullname AS ElyName, e.usercode AS ElyCode, OrderType, DownType, OrderStatus, b.BillCode Number ,ErrMsg 
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.employee e ON bill.ElyID = e.Eid
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                " + lefrJion + @"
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

            // FenXiao makes GetWhereSql filter on b.BillCode and map ElyID through Employee.typeid
            // to EID.
            var where = GetWhereSql(queryParams, ERPProduct.FenXiao);

            if (string.IsNullOrEmpty(queryParams.OrderField) || !IsSafeOrderField(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }



            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);

            return Db.ExecuteSQL(string.Format(cmdText.ToString(), where, queryParams.OrderField));
        }


        /// <summary>
        /// 返回订单列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public object GetQFEShopOrderManageList(EShopOrderManageModel queryParams)
        {

            // There is no IsOrder branch here: the bill index is always BillIndex alone, matched
            // on BillID rather than BillNumberId, and the employee is joined on rec.
            var cmdText = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, bill.BillDate, OrderCode, 
                bill.ElyID, e.fullname AS ElyName, e.usercode AS ElyCode, OrderType, DownType, OrderStatus, b.BillCode Number ,ErrMsg 
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.employee e ON bill.ElyID = e.rec
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                LEFT JOIN BillIndex b ON br.LCBillNO = b.BillID AND br.LCBillType = b.BillType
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

            // QianFang uses the b.BillCode filter, but its ElyID falls to the last branch in
            // GetWhereSql and is compared to bill.ElyID directly.
            var where = GetWhereSql(queryParams, ERPProduct.QianFang);

            if (string.IsNullOrEmpty(queryParams.OrderField) || !IsSafeOrderField(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }



            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);

            return Db.ExecuteSQL(string.Format(cmdText.ToString(), where, queryParams.OrderField));
        }

        /// <summary>
        /// Unlike the other list methods, the bill-index join is passed through string.Format as
        /// placeholder {2} instead of being concatenated. The employee name and code come from
        /// efullname and eusercode, joined on etypeid.
        /// </summary>
        public DataTable GetEShopOrderManageList(EShopOrderManageModel queryParams)
        {
            string joinJYC = "LEFT JOIN dbo.Dlyndx b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType";
            if (queryParams.IsOrder)
            {
                joinJYC = "LEFT JOIN(SELECT Number,VchType,VchCode FROM Dlyndx UNION ALL SELECT Number,VchType,VchCode FROM DlyndxOrder) b ON br.LCBillNO = b.Vchcode AND br.LCBillType = b.VchType ";
            }
            var cmdText = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT bill.BillID, bill.BillNO, bill.EShopID, bcc.EShopName, EShopBillCode, WhsID, CreateTime, BillDate, OrderCode, 
                bill.ElyID, e.efullname AS ElyName, e.eusercode AS ElyCode, OrderType, DownType, OrderStatus, b.Number,ErrMsg  
	            FROM Plu_EShopOrderBill bill
                LEFT JOIN Plu_SS_BillCreateCfg bcc ON bcc.EShopID = bill.EShopID
                LEFT JOIN dbo.employee e ON bill.ElyID = e.etypeid
                LEFT JOIN dbo.Plu_EShopBillRelation br ON br.BillID = bill.BillID
                {2}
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

            // LorveVia is not named in any GetWhereSql branch, so it gets the b.Number bill-code
            // filter and the direct ElyID comparison.
            var where = GetWhereSql(queryParams, ERPProduct.LorveVia);

            if (string.IsNullOrEmpty(queryParams.OrderField) || !IsSafeOrderField(queryParams.OrderField))
            {
                queryParams.OrderField = "BillID";
            }
            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);

            var sql = string.Format(cmdText.ToString(), where, queryParams.OrderField, joinJYC);
            StringHelper.GetNoParameterSql(sql, Db);
            return Db.ExecuteSQL(sql);
        }

        private static bool IsSafeOrderField(string orderField)
        {
            // Accepts one or more comma-separated terms made of word characters, dots and square
            // brackets, each optionally followed by ASC or DESC in any case. Example:
            // "bill.BillDate desc, [BillID]" matches. "BillID;", "BillID DESC DESC" and any term
            // with parentheses or quotes do not.
            return Regex.IsMatch(orderField, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?(\s*,\s*[\w\.\[\]]+(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Builds the AND-prefixed filter text that fills {0} in the list queries, adding a clause
        /// only for criteria that are set. It registers a parameter for every clause except the
        /// shop list. The product decides which bill-code column and employee lookup are used, and
        /// these must match the alias b in the calling query.
        /// </summary>
        private string GetWhereSql(EShopOrderManageModel queryParams, ERPProduct product)
        {
            StringBuilder sb = new StringBuilder();

            // Shop IDs are written into the SQL as literals rather than parameters: EShopID [3, 7]
            // becomes AND bill.EShopID IN (3,7). A null or empty array adds no shop filter.
            if (queryParams.EShopID != null && queryParams.EShopID.Length > 0)
            {
                StringBuilder b = new StringBuilder();

                foreach (var item in queryParams.EShopID)
                {
                    b.AppendFormat("{0},", item);
                }

                sb.AppendFormat("  AND bill.EShopID IN ({0})", b.ToString().TrimEnd(','));
            }

            if (!string.IsNullOrEmpty(queryParams.OrderCode))
            {
                sb.Append(" AND bill.OrderCode = @OrderCode");
                Db.AddParameter("@OrderCode", queryParams.OrderCode);
            }

            // DateTime.MinValue means no bound was given; both bounds are inclusive.
            if (queryParams.StartDate != DateTime.MinValue)
            {
                sb.Append(" AND bill.BillDate >= @StartDate");
                Db.AddParameter("@StartDate", queryParams.StartDate);
            }

            if (queryParams.EndDate != DateTime.MinValue)
            {
                sb.AppendLine(" AND bill.BillDate <= @EndDate");
                Db.AddParameter("@EndDate", queryParams.EndDate);
            }

            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {

                // The column must match what the caller's alias b exposes: BillCode for the
                // BillIndex joins and Number for the Dlyndx joins.
                if (product == ERPProduct.FenXiao || product == ERPProduct.QianFang)
                {
                    sb.AppendLine(" AND b.BillCode=@BillCode");
                }
                else
                {
                    sb.AppendLine(" AND b.Number = @BillCode");
                }

                Db.AddParameter("@BillCode", queryParams.BillCode);
            }

            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                // For these products the incoming ElyID is looked up as Employee.typeid and
                // converted by subquery to the key stored on the order, EID or Rec. If the
                // subquery finds no row, the comparison is against NULL and no orders match.
                if (product == ERPProduct.FenXiao)
                {
                    sb.AppendLine(" AND bill.ElyID =(SELECT EID FROM Employee WHERE typeid= @ElyID)");
                }
                else if (product == ERPProduct.ValviLixS || product == ERPProduct.CaiMao || product == ERPProduct.CMPro)
                {
                    sb.AppendLine(" AND bill.ElyID =(SELECT Rec FROM Employee WHERE typeid= @ElyID)");
                }
                else
                {
                    sb.AppendLine(" AND bill.ElyID = @ElyID");
                }
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }

            // 9 is the "any status" value for both status filters; every other value, including 0,
            // filters exactly.
            if (queryParams.OrderStatus != 9)
            {
                sb.AppendLine(" AND bill.OrderStatus = @OrderStatus");
                Db.AddParameter("@OrderStatus", queryParams.OrderStatus);
            }

            if (queryParams.StockOrderStatus != 9)
            {
                sb.AppendLine(" AND bill.StockOrderStatus = @StockOrderStatus");
                Db.AddParameter("@StockOrderStatus", queryParams.StockOrderStatus);
            }

            // OrderType 0 means no filter.
            if (queryParams.OrderType != 0)
            {
                sb.AppendLine(" AND bill.OrderType = @OrderType");
                Db.AddParameter("@OrderType", queryParams.OrderType);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 获取买家信息
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public IHashObject GetBuyerInfo(long billID)
        {
            var ho = new HashObject();
            // Province, City and District are joined with '-' using +. Under SQL Server's default
            // CONCAT_NULL_YIELDS_NULL setting, a NULL in any of them makes AreaName NULL. Freight,
            // buyer message and remark come from the order header through the inner join, so an
            // order with no buyer info row returns nothing.
            var sql = @"
            SELECT eob.BillID, BuyerAccount, Receiver, Tel, MTel, Province +'-'+City+'-'+District AS AreaName, 
            [Address], PostCode, bill.BuyFreight, bill.BuyerMessage, bill.Remark
            FROM Plu_EShopOrderBuyInfo eob
            INNER JOIN Plu_EShopOrderBill bill ON bill.BillID = eob.BillID
            WHERE eob.BillID = @BillID
            ";

            Db.AddParameter("@BillID", billID);
            // Only the first row of the result is returned.
            return Db.SelectFirstRow(sql);
        }

        /// <summary>
        /// 获取明细数据
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetDetailDataHH(long billID)
        {
            // The unit name comes from xw_PtypeUnit, matched on the goods and on Ordid equal to
            // UnitID; ItemName comes from kwtype by ItemID. The LEFT JOINs keep detail rows whose
            // goods, unit or item has no match, with NULL in those columns.
            string sql = @"
            SELECT ed.BillID, GoodsID, GoodsName,Qty,Price,Total, ed.UnitID, UnitQty, Remark, ed.IsGift,
            p.pusercode AS GoodsNO,  pu.Unit1 AS Unit,kw.kwfullname ItemName
            FROM Plu_EShopOrderDetail ed
            LEFT JOIN ptype p ON ed.GoodsID = p.ptypeid
            LEFT JOIN xw_PtypeUnit pu ON pu.PTypeId = ed.GoodsID AND pu.Ordid = ed.UnitID
            LEFT JOIN kwtype kw ON ed.ItemID=kw.kwtypeid
            WHERE ed.BillID = @BillID
            ";

            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取明细数据
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetDetailDataFX(long billID)
        {
            // ItemName is chosen per row: ItemId '0' gives an empty string, ItemType 0 reads
            // xw_SelfData, and any other ItemType reads CustomReferenceValue with a stored
            // separator character replaced by '/'. The unit join takes the row whose UnitsId
            // equals UnitID, or the default unit when UnitID is 0.
            string sql = @"
            SELECT ed.BillID, GoodsID, GoodsName,Qty,Price,Total, ed.UnitID, UnitQty, Remark, ed.IsGift,
            p.UserCode AS GoodsNO,  pu.FullName AS Unit,ed.ItemId,ItemName= CASE WHEN ed.ItemId='0' THEN '' WHEN ed.ItemType = 0  THEN
						    (SELECT FullName FROM xw_SelfData WHERE _Id= ed.ItemId)
					        ELSE (SELECT REPLACE(FullName,'я','/') FROM CustomReferenceValue WHERE id= ed.ItemId ) END
            FROM Plu_EShopOrderDetail ed
            LEFT JOIN ptype p ON ed.GoodsID = p.Pid
            LEFT JOIN dbo.PType_Units_Ext ue ON p.typeId=ue.PtypeID AND( ed.UnitId<>0 AND ed.UnitID=ue.UnitsId OR ed.UnitId=0 AND ue.IsDefaultUnit=1)
            LEFT JOIN dbo.PType_Units pu ON ue.UnitsId = pu.UnitsId
            WHERE ed.BillID = @BillID
            ";

            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取明细数据
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetDetailDataQF(long billID)
        {
            // UnitID picks one of three unit columns on ptype: 0 gives Unit1, 1 gives Unit2 and
            // any other value gives Unit3. ItemName is always empty.
            string sql = @"
            SELECT ed.BillID, GoodsID, GoodsName,Qty,Price,Total, ed.UnitID, UnitQty, Remark, ed.IsGift,
            p.UserCode AS GoodsNO,CASE WHEN ed.UnitID=0 THEN p.Unit1 WHEN ed.UnitID=1 THEN  p.Unit2  ELSE p.Unit3 END AS Unit,ed.ItemId,ItemName=''
            FROM Plu_EShopOrderDetail ed
            LEFT JOIN ptype p ON ed.GoodsID = p.rec
            WHERE ed.BillID = @BillID
            ";

            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }


        /// <summary>
        /// 获取明细数据
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetDetailDataFZS(long billID)
        {
            // UnitID 0 selects Unit1 and any other value selects Unit2. ItemName joins the color
            // and size names with '-', and ISNULL turns a missing part into an empty string, so
            // size M with no color gives "-M".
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
        /// 获取明细数据
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetDetailDataCM(long billID)
        {
            // A NULL or '0' UnitID is treated as unit number 1; otherwise UnitID is cast to INT
            // and matched to nUnit, so UnitID 3 joins the row with nUnit 3. ItemName is always
            // empty.
            string sql = @"
            SELECT ed.BillID, GoodsID, GoodsName,Qty,Price,Total, ed.UnitID, UnitQty, Remark, ed.IsGift,
            p.UserCode AS GoodsNO, pu.UnitName AS Unit,'' ItemName
            FROM Plu_EShopOrderDetail ed
            LEFT JOIN ptype p ON ed.GoodsID = p.rec
            LEFT JOIN T_Jxc_PtypeUnit pu ON pu.PTypeId = p.typeId AND CASE WHEN ISNULL(ed.UnitID,'0')='0' THEN 1 ELSE CAST(ed.UnitID AS INT) END  = pu.nUnit
            WHERE ed.BillID = @BillID
            ";

            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取订单日志
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public DataTable GetLog(long billID)
        {
            // No ORDER BY is given, so the database does not guarantee that log rows come back in
            // LogTime order.
            string sql = "SELECT BillID,LogTime,Content FROM dbo.Plu_EShopOrderLog WHERE BillID=@BillID";
            Db.AddParameter("@BillID", billID);
            return Db.ExecuteSQL(sql);
        }
    }
}
