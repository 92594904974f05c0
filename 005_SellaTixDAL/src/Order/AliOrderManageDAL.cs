/*
 * Reads and updates sale orders (type 11) for Alipay pre-order handling, in two editions: the 海慧
 * methods use the Dlyndx and DlySale tables, the 蜂讯 methods use BillIndex and SaleBill. The list
 * methods return one page of a filtered order index, the detail methods return an order's lines,
 * and the GetSaleOrder pairs return header and line rows for a set of order ids. The Upload
 * methods write back the pre-order id, the upload flag and the pay state. Each method adds its
 * values with Db.AddParameter before the single execute call that uses them, so a where-builder
 * has to run before the query it feeds is executed.
 */
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

namespace SellaTix.DAL.Order
{
    /// <summary>
    /// All statements and parameters go through the Db member inherited from DALParent; the
    /// where-builders add parameters to it as a side effect of returning SQL text.
    /// </summary>
    public class AliOrderManageDAL : DALParent
    {
        /// <summary>
        /// Accepts one or more comma-separated column names, each optionally in brackets and
        /// optionally followed by ASC or DESC, with any letter case. For example "SaleNumber DESC,
        /// [AliBillCode]" matches, but anything containing a semicolon, parenthesis or quote does
        /// not. The list methods use it to vet OrderField because an ORDER BY column cannot be
        /// passed as a parameter and is formatted into the SQL text.
        /// </summary>
        private static readonly Regex OrderFieldPattern = new Regex(@"^\s*\[?\w+\]?(\s+(ASC|DESC))?(\s*,\s*\[?\w+\]?(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase);

        #region 海慧

        /// <summary>
        /// Returns one page of 海慧 sale orders with display labels. Each row carries the total
        /// filtered row count, so the caller gets the page and the count from one query.
        /// </summary>
        public DataTable GetAliOrderManageList(AliOrderManageModel queryParams)
        {
            // {0} receives the AND-clauses from GetWhereSql and {1} the ORDER BY list. The CROSS
            // JOIN repeats the COUNT of the whole filtered set on every row. The page bounds keep
            // ROWID in (PageNo-1)*PageSize+1 .. PageNo*PageSize; for example PageNo 3 and PageSize
            // 20 give rows 41 to 60. Upload, face-pay and paid states are turned into Chinese
            // labels here, so the returned columns hold text rather than the stored codes.
            StringBuilder sbSql = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT Vchcode,Number AS SaleNumber,
		            CASE WHEN isUpLoad = 1 THEN '已上传' ELSE '未上传' END IsUpLoad ,
		            alBillNumber AS AliBillCode,
		            CASE WHEN isFacePayState = 0 THEN '否' ELSE '是' END IsFacePay,
		            CASE WHEN isFacePayState = 2 THEN '已支付' ELSE '未支付' END IsFacePayStateMemo
		            FROM Dlyndx ndx
		            WHERE ndx.VchType = 11 AND ndx.draft = 2 AND ndx.lsRetail <> 10 {0} 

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

            // This call adds the filter parameters to Db, so it has to come before ExecuteSQL. The
            // ERPProduct argument is passed but is not read by GetWhereSql.
            string whereSql = GetWhereSql(queryParams, ERPProduct.LorveVia);

            // An empty OrderField, or one the pattern rejects, is replaced with SaleNumber. The
            // replacement is written back into queryParams, so the caller sees the changed value.
            if (string.IsNullOrEmpty(queryParams.OrderField) || !OrderFieldPattern.IsMatch(queryParams.OrderField))
            {
                queryParams.OrderField = "SaleNumber";
            }

            // Both paging parameters are read inside the SQL text. A PageNo of 0 or less gives a
            // range below 1, so the query returns no rows.
            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);

            return Db.ExecuteSQL(string.Format(sbSql.ToString(), whereSql, queryParams.OrderField));
        }

        /// <summary>
        /// Builds the AND-clauses for the Dlyndx query, which is aliased ndx. Text filters are
        /// wrapped as %value% for LIKE, so they match anywhere in the column. Every clause that is
        /// appended also adds its parameter to Db.
        /// </summary>
        private string GetWhereSql(AliOrderManageModel queryParams, ERPProduct product)
        {
            StringBuilder sbWhere = new StringBuilder();

            if (!string.IsNullOrEmpty(queryParams.SaleNumber))
            {
                //制单号
                sbWhere.Append(" AND Number LIKE @SaleNumber");
                Db.AddParameter("@SaleNumber", string.Format("%{0}%", queryParams.SaleNumber));
            }
            if (!string.IsNullOrEmpty(queryParams.AliBillCode))
            {
                //支付宝预下单号
                sbWhere.Append(" AND alBillNumber LIKE @AliBillCode");
                Db.AddParameter("@AliBillCode", string.Format("%{0}%", queryParams.AliBillCode));
            }

            // DateTime.MinValue marks an unset date, so either end of the range can be left open.
            if (queryParams.StartDate != DateTime.MinValue)
            {
                sbWhere.Append(" AND Date >= @StartDate");
                Db.AddParameter("@StartDate", queryParams.StartDate);
            }
            if (queryParams.EndDate != DateTime.MinValue)
            {
                sbWhere.AppendLine(" AND Date <= @EndDate");
                Db.AddParameter("@EndDate", queryParams.EndDate);
            }
          
            // IsUpLoad 2 means no filter; any other value is compared directly with isUpLoad.
            if (queryParams.IsUpLoad != 2)
            {
                sbWhere.AppendLine(" AND isUpLoad = @IsUpLoad");
                Db.AddParameter("@IsUpLoad", queryParams.IsUpLoad);
            }
            // IsFacePay 1 and 2 apply no filter. Any other value, such as 0, keeps only rows whose
            // isFacePayState equals that value.
            if (queryParams.IsFacePay != 2 && queryParams.IsFacePay != 1)
            {
                sbWhere.AppendLine(" AND isFacePayState = @IsFacePay");
                Db.AddParameter("@IsFacePay", queryParams.IsFacePay);
            }
            // IsFacePayStateMemo 0 and 1 apply no filter. A value such as 2 keeps only rows with
            // that isFacePayState, which the list shows as 已支付.
            if (queryParams.IsFacePayStateMemo != 0 && queryParams.IsFacePayStateMemo != 1)
            {
                sbWhere.AppendLine(" AND isFacePayState = @IsFacePayStateMemo");
                Db.AddParameter("@IsFacePayStateMemo", queryParams.IsFacePayStateMemo);
            }

            // Goods code and name are checked through an EXISTS over the order's DlySale lines
            // joined to ptype. An order is kept when at least one line matches every goods
            // condition given.
            if (!string.IsNullOrEmpty(queryParams.GoodsCode) || !string.IsNullOrEmpty(queryParams.GoodsName))
            {
                string strGoodsWhere = string.Empty;
                if (!string.IsNullOrEmpty(queryParams.GoodsCode))
                {
                    strGoodsWhere = "  AND pusercode LIKE @GoodsCode ";
                    Db.AddParameter("@GoodsCode", string.Format("%{0}%", queryParams.GoodsCode));
                }
                if (!string.IsNullOrEmpty(queryParams.GoodsName))
                {
                    strGoodsWhere += "  AND pfullname LIKE @GoodsName ";
                    Db.AddParameter("@GoodsName", string.Format("%{0}%", queryParams.GoodsName));
                }

                // strGoodsWhere holds one or both LIKE conditions, each starting with AND, so it
                // can follow the fixed conditions of the subquery directly.
                sbWhere.AppendLine(string.Format(@" AND EXISTS(SELECT 1 FROM dbo.ptype g INNER JOIN DlySale d ON d.PtypeId = g.PtypeId
                        WHERE d.Vchcode = ndx.Vchcode AND d.PtypeId = g.PtypeId {0})", strGoodsWhere));
            }

            // RelateState 1 keeps orders that have a line whose ptype Alid is not empty. Any other
            // non-zero value keeps orders that have a line with an empty Alid. 0 applies no
            // filter.
            if (queryParams.RelateState != 0)
            {
                string strGoodsWhere = string.Empty;
                if (queryParams.RelateState == 1)
                {
                    strGoodsWhere = "  AND Alid <> '' ";
                }
                else
                {
                    strGoodsWhere = "  AND Alid = '' ";
                }
                Db.AddParameter("@GoodsCode", string.Format("%{0}%", queryParams.GoodsCode));

                sbWhere.AppendLine(string.Format(@" AND EXISTS(SELECT 1 FROM dbo.ptype g INNER JOIN DlySale d ON d.PtypeId = g.PtypeId
                        WHERE d.Vchcode = ndx.Vchcode AND d.PtypeId = g.PtypeId {0})", strGoodsWhere));
            }

            return sbWhere.ToString();
        }

        /// <summary>
        /// 获取海慧订单分录明细
        /// </summary>
        public IHashObject GetDetailDataHH(string vchcode)
        {
            // The detail table is returned under the key "Details" of a HashObject, not as a bare
            // DataTable.
            IHashObject results = new HashObject();
            // Quantities are shown as absolute values. BaseQty divides by the unit's URate; for
            // example Qty -12 with URate 6 gives 2. The LEFT JOIN on xw_PtypeUnit by unit Ordid
            // supplies URate and Unit1, and these are NULL when no unit row matches.
            string sql = $@"
            SELECT p.pusercode AS GoodsCode,p.pfullname AS GoodsName ,
			CASE WHEN p.Alid <> '' THEN '已关联' ELSE '未关联' END RelateState,
			ABS(dly.Qty) Qty,
			CAST(ABS(Qty/URate) AS NUMERIC(22,10)) BaseQty,
			Unit1 BaseUnit
			FROM DlySale dly
			LEFT JOIN xw_PtypeUnit pu ON dly.ptypeid = pu.PTypeId AND dly.unit = pu.Ordid 
			LEFT JOIN dbo.ptype p ON p.ptypeid = dly.PtypeId
			WHERE Vchcode = @Vchcode
            ";
            Db.AddParameter("@Vchcode", vchcode);
            results["Details"] = Db.ExecuteSQL(sql);
            return results;
        }

        #endregion
        #region 蜂讯

        /// <summary>
        /// 蜂讯 counterpart of GetAliOrderManageList, over BillIndex (the table GetSaleOrderFX and
        /// UploadAliPreOrderIdFX use). The inner select renames BillIndex's columns to the Dlyndx
        /// names that GetFXWhereSql filters on, under the alias ndx, so the page gets the same
        /// columns in both editions; Vchcode is BillNumberId, the id GetSaleOrderFX takes.
        /// </summary>
        public DataTable GetFXAliOrderManageList(AliOrderManageModel queryParams)
        {
            StringBuilder sbSql = new StringBuilder(@"
            ;WITH Data AS
            (
	            SELECT Vchcode,Number AS SaleNumber,
		            CASE WHEN isUpLoad = 1 THEN '已上传' ELSE '未上传' END IsUpLoad ,
		            alBillNumber AS AliBillCode,
		            CASE WHEN isFacePayState = 0 THEN '否' ELSE '是' END IsFacePay,
		            CASE WHEN isFacePayState = 2 THEN '已支付' ELSE '未支付' END IsFacePayStateMemo
		            FROM (SELECT BillNumberId AS Vchcode, BillCode AS Number, BillDate AS Date, UploadPreOrder AS isUpLoad,
		                    PreOrderId AS alBillNumber, PreOrderStatus AS isFacePayState
		                    FROM BillIndex WHERE BillType = 11) ndx
		            WHERE 1 = 1 {0} 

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

            // Adds the filter parameters to Db before ExecuteSQL runs, as in the 海慧 list.
            string whereSql = GetFXWhereSql(queryParams, ERPProduct.EShop);

            // Same OrderField check and fallback as GetAliOrderManageList; the result is written
            // back into queryParams.
            if (string.IsNullOrEmpty(queryParams.OrderField) || !OrderFieldPattern.IsMatch(queryParams.OrderField))
            {
                queryParams.OrderField = "SaleNumber";
            }

            Db.AddParameter("@PageSize", queryParams.PageSize);
            Db.AddParameter("@PageNo", queryParams.PageNo);

            return Db.ExecuteSQL(string.Format(sbSql.ToString(), whereSql, queryParams.OrderField));
        }

        /// <summary>
        /// 获取蜂讯订单分录明细: the columns of GetDetailDataHH, from SaleBill joined as in
        /// GetSaleOrderDetailFX, where Qty is already in the base unit (baseUnitId).
        /// </summary>
        public IHashObject GetDetailDataFX(string vchcode)
        {
            IHashObject results = new HashObject();
            // Qty and BaseQty are both the absolute SaleBill quantity, and BaseUnit is the full
            // name of the goods' base unit. The ptype join uses typeId here, not ptypeid.
            string sql = @"
            SELECT p.UserCode AS GoodsCode,p.FullName AS GoodsName ,
			CASE WHEN p.Alid <> '' THEN '已关联' ELSE '未关联' END RelateState,
			ABS(a.Qty) Qty,
			CAST(ABS(a.Qty) AS NUMERIC(22,10)) BaseQty,
			c.FullName BaseUnit
			FROM dbo.SaleBill a
			LEFT JOIN dbo.ptype p ON p.typeId = a.ptypeid
			LEFT JOIN dbo.PType_Units c ON c.UnitsId = p.baseUnitId
			WHERE a.BillNumberId = @BillNumberId
            ";
            Db.AddParameter("@BillNumberId", vchcode);
            results["Details"] = Db.ExecuteSQL(sql);
            return results;
        }

        /// <summary>
        /// Applies the same filter codes as GetWhereSql, with the same meaning for 2, 1 and 0. The
        /// column names refer to the renamed columns of the ndx subquery in
        /// GetFXAliOrderManageList.
        /// </summary>
        private string GetFXWhereSql(AliOrderManageModel queryParams, ERPProduct product)
        {
            StringBuilder sbWhere = new StringBuilder();
            if (!string.IsNullOrEmpty(queryParams.SaleNumber))
            {
                //制单号
                sbWhere.Append(" AND Number LIKE @SaleNumber");
                Db.AddParameter("@SaleNumber", string.Format("%{0}%", queryParams.SaleNumber));
            }
            if (!string.IsNullOrEmpty(queryParams.AliBillCode))
            {
                //支付宝预下单号
                sbWhere.Append(" AND alBillNumber LIKE @AliBillCode");
                Db.AddParameter("@AliBillCode", string.Format("%{0}%", queryParams.AliBillCode));
            }

            if (queryParams.StartDate != DateTime.MinValue)
            {
                sbWhere.Append(" AND Date >= @StartDate");
                Db.AddParameter("@StartDate", queryParams.StartDate);
            }
            if (queryParams.EndDate != DateTime.MinValue)
            {
                sbWhere.AppendLine(" AND Date <= @EndDate");
                Db.AddParameter("@EndDate", queryParams.EndDate);
            }

            if (queryParams.IsUpLoad != 2)
            {
                sbWhere.AppendLine(" AND isUpLoad = @IsUpLoad");
                Db.AddParameter("@IsUpLoad", queryParams.IsUpLoad);
            }
            if (queryParams.IsFacePay != 2 && queryParams.IsFacePay != 1)
            {
                sbWhere.AppendLine(" AND isFacePayState = @IsFacePay");
                Db.AddParameter("@IsFacePay", queryParams.IsFacePay);
            }
            if (queryParams.IsFacePayStateMemo != 0 && queryParams.IsFacePayStateMemo != 1)
            {
                sbWhere.AppendLine(" AND isFacePayState = @IsFacePayStateMemo");
                Db.AddParameter("@IsFacePayStateMemo", queryParams.IsFacePayStateMemo);
            }

            if (!string.IsNullOrEmpty(queryParams.GoodsCode) || !string.IsNullOrEmpty(queryParams.GoodsName))
            {
                string strGoodsWhere = string.Empty;
                if (!string.IsNullOrEmpty(queryParams.GoodsCode))
                {
                    strGoodsWhere = "  AND pusercode LIKE @GoodsCode ";
                    Db.AddParameter("@GoodsCode", string.Format("%{0}%", queryParams.GoodsCode));
                }
                if (!string.IsNullOrEmpty(queryParams.GoodsName))
                {
                    strGoodsWhere += "  AND pfullname LIKE @GoodsName ";
                    Db.AddParameter("@GoodsName", string.Format("%{0}%", queryParams.GoodsName));
                }

                sbWhere.AppendLine(string.Format(@" AND EXISTS(SELECT 1 FROM dbo.ptype g INNER JOIN DlySale d ON d.PtypeId = g.PtypeId
                        WHERE d.Vchcode = ndx.Vchcode AND d.PtypeId = g.PtypeId {0})", strGoodsWhere));
            }

            if (queryParams.RelateState != 0)
            {
                string strGoodsWhere = string.Empty;
                if (queryParams.RelateState == 1)
                {
                    strGoodsWhere = "  AND Alid <> '' ";
                }
                else
                {
                    strGoodsWhere = "  AND Alid = '' ";
                }
                Db.AddParameter("@GoodsCode", string.Format("%{0}%", queryParams.GoodsCode));

                sbWhere.AppendLine(string.Format(@" AND EXISTS(SELECT 1 FROM dbo.ptype g INNER JOIN DlySale d ON d.PtypeId = g.PtypeId
                        WHERE d.Vchcode = ndx.Vchcode AND d.PtypeId = g.PtypeId {0})", strGoodsWhere));
            }

            return sbWhere.ToString();
        }
        public DataTable GetSaleOrderHH(List<string> vchcodes)
        {
            List<string> lstParamStr = new List<string>();
            string strVchcodeWhere = string.Empty;

            if (vchcodes.Count > 0)
            {
                for (int i = 0; i < vchcodes.Count; i++)
                {
                    lstParamStr.Add("@Vchcode" + i);
                    Db.AddParameter("@Vchcode" + i, vchcodes[i]);
                }
                strVchcodeWhere = $" AND dndx.Vchcode IN ({string.Join(",", lstParamStr)}) ";
            }

            // TotalAmount is the order Total minus the DlyA amount for the single account id named
            // in the join, or minus 0 when there is no such row. For example, Total 100 with a
            // DlyA total of 5 gives 95.
            string strSql = $@"   
                SELECT  dndx.Vchcode AS ErpId,
                        dndx.Number AS PreOrderCode ,
                        dndx.FeeTotal AS PostFee ,
                        dndx.Total-ISNULL(da.total, 0) AS TotalAmount,
                        dndx.summary AS Remark

                FROM    dbo.Dlyndx AS dndx
                        LEFT JOIN dbo.DlyA AS da ON da.vchcode = dndx.Vchcode AND da.Vchtype = 11 AND da.atypeid = '000040000390000'

                WHERE   dndx.VchType = 11
                        AND dndx.draft = 2
                        AND dndx.lsRetail <> 10 AND dndx.isUpLoad=0 
                {strVchcodeWhere}";

            return Db.ExecuteSQL(strSql);
        }
        /// <summary>
        /// Returns 蜂讯 order headers from BillIndex, with one parameter per id in the IN clause.
        /// PostFee is always 0. There is no upload-state condition, and an empty list returns every
        /// type-11 bill.
        /// </summary>
        public DataTable GetSaleOrderFX(List<string> billNumberIds)
        {
            List<string> lstParamStr = new List<string>();
            string strVchcodeWhere = string.Empty;

            if (billNumberIds.Count > 0)
            {
                for (int i = 0; i < billNumberIds.Count; i++)
                {
                    lstParamStr.Add("@BillNumberId" + i);
                    Db.AddParameter("@BillNumberId" + i, billNumberIds[i]);
                }
                strVchcodeWhere = $" AND BillNumberId IN ({string.Join(",", lstParamStr)}) ";
            }

            string strSql = $@"
                SELECT  BillNumberId AS ErpId,
                        billcode AS PreOrderCode ,
                        0 AS PostFee ,
                        totalinmoney AS TotalAmount ,
                        Comment AS Remark
                FROM    BillIndex
                WHERE	BillType=11 {strVchcodeWhere}";

            return Db.ExecuteSQL(strSql);
        }
        /// <summary>
        /// Returns the lines of the given 海慧 orders. An empty list leaves out the WHERE, so every
        /// DlySale row is returned.
        /// </summary>
        public DataTable GetSaleOrderDetailHH(List<string> vchcodes)
        {
            string strWhere = string.Empty;
            List<string> lstParamStr = new List<string>();

            if (vchcodes.Count > 0)
            {
                for (int i = 0; i < vchcodes.Count; i++)
                {
                    lstParamStr.Add("@Vchcode" + i);
                    Db.AddParameter("@Vchcode" + i, vchcodes[i]);
                }
                strWhere = $"WHERE detail.Vchcode IN ({string.Join(",", lstParamStr)})";
            }

            // The TRADEVERSION value from sysdata decides SKUName: when it is 4, the name is
            // kwfullname_Unit1, and otherwise it is Unit1 alone. SKUErpID is ptypeid + "_0_" +
            // kwtypeid; for example ptypeid P1 with no matching kwtype row gives "P1_0_". Every
            // KWDetail row of a goods joins to each of its lines.
            string strSql = $@"   
                DECLARE @isFoodVersion INT;

                SELECT  @isFoodVersion = SubValue FROM dbo.sysdata WHERE SubName = 'TRADEVERSION';

                SELECT  detail.Vchcode,
                        goods.ptypeid AS GoodsErpID ,
                        goods.pfullname AS GoodsName ,
                        goods.ptypeid + '_0_' + ISNULL(k.kwtypeid,'') AS SKUErpID ,
                        ( CASE @isFoodVersion WHEN 4 THEN ( ISNULL(k.kwfullname, '') + '_' + ISNULL(unit.Unit1, '') ) ELSE ISNULL(unit.Unit1, '') END ) AS SKUName ,
                        unit.PTypeId AS UnitErpID ,
                        ISNULL(unit.Unit1, '') AS UnitName ,
                        detail.Qty AS BuyAmount ,
                        detail.DiscountPrice AS AuctionPrice ,
                        detail.tax_total AS Total ,
                        detail.comment AS Remark

                FROM    DlySale AS detail
                        LEFT JOIN dbo.xw_PtypeUnit AS unit ON detail.PtypeId = unit.PTypeId AND detail.unit = unit.Ordid
                        LEFT JOIN dbo.ptype AS goods ON goods.ptypeid = detail.PtypeId
                        LEFT JOIN dbo.KWDetail AS KW ON goods.ptypeid = KW.Ptypeid
                        LEFT JOIN kwtype AS k ON k.kwtypeid = KW.KWtypeid AND k.kwusercode<>'00000' 
                {strWhere}";

            return Db.ExecuteSQL(strSql);
        }
        /// <summary>
        /// Returns the lines of the given 蜂讯 orders as the same kind of row the 海慧 detail returns,
        /// with the quantity in the column BuAmount. The id filter is applied to the combined CTE,
        /// and an empty list returns all SaleBill lines.
        /// </summary>
        public DataTable GetSaleOrderDetailFX(List<string> billNumberIds)
        {
            string strWhere = string.Empty;
            List<string> lstParamStr = new List<string>();
            if (billNumberIds.Count > 0)
            {
                for (int i = 0; i < billNumberIds.Count; i++)
                {
                    lstParamStr.Add("@BillNumberId" + i);
                    Db.AddParameter("@BillNumberId" + i, billNumberIds[i]);
                }
                strWhere = $"WHERE BillNumberId IN ({string.Join(",", lstParamStr)})";
            }

            // Each SaleBill line falls into exactly one UNION ALL branch, chosen by
            // ptype.customitemfrom. A value of 1 takes the SKU from CustomReferenceValue.id, 0
            // takes it from the root xw_SelfData row's _Id, and NULL gives just Pid with an empty
            // SKUName. A line with no matching ptype also has a NULL customitemfrom, so it lands
            // in the third branch. In the first branch, Pid 7, customitemfrom 1, id 3 and
            // baseUnitId 2 give "7_1_3_2". Total is Qty*SalePrice.
            string strSql = $@"
                ;WITH Data AS
                (
                    SELECT  a.BillNumberId,	
		                    b.Pid AS GoodsErpID ,
                            b.FullName AS GoodsName,
                            CONVERT(VARCHAR,b.Pid)+'_'+CONVERT(VARCHAR,b.customitemfrom)+'_'+CONVERT(VARCHAR,crv.id)+'_'+CONVERT(VARCHAR,b.baseUnitId) AS SKUErpID,
                            crv.FullName AS SKUName,
                            c.UnitsId AS UnitErpId,
                            c.FullName AS UnitName,
                            a.Qty AS BuAmount,
                            a.SalePrice AS AuctionPrice,
                            (a.Qty*a.SalePrice) AS Total,
                            a.comment AS Remark

                    FROM    dbo.SaleBill AS a
                            LEFT JOIN dbo.ptype AS b ON b.typeId = a.ptypeid
                            LEFT JOIN dbo.PType_Units AS c ON c.UnitsId=b.baseUnitId
                            LEFT JOIN dbo.CustomReferenceValue AS crv ON crv.itemsid=b.customitemid

                    WHERE	b.customitemfrom IS NOT NULL AND b.customitemfrom = 1 

                    UNION ALL

                    SELECT  a.BillNumberId,	
		                    b.Pid AS GoodsErpID ,
                            b.FullName AS GoodsName,
                            CONVERT(VARCHAR,b.Pid)+'_'+CONVERT(VARCHAR,b.customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,b.baseUnitId) AS SKUErpID,
                            crv.FullName AS SKUName,
                            c.UnitsId AS UnitErpId,
                            c.FullName AS UnitName,
                            a.Qty AS BuAmount,
                            a.SalePrice AS AuctionPrice,
                            (a.Qty*a.SalePrice) AS Total,
                            a.comment AS Remark

                    FROM    dbo.SaleBill AS a
                            LEFT JOIN dbo.ptype AS b ON b.typeId = a.ptypeid
                            LEFT JOIN dbo.PType_Units AS c ON c.UnitsId=b.baseUnitId
                            LEFT JOIN dbo.xw_SelfData AS crv ON crv.DataTypeId=b.customitemid AND crv.ParTypeId = 'root'

                    WHERE	b.customitemfrom IS NOT NULL AND b.customitemfrom = 0 

                    UNION ALL

                    SELECT  a.BillNumberId,	
		                    b.Pid AS GoodsErpID ,
                            b.FullName AS GoodsName,
                            CONVERT(VARCHAR,b.Pid) AS SKUErpID,
                            '' AS SKUName,
                            c.UnitsId AS UnitErpId,
                            c.FullName AS UnitName,
                            a.Qty AS BuAmount,
                            a.SalePrice AS AuctionPrice,
                            (a.Qty*a.SalePrice) AS Total,
                            a.comment AS Remark

                    FROM    dbo.SaleBill AS a
                            LEFT JOIN dbo.ptype AS b ON b.typeId = a.ptypeid
                            LEFT JOIN dbo.PType_Units AS c ON c.UnitsId=b.baseUnitId

                    WHERE	b.customitemfrom IS NULL
                )
                SELECT BillNumberId,GoodsErpID,GoodsName,SKUErpID,SKUName,UnitErpId,UnitName,BuAmount,AuctionPrice,Total,Remark FROM Data 
                {strWhere}";

            return Db.ExecuteSQL(strSql);
        }
        /// <summary>
        /// Sets a 海慧 order's isFacePayState to 2, which the list shows as 已支付. The statement is
        /// matched by Vchcode.
        /// </summary>
        public void UploadAliOrderStatus(string vchcode)
        {
            string strSql = string.Empty;

                strSql = @"UPDATE Dlyndx SET isFacePayState = 2 WHERE Vchcode = @Vchcode ";
            Db.AddParameter("@Vchcode", vchcode);

            Db.ExecuteNonQuerySQL(strSql);
        }
        /// <summary>
        /// Marks one 海慧 order as uploaded and stores its Alipay pre-order id and pay state. The
        /// order is matched by Number, not by Vchcode.
        /// </summary>
        public void UploadAliPreOrderIdHH(string number, int isFacePayState,string orderId)
        {
            Db.AddParameter("@Number", number);
            Db.AddParameter("@isUpload", 1);
            Db.AddParameter("@isFacePayState", isFacePayState);
            Db.AddParameter("@albillnumber",orderId);
            StringBuilder strSql = new StringBuilder(@"Update Dlyndx SET albillnumber=@albillnumber,isUpload=@isUpload,isFacePayState=@isFacePayState WHERE Number=@Number;");
            Db.ExecuteSQL(strSql.ToString());
        }
        /// <summary>
        /// The 蜂讯 form of UploadAliPreOrderIdHH; it writes to BillIndex and matches the bill by
        /// billcode.
        /// </summary>
        public void UploadAliPreOrderIdFX(string billcode,int preOrderStatus, string orderId)
        {
            Db.AddParameter("@billcode", billcode);
            Db.AddParameter("@UploadPreOrder", 1);
            Db.AddParameter("@PreOrderStatus", preOrderStatus);
            Db.AddParameter("@PreOrderId", orderId);
            StringBuilder strSql = new StringBuilder(@"Update BillIndex SET PreOrderId=@PreOrderId,UploadPreOrder=@UploadPreOrder,PreOrderStatus=@PreOrderStatus WHERE billcode=@billcode;");
            Db.ExecuteSQL(strSql.ToString());
        }
        /// <summary>
        /// Batch form of UploadAliPreOrderIdHH. Each key is an order Number and each value is text
        /// of the form "preOrderId_payState". All the updates are joined into one SQL text and sent
        /// in a single ExecuteSQL call.
        /// </summary>
        public void UploadAliPreOrderHH(HashObject perOrder)
        {
            StringBuilder strSql = new StringBuilder();
            int count = 0;

            // count numbers the parameters, for example @Number0 and @Number1, so each update
            // reads its own values inside the shared batch.
            foreach (var item in perOrder)
            {
                string param1 = "@Number" + count;
                string param2 = "@isUpload" + count;
                string param3 = "@albillnumber" + count;
                string param4 = "@isFacePayState" + count;

                Db.AddParameter(param1, item.Key);
                Db.AddParameter(param2, 1);
                // Split('_') uses the first piece as the pre-order id and the second as the state;
                // for example "ABC123_1" gives ABC123 and 1. A value that has no underscore throws
                // IndexOutOfRangeException on [1] before any SQL runs.
                Db.AddParameter(param3, item.Value.ToString().Split('_')[0]);
                Db.AddParameter(param4, item.Value.ToString().Split('_')[1]);

                // Only parameter names are formatted into the statement text; the actual values
                // travel as the parameters added above.
                strSql.AppendFormat("Update Dlyndx SET albillnumber={0},isUpload={1},isFacePayState={2} WHERE Number={3};", param3, param2, param4, param1);
                count++;
            }

            Db.ExecuteSQL(strSql.ToString());
        }
        /// <summary>
        /// The 蜂讯 batch update over BillIndex, keyed by billcode. It uses the same
        /// "preOrderId_payState" value format and parameter numbering as UploadAliPreOrderHH.
        /// </summary>
        public void UploadAliPreOrderFX(HashObject perOrder)
        {
            StringBuilder strSql = new StringBuilder();
            int count = 0;

            foreach (var item in perOrder)
            {
                string param1 = "@billcode" + count;
                string param2 = "@UploadPreOrder" + count;
                string param3 = "@PreOrderId" + count;
                string param4 = "@PreOrderStatus" + count;

                Db.AddParameter(param1, item.Key);
                Db.AddParameter(param2, 1);
                // A value without an underscore fails on [1] here as well, and nothing is executed
                // for the batch.
                Db.AddParameter(param3, item.Value.ToString().Split('_')[0]);
                Db.AddParameter(param4, item.Value.ToString().Split('_')[1]);

                strSql.AppendFormat("Update BillIndex SET PreOrderId={0},UploadPreOrder={1},PreOrderStatus={2} WHERE billcode={3};", param3, param2, param4, param1);
                count++;
            }

            Db.ExecuteSQL(strSql.ToString());
        }
        #endregion
    }
}
