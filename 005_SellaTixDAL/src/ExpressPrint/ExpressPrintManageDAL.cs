/*
 * Reads and writes express-printing data across several ERP database schemas, choosing SQL by
 * method family (HH, FX, FZNET, FZS, CM, QF) or by DefaultSetting.Product. Each list query pages
 * bill index rows left-joined to Plu_OrderExpressInfo. A matching Config method then inserts the
 * missing express row for every bill whose hasBuyer is '0' and copies that row back into the
 * result table. Detail queries return the goods lines of one bill. The common methods edit
 * receiver and carrier data, keep Plu_OrderExpressPackage in step with the waybill code, record
 * changes in Plu_OrderExpressLog and assemble PrintData for printing. The where-clause builders
 * bind parameters on the inherited Db before their caller executes.
 */
using Carpa.Web.Script;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.Model.PageParam;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SellaTix.DAL.ExpressPrint
{
    /// <summary>
    /// 快递单数据DAL层
    /// </summary>
    public class ExpressPrintManageDAL : DALParent
    {
        /// <summary>
        /// Cached value of the sysdata TRADEVERSION setting. Because the field is static, every
        /// instance shares it. The value -99999 marks it as not yet read, and GetHHVersion replaces
        /// it on the first lookup that finds a row.
        /// </summary>
        static int lorveViaVersion = -99999;

        /// <summary>
        /// 销售订单单据类型
        /// </summary>
        private const int SaleOrderVchType = 8;

        /// <summary>
        /// 校验排序字段，只允许字段名、空格、逗号和点
        /// </summary>
        private static string CheckOrderField(string orderField)
        {
            // Passes the caller's sort text through only when it consists entirely of word
            // characters, whitespace, commas and dots, because it is spliced into ORDER BY rather
            // than bound. 'Number DESC, ECreateTime' passes, while 'Number)' returns
            // 'ECreateTime'. Null also returns 'ECreateTime': it becomes an empty string, and the
            // pattern needs at least one character.
            return Regex.IsMatch(orderField ?? string.Empty, @"^[\w\s,\.]+$") ? orderField : "ECreateTime";
        }

        /// <summary>
        /// 将逗号分隔的单号转换为数字单号列表
        /// </summary>
        private static string ToBillNoList(string billNos)
        {
            // Turns a caller's comma-separated list of bill numbers into plain digits, because the
            // result is spliced into an IN (...) list in the SQL text.
            if (string.IsNullOrWhiteSpace(billNos))
            {
                // Blank or null input gives an empty string.
                return string.Empty;
            }
            // Each non-blank piece is trimmed of spaces and single quotes and re-printed through
            // long.Parse, so " '12', 34 ,," becomes "12,34". A piece that is not a whole number in
            // long range makes long.Parse throw FormatException or OverflowException, and the
            // method returns nothing.
            return string.Join(",", billNos.Split(',')
                .Where(no => !string.IsNullOrWhiteSpace(no))
                .Select(no => long.Parse(no.Trim().Trim('\'')).ToString()));
        }

        #region 慧航关阅

        /// <summary>
        /// 获取慧航关阅打印列表数据
        /// </summary>
        /// <param name="queryModel">查询参数</param>
        /// <returns>打印列表查询结果</returns>
        public DataTable QueryHHListData(ExpressPrintManageQueryModel queryModel)
        {

            // Placeholders: {0} sort expression, {1} filters from CreateHHWhereSql, {2} bill
            // table, {3} type and draft filter, {4} key compared with
            // Plu_OrderExpressInfo.Vchcode, cast to varchar(256) so numbers compare as text.
            // VchType 8 is labelled 销售订单 (sales order) and every other type 销售出库单 (sales delivery
            // bill). PageData attaches the filtered total as RowCount to each row and keeps ROWID
            // in ((PageNO-1)*PageSize, PageNO*PageSize], so page 3 of size 20 returns rows 41 to
            // 60. hasBuyer is '0' when no express row joined.
            string sql = @";With Data AS(
                                    SELECT 0 as Mult,draft AS Draft,orderprint.BillNO,orderprint.IsLogisticsPrint,LogisticsPrintDate,{4} Vchcode,CASE WHEN bill.VchType = 8 THEN '销售订单' ELSE '销售出库单' END AS BillType,bill.Number,bill.VchType,btype.busercode AS BtypeCode,btype.bfullname AS BtypeName,
                                    orderprint.LinkMan AS Receiver,orderprint.LinkMobile AS MTel,
                                    orderprint.AreaName + orderprint.Address AS Address,orderprint.LinkTel AS Tel,
                                    Savedate AS ECreateTime,stock.kfullname AS WhsName,bill.KTypeID,bill.Summary ,
                    ISNULL(orderprint.vchcode,'0') hasBuyer, orderprint.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,orderprint.LogistBTypeCode,TemplateID,TypeID,Comment,
                                    orderprint.IsMultPackage,(select count(*) from plu_OrderExpresspackage where billno = orderprint.billno) AS PackageCount FROM {2} bill 
                                    INNER JOIN dbo.btype btype ON btype.btypeid = bill.btypeid 
	                                    INNER JOIN dbo.Stock stock ON stock.ktypeid = bill.ktypeid
	                                    LEFT JOIN Plu_OrderExpressInfo orderprint ON {4} = orderprint.Vchcode AND bill.Number = orderprint.Number 
                                    WHERE  bill.Savedate between @StartTime and @EndTime {1} {3}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {0}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    select * from PageData 
                ";

            // The switch below fills table, whereSql and vchcode; all three go into the query text
            // as placeholders.
            string table = string.Empty;
            string whereSql = string.Empty;
            // A null OrderField falls back to the creation time column before it is validated.
            string orderField = queryModel.OrderField ?? "ECreateTime";
            // Validated because it becomes placeholder {0} inside ROW_NUMBER() OVER(ORDER BY ...),
            // where no parameter can be used.
            orderField = CheckOrderField(orderField);
            string vchcode = string.Empty;

            // Chooses the table, filter and key for each order type. Sales, SalesOrder and any
            // unknown value read sales orders (VchType 8) from DlyNdxOrder keyed by Vchcode.
            // UnAudit and Audit read VchType 11 from dlyndx keyed by uniqueID: draft 1 means
            // unaudited and draft 2 means audited.
            switch (queryModel.OrderType)
            {
                case (int)E_OrderType.Sales:
                    table = " DlyNdxOrder ";
                    whereSql = " AND bill.VchType = 8 ";
                    vchcode = " CAST(bill.Vchcode as varchar(256)) ";
                    break;
                case (int)E_OrderType.UnAudit:
                    table = " dlyndx ";
                    whereSql = " AND bill.VchType = 11 AND draft = 1 ";
                    // In dlyndx, express rows are matched through uniqueID rather than Vchcode.
                    // BatchUpdateBuyInfo, QueryPrintList and QueryPrintDetail use the same varchar
                    // cast to find these rows again.
                    vchcode = " CAST(bill.uniqueID as varchar(256)) ";
                    break;
                case (int)E_OrderType.Audit:
                    table = " dlyndx ";
                    // For audited bills the filter always keeps only RedWord 'F'. IsRed All adds
                    // nothing further, RedWord also requires RedOld 'T', and any other IsRed value
                    // requires RedOld 'F'.
                    if (queryModel.IsRed == (int)E_Check_RedType.All)
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedWord = 'F' ";
                    }
                    else if (queryModel.IsRed == (int)E_Check_RedType.RedWord)
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedOld = 'T' AND RedWord = 'F' ";
                    }
                    else
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedOld = 'F' AND RedWord = 'F' ";
                    }
                    vchcode = " CAST(bill.uniqueID as varchar(256)) ";
                    break;
                case (int)E_OrderType.SalesOrder:
                    table = " DlyNdxOrder ";
                    whereSql = " AND bill.VchType = 8 ";
                    vchcode = " CAST(bill.Vchcode as varchar(256)) ";
                    break;
                default:
                    table = " DlyNdxOrder ";
                    whereSql = " AND bill.VchType = 8 ";
                    vchcode = " CAST(bill.Vchcode as varchar(256)) ";
                    break;
            }

            // Must run before ExecuteSQL. Besides returning the clause text, it binds each active
            // filter's parameter on Db, and those parameters go out with the query below.
            var whereSqlParams = CreateHHWhereSql(queryModel);

            // The date range is bound here and referenced by name in the Data CTE; PageNO and
            // PageSize are referenced in PageData.
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // A single round trip returns just the requested page; every returned row also carries
            // RowCount, the size of the whole filtered set, so the caller can page without a
            // second count query.
            var allResult = Db.ExecuteSQL(string.Format(sql, orderField, whereSqlParams, table, whereSql, vchcode));//返回慧航所有结果行

            // DataTable.Select picks the rows that found no Plu_OrderExpressInfo row, whose
            // hasBuyer came out of ISNULL as '0'. An express row whose stored Vchcode is literally
            // the text '0' is picked as well.
            var dr = allResult.Select("hasBuyer = '0'");
            // Creates the missing express rows and writes their values into allResult in place, so
            // the caller gets receiver and carrier columns filled even for bills that are listed
            // for the first time.
            ConfigHHOrderPrintData(dr, queryModel.OrderType, ref allResult);
            return allResult;
        }

        /// <summary>
        /// 获取慧航打印买家信息
        /// </summary>
        /// <param name="dt">当前结果集</param>
        /// <param name="orderType">当前打印单据类型</param>
        /// <param name="allList">所有输出结果</param>
        private void ConfigHHOrderPrintData(DataRow[] dt, int orderType, ref DataTable allList)
        {
            // Read-back query run after each insert. Its aliases (Receiver, MTel, Address, Tel)
            // match the list query's column names because the copy loop assigns by column name; a
            // column name missing from the list table would make the DataRow indexer throw
            // ArgumentException.
            string getBuyerOrderSql = " SELECT BillNO, IsLogisticsPrint, LogisticsPrintDate, LinkMan AS Receiver, LinkMobile AS MTel, AreaName + Address AS Address, LinkTel AS Tel, LogistBTypeName, LogistBillCode, LogistBTypeID, LogistBTypeCode, TemplateID, TypeID, IsMultPackage FROM Plu_OrderExpressInfo where Vchcode = @Vchcode ";
            // For sales orders, copies the first DlyNdxOrder VchType 8 row with this Vchcode into
            // Plu_OrderExpressInfo. Receiver data comes from the customer's Plu_BTypeAreaInfo row,
            // with ISNULL defaults of 0 or ''. INSERT ... SELECT maps columns by position, so
            // TelAndAddress lands in Address and LinkMobile1 in LinkMobile, and the select list
            // must keep the order of the 13 target columns. The appended read-back makes the batch
            // return the new row.
            string insertBuyerOrderSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.Vchcode,bill.VchType,bill.Number,isnull(areainfo.AreaID,0) AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM DlyNdxOrder bill 
		                                        INNER JOIN dbo.btype btype ON btype.btypeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.VchType = 8 AND bill.Vchcode = @Vchcode " + getBuyerOrderSql;

            // For delivery bills, the same insert runs from dlyndx VchType 11. It stores uniqueID
            // as the express Vchcode, so the new row matches the key that the list query casts for
            // this table.
            string insertBuyerSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.uniqueID AS Vchcode,bill.VchType,bill.Number,isnull(areainfo.AreaID,0) AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM dlyndx bill 
		                                        INNER JOIN dbo.btype btype ON btype.btypeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.VchType = 11 AND bill.uniqueID = @Vchcode " + getBuyerOrderSql;
            // Runs one insert-and-read-back batch per bill that had no express row; an empty array
            // writes nothing.
            foreach (var row in dt)
            {
                // @Vchcode is the only value that the insert and the read-back filter on.
                Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                Db.AddParameter("@Number", row["Number"].ToString());
                // Only E_OrderType.Sales takes the DlyNdxOrder insert; every other order type,
                // SalesOrder included, takes the dlyndx one.
                string sqlOrBill = orderType == (int)E_OrderType.Sales ? insertBuyerOrderSql : insertBuyerSql;
                // The returned row comes from the batch's final SELECT, which is the read-back of
                // the row just inserted.
                var firstRow = Db.ExecuteFirstRowSQL(sqlOrBill);
                // Every list row whose Vchcode text equals this bill's receives the new values, so
                // duplicate list rows for one bill are all filled.
                foreach (DataRow insertRow in allList.Rows)
                {
                    if (insertRow["Vchcode"].ToString() == row["Vchcode"].ToString())
                    {
                        // Copies each read-back column onto the list row. Because the aliases
                        // match the list query, this overwrites the NULLs that the left join
                        // produced.
                        foreach (var c in firstRow.Table.Columns)
                        {
                            var colName = ((DataColumn)c).ColumnName;
                            insertRow[colName] = firstRow[colName];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取慧航货品单位
        /// </summary>
        /// <param name="ptypeID">货品编号</param>
        /// <returns>单位列表</returns>
        public DataTable QueryHHUnit(string ptypeID)
        {
            // Lists the unit rows of one goods item, highest Ordid first. Each row gives the unit
            // name, its conversion rate and whether it is the base unit.
            var sql = "select Unit1 AS Unit,URate,IsBase from xw_PtypeUnit where PTypeId = @PTypeId order by Ordid desc ";
            // The goods id is bound rather than spliced, so any text is passed through unchanged.
            Db.AddParameter("@PTypeId", ptypeID);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取慧航打印查询条件语句
        /// </summary>
        /// <param name="queryParams">打印查询参数</param>
        /// <returns>返回打印查询条件语句</returns>
        private StringBuilder CreateHHWhereSql(ExpressPrintManageQueryModel queryParams)
        {
            // Starts with a space so that, with no filter set, placeholder {1} still inserts
            // harmless whitespace. Every filter appends an AND clause and binds its value in the
            // same step, keeping the text and Db's parameters in agreement. The HH, FZNET, FZS and
            // CM list queries all share this builder; they alias the bill table as bill and the
            // express table as orderprint.
            StringBuilder whereSql = new StringBuilder(" ");
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                // '%' + @BillCode + '%' concatenates inside SQL, which gives a contains-match
                // while the value itself stays a bound parameter.
                whereSql.Append(" AND bill.Number LIKE  '%' + @BillCode + '%'  ");
                Db.AddParameter("@BillCode", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WhsID))
            {
                // Exact match on the warehouse id column of the bill table.
                whereSql.Append(" AND bill.ktypeid = @WhsID ");
                Db.AddParameter("@WhsID", queryParams.WhsID);
            }
            // Exact match on the customer id of the bill.
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                whereSql.Append(" AND bill.btypeid = @BTypeID ");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            // Skipped only for AllStatus; any other IsPrint value is compared with
            // IsLogisticsPrint as is. Bills without an express row have NULL there and drop out.
            if (queryParams.IsPrint != (int)E_ExpressPrintStatus.AllStatus)
            {
                whereSql.Append(" AND IsLogisticsPrint = @IsPrint ");
                Db.AddParameter("@IsPrint", queryParams.IsPrint);
            }
            // Filters on the express row. Bills without one have NULL here, so once this filter or
            // any of the orderprint filters below is set, those bills are no longer listed.
            if (!string.IsNullOrEmpty(queryParams.LogistBTypeID))
            {
                whereSql.Append(" AND orderprint.LogistBTypeID = @LogistBTypeID ");
                Db.AddParameter("@LogistBTypeID", queryParams.LogistBTypeID);
            }
            // Matches inside the combined area name and street address, which is the same text the
            // list shows in its Address column.
            if (!string.IsNullOrEmpty(queryParams.QueryAddress))
            {
                whereSql.Append(" AND (orderprint.AreaName + orderprint.Address) LIKE  '%' + @QueryAddress + '%'  ");
                Db.AddParameter("@QueryAddress", queryParams.QueryAddress);
            }
            // Mobile and landline filters are separate: MTel searches LinkMobile and Tel searches
            // LinkTel.
            if (!string.IsNullOrEmpty(queryParams.MTel))
            {
                whereSql.Append(" AND orderprint.LinkMobile LIKE  '%' + @MTel + '%'  ");
                Db.AddParameter("@MTel", queryParams.MTel);
            }
            if (!string.IsNullOrEmpty(queryParams.Tel))
            {
                whereSql.Append(" AND orderprint.LinkTel LIKE  '%' + @Tel + '%'  ");
                Db.AddParameter("@Tel", queryParams.Tel);
            }
            if (!string.IsNullOrEmpty(queryParams.Receiver))
            {
                whereSql.Append(" AND orderprint.LinkMan LIKE  '%' + @Receiver + '%'  ");
                Db.AddParameter("@Receiver", queryParams.Receiver);
            }
            if (!string.IsNullOrEmpty(queryParams.LogistBillCode))
            {
                // Keeps bills that have at least one package whose code contains the given text.
                // The subquery is correlated on the express row's BillNO.
                whereSql.Append(" AND Exists(select 1 from plu_OrderExpresspackage where packagecode LIKE  '%' + @LogistBillCode + '%' and billno = orderprint.billno )    ");
                Db.AddParameter("@LogistBillCode", queryParams.LogistBillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.Summary))
            {
                // Summary and Comment search the bill's own columns of the same names in this
                // schema.
                whereSql.Append(" AND bill.Summary LIKE  '%' + @Summary + '%'  ");
                Db.AddParameter("@Summary", queryParams.Summary);
            }
            if (!string.IsNullOrEmpty(queryParams.Comment))
            {
                whereSql.Append(" AND bill.Comment LIKE  '%' + @Comment + '%'  ");
                Db.AddParameter("@Comment", queryParams.Comment);
            }
            // PackageCount arrives as text and is compared with the number of package rows, so "2"
            // keeps bills with exactly two packages. A bill with no package rows counts 0.
            if (!string.IsNullOrEmpty(queryParams.PackageCount))
            {
                whereSql.Append(" AND (select Count(*) from plu_OrderExpresspackage where billno = orderprint.billno ) = @PackageCount  ");
                Db.AddParameter("@PackageCount", queryParams.PackageCount);
            }
            return whereSql;
        }

        /// <summary>
        /// 获取慧航货品明细
        /// </summary>
        /// <param name="vchcode">选中的单据编号</param>
        /// <param name="vchType">选中的单据类型</param>
        /// <param name="draft">草稿状态</param>
        /// <param name="kTypeID">仓库编号</param>
        /// <returns>返回慧航货品明细表</returns>
        public DataTable QueryHHDetail(string vchcode, int vchType, int draft, string kTypeID)
        {
            var context = string.Empty;
            // Placeholders: {0} detail table, {1} extra filter and {2} extra columns (both empty
            // here), {3} column compared with @Vchcode, {4} optional join to dlyndx. Qty is AssQty
            // in the unit whose Ordid equals A.unit. BaseQty is the absolute quantity in the
            // IsBase = 1 unit, and the barcode is that unit's first (PB.Ordid = 0). Sku_ErpID
            // joins ptypeid, '_0_' and kwtypeid, so goods P1 in location 3 gives 'P1_0_3'.
            // AssUnitQty is a fixed run of spaces.
            var sql = @" select AssQty AS Qty,SaleU.Unit1 AS Unit,b.ptypeid AS GoodsErpID,b.PFullName AS GoodsName,b.PUserCode AS GoodsCode,b.PName AS SName,a.Price,
                                abs(a.Qty) BaseQty,U.Unit1 AS BaseUnit,pb.Barcode AS BarCode,'                    ' AS AssUnitQty
                                ,CONVERT(VARCHAR,B.PTypeID) + '_0_' + +CONVERT(VARCHAR,A.kwtypeid) AS Sku_ErpID,A.Comment,A.PStutas AS IsGift 
                            {2}
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.PtypeID 
                            {4} 
                            LEFT JOIN dbo.kwtype KW ON A.kwtypeid = KW.kwtypeid
                            LEFT JOIN xw_PtypeUnit U ON B.PTypeID= U.PtypeID and U.IsBase = 1  
                            LEFT JOIN xw_PtypeUnit SaleU ON B.PTypeID= SaleU.PtypeID and A.unit = SaleU.Ordid
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0 where {3} = @Vchcode {1} ";
            // Default table name; every branch below replaces it before the query is built.
            var dlyData = " DLYBUy ";
            var sqlBuyInfo = string.Empty;
            var sqlInfo = string.Empty;
            var join = string.Empty;
            // The draft test comes first, so an unaudited bill reads bakDly whatever its vchType.
            // It is joined to dlyndx so the caller's value, which the list query took from
            // uniqueID, can be compared with main.uniqueID.
            if (draft == (int)E_Check_Draft.UnAudit)
            {
                dlyData = " bakDly ";
                sqlInfo = " main.uniqueID ";
                join = " INNER JOIN dlyndx main ON main.Vchcode = A.Vchcode ";
            }
            else if (vchType == SaleOrderVchType)
            {
                // Sales orders keep their lines in BakDlyOrder, keyed directly by vchcode, which
                // matches the Vchcode the list query returns for DlyNdxOrder.
                dlyData = " BakDlyOrder ";
                sqlInfo = " vchcode ";
            }
            else if (vchType == (int)E_ExpressSource.Sales)
            {
                // Audited bills from the Sales source read dlysale through the same dlyndx join on
                // uniqueID, so only lines with a matching header come back.
                dlyData = " dlysale ";
                sqlInfo = " main.uniqueID ";
                join = " INNER JOIN dlyndx main ON main.Vchcode = A.Vchcode ";
            }
            else
            {
                // Any other type reads dlysale filtered on an unqualified uniqueID column.
                dlyData = " dlysale ";
                sqlInfo = " uniqueID ";
            }
            // Bound as text; the list query returned this value as varchar.
            Db.AddParameter("@Vchcode", vchcode);
            // context and sqlBuyInfo are still empty at this point, so placeholders {1} and {2}
            // add nothing to the query.
            return Db.ExecuteSQL(string.Format(sql, dlyData, context, sqlBuyInfo, sqlInfo, join));
        }

        /// <summary>
        /// 获取慧航版本
        /// </summary>
        /// <returns></returns>
        private int GetHHVersion()
        {
            // Queries the database only while the cached value is still the sentinel; after that,
            // every call returns the static copy.
            if (lorveViaVersion == -99999)
            {
                var sql = @" SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ";
                var item = Db.SelectFirstRow(sql);
                // When no TRADEVERSION row exists, the sentinel stays, so this call returns -99999
                // and the next call queries again.
                if (item != null)
                {
                    // Convert.ToInt32 throws if SubValue is not numeric text, which leaves the
                    // cache unset.
                    lorveViaVersion = Convert.ToInt32(item["SubValue"]);
                }
            }
            return lorveViaVersion;
        }
        #endregion


        #region 方兴订单打印

        /// <summary>
        /// 获取方兴打印数据
        /// </summary>
        /// <param name="queryModel">查询条件</param>
        /// <returns>方兴结果集</returns>
        public DataTable QueryFXListData(ExpressPrintManageQueryModel queryModel, Func<string, bool, bool, string[]> analyzeAddress)
        {
            string table = string.Empty;
            string whereSql = string.Empty;
            string vchcode = string.Empty;

            // Null falls back to the creation time alias, and the result is then validated because
            // it is spliced into ORDER BY.
            string orderField = queryModel.OrderField ?? "ECreateTime";
            orderField = CheckOrderField(orderField);
            string billTypeSql = string.Empty;
            // Sales, SalesOrder and unknown values read OrderIndex and report Draft 0. UnAudit and
            // Audit read BillIndex limited to billtype 11 and report bill.draft. In this schema
            // draft is 1 for unaudited and 0 for audited bills, unlike the dlyndx schema.
            switch (queryModel.OrderType)
            {
                case (int)E_OrderType.Sales:
                    table = " OrderIndex ";
                    vchcode = " 0 ";
                    break;
                case (int)E_OrderType.UnAudit:
                    table = " BillIndex ";
                    whereSql = " AND draft = 1 ";
                    vchcode = " bill.draft ";
                    // Fills {2}, which sits directly after the Plu_BTypeAreaInfo join. The text
                    // therefore extends that join's ON condition, and because the join is inner it
                    // still removes rows of other bill types.
                    billTypeSql = " AND bill.billtype = 11 ";
                    break;
                case (int)E_OrderType.Audit:
                    table = " BillIndex ";
                    // The red filter works on the numeric RedWord: All keeps 0 and 1, RedWord
                    // keeps 1, and any other value keeps 0.
                    if (queryModel.IsRed == (int)E_Check_RedType.All)
                    {
                        whereSql = " AND draft = 0 AND RedWord IN (0,1) ";
                    }
                    else if (queryModel.IsRed == (int)E_Check_RedType.RedWord)
                    {
                        whereSql = " AND draft = 0 AND RedWord = 1 ";
                    }
                    else
                    {
                        whereSql = " AND draft = 0 AND RedWord = 0 ";
                    }
                    vchcode = " bill.draft ";
                    billTypeSql = " AND bill.billtype = 11 ";
                    break;
                case (int)E_OrderType.SalesOrder:
                    table = " OrderIndex ";
                    vchcode = " 0 ";
                    break;
                default:
                    table = " OrderIndex ";
                    vchcode = " 0 ";
                    break;
            }

            // Called before the query text is built and before execution, because it binds the
            // filter parameters on Db.
            var whereSqlParams = CreateFXWhereSql(queryModel);
            // Argument order differs from the HH query: {0} draft expression, {1} table, {2}
            // billtype condition, {3} shared filters, {4} draft and red filter, {5} sort. The
            // inner join to Plu_BTypeAreaInfo drops bills whose dealing unit has no area row.
            // Express rows are matched on billNumberId alone. Billtype 300 is labelled as a sales
            // order with Draft 0. Paging works as in QueryHHListData.
            var sql = string.Format(@";With Data AS(
                                    SELECT 0 as Mult,CASE WHEN bill.billtype = 300 THEN 0 ELSE {0} END AS Draft,orderprint.BillNO,orderprint.IsLogisticsPrint,LogisticsPrintDate,bill.billNumberId AS Vchcode,
	                                CASE WHEN bill.billtype = 300 THEN '销售订单' ELSE '销售出库单' END AS BillType,
	                                bill.Billcode AS Number,bill.billtype AS VchType,btype.UserCode AS BtypeCode,btype.FullName AS BtypeName,
                                    orderprint.LinkMan AS Receiver,orderprint.LinkMobile AS MTel,
                                    orderprint.AreaName + orderprint.Address AS Address,orderprint.LinkTel AS Tel,
                                    BillDate AS ECreateTime,stock.FullName AS WhsName,bill.KTypeID,bill.Comment AS Summary,
         ISNULL(orderprint.vchcode,'0') hasBuyer,                           orderprint.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,orderprint.LogistBTypeCode,TemplateID,orderprint.TypeID,bill.Explain AS Comment,
                                    orderprint.IsMultPackage ,(select count(*) from plu_OrderExpresspackage where billno = orderprint.billno) AS PackageCount 
                                    FROM {1} bill 
                                    INNER JOIN dbo.btype btype ON btype.typeid = bill.DealBTypeID  
		                            INNER JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.DealBTypeID 
		                                {2}
                                    INNER JOIN dbo.Stock stock ON stock.typeid = bill.ktypeid
                                        LEFT JOIN Plu_OrderExpressInfo orderprint ON bill.billNumberId = orderprint.Vchcode
                                    WHERE  bill.BillDate between @StartTime and @EndTime {3} {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {5}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    select * from PageData 
                ", vchcode, table, billTypeSql, whereSqlParams, whereSql, orderField);

            // The parameter names are the same as in the HH query, so the paging arithmetic in
            // PageData is unchanged.
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // The result holds just the requested page plus RowCount, as in the HH list.
            var allResult = Db.ExecuteSQL(sql);//返回方兴所有结果行
            // Selects bills without an express row, in the same way as the HH list.
            var dr = allResult.Select("hasBuyer = '0'");
            // The analyzeAddress callback is passed through so that free-text addresses typed on
            // delivery bills can be split into parts before they are inserted.
            ConfigFXOrderPrintData(dr, queryModel.OrderType, analyzeAddress, ref allResult);
            return allResult;
        }

        /// <summary>
        /// 获取方兴打印买家信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="orderType"></param>
        private void ConfigFXOrderPrintData(DataRow[] dt, int orderType, Func<string, bool, bool, string[]> analyzeAddress, ref DataTable allList)
        {
            // Read-back that uses the list query's aliases, as in the HH method, so the copy loop
            // can assign by column name.
            string getBuyerOrderSql = " SELECT BillNO, IsLogisticsPrint, LogisticsPrintDate, LinkMan AS Receiver, LinkMobile AS MTel, AreaName + Address AS Address, LinkTel AS Tel, LogistBTypeName, LogistBillCode, LogistBTypeID, LogistBTypeCode, TemplateID, TypeID, IsMultPackage FROM Plu_OrderExpressInfo where Vchcode = @Vchcode ";
            // Receiver fields typed on the BillIndex bill itself; LinkAddr is the text handed to
            // analyzeAddress.
            string getBuyerSql = "SELECT LinkMan, LinkTel, LinkAddr FROM BillIndex Where billnumberid = @Vchcode ";
            // Column list only. Each statement below appends its own SELECT, and INSERT ... SELECT
            // fills the 13 columns by position.
            string insertBuyerOrderSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )";
            string insertBuyerSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )";
            // Sales orders come from OrderIndex, with receiver data from the dealing unit's area
            // row. There is no ISNULL wrapping here, so a missing area row stores NULLs rather
            // than blanks.
            string insertOrderSql = insertBuyerOrderSql + @"
	                                        SELECT TOP 1 bill.billNumberId AS Vchcode,bill.billtype AS VchType,bill.BillCode AS Number,areainfo.AreaID,areainfo.Province,areainfo.City,areainfo.District,areainfo.AreaName,areainfo.TelAndAddress,
		                                        areainfo.PostCode,areainfo.LinkMan1,areainfo.LinkTel1,areainfo.LinkMobile1 FROM OrderIndex bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.DealBTypeID 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.DealBTypeID 
		                                        WHERE bill.billNumberId = @Vchcode " + getBuyerOrderSql;
            // Delivery bills come from BillIndex, limited to billtype 11, with the same area-based
            // receiver data.
            string insertBillSql = insertBuyerSql + @"
	                                        SELECT TOP 1 bill.billNumberId AS Vchcode,bill.billtype AS VchType,bill.BillCode AS Number,areainfo.AreaID,areainfo.Province,areainfo.City,areainfo.District,areainfo.AreaName,areainfo.TelAndAddress,
		                                        areainfo.PostCode,areainfo.LinkMan1,areainfo.LinkTel1,areainfo.LinkMobile1 FROM BillIndex bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.DealBTypeID 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.DealBTypeID 
		                                        WHERE bill.billtype = 11 AND bill.billNumberId = @Vchcode " + getBuyerOrderSql;
            // Inserts the parsed address instead of area data. @LinkTel fills both LinkTel and
            // LinkMobile. The keys are selected from billindex, so a row is inserted only when
            // that bill exists.
            string insertVisbilitySql = insertBuyerSql + @"
	                                        SELECT billnumberid Vchcode, billtype VchType, billcode Number, @AreaID, @Province, @City, @District, @AreaName, @Address, @PostCode, @LinkMan, @LinkTel, @LinkTel FROM billindex
		                                        WHERE billnumberid = @Vchcode " + getBuyerOrderSql;
            // Each bill without an express row runs its lookups and one insert-and-read-back
            // batch.
            foreach (var row in dt)
            {
                Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                Db.AddParameter("@Number", row["Number"].ToString());
                // Runs for every bill, but the code below reads its result only for non-sales
                // order types.
                var buyerFirstRow = Db.ExecuteFirstRowSQL(getBuyerSql);
                // usetransport is re-read on every pass; the parsed-address path is taken only
                // when its value's text is "1".
                var useTransport = Db.ExecuteScalerSQL("SELECT SubValue FROM sysdata WHERE SubName = 'usetransport'");
                // @Vchcode and @Number are added again after the two lookups, so the insert that
                // follows has them.
                Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                Db.AddParameter("@Number", row["Number"].ToString());
                DataRow firstRow = null;
                // orderType is tested first, so for sales orders buyerFirstRow is never read;
                // OrderIndex bills may have no BillIndex row, and the row may then be null. The
                // parse runs only for non-sales bills with a non-blank LinkAddr and usetransport
                // set.
                if (orderType != (int)E_OrderType.Sales && !string.IsNullOrWhiteSpace(buyerFirstRow["LinkAddr"].ToString()) && useTransport.ToString() == "1")
                {
                    // The two flags tell analyzeAddress whether the bill's LinkMan and LinkTel are
                    // blank, so it knows to extract a contact and phone from the text as well.
                    var anaylyzeDict = analyzeAddress(buyerFirstRow["LinkAddr"].ToString(), string.IsNullOrWhiteSpace(buyerFirstRow["LinkMan"].ToString()), string.IsNullOrWhiteSpace(buyerFirstRow["LinkTel"].ToString()));
                    // A null result means the text could not be used, and the area-info insert in
                    // the else branch runs instead.
                    if (anaylyzeDict != null)
                    {
                        // The array is read by position: 0 area id, 1 province, 2 city, 3
                        // district, 4 area name, 5 street address, 6 post code, 7 contact, 8
                        // phone. int.Parse throws when the area id is not numeric.
                        int areaID = int.Parse(anaylyzeDict[0]);
                        string province = anaylyzeDict[1];
                        string city = anaylyzeDict[2];
                        string district = anaylyzeDict[3];
                        string areaName = anaylyzeDict[4];
                        string address = anaylyzeDict[5];
                        string postCode = anaylyzeDict[6];
                        string linkman = buyerFirstRow["LinkMan"].ToString();
                        string linkTel = buyerFirstRow["LinkTel"].ToString();
                        // The bill's own contact and phone win, and parsed values fill only the
                        // blanks. A bill with a contact but no phone keeps its contact and takes
                        // element 8 as its phone.
                        if (string.IsNullOrWhiteSpace(buyerFirstRow["LinkMan"].ToString()))
                        {
                            linkman = anaylyzeDict[7];
                        }
                        if (string.IsNullOrWhiteSpace(buyerFirstRow["LinkTel"].ToString()))
                        {
                            linkTel = anaylyzeDict[8];
                        }
                        // The area id is bound as an int; all other parsed parts are bound as
                        // strings.
                        Db.AddParameter("@AreaID", areaID);
                        Db.AddParameter("@Province", province);
                        Db.AddParameter("@City", city);
                        Db.AddParameter("@District", district);
                        Db.AddParameter("@AreaName", areaName);
                        Db.AddParameter("@Address", address);
                        Db.AddParameter("@PostCode", postCode);
                        Db.AddParameter("@LinkMan", linkman);
                        Db.AddParameter("@LinkTel", linkTel);
                        // Inserts the parsed row and reads it back through getBuyerOrderSql in the
                        // same batch.
                        firstRow = Db.ExecuteFirstRowSQL(insertVisbilitySql);

                    }
                    else
                    {
                        // This branch is reached only for non-sales order types, so the choice
                        // always resolves to insertBillSql.
                        string sqlOrBill = orderType == (int)E_OrderType.Sales ? insertOrderSql : insertBillSql;
                        firstRow = Db.ExecuteFirstRowSQL(sqlOrBill);
                    }
                }
                else
                {
                    // Sales orders, bills with no LinkAddr, and any bill when usetransport is off
                    // all take receiver data from the area table.
                    string sqlOrBill = orderType == (int)E_OrderType.Sales ? insertOrderSql : insertBillSql;
                    firstRow = Db.ExecuteFirstRowSQL(sqlOrBill);
                }
                // Copies by column name into every list row with this Vchcode, as in the HH
                // method.
                foreach (var insertRow in allList.Rows)
                {
                    if (((DataRow)insertRow)["Vchcode"].ToString() == row["Vchcode"].ToString())
                    {
                        foreach (var c in firstRow.Table.Columns)
                        {
                            var colName = ((DataColumn)c).ColumnName;
                            ((DataRow)insertRow)[colName] = firstRow[colName];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取方兴打印查询条件语句
        /// </summary>
        /// <param name="queryParams">打印查询参数</param>
        /// <returns>返回打印查询条件语句</returns>
        private StringBuilder CreateFXWhereSql(ExpressPrintManageQueryModel queryParams)
        {
            // Same filters and parameter binding as CreateHHWhereSql, mapped to this schema.
            // BillCode holds the number and DealBTypeID the customer. The Summary filter searches
            // Comment and the Comment filter searches Explain, which are the columns the list
            // query aliases as Summary and Comment.
            StringBuilder whereSql = new StringBuilder(" ");
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                // Contains-match on the bill code with the value bound, as in the HH builder.
                whereSql.Append(" AND bill.BillCode LIKE  '%' + @BillCode + '%'  ");
                Db.AddParameter("@BillCode", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WhsID))
            {
                whereSql.Append(" AND bill.ktypeid = @WhsID ");
                Db.AddParameter("@WhsID", queryParams.WhsID);
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                // The customer is matched through DealBTypeID, the column the list query joins
                // btype on.
                whereSql.Append(" AND bill.DealBTypeID = @BTypeID ");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (!string.IsNullOrEmpty(queryParams.LogistBTypeID))
            {
                whereSql.Append(" AND orderprint.LogistBTypeID = @LogistBTypeID ");
                Db.AddParameter("@LogistBTypeID", queryParams.LogistBTypeID);
            }
            if (queryParams.IsPrint != (int)E_ExpressPrintStatus.AllStatus)
            {
                whereSql.Append(" AND IsLogisticsPrint = @IsPrint ");
                Db.AddParameter("@IsPrint", queryParams.IsPrint);
            }
            if (!string.IsNullOrEmpty(queryParams.QueryAddress))
            {
                whereSql.Append(" AND (orderprint.AreaName + orderprint.Address) LIKE  '%' + @QueryAddress + '%'  ");
                Db.AddParameter("@QueryAddress", queryParams.QueryAddress);
            }
            if (!string.IsNullOrEmpty(queryParams.MTel))
            {
                whereSql.Append(" AND orderprint.LinkMobile LIKE  '%' + @MTel + '%'  ");
                Db.AddParameter("@MTel", queryParams.MTel);
            }
            if (!string.IsNullOrEmpty(queryParams.Tel))
            {
                whereSql.Append(" AND orderprint.LinkTel LIKE  '%' + @Tel + '%'  ");
                Db.AddParameter("@Tel", queryParams.Tel);
            }
            if (!string.IsNullOrEmpty(queryParams.Receiver))
            {
                whereSql.Append(" AND orderprint.LinkMan LIKE  '%' + @Receiver + '%'  ");
                Db.AddParameter("@Receiver", queryParams.Receiver);
            }
            if (!string.IsNullOrEmpty(queryParams.LogistBillCode))
            {
                whereSql.Append(" AND Exists(select 1 from plu_OrderExpresspackage where packagecode LIKE  '%' + @LogistBillCode + '%' and billno = orderprint.billno )    ");
                Db.AddParameter("@LogistBillCode", queryParams.LogistBillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.Summary))
            {
                // Summary maps to the bill's Comment column in this schema.
                whereSql.Append(" AND bill.Comment LIKE  '%' + @Summary + '%'  ");
                Db.AddParameter("@Summary", queryParams.Summary);
            }
            if (!string.IsNullOrEmpty(queryParams.Comment))
            {
                // Comment maps to the bill's Explain column in this schema.
                whereSql.Append(" AND bill.Explain LIKE  '%' + @Comment + '%'  ");
                Db.AddParameter("@Comment", queryParams.Comment);
            }
            if (!string.IsNullOrEmpty(queryParams.PackageCount))
            {
                whereSql.Append(" AND (select Count(*) from plu_OrderExpresspackage where billno = orderprint.billno ) = @PackageCount  ");
                Db.AddParameter("@PackageCount", queryParams.PackageCount);
            }
            return whereSql;
        }

        /// <summary>
        /// 获取方兴打印明细
        /// </summary>
        public DataTable QueryFXDetail(string vchcode, int vchType)
        {
            // Placeholders: {0} detail table, {1} price column, {2} barcode column. The items
            // subquery merges CustomReferenceValue rows (IsCombined 1) with non-root xw_SelfData
            // rows (IsCombined 0), so a line's ItemID and IsCombined pick its variant name. With
            // itemid 0, Sku_ErpID is the pid alone; otherwise pid, IsCombined, itemid and
            // baseUnitId are joined by '_', so 15, 1, 7, 2 give '15_1_7_2'. Each 'я' in item names
            // becomes '_'.
            var context = @" select b.pid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,{1} Price,a.Qty AS BaseQty,U.fullName AS BaseUnit
							{2}
                            ,CASE WHEN A.itemid = 0 THEN CONVERT(VARCHAR, B.Pid) ELSE CONVERT(VARCHAR, B.Pid)+'_'+CONVERT(VARCHAR, A.IsCombined)+'_'+CONVERT(VARCHAR, A.itemid)+'_'+CONVERT(VARCHAR, Isnull(B.baseUnitId,'')) END AS Sku_ErpID
                            ,b.UserCode+ CASE WHEN A.itemid = 0 THEN '' ELSE '_'+ CAST(items.ItemID AS VARCHAR) + '_' + CAST(b.baseUnitId AS VARCHAR) END AS SKUCode 
                            ,b.FullName+CASE WHEN A.itemid = 0 THEN '' ELSE '_'+REPLACE(items.Fullname,'я','_') + '_' + u.FullName END AS SKUName
                            ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName ,A.Comment,A.ID AS DetailID ,MQty AS Qty, IsGift ,SaleU.FullName AS Unit
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID                            
                            LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                            LEFT JOIN PType_Units SaleU ON A.MUnitID = SaleU.UnitsId 
                            LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
                                UNION ALL SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined
                             where BillNumberId = @BillNumberId ";
            // The defaults match the Sales case and stay in effect for any vchType that only
            // resets the table.
            var showType = " salebill ";
            var showTypeGoods = " saleprice ";
            var showTypeBarCode = ", a.EntryCode AS BarCode ";
            // Sales reads salebill with saleprice and EntryCode barcodes, and Bill reads OrderBill
            // with price and a blank barcode. Any other value only resets the table to salebill,
            // keeping the initial saleprice and EntryCode values.
            switch (vchType)
            {
                case (int)E_ExpressSource.Sales:
                    showType = " salebill ";
                    showTypeGoods = " saleprice ";
                    showTypeBarCode = ", a.EntryCode AS BarCode ";
                    break;
                case (int)E_ExpressSource.Bill:
                    showType = " OrderBill ";
                    showTypeGoods = " price ";
                    showTypeBarCode = ", '' AS BarCode ";
                    break;
                default:
                    showType = " salebill ";
                    break;
            }
            // vchcode is matched against BillNumberId, the value that the FX list returns as
            // Vchcode.
            Db.AddParameter("@BillNumberId", vchcode);
            return Db.ExecuteSQL(string.Format(context, showType, showTypeGoods, showTypeBarCode));
        }

        #endregion

        #region  锋正网络订单打印
        /// <summary>
        /// 获取锋正网络打印数据
        /// </summary>
        /// <param name="queryModel">查询条件</param>
        /// <returns>锋正网络结果集</returns>
        public DataTable QueryFZNETListData(ExpressPrintManageQueryModel queryModel)
        {
            // Same shape as the HH query, using this schema's columns: bill.Vchcode needs no cast,
            // CreateDate drives the date range and ECreateTime, and btype and Stock join on
            // TypeId. Placeholders follow the HH order, with {4} as the draft expression. VchType
            // 300 forces Draft 0, and only VchType 8 is labelled as a sales order. Express rows
            // must match on both Vchcode and Number.
            string sql = @";With Data AS(
                                    SELECT 0 as Mult,CASE WHEN bill.VchType = 300 THEN 0 ELSE {4} END AS Draft,orderprint.BillNO,orderprint.IsLogisticsPrint,LogisticsPrintDate,bill.Vchcode,
	                                CASE WHEN bill.VchType = 8 THEN '销售订单' ELSE '销售出库单' END AS BillType,
	                                bill.Number,bill.VchType,btype.UserCode AS BtypeCode,btype.FullName AS BtypeName,
                                    orderprint.LinkMan AS Receiver,orderprint.LinkMobile AS MTel,
                                    orderprint.AreaName + orderprint.Address AS Address,orderprint.LinkTel AS Tel,
                                    CreateDate AS ECreateTime,stock.FullName AS WhsName,bill.KTypeID,bill.Summary,
                         ISNULL(orderprint.vchcode,'0') hasBuyer,             orderprint.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,orderprint.LogistBTypeCode,TemplateID,orderprint.TypeID,bill.Comment,
                                    orderprint.IsMultPackage,(select count(*) from plu_OrderExpresspackage where billno = orderprint.billno) AS PackageCount FROM {2} bill 
                                    INNER JOIN dbo.btype btype ON btype.TypeId = bill.btypeid 
                                    INNER JOIN dbo.Stock stock ON stock.TypeId = bill.ktypeid
                                        LEFT JOIN Plu_OrderExpressInfo orderprint ON bill.Vchcode = orderprint.Vchcode AND bill.Number = orderprint.Number 
                                    WHERE  bill.CreateDate between @StartTime and @EndTime {1} {3}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {0}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    select * from PageData 
                ";
            // The switch fills these three values, which become placeholders {2}, {3} and {4}.
            string table = string.Empty;
            string whereSql = string.Empty;
            string vchcode = string.Empty;

            string orderField = queryModel.OrderField ?? "ECreateTime";
            orderField = CheckOrderField(orderField);
            // Order-side types read DlyNdxOrder with Draft 0 and no VchType filter, so every
            // voucher type in that table within the dates is listed. UnAudit and Audit read
            // VchType 11 from dlyndx with the same draft and red rules as the HH list.
            switch (queryModel.OrderType)
            {
                case (int)E_OrderType.Sales:
                    table = " DlyNdxOrder ";
                    vchcode = " 0 ";
                    break;
                case (int)E_OrderType.UnAudit:
                    table = " dlyndx ";
                    whereSql = " AND bill.VchType = 11 AND draft = 1 ";
                    vchcode = " bill.draft ";
                    break;
                case (int)E_OrderType.Audit:
                    table = " dlyndx ";
                    if (queryModel.IsRed == (int)E_Check_RedType.All)
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedWord = 'F' ";
                    }
                    else if (queryModel.IsRed == (int)E_Check_RedType.RedWord)
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedOld = 'T' AND RedWord = 'F' ";
                    }
                    else
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedOld = 'F' AND RedWord = 'F' ";
                    }
                    vchcode = " bill.draft ";
                    break;
                case (int)E_OrderType.SalesOrder:
                    table = " DlyNdxOrder ";
                    vchcode = " 0 ";
                    break;
                default:
                    table = " DlyNdxOrder ";
                    vchcode = " 0 ";
                    break;
            }

            // Reuses the HH filter builder, which fits this schema because the query uses the same
            // bill and orderprint aliases and the same column names.
            var whereSqlParams = CreateHHWhereSql(queryModel);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // Argument order matches the HH query, so the placeholders line up with the same
            // values.
            var allResult = Db.ExecuteSQL(string.Format(sql, orderField, whereSqlParams, table, whereSql, vchcode));//返回所有结果行

            // Rows without an express row go on to ConfigFZNETOrderPrintData.
            var dr = allResult.Select("hasBuyer = '0'");
            // The whole query model is passed, but only its OrderType is used to pick the insert.
            ConfigFZNETOrderPrintData(dr, queryModel, ref allResult);
            return allResult;
        }
        /// <summary>
        /// 获取锋正网络打印买家信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="queryModel"></param>
        private void ConfigFZNETOrderPrintData(DataRow[] dt, ExpressPrintManageQueryModel queryModel, ref DataTable allList)
        {
            // Read-back with the list aliases, for the by-name copy.
            string getBuyerOrderSql = " SELECT BillNO, IsLogisticsPrint, LogisticsPrintDate, LinkMan AS Receiver, LinkMobile AS MTel, AreaName + Address AS Address, LinkTel AS Tel, LogistBTypeName, LogistBillCode, LogistBTypeID, LogistBTypeCode, TemplateID, TypeID, IsMultPackage FROM Plu_OrderExpressInfo where Vchcode = @Vchcode ";
            // Sales-order insert from DlyNdxOrder, keyed on Vchcode alone and with ISNULL
            // defaults; AreaID defaults to ''. Columns map by position, as in the other inserts.
            string insertBuyerOrderSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.Vchcode,bill.VchType,bill.Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM DlyNdxOrder bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.Vchcode = @Vchcode  " + getBuyerOrderSql;

            // Delivery-bill insert from dlyndx VchType 11, keyed by Vchcode because this schema's
            // list query joins express rows on Vchcode directly.
            string insertBuyerSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.Vchcode,bill.VchType,bill.Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM dlyndx bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.VchType = 11 AND bill.Vchcode = @Vchcode " + getBuyerOrderSql;
            foreach (var row in dt)
            {
                // The insert and the read-back both filter on @Vchcode.
                Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                Db.AddParameter("@Number", row["Number"].ToString());
                // Sales gets the order insert; every other order type gets the dlyndx insert.
                var firstRow = Db.ExecuteFirstRowSQL(queryModel.OrderType == (int)E_OrderType.Sales ? insertBuyerOrderSql : insertBuyerSql);
                // Fills every list row with this Vchcode from the read-back, as in the HH method.
                foreach (var insertRow in allList.Rows)
                {
                    if (((DataRow)insertRow)["Vchcode"].ToString() == row["Vchcode"].ToString())
                    {
                        foreach (var c in firstRow.Table.Columns)
                        {
                            var colName = ((DataColumn)c).ColumnName;
                            ((DataRow)insertRow)[colName] = firstRow[colName];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取锋正网络打印货品明细
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryFZNETDetail(string vchcode, int vchType, string kTypeID)
        {
            // Lines are split into colour and size rows by joining {2} on DlyOrder, giving one
            // result row per colour-size pair. Qty converts through UnitRate1, rounded to two
            // places, so 24 base units at rate 12 give 2.00; NUMERIC(5,2) holds at most 999.99.
            // Sku_ErpID joins Rec, ColorID and SizeID with '-', e.g. '10-3-5'. SKUCode uses the
            // colour or size barcode, or its name when the barcode is empty. {3} adds IsGift with
            // its trailing comma, and {1} is always empty.
            var context = @"     select c.Vchcode,A.vchtype,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,
                                abs(C.Qty) BaseQty,CAST(abs(ROUND(C.Qty/B.UnitRate1,2)) AS NUMERIC(5,2)) AS Qty,
                                B.Unit1 AS BaseUnit,B.Unit2 AS Unit,{3}
                                B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment  
                                from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN {2} C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID
                                where A.vchcode = @Vchcode {1} 
                            ";
            // The defaults match the else branches and are reassigned below.
            var dlyData = " Salebilldata ";
            var dlyDetail = " SalebilldataDetail ";
            var isGift = " A.Ptypestate AS IsGift, ";

            // Sales orders (VchType 8) read BakDlyOrder and its detail table and report no gifts.
            // Every other type reads Salebilldata, using Ptypestate as the gift flag.
            if (vchType == SaleOrderVchType)
            {
                dlyData = " BakDlyOrder ";
                dlyDetail = " BakDlyOrderDetail ";
                isGift = " 0 AS IsGift, ";
            }
            else if (vchType == (int)E_ExpressSource.Sales)
            {
                dlyData = " Salebilldata ";
                dlyDetail = " SalebilldataDetail ";
                isGift = " A.Ptypestate AS IsGift, ";
            }
            else
            {
                dlyData = " Salebilldata ";
                dlyDetail = " SalebilldataDetail ";
                isGift = " A.Ptypestate AS IsGift, ";
            }

            // The bill is matched on A.vchcode, the value the FZNET list returns as Vchcode.
            Db.AddParameter("@Vchcode", vchcode);
            // kTypeID is not used by the query; string.Empty fills {1}.
            return Db.ExecuteSQL(string.Format(context, dlyData, string.Empty, dlyDetail, isGift));
        }        

        #endregion


        #region 福掌柜打印
        /// <summary>
        /// 获取福掌柜打印数据
        /// </summary>
        /// <param name="queryModel">查询条件</param>
        /// <returns>福掌柜结果集</returns>
        public DataTable QueryFZSListData(ExpressPrintManageQueryModel queryModel)
        {
            // Like the FZNET query, but dated by bill.Date and with an inner join to
            // Plu_BTypeAreaInfo, so bills whose customer has no area row are not listed. The
            // placeholders follow the HH order.
            string sql = @";With Data AS(
                                    SELECT 0 as Mult,CASE WHEN bill.VchType = 300 THEN 0 ELSE {4} END AS Draft,orderprint.BillNO,orderprint.IsLogisticsPrint,LogisticsPrintDate,bill.Vchcode,
	                                CASE WHEN bill.VchType = 8 THEN '销售订单' ELSE '销售出库单' END AS BillType,
	                                bill.Number,bill.VchType,btype.UserCode AS BtypeCode,btype.FullName AS BtypeName,
                                    orderprint.LinkMan AS Receiver,orderprint.LinkMobile AS MTel,
                                    orderprint.AreaName + orderprint.Address AS Address,orderprint.LinkTel AS Tel,
                                    Date AS ECreateTime,stock.FullName AS WhsName,bill.KTypeID,bill.Summary,
                                ISNULL(orderprint.vchcode,'0') hasBuyer,     orderprint.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,orderprint.LogistBTypeCode,TemplateID,orderprint.TypeID,bill.Comment,
                                    orderprint.IsMultPackage,(select count(*) from plu_OrderExpresspackage where billno = orderprint.billno) AS PackageCount FROM {2} bill 
                                    INNER JOIN dbo.btype btype ON btype.TypeId = bill.btypeid 
                                    INNER JOIN dbo.Stock stock ON stock.TypeId = bill.ktypeid
INNER JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid
                                    LEFT JOIN Plu_OrderExpressInfo orderprint ON bill.Vchcode = orderprint.Vchcode AND bill.Number = orderprint.Number 
                                    WHERE  bill.Date between @StartTime and @EndTime {1} {3}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {0}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    select * from PageData 
                    ";
            string table = string.Empty;
            string whereSql = string.Empty;
            string vchcode = string.Empty;

            // Null falls back to ECreateTime, and the result is validated before being spliced
            // into ORDER BY.
            string orderField = queryModel.OrderField ?? "ECreateTime";
            orderField = CheckOrderField(orderField);
            // Same table, draft and red choices as the FZNET list, for the same two index tables.
            switch (queryModel.OrderType)
            {
                case (int)E_OrderType.Sales:
                    table = " DlyNdxOrder ";
                    vchcode = " 0 ";
                    break;
                case (int)E_OrderType.UnAudit:
                    table = " dlyndx ";
                    whereSql = " AND bill.VchType = 11 AND draft = 1 ";
                    vchcode = " bill.draft ";
                    break;
                case (int)E_OrderType.Audit:
                    table = " dlyndx ";
                    if (queryModel.IsRed == (int)E_Check_RedType.All)
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedWord = 'F' ";
                    }
                    else if (queryModel.IsRed == (int)E_Check_RedType.RedWord)
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedOld = 'T' AND RedWord = 'F' ";
                    }
                    else
                    {
                        whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedOld = 'F' AND RedWord = 'F' ";
                    }
                    vchcode = " bill.draft ";
                    break;
                case (int)E_OrderType.SalesOrder:
                    table = " DlyNdxOrder ";
                    vchcode = " 0 ";
                    break;
                default:
                    table = " DlyNdxOrder ";
                    vchcode = " 0 ";
                    break;
            }

            // Shared HH filters, bound on Db before execution.
            var whereSqlParams = CreateHHWhereSql(queryModel);

            if (queryModel.IsPrint != (int)E_ExpressPrintStatus.AllStatus)
            {
                whereSqlParams.Append(" AND IsLogisticsPrint = @IsPrint ");
                Db.AddParameter("@IsPrint", queryModel.IsPrint);
            }

            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // The query returns one page of results plus RowCount.
            var allResult = Db.ExecuteSQL(string.Format(sql, orderField, whereSqlParams, table, whereSql, vchcode));//返回所有结果行

            // Bills without an express row are passed to ConfigFZSOrderPrintData.
            var dr = allResult.Select("hasBuyer = '0'");
            ConfigFZSOrderPrintData(dr, queryModel, ref allResult);
            return allResult;
        }

        /// <summary>
        /// 获取福掌柜打印买家信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="queryModel"></param>
        private void ConfigFZSOrderPrintData(DataRow[] dt, ExpressPrintManageQueryModel queryModel, ref DataTable allList)
        {
            // Read-back with the list aliases, for the by-name copy.
            string getBuyerOrderSql = " SELECT BillNO, IsLogisticsPrint, LogisticsPrintDate, LinkMan AS Receiver, LinkMobile AS MTel, AreaName + Address AS Address, LinkTel AS Tel, LogistBTypeName, LogistBillCode, LogistBTypeID, LogistBTypeCode, TemplateID, TypeID, IsMultPackage FROM Plu_OrderExpressInfo where Vchcode = @Vchcode ";
            // Sales-order insert from DlyNdxOrder keyed by Vchcode, with ISNULL defaults and
            // AreaID defaulting to ''.
            string insertBuyerOrderSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.Vchcode,bill.VchType,bill.Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM DlyNdxOrder bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.Vchcode = @Vchcode  " + getBuyerOrderSql;

            // Delivery-bill insert from dlyndx VchType 11, keyed by Vchcode as in the FZS list
            // join.
            string insertBuyerSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.Vchcode,bill.VchType,bill.Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM dlyndx bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.VchType = 11 AND bill.Vchcode = @Vchcode " + getBuyerOrderSql;
            foreach (var row in dt)
            {
                // Both statements filter on @Vchcode only.
                Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                Db.AddParameter("@Number", row["Number"].ToString());
                // Sales gets the order insert and every other type gets the dlyndx insert; the
                // result is the read-back row.
                var firstRow = Db.ExecuteFirstRowSQL(queryModel.OrderType == (int)E_OrderType.Sales ? insertBuyerOrderSql : insertBuyerSql);
                // Copies by column name into every list row with this Vchcode.
                foreach (var insertRow in allList.Rows)
                {
                    if (((DataRow)insertRow)["Vchcode"].ToString() == row["Vchcode"].ToString())
                    {
                        foreach (var c in firstRow.Table.Columns)
                        {
                            var colName = ((DataColumn)c).ColumnName;
                            ((DataRow)insertRow)[colName] = firstRow[colName];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取福掌柜打印明细
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="draft"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryFZSDetail(string vchcode, int vchType, int draft, string kTypeID)
        {
            // Same colour and size expansion as the FZNET detail. When the line's SingleUnit is 1,
            // Qty is the absolute base quantity divided by the line's UnitRate and shown in Unit2;
            // otherwise it stays in base units with Unit1. A line of -12 at rate 6 therefore gives
            // 2 in Unit2. The -- lines in the string are SQL comments that end at their line
            // breaks, so they do not run.
            var context = @" select b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,
                            abs(C.Qty) BaseQty
                            --,abs(ROUND(C.Qty/B.UnitRate1,2)) AS Qty
                            ,B.Unit1 AS BaseUnit
                            --,B.Unit2 AS Unit
                            ,B.Barcode AS BarCode
                                ,CASE WHEN A.SingleUnit = 1 THEN ABS(C.Qty)/A.UnitRate ELSE abs(C.Qty) END AS Qty
								,CASE WHEN A.SingleUnit = 1 THEN B.Unit2 ELSE B.Unit1 END AS Unit
                            ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                            ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                            ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID
                            INNER JOIN {2} C ON A.DlyOrder = C.DlyOrder
                            INNER JOIN Color cc ON C.ColorID=cc.ColorID
                            INNER JOIN Size cs ON C.SizeID=cs.SizeID 
                            where A.vchcode = @Vchcode {1} ";
            // The defaults are used for the Sales source; every branch below sets both the header
            // and the detail table.
            var dlyData = " DlyData ";
            var dlyDetail = " DlyDataDetail ";
            var sqlBuyInfo = string.Empty;

            // Unaudited bills read bakDly with BakDlyDetaiL whatever their type. Sales orders read
            // BakDlyOrder, and the Sales source reads DlyData. Anything else falls back to
            // BakDlyOrder.
            if (draft == (int)E_Check_Draft.UnAudit)
            {
                dlyData = " bakDly ";
                dlyDetail = " BakDlyDetaiL ";
            }
            else if (vchType == SaleOrderVchType)
            {
                dlyData = " BakDlyOrder ";
                dlyDetail = " BakDlyOrderDetail ";
            }
            else if (vchType == (int)E_ExpressSource.Sales)
            {
                dlyData = " DlyData ";
                dlyDetail = " DlyDataDetail ";
            }
            else
            {
                dlyData = " BakDlyOrder ";
                dlyDetail = " BakDlyOrderDetail ";
            }
            // The bill is matched on A.vchcode, the value the FZS list returns as Vchcode.
            Db.AddParameter("@Vchcode", vchcode);
            // sqlBuyInfo is empty, so {1} adds no filter; only three placeholders are filled.
            return Db.ExecuteSQL(string.Format(context, dlyData, sqlBuyInfo, dlyDetail));
        }

        #endregion

        #region 采美打印
        /// <summary>
        /// 获取采美打印列表数据
        /// </summary>
        /// <param name="queryModel">查询参数</param>
        /// <returns>打印列表查询结果</returns>
        public DataTable QueryCMListData(
            ExpressPrintManageQueryModel queryModel,
            SysSetGridModel sysConfig, Func<string, bool, bool, string[]> analyzeAddress)
        {
            // CM variant of the HH query. VchType 151 is labelled as a sales order, Comment is
            // always '', and bill.date filters the range. Plu_BTypeAreaInfo is inner-joined, so
            // bills without an area row are left out. There is no {4}: Vchcode is used directly on
            // both tables, and express rows match on Vchcode and Number.
            string sql = @";With Data AS(
                                    SELECT 0 as Mult,draft AS Draft,orderprint.BillNO,orderprint.IsLogisticsPrint,LogisticsPrintDate,bill.Vchcode,CASE WHEN bill.VchType = 151 THEN '销售订单' ELSE '销售出库单' END AS BillType,bill.Number,bill.VchType,btype.usercode AS BtypeCode,btype.fullname AS BtypeName,
                                    orderprint.LinkMan AS Receiver,orderprint.LinkMobile AS MTel,
                                    orderprint.AreaName + orderprint.Address AS Address,orderprint.LinkTel AS Tel,
                                    date AS ECreateTime,stock.fullname AS WhsName,bill.KTypeID,bill.Summary ,
                           ISNULL(orderprint.vchcode,'0') hasBuyer,          orderprint.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,orderprint.LogistBTypeCode,TemplateID,orderprint.TypeID,'' AS Comment,
                                    orderprint.IsMultPackage,(select count(*) from plu_OrderExpresspackage where billno = orderprint.billno) AS PackageCount FROM {2} bill 
                                    INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
	                                    INNER JOIN dbo.Stock stock ON stock.typeid = bill.ktypeid
		                                INNER JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
	                                    LEFT JOIN Plu_OrderExpressInfo orderprint ON bill.Vchcode = orderprint.Vchcode AND bill.Number = orderprint.Number 
                                    WHERE  bill.date between @StartTime and @EndTime {1} {3}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {0}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    select * from PageData 
                ";
            string table = string.Empty;
            string whereSql = string.Empty;
            // Null falls back to ECreateTime, and the result is validated before being spliced
            // into ORDER BY.
            string orderField = queryModel.OrderField ?? "ECreateTime";
            orderField = CheckOrderField(orderField);
            // Audit ignores IsRed and keeps draft 2 with RedWord 'F'. Order-side types read
            // DlyNdxOrder with no VchType filter.
            switch (queryModel.OrderType)
            {
                case (int)E_OrderType.Sales:
                    table = " DlyNdxOrder ";
                    break;
                case (int)E_OrderType.UnAudit:
                    table = " dlyndx ";
                    // Unaudited bills are dlyndx VchType 11 with draft 1, as in the HH list.
                    whereSql = " AND bill.VchType = 11 AND draft = 1 ";
                    break;
                case (int)E_OrderType.Audit:
                    table = " dlyndx ";
                    whereSql = " AND bill.VchType = 11 AND draft = 2 AND RedWord = 'F' ";
                    break;
                case (int)E_OrderType.SalesOrder:
                    table = " DlyNdxOrder ";
                    break;
                default:
                    table = " DlyNdxOrder ";
                    break;
            }

            // Shared HH filters; the CM query keeps the bill and orderprint aliases they expect.
            var whereSqlParams = CreateHHWhereSql(queryModel);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // Only four arguments are passed, matching placeholders {0} to {3}.
            var allResult = Db.ExecuteSQL(string.Format(sql, orderField, whereSqlParams, table, whereSql));//返回采美所有结果行

            // Bills without an express row go on to be filled.
            var dr = allResult.Select("hasBuyer = '0'");
            // sysConfig decides whether receiver data comes from a user-defined bill field parsed
            // by analyzeAddress or from the area table.
            ConfigCMOrderPrintData(dr, queryModel, sysConfig, analyzeAddress, ref allResult);
            return allResult;
        }

        /// <summary>
        /// 获取采美打印买家信息
        /// </summary>
        /// <param name="dt">当前结果集</param>
        /// <param name="queryModel">打印单据类型</param>
        /// <param name="allList">所有输出结果</param>
        private void ConfigCMOrderPrintData(DataRow[] dt, ExpressPrintManageQueryModel queryModel, SysSetGridModel sysConfig, Func<string, bool, bool, string[]> analyzeAddress, ref DataTable allList)
        {
            // Read-back with the list aliases, for the by-name copy.
            string getBuyerOrderSql = " SELECT BillNO, IsLogisticsPrint, LogisticsPrintDate, LinkMan AS Receiver, LinkMobile AS MTel, AreaName + Address AS Address, LinkTel AS Tel, LogistBTypeName, LogistBillCode, LogistBTypeID, LogistBTypeCode, TemplateID, TypeID, IsMultPackage FROM Plu_OrderExpressInfo where Vchcode = @Vchcode ";
            // Column list shared by the three statements below; each adds its own SELECT or
            // VALUES.
            string insertBuyerOrderSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        ) ";
            // Order insert from DlyNdxOrder. Unlike the other schemas it also matches @Number, so
            // both parameters are bound before it runs.
            string insertBuyerSql = insertBuyerOrderSql + @"
	                                        SELECT TOP 1 bill.Vchcode,bill.VchType,bill.Number,areainfo.AreaID,areainfo.Province,areainfo.City,areainfo.District,areainfo.AreaName,areainfo.TelAndAddress,
		                                        areainfo.PostCode,areainfo.LinkMan1,areainfo.LinkTel1,areainfo.LinkMobile1 FROM DlyNdxOrder bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.Vchcode = @Vchcode AND bill.Number = @Number " + getBuyerOrderSql;
            // Bill insert from dlyndx VchType 11, also matching both Vchcode and Number.
            string insertBillSql = insertBuyerOrderSql + @"
	                                        SELECT TOP 1 bill.Vchcode AS Vchcode,bill.VchType,bill.Number,areainfo.AreaID,areainfo.Province,areainfo.City,areainfo.District,areainfo.AreaName,areainfo.TelAndAddress,
		                                        areainfo.PostCode,areainfo.LinkMan1,areainfo.LinkTel1,areainfo.LinkMobile1 FROM dlyndx bill 
		                                        INNER JOIN dbo.btype btype ON btype.typeid = bill.btypeid 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.VchType = 11 AND bill.Vchcode = @Vchcode AND bill.Number = @Number " + getBuyerOrderSql;
            // Inserts the parsed values with VALUES, taking Vchcode, VchType and Number from the
            // list row; @LinkTel fills LinkMobile as well.
            string insertVisbilitySql = insertBuyerOrderSql + @" values
	                                        (@Vchcode, @VchType, @Number, @AreaID, @Province, @City, @District, @AreaName, @Address, @PostCode, @LinkMan, @LinkTel, @LinkTel) " + getBuyerOrderSql;
            // One lookup and insert per bill without an express row; firstRow is always assigned
            // by one of the three paths.
            foreach (var row in dt)
            {
                DataRow firstRow;
                // In Visbility mode the text of a configured UserDefined column on the bill is
                // parsed. Both flags passed to analyzeAddress are true, so it also supplies a
                // contact and a phone, which are used exactly as returned.
                if (sysConfig.LogiscBuyerSource == (int)E_LogiscBuyerSource.Visbility)
                {
                    // Sales order types read the field from DlyNdxOrder, and everything else reads
                    // it from dlyndx.
                    var analyzeStr = GetAnalyzeStr(sysConfig, queryModel.OrderType == (int)E_OrderType.Sales, row["Vchcode"].ToString());
                    var anaylyzeDict = analyzeAddress(analyzeStr, true, true);
                    if (anaylyzeDict != null)
                    {
                        // Same positional layout as in the FX method; int.Parse throws when the
                        // area id is not numeric.
                        int areaID = int.Parse(anaylyzeDict[0]);
                        string province = anaylyzeDict[1];
                        string city = anaylyzeDict[2];
                        string district = anaylyzeDict[3];
                        string areaName = anaylyzeDict[4];
                        string address = anaylyzeDict[5];
                        string postCode = anaylyzeDict[6];
                        string linkman = anaylyzeDict[7];
                        string linkTel = anaylyzeDict[8];
                        Db.AddParameter("@AreaID", areaID);
                        Db.AddParameter("@Province", province);
                        Db.AddParameter("@City", city);
                        Db.AddParameter("@District", district);
                        Db.AddParameter("@AreaName", areaName);
                        Db.AddParameter("@Address", address);
                        Db.AddParameter("@PostCode", postCode);
                        Db.AddParameter("@LinkMan", linkman);
                        Db.AddParameter("@LinkTel", linkTel);
                        Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                        Db.AddParameter("@Number", row["Number"].ToString());
                        // VchType is taken from the list row, so the stored type matches the bill
                        // that was listed.
                        Db.AddParameter("@VchType", row["VchType"].ToString());
                        // Insert and read-back run in one batch and return the new row.
                        firstRow = Db.ExecuteFirstRowSQL(insertVisbilitySql);

                    }
                    else
                    {
                        // A null parse result falls back to the area-data insert chosen by order
                        // type.
                        Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                        Db.AddParameter("@Number", row["Number"].ToString());
                        string sqlOrBill = queryModel.OrderType == (int)E_OrderType.Sales ? insertBuyerSql : insertBillSql;
                        firstRow = Db.ExecuteFirstRowSQL(sqlOrBill);
                    }

                }
                else
                {
                    // Any other buyer-source setting always uses area data.
                    Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                    Db.AddParameter("@Number", row["Number"].ToString());
                    string sqlOrBill = queryModel.OrderType == (int)E_OrderType.Sales ? insertBuyerSql : insertBillSql;
                    firstRow = Db.ExecuteFirstRowSQL(sqlOrBill);
                }
                // Copies by column name into every list row with this Vchcode.
                foreach (var insertRow in allList.Rows)
                {
                    if (((DataRow)insertRow)["Vchcode"].ToString() == row["Vchcode"].ToString())
                    {
                        foreach (var c in firstRow.Table.Columns)
                        {
                            var colName = ((DataColumn)c).ColumnName;
                            ((DataRow)insertRow)[colName] = firstRow[colName];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据配置文件得到分析表达式的值
        /// </summary>
        public string GetAnalyzeStr(SysSetGridModel sysConfig, bool isOrder, string vchcode)
        {
            // The configured field number is padded to two digits, so "3" names UserDefined03 and
            // "12" stays UserDefined12. The name is spliced into the SELECT, so the setting must
            // hold a field number that exists in both tables.
            string userDefinedNum = (isOrder ? sysConfig.LogiscBuyerSource_SaleOrder : sysConfig.LogiscBuyerSource_SaleBill)
                .PadLeft(2, '0');
            string userDefined = "UserDefined" + userDefinedNum;
            Db.AddParameter("@Vchcode", vchcode);
            // Reads that field from DlyNdxOrder for orders or from dlyndx otherwise, keyed by
            // Vchcode, and returns its text.
            return Db.ExecuteScalerSQL(" select " + userDefined + " from " + (isOrder ? "DlyNdxOrder" : "dlyndx") + " where Vchcode = @Vchcode ").ToString();
        }

        /// <summary>
        /// 获取采美打印明细
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="draft"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryCMDetail(string vchcode, int vchType, int draft, string kTypeID)
        {
            // Fills {2}: without variants, the SKU code and SKU name are the goods code and full
            // name, and ItemName is blank.
            string skuInfo = @",b.UserCode SKUCode
                            ,b.FullName SKUName
                            ,'' ItemName";
            // Qty and Unit follow the line's unit index: 2 divides by UnitRate1 and uses Unit2, 3
            // divides by UnitRate2 and uses Unit3, and anything else keeps base units. For
            // example, 30 base units with Unit 2 and UnitRate1 10 give 3.00. Sku_ErpID is the type
            // id followed by '_0_'. {3} is the column compared with @Vchcode and {4} an optional
            // join to dlyndx.
            string context = @" select b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,a.Price,
                                abs(a.Qty) BaseQty,B.Unit1 AS BaseUnit,pb.Barcode AS BarCode
                                ,CASE WHEN A.Unit = 2 THEN Convert(decimal(18,2),abs(A.Qty/B.UnitRate1)) WHEN A.Unit = 3 THEN Convert(decimal(18,2),abs(A.Qty/B.UnitRate2)) ELSE Convert(decimal(18,2),abs(A.Qty)) END AS Qty
								,CASE WHEN A.Unit = 2 THEN B.Unit2 WHEN A.Unit = 3 THEN B.Unit3 ELSE B.Unit1 END AS Unit 
                                ,CONVERT(VARCHAR,B.TypeID) + '_0_'  AS Sku_ErpID,A.Comment,A.detailsign AS IsGift 
                            {2}
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID 
                            {4} 
                            LEFT JOIN xw_PtypeUnit U ON B.TypeID= U.PtypeID and U.IsBase = 1  
                            LEFT JOIN xw_PtypeUnit SaleU ON B.TypeID= SaleU.PtypeID and A.unit = SaleU.Ordid
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0 where {3} = @Vchcode {1} ";
            string dlyData = " DLYBUy ";
            string sqlBuyInfo = string.Empty;
            // The branches below set the table, the key column and the optional join; {1} stays
            // empty.
            string sqlInfo = string.Empty;string join = string.Empty;
            // Unaudited sales orders read bakDly by their own vchcode; other unaudited bills read
            // bakDly through a join to dlyndx.
            if (draft == (int)E_Check_Draft.UnAudit)
            {
                if (vchType == (int)E_ExpressSource.SalesOrder)
                {
                    dlyData = " bakDly ";
                    sqlInfo = " vchcode ";
                }
                else
                {
                    dlyData = " bakDly ";
                    sqlInfo = " main.vchcode ";
                    join = " INNER JOIN dlyndx main ON main.Vchcode = A.Vchcode ";
                }
            }
            else if (vchType == (int)E_ExpressSource.Sales)
            {
                // Audited bills from the Sales source read dlysale through the dlyndx join, so
                // only lines with a matching header come back.
                dlyData = " dlysale ";
                sqlInfo = " main.vchcode ";
                join = " INNER JOIN dlyndx main ON main.Vchcode = A.Vchcode ";
            }
            else if (vchType == (int)E_ExpressSource.SalesOrder)
            {
                // Sales orders read BakDlyOrder by vchcode; the final else reads dlysale directly.
                dlyData = " BakDlyOrder ";
                sqlInfo = " vchcode ";
            }
            else
            {
                dlyData = " dlysale ";
                sqlInfo = " vchcode ";
            }
            // Bound as text and compared with the key column chosen above.
            Db.AddParameter("@Vchcode", vchcode);
            // sqlBuyInfo is empty, so {1} adds nothing; skuInfo fills {2}.
            return Db.ExecuteSQL(string.Format(context, dlyData, sqlBuyInfo, skuInfo, sqlInfo, join));
        }

        #endregion

        #region 奇峰
        /// <summary>
        /// 获取奇峰打印数据
        /// </summary>
        /// <param name="queryModel">查询条件</param>
        /// <returns>奇峰结果集</returns>
        public DataTable QueryQFListData(ExpressPrintManageQueryModel queryModel)
        {
            string table = string.Empty;
            string whereSql = string.Empty;
            string vchcode = string.Empty;

            // Null falls back to ECreateTime before validation.
            string orderField = queryModel.OrderField ?? "ECreateTime";
            orderField = CheckOrderField(orderField);
            string billTypeSql = string.Empty;
            // Order-side types read OrderIndex with Draft 0; UnAudit and Audit read vBillIndex
            // limited to billtype 11.
            switch (queryModel.OrderType)
            {
                case (int)E_OrderType.Sales:
                    table = " OrderIndex ";
                    vchcode = " 0 ";
                    break;
                case (int)E_OrderType.UnAudit:
                    table = " vBillIndex ";
                    whereSql = " AND draft = 1 ";
                    vchcode = " bill.draft ";
                    // Lands in {2} after the btype join, extending its ON condition; because the
                    // join is inner, it still filters rows.
                    billTypeSql = " AND bill.billtype = 11 ";
                    break;
                case (int)E_OrderType.Audit:
                    table = " vBillIndex ";
                    // All keeps RedWord 0 and 1 but only where IsRedWordNew is 0. RedWord keeps
                    // RedWord 1 with IsRedWordNew 0. Any other value keeps RedWord 0 with no
                    // IsRedWordNew test.
                    if (queryModel.IsRed == (int)E_Check_RedType.All)
                    {
                        whereSql = " AND draft = 0 AND RedWord IN (0,1) AND IsRedWordNew = 0  ";
                    }
                    else if (queryModel.IsRed == (int)E_Check_RedType.RedWord)
                    {
                        whereSql = " AND draft = 0 AND RedWord = 1 AND IsRedWordNew = 0  ";
                    }
                    else
                    {
                        whereSql = " AND draft = 0 AND RedWord = 0 ";
                    }
                    vchcode = " bill.draft ";
                    billTypeSql = " AND bill.billtype = 11 ";
                    break;
                case (int)E_OrderType.SalesOrder:
                    table = " OrderIndex ";
                    vchcode = " 0 ";
                    break;
                default:
                    table = " OrderIndex ";
                    vchcode = " 0 ";
                    break;
            }

            // The QF builder is used because this schema keys warehouses and customers by Rec.
            var whereSqlParams = CreateQFWhereSql(queryModel);
            // QF schema: BillID serves as Vchcode, Billcode as Number and krec as KTypeID, and
            // customers and stores join on Rec. There is no area-table join. Express rows must
            // match both BillCode and BillID. Argument order is the same as in the FX query.
            var sql = string.Format(@";With Data AS(
                                    SELECT 0 as Mult,CASE WHEN bill.billtype = 300 THEN 0 ELSE {0} END AS Draft,orderprint.BillNO,orderprint.IsLogisticsPrint,LogisticsPrintDate,bill.BillID AS Vchcode,
	                                CASE WHEN bill.billtype = 300 THEN '销售订单' ELSE '销售出库单' END AS BillType,
	                                bill.Billcode AS Number,bill.billtype AS VchType,btype.UserCode AS BtypeCode,btype.FullName AS BtypeName,
                                    orderprint.LinkMan AS Receiver,orderprint.LinkMobile AS MTel,
                                    orderprint.AreaName + orderprint.Address AS Address,orderprint.LinkTel AS Tel,
                                    BillDate AS ECreateTime,stock.FullName AS WhsName,bill.krec AS KTypeID ,bill.Comment AS Summary,
                                    ISNULL(orderprint.vchcode,'0') hasBuyer,orderprint.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,orderprint.LogistBTypeCode,TemplateID,orderprint.TypeID,bill.Explain AS Comment,
                                    orderprint.IsMultPackage ,(select count(*) from plu_OrderExpresspackage where billno = orderprint.billno) AS PackageCount 
                                    FROM {1} bill 
                                    INNER JOIN dbo.btype btype ON btype.Rec = bill.BRec  
		                                {2}
                                    INNER JOIN dbo.Stock stock ON stock.Rec = bill.KRec
                                    LEFT JOIN Plu_OrderExpressInfo orderprint ON bill.BillCode = orderprint.Number  and bill.BillID = orderprint.Vchcode 
                                    WHERE  bill.BillDate between @StartTime and @EndTime {3} {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {5}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    select * from PageData 
                ", vchcode, table, billTypeSql, whereSqlParams, whereSql, orderField);

            // The same paging parameters as the other list queries.
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            var allResult = Db.ExecuteSQL(sql);//返回所有结果行
            // Bills without an express row go on to ConfigQFOrderPrintData.
            var dr = allResult.Select("hasBuyer = '0'");
            ConfigQFOrderPrintData(dr, queryModel.OrderType, ref allResult);
            return allResult;
        }

        /// <summary>
        /// 获取奇峰打印买家信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="orderType"></param>
        private void ConfigQFOrderPrintData(DataRow[] dt, int orderType, ref DataTable allList)
        {
            // Read-back with the list aliases; the inserts below append a VchType condition to its
            // WHERE.
            string getBuyerOrderSql = " SELECT BillNO, IsLogisticsPrint, LogisticsPrintDate, LinkMan AS Receiver, LinkMobile AS MTel, AreaName + Address AS Address, LinkTel AS Tel, LogistBTypeName, LogistBillCode, LogistBTypeID, LogistBTypeCode, TemplateID, TypeID, IsMultPackage FROM Plu_OrderExpressInfo where Vchcode = @Vchcode ";
            // Sales-order insert from OrderIndex billtype 300. The read-back gets ' AND VchType =
            // 300' appended, so it returns only this type's row for the Vchcode. The select list
            // has no aliases, which does not matter because INSERT ... SELECT maps by position.
            string insertBuyerOrderSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.billid AS Vchcode,bill.billtype,bill.billcode,isnull(areainfo.AreaID,0) AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM OrderIndex bill 
		                                        INNER JOIN dbo.btype btype ON btype.rec = bill.brec 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.brec 
		                                        WHERE bill.billtype = 300 AND bill.billid = @Vchcode " + getBuyerOrderSql + " AND VchType = 300 ";

            // Same insert for vBillIndex billtype 11, with a read-back limited to VchType 11.
            string insertBuyerSql = @" INSERT INTO dbo.Plu_OrderExpressInfo
			                                        ( Vchcode ,
			                                          VchType,
			                                          Number ,
			                                          AreaID ,
			                                          Province ,
			                                          City ,
			                                          District ,
			                                          AreaName ,
			                                          Address ,
			                                          PostCode ,
			                                          LinkMan ,
			                                          LinkTel ,
			                                          LinkMobile
			                                        )
	                                        SELECT TOP 1 bill.billid AS Vchcode,bill.billtype,bill.billcode,isnull(areainfo.AreaID,0) AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1 FROM vBillIndex bill 
		                                        INNER JOIN dbo.btype btype ON btype.rec = bill.brec 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.brec 
		                                        WHERE bill.billtype = 11 AND bill.billid = @Vchcode " + getBuyerOrderSql + " AND VchType = 11 ";
            foreach (var row in dt)
            {
                // Both statements filter on @Vchcode, which holds the bill's BillID.
                Db.AddParameter("@Vchcode", row["Vchcode"].ToString());
                Db.AddParameter("@Number", row["Number"].ToString());
                // Sales gets the OrderIndex insert and every other order type gets the vBillIndex
                // insert.
                var firstRow = Db.ExecuteFirstRowSQL(orderType == (int)E_OrderType.Sales ? insertBuyerOrderSql : insertBuyerSql);
                // Copies by column name into every list row with this Vchcode.
                foreach (var insertRow in allList.Rows)
                {
                    if (((DataRow)insertRow)["Vchcode"].ToString() == row["Vchcode"].ToString())
                    {
                        foreach (var c in firstRow.Table.Columns)
                        {
                            var colName = ((DataColumn)c).ColumnName;
                            ((DataRow)insertRow)[colName] = firstRow[colName];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取奇峰打印查询条件语句
        /// </summary>
        /// <param name="queryParams">打印查询参数</param>
        /// <returns>返回打印查询条件语句</returns>
        private StringBuilder CreateQFWhereSql(ExpressPrintManageQueryModel queryParams)
        {
            // Same filters as the FX builder, except that warehouse and customer use this schema's
            // KRec and BRec keys.
            StringBuilder whereSql = new StringBuilder(" ");
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                whereSql.Append(" AND bill.BillCode LIKE  '%' + @BillCode + '%'  ");
                Db.AddParameter("@BillCode", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WhsID))
            {
                // The warehouse id is compared with KRec, the column the list joins Stock on.
                whereSql.Append(" AND bill.KRec = @WhsID ");
                Db.AddParameter("@WhsID", queryParams.WhsID);
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                // The customer id is compared with BRec, the column the list joins btype on.
                whereSql.Append(" AND bill.BRec = @BTypeID ");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (!string.IsNullOrEmpty(queryParams.LogistBTypeID))
            {
                whereSql.Append(" AND orderprint.LogistBTypeID = @LogistBTypeID ");
                Db.AddParameter("@LogistBTypeID", queryParams.LogistBTypeID);
            }
            if (queryParams.IsPrint != (int)E_ExpressPrintStatus.AllStatus)
            {
                whereSql.Append(" AND IsLogisticsPrint = @IsPrint ");
                Db.AddParameter("@IsPrint", queryParams.IsPrint);
            }
            if (!string.IsNullOrEmpty(queryParams.QueryAddress))
            {
                whereSql.Append(" AND (orderprint.AreaName + orderprint.Address) LIKE  '%' + @QueryAddress + '%'  ");
                Db.AddParameter("@QueryAddress", queryParams.QueryAddress);
            }
            if (!string.IsNullOrEmpty(queryParams.MTel))
            {
                whereSql.Append(" AND orderprint.LinkMobile LIKE  '%' + @MTel + '%'  ");
                Db.AddParameter("@MTel", queryParams.MTel);
            }
            if (!string.IsNullOrEmpty(queryParams.Tel))
            {
                whereSql.Append(" AND orderprint.LinkTel LIKE  '%' + @Tel + '%'  ");
                Db.AddParameter("@Tel", queryParams.Tel);
            }
            if (!string.IsNullOrEmpty(queryParams.Receiver))
            {
                whereSql.Append(" AND orderprint.LinkMan LIKE  '%' + @Receiver + '%'  ");
                Db.AddParameter("@Receiver", queryParams.Receiver);
            }
            if (!string.IsNullOrEmpty(queryParams.LogistBillCode))
            {
                whereSql.Append(" AND Exists(select 1 from plu_OrderExpresspackage where packagecode LIKE  '%' + @LogistBillCode + '%' and billno = orderprint.billno )    ");
                Db.AddParameter("@LogistBillCode", queryParams.LogistBillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.Summary))
            {
                // Summary maps to the bill's Comment column, as the list query aliases it.
                whereSql.Append(" AND bill.Comment LIKE  '%' + @Summary + '%'  ");
                Db.AddParameter("@Summary", queryParams.Summary);
            }
            if (!string.IsNullOrEmpty(queryParams.Comment))
            {
                // Comment maps to the bill's Explain column.
                whereSql.Append(" AND bill.Explain LIKE  '%' + @Comment + '%'  ");
                Db.AddParameter("@Comment", queryParams.Comment);
            }
            if (!string.IsNullOrEmpty(queryParams.PackageCount))
            {
                whereSql.Append(" AND (select Count(*) from plu_OrderExpresspackage where billno = orderprint.billno ) = @PackageCount  ");
                Db.AddParameter("@PackageCount", queryParams.PackageCount);
            }
            return whereSql;
        }

        /// <summary>
        /// 获取奇峰打印明细
        /// </summary>
        public DataTable QueryQFDetail(string vchcode, int vchType, int draft, string kTypeID)
        {
            // Placeholders: {0} table, {1} price column, {2} column returned as DetailID. Lines
            // whose total is 0 are flagged as gifts. SKUCode is always '0' and SKUName is the base
            // unit name. @BillNumberId is compared with BillId, the value the QF list returns as
            // Vchcode.
            var context = @" select B.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,{1} Price,a.Qty AS BaseQty
                            ,B.Unit1 AS BaseUnit
                            , B.BarCode AS BarCode
                            ,B.Rec AS Sku_ErpID,'0' AS SKUCode ,B.Unit1 AS SKUName
                            ,A.Comment,{2} AS DetailID ,Qty AS Qty
                            , case when total = 0 then 1 else 0 end AS IsGift 
                            ,B.Unit2 AS Unit
                            from {0} A 
                            Inner JOIN ptype B ON A.PRec = b.Rec 
                            WHERE BillId = @BillNumberId ";
            // The defaults match the Sales case and stay in effect for an unknown vchType.
            var showType = " salebill ";
            var showTypeGoods = " saleprice ";
            var showTypeDetailId = " saleid ";

            // Sales reads salebill with saleprice and saleid; Bill reads OrderBill with price and
            // BillId. Other values only reset the table.
            switch (vchType)
            {
                case (int)E_ExpressSource.Sales:
                    showType = " salebill ";
                    showTypeGoods = " saleprice ";
                    showTypeDetailId = " saleid ";
                    break;
                case (int)E_ExpressSource.Bill:
                    showType = " OrderBill ";
                    showTypeGoods = " price ";
                    showTypeDetailId = " BillId ";
                    break;
                default:
                    showType = " salebill ";
                    break;
            }
            // draft and kTypeID do not affect this query.
            Db.AddParameter("@BillNumberId", vchcode);
            return Db.ExecuteSQL(string.Format(context, showType, showTypeGoods, showTypeDetailId));
        }

        #endregion

        #region 通用功能

        /// <summary>
        /// 获取物流公司起始编码
        /// </summary>
        /// <param name="btypeCode">客户编码</param>
        /// <returns>起始编码</returns>
        public string LogistBillStartCode(string btypeCode)
        {
            // Looks up the carrier's stored start code by its code.
            var sql = @" SELECT StartCode FROM Plu_LogistBtype WHERE LogistBTypeCode = @BTypeCode ";
            Db.AddParameter("@BTypeCode", btypeCode);
            var dict = Db.SelectFirstRow(sql);
            // An unknown carrier code gives an empty string rather than null.
            if (dict == null)
            {
                return "";
            }
            return dict["StartCode"].ToString();
        }

        /// <summary>
        /// 获取取消后的数据
        /// </summary>
        /// <param name="billNos">绑定单号</param>
        /// <returns>取消的单据</returns>
        public DataTable GetCancelData(List<long> billNos)
        {
            string sql = string.Empty;
            // Returns the carrier code, waybill, template and serial number of an express row
            // whose TypeID is not 1; ISNULL gives '' for a missing carrier code or waybill.
            sql = @" SELECT isnull(LogistBTypeCode,'') as LogistBTypeCode,isnull(LogistBillCode,'') as LogistBillCode,TemplateID,BillNO,OrderSerialNo FROM Plu_OrderExpressInfo WHERE TypeID <> 1 AND BillNO = @BillNO  ";
            // Binds billNos[0] only; an empty list throws ArgumentOutOfRangeException before any
            // query runs.
            Db.AddParameter("@BillNO", billNos[0]);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 批量修改收货信息
        /// </summary>
        public ResultData BatchUpdateBuyInfo(List<long> idList, string operatorID, SysSetGridModel sysConfig, Func<string, bool, bool, string[]> analyzeAddress)
        {
            // Failure is reported through IsSuccess instead of an exception reaching the caller.
            var result = new ResultData();
            try
            {
                // Stays empty if DefaultSetting.Product matches none of the blocks below.
                string updateSql = string.Empty;
                // Each product block refreshes the receiver fields from the area row of the bill's
                // customer, with the stored VchType choosing the order table or the bill table.
                // For this schema the bill-side join uses the uniqueID cast that the HH list
                // stores as Vchcode.
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BaoLong)
                {
                    updateSql = @" DECLARE @VchType INT
                                SET @VchType = (SELECT VchType FROM Plu_OrderExpressInfo WHERE BillNO = @BillNO)
                                IF (@VchType = 8)
                                BEGIN 
	                                UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
		                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN DlyNdxOrder bill ON bill.Number = Plu_OrderExpressInfo.Number AND bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.VchType = Plu_OrderExpressInfo.VchType
		                                INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
		                                WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END
                                ELSE
                                BEGIN
	                                UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
		                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dlyndx bill ON bill.Number = Plu_OrderExpressInfo.Number AND cast(bill.uniqueID as varchar(256)) = Plu_OrderExpressInfo.Vchcode AND bill.VchType = Plu_OrderExpressInfo.VchType
		                                INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
		                                WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END ";
                }
                // Same refresh for this schema, matching the bill on Vchcode and Number, with
                // VchType 8 meaning a sales order.
                if (DefaultSetting.Product == ERPProduct.FengZheng)
                {
                    updateSql = @" DECLARE @VchType INT
                                SET @VchType = (SELECT VchType FROM Plu_OrderExpressInfo WHERE BillNO = @BillNO)
                                IF (@VchType = 8)
                                BEGIN 
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.DlyNdxOrder bill ON bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.Number = Plu_OrderExpressInfo.Number 
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END
                                ELSE
                                BEGIN
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.Number = Plu_OrderExpressInfo.Number 
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END ";
                }
                // Identical statement for another product that shares the DlyNdxOrder and dlyndx
                // layout.
                if (DefaultSetting.Product == ERPProduct.ValviLixBa)
                {
                    updateSql = @" DECLARE @VchType INT
                                SET @VchType = (SELECT VchType FROM Plu_OrderExpressInfo WHERE BillNO = @BillNO)
                                IF (@VchType = 8)
                                BEGIN 
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.DlyNdxOrder bill ON bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.Number = Plu_OrderExpressInfo.Number 
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END
                                ELSE
                                BEGIN
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.Number = Plu_OrderExpressInfo.Number 
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END ";
                }
                // VchType 300 marks sales orders here. Bills join on BillCode, BillId and
                // billtype, and customers join via BRec.
                if (DefaultSetting.Product == ERPProduct.QiFeng)
                {
                    updateSql = @" DECLARE @VchType INT
                                SET @VchType = (SELECT VchType FROM Plu_OrderExpressInfo WHERE BillNO = @BillNO)
                                IF (@VchType = 300)
                                BEGIN 
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.OrderIndex bill ON bill.BillCode = Plu_OrderExpressInfo.Number AND bill.BillId = Plu_OrderExpressInfo.Vchcode AND bill.billtype = Plu_OrderExpressInfo.VchType
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.BRec
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END
                                ELSE
                                BEGIN
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN vBillIndex bill ON bill.BillCode = Plu_OrderExpressInfo.Number AND bill.BillId  = Plu_OrderExpressInfo.Vchcode AND bill.billtype = Plu_OrderExpressInfo.VchType
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.BRec
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END ";
                }

                // Each id gets its own update-and-log batch. Ids finished before an exception keep
                // their changes, because the catch only sets IsSuccess to false.
                foreach (var id in idList)
                {
                    // The SQL is rebuilt for each id because a previous id may have replaced it
                    // with the parsed-address UPDATE.
                    if (DefaultSetting.Product == ERPProduct.FangXin)
                    {
                        // VchType 300 selects OrderIndex; other types use BillIndex, matched on
                        // BillCode, BillNumberId and billtype.
                        updateSql = @" DECLARE @VchType INT
                                SET @VchType = (SELECT VchType FROM Plu_OrderExpressInfo WHERE BillNO = @BillNO)
                                IF (@VchType = 300)
                                BEGIN 
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.OrderIndex bill ON bill.BillCode = Plu_OrderExpressInfo.Number AND bill.BillNumberId = Plu_OrderExpressInfo.Vchcode AND bill.billtype = Plu_OrderExpressInfo.VchType
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.DealBTypeID
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END
                                ELSE
                                BEGIN
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.BillIndex bill ON bill.BillCode = Plu_OrderExpressInfo.Number AND bill.BillNumberId  = Plu_OrderExpressInfo.Vchcode AND bill.billtype = Plu_OrderExpressInfo.VchType
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.DealBTypeID
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END ";
                        // @BillNO is needed by the buyer lookup just below.
                        Db.AddParameter("@BillNO", id);
                        // Reads the receiver text typed on the BillIndex bill that this express
                        // row points to.
                        var sqlArea = "SELECT B.LinkMan, B.LinkTel, B.LinkAddr FROM billindex B LEFT JOIN Plu_OrderExpressInfo P ON B.billcode = p.number and b.billnumberid = p.vchcode Where p.BillNO = @BillNO ";
                        var buyerFirstRow = Db.ExecuteFirstRowSQL(sqlArea);
                        // The parsed path needs usetransport to be "1", the same switch
                        // ConfigFXOrderPrintData reads.
                        var useTransport = Db.ExecuteScalerSQL("SELECT SubValue FROM sysdata WHERE SubName = 'usetransport'");
                        // The null-conditional read makes a missing bill look like a blank
                        // address, so the area-based update is kept.
                        if (!string.IsNullOrWhiteSpace(buyerFirstRow?["LinkAddr"].ToString()) && useTransport.ToString() == "1")
                        {
                            // The flags tell analyzeAddress which of the bill's contact and phone
                            // are blank.
                            var anaylyzeDict = analyzeAddress(buyerFirstRow["LinkAddr"].ToString(), string.IsNullOrWhiteSpace(buyerFirstRow["LinkMan"].ToString()), string.IsNullOrWhiteSpace(buyerFirstRow["LinkTel"].ToString()));
                            // A null result keeps the area-based update for this id.
                            if (anaylyzeDict != null)
                            {
                                // Same positional layout as in ConfigFXOrderPrintData; the bill's
                                // own contact and phone win over parsed values.
                                int areaID = int.Parse(anaylyzeDict[0]);
                                string province = anaylyzeDict[1];
                                string city = anaylyzeDict[2];
                                string district = anaylyzeDict[3];
                                string areaName = anaylyzeDict[4];
                                string address = anaylyzeDict[5];
                                string postCode = anaylyzeDict[6];
                                string linkman = buyerFirstRow["LinkMan"].ToString();
                                string linkTel = buyerFirstRow["LinkTel"].ToString();
                                if (string.IsNullOrWhiteSpace(buyerFirstRow["LinkMan"].ToString()))
                                {
                                    linkman = anaylyzeDict[7];
                                }
                                if (string.IsNullOrWhiteSpace(buyerFirstRow["LinkTel"].ToString()))
                                {
                                    linkTel = anaylyzeDict[8];
                                }
                                // Bound for the direct UPDATE that replaces the area-based
                                // statement.
                                Db.AddParameter("@AreaID", areaID);
                                Db.AddParameter("@Province", province);
                                Db.AddParameter("@City", city);
                                Db.AddParameter("@District", district);
                                Db.AddParameter("@AreaName", areaName);
                                Db.AddParameter("@Address", address);
                                Db.AddParameter("@PostCode", postCode);
                                Db.AddParameter("@LinkMan", linkman);
                                Db.AddParameter("@LinkTel", linkTel);
                                // Replaces the area-based statement for this id only; LinkMobile
                                // is set from @LinkTel, and AreaID is stored too.
                                updateSql = @"UPDATE Plu_OrderExpressInfo SET Address = @Address, PostCode = @PostCode, LinkMan = @LinkMan, LinkTel = @LinkTel, Province = @Province, City = @City, District = @District, AreaName = @AreaName, LinkMobile = @LinkTel, AreaID = @AreaID 
                                    WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO ";
                            }
                        }
                    }
                    // VchType 151 marks sales orders in this schema; the area-based statement is
                    // rebuilt for each id.
                    if (DefaultSetting.Product == ERPProduct.CuMei || DefaultSetting.Product == ERPProduct.MaiYi)
                    {
                        updateSql = @" DECLARE @VchType INT
                                SET @VchType = (SELECT VchType FROM Plu_OrderExpressInfo WHERE BillNO = @BillNO)
                                IF (@VchType = 151)
                                BEGIN 
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.DlyNdxOrder bill ON bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.Number = Plu_OrderExpressInfo.Number 
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END
                                ELSE
                                BEGIN
                                    UPDATE Plu_OrderExpressInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                                Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1 FROM Plu_OrderExpressInfo 
                                        INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_OrderExpressInfo.Vchcode AND bill.Number = Plu_OrderExpressInfo.Number 
                                        INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                        WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO 
                                END ";
                        // In Visbility mode the configured user-defined field is parsed. Blank
                        // text or a null parse result keeps the area-based update.
                        if (sysConfig.LogiscBuyerSource == (int)E_LogiscBuyerSource.Visbility)
                        {
                            Db.AddParameter("@BillNO", id);
                            // Reads the bill key and type stored on the express row; GetAnalyzeStr
                            // needs both.
                            var sqlVisibility = "SELECT Vchcode, vchtype FROM Plu_OrderExpressInfo Where BillNO = @BillNO ";
                            var firstRow = Db.ExecuteFirstRowSQL(sqlVisibility);
                            // The stored vchtype picks the order or bill field mapping in
                            // GetAnalyzeStr: "151" means the DlyNdxOrder field.
                            var analyzeStr = GetAnalyzeStr(sysConfig, firstRow["vchtype"].ToString() == "151", firstRow["Vchcode"].ToString());
                            if (!string.IsNullOrWhiteSpace(analyzeStr))
                            {
                                // Both flags are true, so the parsed contact and phone are used as
                                // returned.
                                var anaylyzeDict = analyzeAddress(analyzeStr, true, true);
                                if (anaylyzeDict != null)
                                {
                                    // Same positional layout as in ConfigCMOrderPrintData.
                                    int areaID = int.Parse(anaylyzeDict[0]);
                                    string province = anaylyzeDict[1];
                                    string city = anaylyzeDict[2];
                                    string district = anaylyzeDict[3];
                                    string areaName = anaylyzeDict[4];
                                    string address = anaylyzeDict[5];
                                    string postCode = anaylyzeDict[6];
                                    string linkman = anaylyzeDict[7];
                                    string linkTel = anaylyzeDict[8];
                                    Db.AddParameter("@AreaID", areaID);
                                    Db.AddParameter("@Province", province);
                                    Db.AddParameter("@City", city);
                                    Db.AddParameter("@District", district);
                                    Db.AddParameter("@AreaName", areaName);
                                    Db.AddParameter("@Address", address);
                                    Db.AddParameter("@PostCode", postCode);
                                    Db.AddParameter("@LinkMan", linkman);
                                    Db.AddParameter("@LinkTel", linkTel);
                                    // Direct UPDATE with the parsed values for this id; LinkMobile
                                    // takes @LinkTel.
                                    updateSql = @"UPDATE Plu_OrderExpressInfo SET Address = @Address, PostCode = @PostCode, LinkMan = @LinkMan, LinkTel = @LinkTel, Province = @Province, City = @City, District = @District, AreaName = @AreaName, LinkMobile = @LinkTel, AreaID = @AreaID 
                                    WHERE dbo.Plu_OrderExpressInfo.BillNO = @BillNO ";
                                }
                            }
                        }
                    }
                    // The log row is appended to whichever update was chosen, so both run in one
                    // batch; with no matching product, only the log is written. The literal means
                    // 'batch edit receiver information'.
                    var insertLogSql = @" INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'批量修改收货信息',@OperatorID) ";
                    // Bound again after the lookups above, right before the batch that uses it.
                    Db.AddParameter("@BillNO", id);
                    Db.AddParameter("@OperatorID", operatorID);
                    // The chosen update and the log insert run together for this id.
                    Db.ExecuteNonQuerySQL(updateSql + insertLogSql);
                }
                // Reached only when every id ran without an exception.
                result.IsSuccess = true;
                return result;
            }
            catch (Exception)
            {
                result.IsSuccess = false;
                return result;
            }
        }

        /// <summary>
        /// 修改物流公司
        /// </summary>
        /// <param name="printData">打印数据</param>
        public void ModifyLogisticInfo(List<long> listCancelResult, PrintData printData, string operatorID, SysSetGridModel sysConfig)
        {
            string updateSql = string.Empty;
            string updateSqlFirm = string.Empty;
            // Used when a new waybill code is given. The package row for the current
            // LogistBillCode is deleted first, because that join needs the old code, which the
            // UPDATE overwrites. The express row then takes the new carrier and code with
            // TemplateID 0 and TypeID 1. One package row is inserted for the new code, and the
            // change is logged as 修改物流信息 (edit logistics information).
            updateSql = @" 
                            delete a from Plu_OrderExpressPackage a inner join Plu_OrderExpressInfo b on a.BillNO = b.BillNO and a.PackageCode = b.LogistBillCode
							where a.BillNO = @BillNO

                            UPDATE Plu_OrderExpressInfo SET LogistBTypeCode = @LogistBTypeCode,
                                LogistBTypeID = @LogistBTypeID,LogistBTypeName = @LogistBTypeName,
                                LogistBillCode = @LogistBillCode,TemplateID = 0,TypeID = 1,ObjectID = '' FROM Plu_OrderExpressInfo express 
		                    WHERE express.BillNO = @BillNO 
                            
                            insert into Plu_OrderExpressPackage (BillNO,ExpressID,TemplateID,PackageCode,PrintDate)	
				            values (@BillNO,1,1,@LogistBillCode,GETDATE())	

                            INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'修改物流信息',@OperatorID) ";
            // Used when the new code is empty. The package row of the old code is deleted only if
            // it is the sole match; then the same update and log run, without inserting a package.
            updateSqlFirm = @" 
                           -- 只包含一条记录则把包裹表也一并清空
                           if (select count(*) from Plu_OrderExpressPackage a inner join Plu_OrderExpressInfo b on a.BillNO = b.BillNO and a.PackageCode = b.LogistBillCode
							where a.BillNO = @BillNO ) = 1
                                delete a from Plu_OrderExpressPackage a inner join Plu_OrderExpressInfo b on a.BillNO = b.BillNO and a.PackageCode = b.LogistBillCode
							        where a.BillNO = @BillNO

                            UPDATE Plu_OrderExpressInfo SET LogistBTypeCode = @LogistBTypeCode,
                                LogistBTypeID = @LogistBTypeID,LogistBTypeName = @LogistBTypeName,
                                LogistBillCode = @LogistBillCode,TemplateID = 0,TypeID = 1,ObjectID = '' FROM Plu_OrderExpressInfo express 
		                    WHERE express.BillNO = @BillNO 
                           

                            INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'修改物流信息',@OperatorID) ";
            // Each bill is updated on its own with the same carrier data, and the parameters are
            // bound again on each pass.
            foreach (var billNO in listCancelResult)
            {
                Db.AddParameter("@LogistBTypeName", printData.LogistBTypeName);
                Db.AddParameter("@LogistBTypeID", printData.LogistBTypeID);
                Db.AddParameter("@LogistBTypeCode", printData.LogistBTypeCode);
                Db.AddParameter("@BillNO", billNO);
                Db.AddParameter("@LogistBillCode", printData.LogistBillCode);
                Db.AddParameter("@OperatorID", operatorID);
                // An empty code chooses the statement that adds no package row.
                if (string.IsNullOrEmpty(printData.LogistBillCode))
                {
                    Db.ExecuteNonQuerySQL(updateSqlFirm);
                }
                else
                {
                    Db.ExecuteNonQuerySQL(updateSql);
                }
                // With no waybill number, parcels whose ExpressID equals this billNO are also
                // removed.
                if (string.IsNullOrEmpty(printData.LogistBillCode))
                {
                    DBUtils.Delete(this, "Plu_OrderExpressPackage", new ExpressPackage() { ExpressID = billNO },
                        new string[] { "ExpressID" });
                }
            }
            // With LogistWrite on, for the product whose bills sit in DlyNdxOrder and dlyndx keyed
            // by Vchcode and uniqueID, the carrier name and every package code are written into
            // the bill's summary.
            if (sysConfig.LogistWrite == 1)
            {
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BaoLong)
                {
                    // Builds '{物流公司:name,物流单号：code1,code2,}' (company, waybill numbers). FOR XML
                    // PATH('') joins the codes, each followed by a comma. If either part is NULL,
                    // the whole concatenation is NULL and ISNULL makes it ''. The variable holds
                    // 256 characters. Both the order and bill tables are updated through the
                    // express row's keys.
                    var updateHHLogSql = @" 
                            declare @summary varchar(256)
							set @summary = isnull( (select '{物流公司:' + LogistBTypeName AS LogistBTypeName from Plu_OrderExpressInfo where BillNO = @BillNO) 
								+ ',物流单号：' + (SELECT PackageCode + ',' FROM Plu_OrderExpressPackage WHERE BillNO = @BillNO FOR XML PATH('') )
								+ '}' ,'')
                
                            UPDATE DlyNdxOrder SET summary = @summary from DlyNdxOrder bill 
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.Vchcode as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO

							UPDATE dlyndx SET summary = @summary from dlyndx bill 
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.uniqueID as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO ";
                    // Runs the summary write once per changed bill.
                    foreach (var billNO in listCancelResult)
                    {
                        Db.AddParameter("@BillNO", billNO);
                        Db.ExecuteNonQuerySQL(updateHHLogSql);
                    }
                }
            }
            // With LogisticReturn on, the carrier name and codes go into configurable UserDefined
            // fields instead of the summary.
            if (sysConfig.LogisticReturn == 1)
            {
                if (DefaultSetting.Product == ERPProduct.CuMei || DefaultSetting.Product == ERPProduct.MaiYi)
                {
                    // @company is '{物流公司:name}' and @billCode is '{物流单号：codes,}', each '' when its
                    // part is NULL. Both tables use the field numbers from
                    // LogisticReturn_SaleOrder, which GetUserDefined turns into column names. Here
                    // dlyndx is joined on Vchcode.
                    var updateHHLogSql = @" 
                            declare @company varchar(256)
                            declare @billCode varchar(256)
							set @company = isnull( (select '{物流公司:' + LogistBTypeName from Plu_OrderExpressInfo where BillNO = @BillNO) 
								+ '}','')
                            set @billCode = isnull('{物流单号：' + (SELECT  PackageCode + ',' FROM Plu_OrderExpressPackage WHERE BillNO = @BillNO FOR XML PATH('') )
								+ '}','')
                            
                            UPDATE DlyNdxOrder SET " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.Company) + " = @company, " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.LogisticCode) + " = @billCode from DlyNdxOrder bill " + @"
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.Vchcode as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO

							UPDATE dlyndx SET " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.Company) + " = @company, " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.LogisticCode) + " = @billCode from dlyndx bill " + @"
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.Vchcode as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO ";
                    // Runs the field write once per changed bill.
                    foreach (var billNO in listCancelResult)
                    {
                        Db.AddParameter("@BillNO", billNO);
                        Db.ExecuteNonQuerySQL(updateHHLogSql);
                    }
                }
            }
        }

        /// <summary>
        /// 保存修改的收货信息
        /// </summary>
        /// <param name="buyerInfo">买家信息</param>
        /// <param name="operatorID">操作人员</param>
        public void SaveBuyInfo(BuyerSaveModel buyerInfo, string operatorID)
        {
            try
            {
                // Overwrites every receiver field of one express row and logs 保存买家信息 (save buyer
                // information) in the same batch; the log time comes from GetDate().
                var sql = @" UPDATE Plu_OrderExpressInfo SET AreaID = @AreaID,Province = @Province,City = @City,District = @District,
									AreaName = @AreaName,Address = @Address,PostCode = @PostCode,
									LinkMan = @LinkMan,LinkTel = @LinkTel,LinkMobile = @LinkMobile
									WHERE BillNO = @BillNO 
                                INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'保存买家信息',@OperatorID)";
                // Every value from buyerInfo is bound, so blank fields overwrite stored ones.
                Db.AddParameter("@AreaID", buyerInfo.AreaID);
                Db.AddParameter("@Province", buyerInfo.Province);
                Db.AddParameter("@City", buyerInfo.City);
                Db.AddParameter("@District", buyerInfo.District);
                Db.AddParameter("@AreaName", buyerInfo.AreaName);
                Db.AddParameter("@Address", buyerInfo.Address);
                Db.AddParameter("@PostCode", buyerInfo.PostCode);
                Db.AddParameter("@LinkMan", buyerInfo.LinkMan);
                Db.AddParameter("@LinkMobile", buyerInfo.LinkMobile);
                Db.AddParameter("@LinkTel", buyerInfo.LinkTel);
                Db.AddParameter("@LogDate", DateTime.Now.ToString());
                Db.AddParameter("@BillNO", buyerInfo.BillNO);
                Db.AddParameter("@OperatorID", operatorID);
                Db.ExecuteNonQuerySQL(sql);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 更新打印信息
        /// </summary>
        /// <param name="billNos">打印成功的单号</param>
        /// <param name="printData">打印数据</param>
        /// <param name="operatorID">当前操作员</param>
        public ResultData UpdatePrintInfo(string billNos, PrintList printData, string operatorID)
        {
            var result = new ResultData();
            try
            {
                // One log row per printed entry, with the text built below.
                var insetLogSql = @" INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),@Content,@OperatorID) ";
                var context = string.Empty;
                string reprintContext = string.Empty;
                string multContext = string.Empty;
                // Every type except Logistics involves printing, so only then are the bills
                // flagged as printed with the current time.
                if (printData.ExpressPrintType != (int)E_ExpressPrintType.Logistics)
                {
                    var sql = " Update Plu_OrderExpressInfo Set IsLogisticsPrint = 1, LogisticsPrintDate = @Now WHERE BillNO IN ({0}) ";
                    Db.AddParameter("@Now", DateTime.Now);
                    // billNos passes through ToBillNoList; a non-numeric entry throws and is
                    // reported as IsSuccess false.
                    Db.ExecuteNonQuerySQL(String.Format(sql, ToBillNoList(billNos)));
                }
                //循环各个单据
                foreach (var print in printData.ListPrint)
                {
                    // A reprinted bill's log text starts with the reason, and multi-package prints
                    // add 一单多包裹 (one order, several packages).
                    reprintContext = print.IsRepeat ? printData.RepeatPrintReason : "";
                    multContext = printData.IsMult ? "一单多包裹" : "";
                    // The three templates mean 'only filled waybill number', 'filled waybill
                    // number and printed' and 'only printed waybill'. With reason R, no
                    // multi-package, carrier C and code 123, a Print entry reads 'R
                    // 【C】仅打印物流单【123】'. A type matching none keeps the previous text.
                    if (printData.ExpressPrintType == (int)E_ExpressPrintType.Logistics)
                    {
                        context = reprintContext + String.Format("{2}【{0}】仅填写物流单号【{1}】", print.LogistBTypeName, print.LogistBillCode, multContext);
                    }
                    if (printData.ExpressPrintType == (int)E_ExpressPrintType.LogisticsPrint)
                    {
                        context = reprintContext + String.Format(" {2}【{0}】填写物流单号并打印【{1}】", print.LogistBTypeName, print.LogistBillCode, multContext);
                    }
                    if (printData.ExpressPrintType == (int)E_ExpressPrintType.Print)
                    {
                        context = reprintContext + String.Format(" {2}【{0}】仅打印物流单【{1}】", print.LogistBTypeName, print.LogistBillCode, multContext);
                    }
                    // Bound for each entry, so every log row is tied to its own bill.
                    Db.AddParameter("@BillNO", print.BillNO);
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.AddParameter("@Content", context);
                    Db.ExecuteNonQuerySQL(insetLogSql);
                }
                // Stamps the print time on the package row whose code and bill match each printed
                // entry; nothing changes when no such package exists.
                var sqlCheck = @" update Plu_OrderExpressPackage set PrintDate = @PrintDate where PackageCode = @PackageCode AND BillNO = @BillNO ";
                foreach (var print in printData.ListPrint)
                {
                    Db.AddParameter("@BillNO", print.BillNO);
                    Db.AddParameter("@PrintDate", DateTime.Now);
                    Db.AddParameter("@PackageCode", print.LogistBillCode);
                    Db.ExecuteNonQuerySQL(sqlCheck);
                }
                // Success is reported only after both loops finish.
                result.IsSuccess = true;
                return result;
            }
            catch (Exception)
            {
                // Writes done before the exception remain in the database.
                result.IsSuccess = false;
                return result;
            }
        }
        #endregion

        #region 加载打印数据
        /// <summary>
        /// 查询打印列表
        /// </summary>
        /// <param name="billNos">订单编号集合</param>
        /// <returns>打印列表</returns>
        public List<PrintData> QueryPrintList(List<long> billNos, PrintQueryParam queryParam = null)
        {
            var sql = string.Empty;
            // Fills a table variable of bill numbers; joining it below repeats each bill once per
            // copy.
            var billNosSql = new StringBuilder("INSERT INTO @BillNOList VALUES");
            foreach (var no in billNos)
            {
                // With PackageCount 0, each bill appears once; otherwise it appears PackageCount
                // times, so [101, 102] with 2 gives (101),(101),(102),(102) and four result rows,
                // one per package label. billNos must hold at least one number, or the VALUES list
                // is empty and SQL Server rejects the batch.
                if (queryParam.PackageCount == 0)
                {
                    billNosSql.AppendFormat("({0}),", no);
                }
                else
                {
                    for (int i = 0; i < queryParam.PackageCount; i++)
                    {
                        billNosSql.AppendFormat("({0}),", no);
                    }
                }
            }
            // Drops the comma after the last tuple.
            var ordersql = billNosSql.ToString().TrimEnd(',');
            // {0} is the table-variable insert, {1} the order-side FROM and joins, and {2} the
            // bill-side ones. UNION ALL joins the halves, so an express row appears through
            // whichever bill table holds its bill. The --WHERE lines stay SQL comments after {0}
            // is substituted, because that text has no line break. Full addresses join province,
            // city, district and address with spaces. ObjectID and PackageCode fall back to the
            // express row when no package joins.
            sql = "    DECLARE @BillNOList TABLE(BillNO BIGINT,RID INT IDENTITY(1,1)) {0}" +
                        @"
                        SELECT express.BillNO AS EShopBillCode,GetDATE() AS PayTime,GetDATE() AS ECreateTime, express.BillNO AS BillNO,express.Number AS BillCode, LogistBTypeCode AS BTypeCode,LogistBTypeCode,LogistBTypeName AS BTypeName,LogistBTypeName,0.00 AS Size,0.00 AS Weight,express.LinkMan AS Receiver,LinkMobile AS MTel,LinkMobile AS Tel,
                            express.Province,express.City,express.District,express.Address,LogistBillCode,express.VchType,express.Vchcode,IsLogisticsPrint,LogisticsPrintDate,EShopID ,express.TemplateID ,SFDestinationCode ,DestAllocateName ,
                            DestAllocateId ,OrderSerialNo ,SourcetSortCenterName ,
                            OriginalCrossCode ,TargetSortCenterName ,DestinationCrossCode ,
                            SiteName ,Road ,Aging ,SecondSegmentCode ,
                            ThirdSegmentCode ,GatherCenterCode ,GatherCenterName,express.TypeID,ProductCode,isnull(Pack.ObjectID,express.billno) AS ObjectID,
                            whsarea.LinkMobile1 AS PostTel,whsarea.LinkMan1 AS PostLinkMan,
                            whsarea.Province AS PostProvince,whsarea.City AS PostCity,whsarea.District AS PostDistrict,whsarea.TelAndAddress AS PostAddress,
                            whsarea.Province + ' ' + whsarea.City + ' ' + whsarea.District + ' ' + whsarea.TelAndAddress AS PostFullAddr,
                            express.Province + ' ' + express.City + ' ' + express.District + ' ' + express.Address AS FullAddr,
                            express.SendProvince,express.SendCity,express.SendDistrict,express.SendAddress,
                            express.SendProvince + ' ' + express.SendCity + ' ' + express.SendDistrict + ' ' + express.SendAddress AS SendFullAddr ,
                            (select COUNT(1) from Plu_OrderExpressPackage p Where p.BillNO = express.BillNO) PackageCount ,ISNULL(Pack.PackageCode,express.LogistBillCode) AS PackageCode,
                            express.LCodeSeed 
                            {1}
                            --WHERE BillNO IN ({0}) 
                        UNION ALL 
                        SELECT express.BillNO AS EShopBillCode,GetDATE() AS PayTime,GetDATE() AS ECreateTime, express.BillNO AS BillNO,express.Number AS BillCode, LogistBTypeCode AS BTypeCode,LogistBTypeCode,LogistBTypeName AS BTypeName,LogistBTypeName,0.00 AS Size,0.00 AS Weight,express.LinkMan AS Receiver,LinkMobile AS MTel,LinkMobile AS Tel,
                            express.Province,express.City,express.District,express.Address,LogistBillCode,express.VchType,express.Vchcode,IsLogisticsPrint,LogisticsPrintDate,EShopID ,express.TemplateID ,SFDestinationCode ,DestAllocateName ,
                            DestAllocateId ,OrderSerialNo ,SourcetSortCenterName ,
                            OriginalCrossCode ,TargetSortCenterName ,DestinationCrossCode ,
                            SiteName ,Road ,Aging ,SecondSegmentCode ,
                            ThirdSegmentCode ,GatherCenterCode ,GatherCenterName,express.TypeID,ProductCode,isnull(Pack.ObjectID,express.billno) AS ObjectID,
                            whsarea.LinkMobile1 AS PostTel,whsarea.LinkMan1 AS PostLinkMan,
                            whsarea.Province AS PostProvince,whsarea.City AS PostCity,whsarea.District AS PostDistrict,whsarea.TelAndAddress AS PostAddress,
                            whsarea.Province + ' ' + whsarea.City + ' ' + whsarea.District + ' ' + whsarea.TelAndAddress AS PostFullAddr,
                            express.Province + ' ' + express.City + ' ' + express.District + ' ' + express.Address AS FullAddr,
                            express.SendProvince,express.SendCity,express.SendDistrict,express.SendAddress,
                            express.SendProvince + ' ' + express.SendCity + ' ' + express.SendDistrict + ' ' + express.SendAddress AS SendFullAddr ,
                            (select COUNT(1) from Plu_OrderExpressPackage p Where p.BillNO = express.BillNO) PackageCount ,ISNULL(Pack.PackageCode,express.LogistBillCode) AS PackageCode, 
                            express.LCodeSeed 
                            {2}
                            --WHERE BillNO IN ({0}) ";
            // These hold each product's FROM clause for the order half and the bill half.
            var HHDataSql = string.Empty;
            var HHBuyDataSql = string.Empty;
            // Each product block sets the FROM clause for its schema: the order and bill tables,
            // how they match the express row, and how the warehouse joins its Plu_WhsAreaInfo
            // sender address.
            if (DefaultSetting.Product == ERPProduct.BaoLong || DefaultSetting.Product == ERPProduct.LorveVia)
            {
                // GoodsQty sums the non-gift lines (PStutas 0). The order side matches on Number
                // only.
                HHDataSql = @" ,(SELECT SUM(Qty) AS GoodsQty FROM  BakDlyOrder detail WHERE detail.Vchcode = bill.Vchcode AND PStutas = 0) AS GoodsQty
                            ,bill.Summary AS BuyMessage,bill.Comment AS Remark 
                            FROM dbo.Plu_OrderExpressInfo express 
                            INNER JOIN DlyNdxOrder bill ON bill.Number = express.Number 
                            INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                            INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.ktypeid 
                            
                            LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.ktypeid = whsarea.WhsID ";
                // The bill side also matches the uniqueID cast and sums ABS(Qty), because delivery
                // lines may be stored as negative quantities.
                HHBuyDataSql = @" ,(SELECT SUM(ABS(Qty)) AS GoodsQty FROM  dlysale detail WHERE detail.Vchcode = bill.Vchcode AND PStutas = 0) AS GoodsQty 
                            ,bill.Summary AS BuyMessage,bill.Comment AS Remark 
                            FROM dbo.Plu_OrderExpressInfo express 
                            INNER JOIN dlyndx bill ON bill.Number = express.Number AND  CAST( bill.uniqueID AS VARCHAR(256)) = express.Vchcode 
                            INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                            INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.ktypeid 
                            LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.ktypeid = whsarea.WhsID ";
            }
            if (DefaultSetting.Product == ERPProduct.FangXin)
            {
                // Matched on Billcode and billnumberid; Comment and Explain become BuyMessage and
                // Remark.
                HHDataSql = @" ,bill.Comment AS BuyMessage,bill.Explain AS Remark 
                                   FROM dbo.Plu_OrderExpressInfo express  
                                   INNER JOIN OrderIndex bill ON bill.Billcode = express.Number and bill.billnumberid = express.Vchcode 
                                   INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                   INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.typeid 
                                   LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.typeid = whsarea.WhsID ";
                HHBuyDataSql = @"  ,bill.Comment AS BuyMessage,bill.Explain AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                  INNER JOIN BillIndex bill ON bill.Billcode = express.Number and bill.billnumberid = express.Vchcode 
                                  INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                  INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.typeid 
                                  LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.typeid = whsarea.WhsID ";
            }
            if (DefaultSetting.Product == ERPProduct.FengZheng || DefaultSetting.Product == ERPProduct.ValviLixBa)
            {
                // Matched on Number alone; Summary and Comment become BuyMessage and Remark, and
                // stores join on typeid.
                HHDataSql = @" ,bill.Summary AS BuyMessage,bill.Comment AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                    INNER JOIN DlyNdxOrder bill ON bill.Number = express.Number
                                    INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                    INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.typeid 
                                    LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.typeid = whsarea.WhsID ";
                HHBuyDataSql = @" ,bill.Summary AS BuyMessage,bill.Comment AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                    INNER JOIN dlyndx bill ON bill.Number = express.Number
                                    INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                    INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.typeid 
                                    LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.typeid = whsarea.WhsID  ";
            }
            if (DefaultSetting.Product == ERPProduct.CuMei || DefaultSetting.Product == ERPProduct.MaiYi)
            {
                // Same as the previous block, except that Remark is always blank.
                HHDataSql = @" ,bill.Summary AS BuyMessage,'' AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                    INNER JOIN DlyNdxOrder bill ON bill.Number = express.Number
                                    INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                    INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.typeid 
                                    LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.typeid = whsarea.WhsID ";
                HHBuyDataSql = @" ,bill.Summary AS BuyMessage,'' AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                    INNER JOIN dlyndx bill ON bill.Number = express.Number
                                    INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                    INNER JOIN dbo.Stock whs ON bill.ktypeid = whs.typeid 
                                    LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.typeid = whsarea.WhsID  ";
            }
            if (DefaultSetting.Product == ERPProduct.QiFeng)
            {
                // This schema has no buyer message or remark; bills match on billcode and BillID,
                // and stores match on Rec.
                HHDataSql = @" ,'' AS BuyMessage,'' AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                    INNER JOIN OrderIndex bill ON bill.billcode = express.Number and express.Vchcode = bill.BillID 
                                    INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                    INNER JOIN dbo.Stock whs ON bill.krec = whs.rec 
                                    LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.rec = whsarea.WhsID ";
                HHBuyDataSql = @" ,'' AS BuyMessage,'' AS Remark 
                                    FROM dbo.Plu_OrderExpressInfo express  
                                    INNER JOIN vBillIndex bill ON bill.billcode = express.Number and express.Vchcode = bill.BillID 
                                    INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
                                    INNER JOIN dbo.Stock whs ON bill.krec = whs.rec 
                                    LEFT JOIN dbo.Plu_WhsAreaInfo whsarea ON whs.rec = whsarea.WhsID  ";
            }
            var logisticCode = string.Empty;
            // Each requested code gets its own parameter, @LogisticCode0, @LogisticCode1 and so
            // on, and the list of parameter names fills the IN clause.
            if (queryParam.logisticsCode != null && queryParam.logisticsCode.Count > 0)
            {
                var codeIndex = 0;
                foreach (var l in queryParam.logisticsCode)
                {
                    var paramName = "@LogisticCode" + codeIndex++;
                    Db.AddParameter(paramName, l);
                    logisticCode += paramName + ",";
                }
                logisticCode = logisticCode.TrimEnd(',');
            }
            // isGetData inner-joins the packages and keeps only the requested codes, giving one
            // row per matching package, so it needs at least one code. Otherwise the left join
            // attaches only the package whose code equals LogistBillCode.
            var packageWhere = queryParam.isGetData ? " and Pack.PackAgeCode in ( " + logisticCode + " ) " : string.Empty;
            var packageJoin = queryParam.isGetData ? " Inner Join Plu_OrderExpressPackage Pack on express.billno=Pack.billno" : " Left Join Plu_OrderExpressPackage Pack on express.billno=Pack.billno and express.LogistBillCode=Pack.PackAgeCode";
            // The package join is added to both halves so they return the same columns.
            HHDataSql += packageJoin + packageWhere;
            HHBuyDataSql += packageJoin + packageWhere;
            var result = new DataTable();
            // Returns one row per requested copy per bill half that matched.
            result = Db.ExecuteSQL(string.Format(sql, ordersql, HHDataSql, HHBuyDataSql));
            var allResult = this.ConvertToList<PrintData>(result);
            // Details for all bills are loaded in one query and grouped below by BillNO.
            var detailList = QueryPrintDetail(this.ConvertToString(billNos));
            // The same rows also map to ExpressModel, so each bill carries its carrier-specific
            // fields.
            var expressDetailList = this.ConvertToList<ExpressModel>(result) ?? new List<ExpressModel>();
            foreach (var bill in allResult)
            {
                // Details are matched on EShopBillCode, which both queries fill with BillNO, so
                // every copy of a repeated bill gets the same lines.
                var details = detailList
                    .Where(t => t.EShopBillCode == bill.EShopBillCode)
                    .Select(t => new PrintDetail
                    {
                        BillNO = t.BillNO,
                        Total = t.Total,
                        Qty = t.Qty,
                        No = t.No,
                        WhsName = t.WhsName,
                        WhsID = t.WhsID,
                        WhsPtName = t.WhsPtName,
                        GoodsCode = t.GoodsCode,
                        GoodsName = t.GoodsName,
                        Model = t.Model,
                        Spec = t.Spec,
                        GoodsRemark = t.GoodsRemark,
                        Unit = t.Unit,
                        SKUID = t.SKUID,
                        SKUName = t.SKUName,
                        MCCode = t.MCCode,
                        LCMCCode = t.LCMCCode,
                        Price = t.Price,
                        ValidQty = t.ValidQty,
                        SaleQty = t.SaleQty,
                        EShopGoodsName = t.EShopGoodsName,
                        EShopSKUName = t.EShopSKUName,
                        EShopBillCode = t.EShopBillCode,
                        BuyMessage = t.BuyMessage,
                        Remark = t.Remark,
                        DSID = t.DSID,
                        DID = t.DID,
                        SuiteID = t.SuiteID,
                        SuiteName = t.SuiteName,
                        SuiteCode = t.SuiteCode,
                        SuiteRemark = t.SuiteRemark,
                        SuiteQty = t.SuiteQty,
                        SuitePrice = t.SuitePrice,
                        SuiteTotal = t.SuiteTotal,
                        SuitePrintType = t.SuitePrintType,
                        SuiteUnit = t.SuiteUnit,
                        SuiteDQty = t.SuiteDQty,
                        WhsPtID = t.WhsPtID,
                        CustomValue = t.CustomValue,
                        PicUrl = t.PicUrl,
                        BarCode = t.BarCode,
                        IsGift = t.IsGift,
                        Receiver = t.Receiver,
                        EShopID = t.EShopID,
                        EShopTypeID = t.EShopTypeID,
                        BillCode = t.BillCode,
                        Batch = t.Batch,
                        Distribution = t.Distribution,
                        CheckCode = t.CheckCode,
                        UnitQty = t.UnitQty,
                        UnitName = t.UnitName,
                        AuxNum = t.AuxNum,
                        GoodsID = t.GoodsID,
                        UnitQtySend = t.UnitQtySend,
                        PrintSNO = t.PrintSNO,
                        SKUCode = t.SKUCode,
                        ZTID = t.ZTID

                    });
                // A new list per bill, so copies never share one Details instance.
                bill.Details = new List<PrintDetail>();
                bill.Details.AddRange(details);
                // Find returns the first model with this BillNO, so repeated copies share one.
                bill.ExpressModel = expressDetailList.Find((ExpressModel c) => c.BillNO == bill.BillNO);
                //电子面单未取号时发货地换成商家发货地
                if (bill.TypeID == (int)E_Express_Type.Electronic && string.IsNullOrEmpty(bill.LogistBillCode))
                {
                    // Runs after ExpressModel is set. The sender fields replace the warehouse
                    // address, and the shop fields copied below inherit that choice.
                    bill.PostCity = bill.SendCity;
                    bill.PostProvince = bill.SendProvince;
                    bill.PostDistrict = bill.SendDistrict;
                    bill.PostAddress = bill.SendAddress;
                    bill.PostFullAddr = bill.SendFullAddr;
                }
                //加载商家信息
                bill.EShopCity = bill.PostCity;
                bill.EShopProvince = bill.PostProvince;
                bill.EShopDistrict = bill.PostDistrict;
                bill.EShopAddress = bill.PostAddress;
                bill.EShopFullAddr = bill.PostFullAddr;
                bill.EShopLinkMan = bill.PostLinkMan;
                bill.EShopTel = bill.PostTel;
            }
            return allResult;
        }
        /// <summary>
        /// 保存快递信息
        /// </summary>
        public void UpdateLogisticsNo(List<PrintData> successData, string operatorID, int expressPrintType,
            SysSetGridModel sysConfig, PrintQueryParam queryParam = null)
        {
            // Writes the waybill code and carrier routing fields for one bill; {0} optionally adds
            // IsMultPackage. The commented log insert inside the string does not run.
            var updatePackageSql = @" UPDATE dbo.Plu_OrderExpressInfo SET LogistBillCode = @LogistBillCode,
                            EShopID = @EShopID ,TemplateID = @TemplateID ,SFDestinationCode = @SFDestinationCode ,
                            DestAllocateName = @DestAllocateName ,DestAllocateId = @DestAllocateId ,OrderSerialNo = @OrderSerialNo ,
                            SourcetSortCenterName = @SourcetSortCenterName ,OriginalCrossCode = @OriginalCrossCode ,TargetSortCenterName = @TargetSortCenterName ,
                            DestinationCrossCode = @DestinationCrossCode ,SiteName = @SiteName ,Road = @Road ,
                            Aging = @Aging ,SecondSegmentCode = @SecondSegmentCode ,ThirdSegmentCode = @ThirdSegmentCode ,
                            GatherCenterCode = @GatherCenterCode ,GatherCenterName = @GatherCenterName,TypeID = @TypeID,ObjectID = @ObjectID,
                            ProductCode = @ProductCode,SendProvince = @SendProvince, SendCity = @SendCity,
                            SendDistrict = @SendDistrict,SendAddress = @SendAddress {0} 
                            WHERE BillNO = @BillNO 
                            --INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),@Content,@OperatorID) ";
            // One UPDATE per item that printed successfully.
            foreach (var item in successData)
            {
                var isMultPackage = "";
                var mult = 0;
                // Package bookkeeping runs only when queryParam is given and the print type is not
                // Print-only.
                if (queryParam != null && expressPrintType != (int)E_ExpressPrintType.Print)
                {
                    // A bill counts as multi-package if it already was, if several packages were
                    // requested, or if IsMult is set and the bill has at least one package. With
                    // IsMultPackage 0, PackageCount 1, no packages and IsMult true, mult stays 0.
                    if (item.IsMultPackage == 1 || queryParam.PackageCount > 1 || (item.PackageCount == 1 && queryParam.IsMult || item.PackageCount > 1 && queryParam.IsMult))
                    {
                        mult = 1;
                    }
                    // Fills {0}, so IsMultPackage is written only in this mode.
                    isMultPackage = " , IsMultPackage = @IsMultPackage ";
                    Db.AddParameter("@IsMultPackage", mult);
                }
                Db.AddParameter("@LogistBillCode", item.LogistBillCode);
                Db.AddParameter("@BillNO", item.BillNO);
                // ExpressModel supplies the carrier fields and must be set on every item.
                Db.AddParameter("@EShopID", item.ExpressModel.EShopID);
                Db.AddParameter("@TemplateID", item.ExpressModel.TemplateID);
                Db.AddParameter("@SFDestinationCode", item.ExpressModel.SFDestinationCode);
                Db.AddParameter("@DestAllocateName", item.ExpressModel.DestAllocateName);
                Db.AddParameter("@DestAllocateId", item.ExpressModel.DestAllocateId);
                Db.AddParameter("@OrderSerialNo", item.ExpressModel.OrderSerialNo);
                Db.AddParameter("@SourcetSortCenterName", item.ExpressModel.SourcetSortCenterName);
                Db.AddParameter("@OriginalCrossCode", item.ExpressModel.OriginalCrossCode);
                Db.AddParameter("@TargetSortCenterName", item.ExpressModel.TargetSortCenterName);
                Db.AddParameter("@DestinationCrossCode", item.ExpressModel.DestinationCrossCode);
                Db.AddParameter("@SiteName", item.ExpressModel.SiteName);
                Db.AddParameter("@Road", item.ExpressModel.Road);
                Db.AddParameter("@Aging", item.ExpressModel.Aging);
                Db.AddParameter("@SecondSegmentCode", item.ExpressModel.SecondSegmentCode);
                Db.AddParameter("@ThirdSegmentCode", item.ExpressModel.ThirdSegmentCode);
                Db.AddParameter("@GatherCenterCode", item.ExpressModel.GatherCenterCode);
                Db.AddParameter("@GatherCenterName", item.ExpressModel.GatherCenterName);
                Db.AddParameter("@TypeID", item.TypeID);
                Db.AddParameter("@ObjectID", item.ObjectID);
                Db.AddParameter("@ProductCode", item.ExpressModel.ProductCode);
                Db.AddParameter("@SendProvince", item.SendProvince);
                Db.AddParameter("@SendCity", item.SendCity);
                Db.AddParameter("@SendDistrict", item.SendDistrict);
                Db.AddParameter("@SendAddress", item.SendAddress);
                // Runs the update with or without the IsMultPackage clause.
                Db.ExecuteNonQuerySQL(string.Format(updatePackageSql, isMultPackage));
                if (queryParam != null && expressPrintType != (int)E_ExpressPrintType.Print)
                {
                    // Single-package bills have their package rows matched on ExpressID deleted
                    // before AddLogistBillCode writes the new one.
                    if (mult == 0)
                    {
                        DBUtils.Delete(this, "Plu_OrderExpressPackage", new ExpressPackage() { ExpressID = item.BillNO },
                             new string[] { "ExpressID" });
                    }
                    // An empty waybill code also triggers the delete, even for a multi-package
                    // bill.
                    if (string.IsNullOrEmpty(item.LogistBillCode))
                    {
                        DBUtils.Delete(this, "Plu_OrderExpressPackage", new ExpressPackage() { ExpressID = item.BillNO },
                              new string[] { "ExpressID" });
                    }
                    // Packages are added here only when the carrier did not return several
                    // packages with a template; otherwise the package list is left as it is.
                    if (item.ExpressModel == null || item.ExpressModel.TemplateID <= 0 ||
                                item.ExpressModel.ListPackage == null || item.ExpressModel.ListPackage.Count <= 1)
                    {
                        // Adds the package row and updates IsMultPackage, LCodeSeed and the main
                        // code.
                        AddLogistBillCode(item, queryParam.PackageCount, queryParam.TemplateID, queryParam.IsMult);

                    }
                }

            }
            if (sysConfig.LogistWrite == 1)
            {
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BaoLong)
                {
                    // Same summary write as in ModifyLogisticInfo, but without ISNULL, so under
                    // SQL Server's default null concatenation a missing part makes the summary
                    // NULL.
                    var updateHHLogSql = @" 
                            declare @summary varchar(256)
							set @summary = (select '{物流公司:' + LogistBTypeName from Plu_OrderExpressInfo where BillNO = @BillNO) 
								+ ',物流单号：' + (SELECT  PackageCode + ',' FROM Plu_OrderExpressPackage WHERE BillNO = @BillNO FOR XML PATH('') )
								+ '}'

                            UPDATE DlyNdxOrder SET summary = @summary from DlyNdxOrder bill 
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.Vchcode as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO

							UPDATE dlyndx SET summary = @summary from dlyndx bill 
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.uniqueID as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO ";
                    foreach (var item in successData)
                    {
                        Db.AddParameter("@BillNO", item.BillNO);
                        Db.ExecuteNonQuerySQL(updateHHLogSql);
                    }
                }
            }
            if (sysConfig.LogisticReturn == 1)
            {
                if (DefaultSetting.Product == ERPProduct.CuMei || DefaultSetting.Product == ERPProduct.MaiYi)
                {
                    // Same as in ModifyLogisticInfo, except that the company text has no braces
                    // and LEFT cuts the code list to 50 characters: 'A1,A2,' fits, but a long list
                    // is truncated.
                    var updateHHLogSql = @" 
                            declare @company varchar(256)
                            declare @billCode varchar(8000)
							set @company = (select '物流公司:' + LogistBTypeName from Plu_OrderExpressInfo where BillNO = @BillNO) 
                            set @billCode = left('物流单号：' + (SELECT  PackageCode + ',' FROM Plu_OrderExpressPackage WHERE BillNO = @BillNO FOR XML PATH('') ),50)
                            
                            UPDATE DlyNdxOrder SET " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.Company) + " = @company, " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.LogisticCode) + @" = @billCode from DlyNdxOrder bill 
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.Vchcode as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO

							UPDATE dlyndx SET " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.Company) + " = @company, " + GetUserDefined(sysConfig.LogisticReturn_SaleOrder.LogisticCode) + @" = @billCode from dlyndx bill 
							inner join Plu_OrderExpressInfo orderprint on CAST(bill.Vchcode as varchar(256)) = orderprint.Vchcode AND bill.Number = orderprint.Number 
							WHERE orderprint.BillNO  = @BillNO ";
                    foreach (var item in successData)
                    {
                        Db.AddParameter("@BillNO", item.BillNO);
                        Db.ExecuteNonQuerySQL(updateHHLogSql);
                    }
                }
            }
        }


        public string GetUserDefined(string number)
        {
            // Pads the field number to two digits: "7" gives UserDefined07 and "15" gives
            // UserDefined15.
            return "UserDefined" + number.PadLeft(2, '0');
        }


        /// <summary>
        /// 添加物流编码
        /// </summary>
        public void AddLogistBillCode(PrintData list, int Count, int TemplateID, bool IsMult)
        {
            // Builds one package row for the bill's current waybill code, with ExpressID and
            // BillNO both set to the bill number.
            var packageSqlList = new List<ExpressPackage>();
            packageSqlList.Add(new ExpressPackage()
            {
                ExpressID = list.BillNO,
                BillNO = list.BillNO,//订单编号
                PackageCode = list.LogistBillCode,//物流号
                PrintDate = DateTime.Now,
                Weight = list.Weight,//重量
                FreightTotal = list.FreightTotal,
                WeightStatus = list.WeightStatus,//计重状态
                SendStatus = list.SendStatus,//上传状态
                ZTID = list.ZTID,
                TemplateID = TemplateID,//电子面单模版编号
                ObjectID = list.ObjectID == null ? string.Empty : list.ObjectID,
                Type = (int)E_LogisticsMethod.Express//电子物流
            });
            int mult = 0;
            // Same multi-package rule as in UpdateLogisticsNo, with Count as the requested package
            // count.
            if (list.IsMultPackage == 1 || Count > 1 || (list.PackageCount == 1 && IsMult) ||
                list.PackageCount > 1 && IsMult)
            {
                mult = 1;
            }
            else
            {
                // A single-package bill keeps only the row about to be inserted: every row with
                // this BillNO is deleted first.
                DBUtils.Delete(this, "Plu_OrderExpressPackage", packageSqlList[0], new string[] { "BillNO" });
            }

            // The ID and ZTID columns are left out of the insert.
            DBUtils.InsertList<ExpressPackage>(this, "Plu_OrderExpressPackage", packageSqlList, new string[] { "ID", "ZTID" });
            // LCodeSeed grows by the requested count on every call.
            var sql = "update Plu_OrderExpressInfo set IsMultPackage = @IsMultPackage,LCodeSeed += @Count where Billno=@billnos";
            Db.AddParameter("@billnos", list.BillNO);
            Db.AddParameter("@IsMultPackage", mult);
            Db.AddParameter("@Count", Count);
            Db.ExecuteNonQuerySQL(sql);
            // The bill's main waybill becomes its earliest package by ID: with packages 5 (A) and
            // 9 (B), LogistBillCode becomes A.
            var updateSql = " update Plu_OrderExpressInfo set LogistBillCode = (select Top 1 PackageCode from Plu_OrderExpressPackage where billno = @billnos order by ID asc) where billno = @billnos ";
            // Bound again for the second statement.
            Db.AddParameter("@billnos", list.BillNO);
            Db.ExecuteNonQuerySQL(updateSql);
        }
        /// <summary>
        /// 获取打印详情
        /// </summary>
        public List<PrintDetail> QueryPrintDetail(string billNos)
        {
            var compareSql = string.Empty;
            // Each product sets a UNION ALL over its order and bill detail tables, tied to express
            // rows and limited to the requested bills. Every branch returns EShopBillCode as
            // BillNO, so QueryPrintList can group lines by bill.
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BaoLong)
            {
                // Sales-order and unaudited lines are kept only when Qty is positive, while every
                // delivered line from dlysale is kept, with ABS(Qty). UnitQty is AssQty in the
                // sale unit, and Qty is the base quantity.
                compareSql = @" SELECT express.BillNO AS EShopBillCode,ptype.pfullname AS GoodsName,ptype.PUserCode AS GoodsCode,ptype.pfullname AS GoodsInfo,
                                    Convert(decimal(18,2),detail.AssQty) AS UnitQty,isnull(SaleU.Unit1,'') AS UnitName,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model,isnull(U.Unit1,'') AS Unit,Convert(decimal(18,2),ABS(detail.Qty)) AS Qty 
                                ,detail.PStutas AS IsGift 
                                FROM dbo.BakDlyOrder detail 
			                    INNER JOIN DlyNdxOrder bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON CAST(bill.Vchcode AS VARCHAR(256)) = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.ptypeid = detail.PtypeId 
                                LEFT JOIN xw_PtypeUnit U ON ptype.PTypeID= U.PtypeID and U.IsBase = 1  
                                LEFT JOIN xw_PtypeUnit SaleU ON ptype.PTypeID = SaleU.PtypeID and detail.unit = SaleU.Ordid
			                    WHERE detail.Qty > 0 AND express.BillNO IN ({0})
		                    UNION ALL 
		                    SELECT express.BillNO AS EShopBillCode,ptype.pfullname AS GoodsName,ptype.PUserCode AS GoodsCode,ptype.pfullname AS GoodsInfo, 
                                    Convert(decimal(18,2),detail.AssQty) AS UnitQty,isnull(SaleU.Unit1,'') AS UnitName,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model,isnull(U.Unit1,'') AS Unit,Convert(decimal(18,2),ABS(detail.Qty)) AS Qty
                                ,detail.PStutas AS IsGift 
                                FROM dbo.dlysale detail 
			                    INNER JOIN dlyndx bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON CAST(bill.uniqueID AS VARCHAR(256)) = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.ptypeid = detail.PtypeId 
                                LEFT JOIN xw_PtypeUnit U ON ptype.PTypeID= U.PtypeID and U.IsBase = 1  
                                LEFT JOIN xw_PtypeUnit SaleU ON ptype.PTypeID = SaleU.PtypeID and detail.unit = SaleU.Ordid
			                    WHERE express.BillNO IN ({0})
                            UNION ALL 
                            SELECT express.BillNO AS EShopBillCode,ptype.pfullname AS GoodsName,ptype.PUserCode AS GoodsCode,ptype.pfullname AS GoodsInfo,
                                    Convert(decimal(18,2),detail.AssQty) AS UnitQty,isnull(SaleU.Unit1,'') AS UnitName,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model,isnull(U.Unit1,'') AS Unit,Convert(decimal(18,2),ABS(detail.Qty)) AS Qty
                                ,detail.PStutas AS IsGift 
                                FROM dbo.bakDly detail 
			                    INNER JOIN dlyndx bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON CAST(bill.uniqueID AS VARCHAR(256)) = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.ptypeid = detail.PtypeId 
                                LEFT JOIN xw_PtypeUnit U ON ptype.PTypeID= U.PtypeID and U.IsBase = 1  
                                LEFT JOIN xw_PtypeUnit SaleU ON ptype.PTypeID = SaleU.PtypeID and detail.unit = SaleU.Ordid
                                WHERE detail.Qty > 0 AND express.BillNO IN ({0}) ";
            }
            if (DefaultSetting.Product == ERPProduct.FangXin)
            {
                // Order lines from OrderBill use price and a blank barcode, and sale lines from
                // salebill use saleprice and EntryCode. Both use the same variant naming as
                // QueryFXDetail, and UnitQty is MQty in the sale unit.
                compareSql = @" select express.BillNO AS EShopBillCode,b.pid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,price Price,Convert(decimal(18,2),a.Qty) AS Qty,isnull(U.fullName,'') AS Unit
							, '' AS BarCode
                            ,CASE WHEN A.itemid = 0 THEN CONVERT(VARCHAR, B.Pid) ELSE CONVERT(VARCHAR, B.Pid)+'_'+CONVERT(VARCHAR, A.IsCombined)+'_'+CONVERT(VARCHAR, A.itemid)+'_'+CONVERT(VARCHAR, Isnull(B.baseUnitId,'')) END AS Sku_ErpID
                            ,b.UserCode+ CASE WHEN A.itemid = 0 THEN '' ELSE '_'+ CAST(items.ItemID AS VARCHAR) + '_' + CAST(b.baseUnitId AS VARCHAR) END AS SKUCode 
                            ,b.FullName+CASE WHEN A.itemid = 0 THEN '' ELSE '_'+REPLACE(items.Fullname,'я','_') + '_' + u.FullName END AS SKUName
                            ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName ,A.Comment,A.ID AS DetailID ,Convert(decimal(18,2),MQty) AS UnitQty, IsGift ,isnull(SaleU.FullName,'') AS UnitName
                            ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                            FROM OrderBill A 
                            Inner JOIN ptype B ON A.ptypeid = b.typeID 
                            INNER JOIN dbo.Plu_OrderExpressInfo express ON A.billNumberID = express.Vchcode 
                            LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                            LEFT JOIN PType_Units SaleU ON A.MUnitID = SaleU.UnitsId 
                            LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
					                        UNION ALL 
				                        SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') 
		                        items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined
	                        WHERE express.BillNO IN ({0})	
                        UNION ALL 
                        select express.BillNO AS EShopBillCode,b.pid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,saleprice Price,Convert(decimal(18,2),a.Qty) AS Qty,isnull(U.fullName,'') AS Unit
							                        , a.EntryCode AS BarCode
                            ,CASE WHEN A.itemid = 0 THEN CONVERT(VARCHAR, B.Pid) ELSE CONVERT(VARCHAR, B.Pid)+'_'+CONVERT(VARCHAR, A.IsCombined)+'_'+CONVERT(VARCHAR, A.itemid)+'_'+CONVERT(VARCHAR, Isnull(B.baseUnitId,'')) END AS Sku_ErpID
                            ,b.UserCode+ CASE WHEN A.itemid = 0 THEN '' ELSE '_'+ CAST(items.ItemID AS VARCHAR) + '_' + CAST(b.baseUnitId AS VARCHAR) END AS SKUCode 
                            ,b.FullName+CASE WHEN A.itemid = 0 THEN '' ELSE '_'+REPLACE(items.Fullname,'я','_') + '_' + u.FullName END AS SKUName
                            ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName ,A.Comment,A.ID AS DetailID ,Convert(decimal(18,2),MQty) AS UnitQty, IsGift ,isnull(SaleU.FullName,'') AS UnitName
                            ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                            FROM salebill A 
                            Inner JOIN ptype B ON A.ptypeid = b.typeID 
                            INNER JOIN dbo.Plu_OrderExpressInfo express ON A.billNumberID = express.Vchcode 
                            LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                            LEFT JOIN PType_Units SaleU ON A.MUnitID = SaleU.UnitsId 
                            LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
					                        UNION ALL 
				                        SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') 
		                        items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined
		                        WHERE express.BillNO IN ({0}) ";
            }
            if (DefaultSetting.Product == ERPProduct.FengZheng)
            {
                // Colour and size rows, as in QueryFZNETDetail. UnitQty switches to Unit2 through
                // UnitRate when SingleUnit is 1. Order lines report no gifts.
                compareSql = @" select express.BillNO AS EShopBillCode,c.Vchcode,A.vchtype,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,Convert(decimal(18,2),abs(C.Qty)) Qty,isnull(B.Unit1,'') AS Unit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment
                                ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                                ,CASE WHEN A.SingleUnit = 1 THEN Convert(decimal(18,2),ABS(C.Qty)/A.UnitRate) ELSE Convert(decimal(18,2),abs(C.Qty)) END AS UnitQty
								,CASE WHEN A.SingleUnit = 1 THEN isnull(B.Unit2,'') ELSE isnull(B.Unit1,'') END AS UnitName
                                ,0 AS IsGift
                                FROM BakDlyOrder A 
                                Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN dbo.Plu_OrderExpressInfo express ON A.Vchcode = express.Vchcode AND A.VchType = express.VchType
                                INNER JOIN BakDlyOrderDetail C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID
                                WHERE express.BillNO IN ({0})
                        UNION ALL         
                        SELECT express.BillNO AS EShopBillCode,c.Vchcode,A.vchtype,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,Convert(decimal(18,2),abs(C.Qty)) Qty,isnull(B.Unit1,'') AS Unit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment
                                ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                                ,CASE WHEN A.SingleUnit = 1 THEN Convert(decimal(18,2),ABS(C.Qty)/A.UnitRate) ELSE Convert(decimal(18,2),abs(C.Qty)) END AS UnitQty
								,CASE WHEN A.SingleUnit = 1 THEN isnull(B.Unit2,'') ELSE isnull(B.Unit1,'') END AS UnitName
                                ,A.Ptypestate AS IsGift 
                                FROM Salebilldata A 
                                Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN dbo.Plu_OrderExpressInfo express ON A.Vchcode = express.Vchcode AND A.VchType = express.VchType
                                INNER JOIN SalebilldataDetail C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID
                                WHERE express.BillNO IN ({0}) ";
            }
            if (DefaultSetting.Product == ERPProduct.ValviLixBa)
            {
                // Same expansion over BakDlyOrder, bakDly and DlyData, with no IsGift column.
                compareSql = @" SELECT express.BillNO AS EShopBillCode,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,Convert(decimal(18,2),abs(C.Qty)) Qty,isnull(B.Unit1,'') AS Unit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment
                                ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                                ,CASE WHEN A.SingleUnit = 1 THEN Convert(decimal(18,2),ABS(C.Qty)/A.UnitRate) ELSE Convert(decimal(18,2),abs(C.Qty)) END AS UnitQty
								,CASE WHEN A.SingleUnit = 1 THEN isnull(B.Unit2,'') ELSE isnull(B.Unit1,'') END AS UnitName
                                FROM BakDlyOrder A 
                                Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN dbo.Plu_OrderExpressInfo express ON A.Vchcode = express.Vchcode AND A.VchType = express.VchType
                                INNER JOIN BakDlyOrderDetail C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID 
                                WHERE express.BillNO IN ({0})
                        UNION ALL         
                        SELECT express.BillNO AS EShopBillCode,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,Convert(decimal(18,2),abs(C.Qty)) Qty,isnull(B.Unit1,'') AS Unit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment
                                ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                                ,CASE WHEN A.SingleUnit = 1 THEN Convert(decimal(18,2),ABS(C.Qty)/A.UnitRate) ELSE Convert(decimal(18,2),abs(C.Qty)) END AS UnitQty
								,CASE WHEN A.SingleUnit = 1 THEN isnull(B.Unit2,'') ELSE isnull(B.Unit1,'') END AS UnitName
                                FROM bakDly A 
                                Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN dbo.Plu_OrderExpressInfo express ON A.Vchcode = express.Vchcode AND A.VchType = express.VchType
                                INNER JOIN BakDlyDetaiL C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID 
                                WHERE express.BillNO IN ({0})
                        UNION ALL 
                        SELECT express.BillNO AS EShopBillCode,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,Convert(decimal(18,2),abs(C.Qty)) Qty,isnull(B.Unit1,'') AS Unit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment
                                ,isnull(B.Standard,'') AS Spec,isnull(B.Type,'') AS Model
                                ,CASE WHEN A.SingleUnit = 1 THEN Convert(decimal(18,2),ABS(C.Qty)/A.UnitRate) ELSE Convert(decimal(18,2),abs(C.Qty)) END AS UnitQty
								,CASE WHEN A.SingleUnit = 1 THEN isnull(B.Unit2,'') ELSE isnull(B.Unit1,'') END AS UnitName
                                FROM DlyData A 
                                Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN dbo.Plu_OrderExpressInfo express ON A.Vchcode = express.Vchcode AND A.VchType = express.VchType
                                INNER JOIN DlyDataDetail C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID 
                                WHERE express.BillNO IN ({0}) ";
            }
            if (DefaultSetting.Product == ERPProduct.CuMei || DefaultSetting.Product == ERPProduct.MaiYi)
            {
                // Four sources: sales orders, their drafts in BakDly, delivered lines, and
                // unaudited bakDly lines. UnitQty follows the unit index as in QueryCMDetail.
                compareSql = @" SELECT express.BillNO AS EShopBillCode,ptype.fullname AS GoodsName,ptype.UserCode AS GoodsCode,ptype.fullname AS GoodsInfo,Convert(decimal(18,2),detail.Qty) AS Qty,ptype.Unit1 AS Unit
                                ,ptype.Standard AS Spec,ptype.Type AS Model
                                ,CASE WHEN detail.Unit = 2 THEN Convert(decimal(18,2),detail.Qty/ptype.UnitRate1) WHEN detail.Unit = 3 THEN Convert(decimal(18,2),detail.Qty/ptype.UnitRate2) ELSE Convert(decimal(18,2),detail.Qty) END AS UnitQty
								,CASE WHEN detail.Unit = 2 THEN isnull(ptype.Unit2,'') WHEN detail.Unit = 3 THEN isnull(ptype.Unit3,'') ELSE isnull(ptype.Unit1,'') END AS UnitName
                                ,detail.detailsign AS IsGift 
                                FROM dbo.BakDlyOrder detail 
			                    INNER JOIN DlyNdxOrder bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON bill.Vchcode = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.typeid = detail.PtypeId
			                    WHERE detail.Qty > 0 AND express.BillNO IN ({0})
		                    UNION ALL 
                            SELECT express.BillNO AS EShopBillCode,ptype.fullname AS GoodsName,ptype.UserCode AS GoodsCode,ptype.fullname AS GoodsInfo,Convert(decimal(18,2),detail.Qty) AS Qty ,isnull(ptype.Unit1,'') AS Unit
                                ,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model
                                ,CASE WHEN detail.Unit = 2 THEN Convert(decimal(18,2),detail.Qty/ptype.UnitRate1) WHEN detail.Unit = 3 THEN Convert(decimal(18,2),detail.Qty/ptype.UnitRate2) ELSE Convert(decimal(18,2),detail.Qty) END AS UnitQty
								,CASE WHEN detail.Unit = 2 THEN ptype.Unit2 WHEN detail.Unit = 3 THEN ptype.Unit3 ELSE ptype.Unit1 END AS UnitName
                                ,detail.detailsign AS IsGift 
                                FROM dbo.BakDly detail 
			                    INNER JOIN DlyNdxOrder bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON bill.Vchcode = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.typeid = detail.PtypeId
			                    WHERE detail.Qty > 0 AND express.BillNO IN ({0})
		                    UNION ALL
		                    SELECT express.BillNO AS EShopBillCode,ptype.fullname AS GoodsName,ptype.UserCode AS GoodsCode,ptype.fullname AS GoodsInfo, Convert(decimal(18,2),ABS(detail.Qty)) AS Qty ,isnull(ptype.Unit1,'') AS Unit
                                ,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model
                                ,CASE WHEN detail.Unit = 2 THEN Convert(decimal(18,2),ABS(detail.Qty)/ptype.UnitRate1) WHEN detail.Unit = 3 THEN Convert(decimal(18,2),ABS(detail.Qty)/ptype.UnitRate2) ELSE Convert(decimal(18,2),abs(detail.Qty)) END AS UnitQty
								,CASE WHEN detail.Unit = 2 THEN isnull(ptype.Unit2,'') WHEN detail.Unit = 3 THEN isnull(ptype.Unit3,'') ELSE isnull(ptype.Unit1,'') END AS UnitName
                                ,detail.detailsign AS IsGift 
                                FROM dbo.dlysale detail 
			                    INNER JOIN dlyndx bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON bill.Vchcode = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.typeid = detail.PtypeId 
			                    WHERE express.BillNO IN ({0})
                            UNION ALL 
                            SELECT express.BillNO AS EShopBillCode,ptype.fullname AS GoodsName,ptype.UserCode AS GoodsCode,ptype.fullname AS GoodsInfo,Convert(decimal(18,2),detail.Qty) AS Qty ,isnull(ptype.Unit1,'') AS Unit
                                ,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model
                                ,CASE WHEN detail.Unit = 2 THEN Convert(decimal(18,2),ABS(detail.Qty)/ptype.UnitRate1) WHEN detail.Unit = 3 THEN Convert(decimal(18,2),ABS(detail.Qty)/ptype.UnitRate2) ELSE Convert(decimal(18,2),ABS(detail.Qty)) END AS UnitQty
								,CASE WHEN detail.Unit = 2 THEN isnull(ptype.Unit2,'') WHEN detail.Unit = 3 THEN isnull(ptype.Unit3,'') ELSE isnull(ptype.Unit1,'') END AS UnitName
                                ,detail.detailsign AS IsGift 
                                FROM dbo.bakDly detail 
			                    INNER JOIN dlyndx bill ON detail.Vchcode = bill.Vchcode
			                    INNER JOIN dbo.Plu_OrderExpressInfo express ON bill.Vchcode = express.Vchcode AND bill.VchType = express.VchType
			                    INNER JOIN dbo.ptype ptype ON ptype.typeid = detail.PtypeId
                                WHERE detail.Qty > 0 AND express.BillNO IN ({0}) ";
            }

            if (DefaultSetting.Product == ERPProduct.QiFeng)
            {
                // Gifts are lines priced at 0 or less. The left joins are filtered on
                // express.BillNO, so only lines with an express row are returned.
                compareSql = @"
                            SELECT express.BillNO AS EShopBillCode,ptype.fullname AS GoodsName,ptype.UserCode AS GoodsCode,ptype.fullname AS GoodsInfo, Convert(decimal(18,2),ABS(detail.Qty)) AS Qty ,isnull(ptype.Unit1,'') AS Unit
                                ,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model
                                ,ABS(detail.Qty) AS UnitQty
			                    ,ptype.Unit1 AS UnitName
                                ,case when detail.Price > 0 then 0 else 1 end AS IsGift
                                FROM dbo.OrderBill detail 
			                    INNER JOIN OrderIndex bill ON detail.BillID = bill.BillID
			                    LEFT JOIN dbo.Plu_OrderExpressInfo express ON bill.BillID = express.Vchcode AND bill.BillType = express.VchType
			                    LEFT JOIN dbo.ptype ptype ON ptype.Rec = detail.PRec 
			                    WHERE express.BillNO IN ({0})
                            UNION ALL 
                            SELECT express.BillNO AS EShopBillCode,ptype.fullname AS GoodsName,ptype.UserCode AS GoodsCode,ptype.fullname AS GoodsInfo,Convert(decimal(18,2),detail.Qty) AS Qty ,isnull(ptype.Unit1,'') AS Unit
                                ,isnull(ptype.Standard,'') AS Spec,isnull(ptype.Type,'') AS Model
                                ,ABS(detail.Qty) AS UnitQty
			                    ,ptype.Unit1 AS UnitName
                                ,case when detail.SalePrice > 0 then 0 else 1 end AS IsGift 
                                FROM dbo.vSaleBill detail 
			                    INNER JOIN vBillIndex bill ON detail.BillID = bill.BillID
			                    LEFT JOIN dbo.Plu_OrderExpressInfo express ON bill.BillID = express.Vchcode AND bill.BillType = express.VchType
			                    LEFT JOIN dbo.ptype ptype ON ptype.Rec = detail.PRec
                                WHERE express.BillNO IN ({0})
                        ";
            }
            // billNos passes through ToBillNoList before being spliced into every IN clause.
            return this.ConvertToList<PrintDetail>(Db.ExecuteSQL(string.Format(compareSql, ToBillNoList(billNos))));
        }

        /// <summary>
        /// 将单号集合转换为逗号拼接的字符串，跳过出错的单号
        /// </summary>
        /// <param name="listBillNo">单号集合</param>
        /// <param name="listError">出错的单据</param>
        /// <returns>单号拼接的字符串</returns>
        private string ConvertToString(List<long> listBillNo, List<PrintError> listError = null)
        {
            // Null or empty input gives an empty string.
            if (listBillNo == null || listBillNo.Count == 0)
            {
                return string.Empty;
            }
            var result = new StringBuilder();
            foreach (var billNo in listBillNo)
            {
                // Skips numbers listed in listError: [1, 2, 3] with an error on 2 gives "1,3".
                if (listError == null || listError.Count == 0 || !listError.Exists(c => c.BillNO == billNo))
                {
                    // A comma is written before every number except the first.
                    result.AppendFormat("{0}{1}", result.Length > 0 ? "," : string.Empty, billNo);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// 修改物流公司起始编码
        /// </summary>
        /// <param name="btypeCode">物流商编码</param>
        /// <param name="startNo">起始编码</param>
        public void UpdateLogisticsStartNo(string startNo, string btypeCode)
        {
            // Sets the carrier's stored start code; no row changes for an unknown code.
            var sql = @" UPDATE Plu_LogistBtype SET StartCode = @StartCode WHERE LogistBTypeCode = @BtypeCode ";
            Db.AddParameter("@StartCode", startNo);
            Db.AddParameter("@BtypeCode", btypeCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 通过单据编号获取物流公司相关数据
        /// </summary>
        /// <param name="billNos">单据编号</param>
        /// <returns>物流公司数据</returns>
        public LogisticsModel GetLogisticsInfo(string billNos)
        {
            // Loads the carrier of each requested bill, with the code upper-cased.
            var compareSql = "SELECT b.LogistBTypeID AS BTypeID, b.LogistBTypeName AS BTypeName, UPPER(b.LogistBTypeCode) AS BTypeCode FROM dbo.Plu_OrderExpressInfo b WhERE b.BillNO IN ({0}) ";
            var listBType = this.ConvertToList<LogisticsModel>(Db.ExecuteSQL(string.Format(compareSql, ToBillNoList(billNos))));
            if (listBType == null || listBType.Count == 0)
            {
                // The message means 'order does not exist or has been deleted'.
                throw new Exception("订单不存在或已删除");
            }
            // BTypeID 0 means no carrier assigned; the message says so.
            if (listBType.Exists(c => c.BTypeID == 0))
            {
                throw new Exception("存在未分配物流公司的订单");
            }
            // True when any pair differs, so [4, 4, 7] throws 'select orders with the same
            // logistics company'.
            if (listBType.Exists(c => listBType.Exists(b => b.BTypeID != c.BTypeID)))
            {
                throw new Exception("请选择相同物流公司的订单");
            }
            // All rows share one carrier, so the first row stands for the whole set.
            return listBType[0];
        }

        /// <summary>
        /// 查询 业务数据库订单打印状态
        /// </summary>
        /// <param name="billNos">订单编号</param>
        /// <returns>状态</returns>
        public IHashObjectList GetPrintStatus(string billNos)
        {
            // The bill numbers are passed through ToBillNoList before splicing.
            string query = string.Format("SELECT BillNO, PrintStatus FROM Plu_OrderExpressInfo WHERE BillNO IN ({0}) ", ToBillNoList(billNos));
            return Db.Select(query);
        }

        /// <summary>
        /// 获取慧航买家信息
        /// </summary>
        /// <param name="billNO">单据编码</param>
        /// <returns>买家信息</returns>
        public IHashObject GetHHBuyInfo(long billNO)
        {
            string query = @" SELECT AreaID ,Province ,City ,District ,AreaName ,Address ,PostCode ,LinkMan ,LinkTel ,
                                LinkMobile FROM dbo.Plu_OrderExpressInfo WHERE BillNO = @BillNO";
            Db.AddParameter("@BillNO", billNO);
            // Returns the receiver fields of one express row, the same fields SaveBuyInfo writes.
            return Db.SelectFirstRow(query);
        }

        /// <summary>
        /// 获取包裹信息
        /// </summary>
        /// <param name="billNO">单据编号</param>
        /// <returns>包裹数据</returns>
        public IHashObjectList GetPackageInfo(long billNO)
        {
            // Returns every package of the bill joined with its express row; the leading mul
            // column is 0 for all rows.
            string SQL = @"SELECT 0 mul,* FROM Plu_OrderExpressPackage expresslog 
                    inner join Plu_OrderExpressInfo info on expresslog.BillNO = info.BillNO WHERE info.BillNO = @BillNO ";
            Db.AddParameter("@BillNO", billNO);
            return Db.Select(SQL);
        }

        /// <summary>
        /// 取消物流
        /// </summary>
        /// <param name="model">包裹信息</param>
        /// <returns>取消结果</returns>
        public ResultData CancelLogistics(ExpressPackage model, PrintData item, bool isCancel, int logistWrite, string operatorID)
        {
            var result = new ResultData();
            try
            {
                // Package cleanup and the log run in one transaction; any exception rolls it back
                // and is rethrown.
                Db.BeginTransaction();
                var sql = string.Empty;
                // Fills {1}, so the final DELETE removes only the cancelled package.
                string packageCode = "PackageCode=@PackageCode";
                //取消物流信息时，把单据包裹对应取消的运单号也一并删除
                sql = @"if exists(select COUNT(1) from Plu_OrderExpressPackage where BillNO=@BillNo and type!=2  group by BillNO having COUNT(1)>2) 
                        begin   {0}  end 
                        else if exists(select COUNT(1) from Plu_OrderExpressPackage where BillNO=@BillNo  and type!=2  group by BillNO having COUNT(1)=2 ) 
                        begin  
                            update Plu_OrderExpressInfo set IsMultPackage = 0 where BillNO = @BillNo {0} 
                        end 
                        else 
                        begin 
                            update Plu_OrderExpressInfo set IsMultPackage = 0,LogistBillCode = '' where BillNO = @BillNo 
                            
                        end  
                            delete Plu_OrderExpressPackage where BillNO=@BillNo  and    {1}     
                            --UPDATE PD_EShopOrderExpress SET MBStatus = @MBStatus, LastModifyTime = @LastModifyTime WHERE BillNO = @BillNO and ID=@expressid and WaybillCode=@PackageCode ";

                // Fills {0}: when the main waybill is the one being cancelled, it moves to the
                // second package by ID among non-type-2 rows. With packages 3 (A), 5 (B) and 8 (C)
                // and A cancelled, the main code becomes B.
                string updateMainSql = @"if exists(select 1 from Plu_OrderExpressInfo where BillNO = @BillNo and LogistBillCode = @PackageCode) 
                                        update Plu_OrderExpressInfo set LogistBillCode = (select top 1 PackageCode from (select top 2 * from Plu_OrderExpressPackage where BillNO = @BillNo and type!=2 order by ID )t order by ID desc) 
                                            where BillNO = @BillNo and LogistBillCode = @PackageCode";

                // Counts the non-type-2 packages. Above two, only the main code is moved. At
                // exactly two, the bill also stops being multi-package. With fewer, the main code
                // is cleared. The cancelled package is deleted in every case.
                sql = string.Format(sql, updateMainSql, packageCode);
                Db.AddParameter("@BillNo", model.BillNO);
                Db.AddParameter("@PackageCode", model.PackageCode);
                Db.AddParameter("@expressid", model.ExpressID);
                Db.ExecuteNonQuerySQL(sql);
                var insertLogSql = string.Empty;
                insertLogSql = @" INSERT INTO Plu_OrderExpressLog (BillNO,LogDate,OperatorID,Content) 
                    VALUES (@BillNO,@LogDate,@OperatorID,@Content) ";
                Db.AddParameter("@BillNO", model.BillNO);
                Db.AddParameter("@LogDate", DateTime.Now);
                // The log reads 'cancelled electronic waybill 【code】 of carrier 【name】'.
                Db.AddParameter("@Content", "取消【" + item.BTypeName + "】电子面单【" + model.PackageCode + "】");
                Db.AddParameter("@OperatorID", operatorID);
                Db.ExecuteNonQuerySQL(insertLogSql);
                // Commits only after both the cleanup and the log succeeded.
                Db.CommitTransaction();
                result.IsSuccess = true;
            }
            catch (Exception)
            {
                Db.RollbackTransaction();
                throw;
            }

            return result;
        }

        /// <summary>
        /// 获取物流信息
        /// </summary>
        /// <param name="billNO">单据编号</param>
        /// <returns>日志数据</returns>
        public DataTable GetLogInfo(long billNO)
        {
            var showName = string.Empty;
            var join = string.Empty;
            // {0} is the operator name column and {1} the employee join; entries come newest
            // first.
            var sql = @"SELECT BillNO,LogDate,Content,{0} AS OperatorName FROM Plu_OrderExpressLog expresslog
		                   {1}  WHERE BillNO = @BillNO ORDER BY LogDate DESC ";
            Db.AddParameter("@BillNO", billNO);
            // Each product names its employee table and key; the inner join drops log rows whose
            // operator is not found.
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.BaoLong)
            {
                showName = " emp.efullname ";
                join = " INNER JOIN employee emp ON expresslog.OperatorID = emp.etypeid ";
            }
            if (DefaultSetting.Product == ERPProduct.FengZheng || DefaultSetting.Product == ERPProduct.FangXin || DefaultSetting.Product == ERPProduct.ValviLixBa)
            {
                showName = " emp.Fullname ";
                join = " INNER JOIN employee emp ON expresslog.OperatorID = emp.typeid ";
            }
            if (DefaultSetting.Product == ERPProduct.MaiYi || DefaultSetting.Product == ERPProduct.CuMei)
            {
                showName = " emp.Fullname ";
                // For this product, operators come from the login user table rather than an
                // employee table.
                join = " INNER JOIN T_GBL_LoginUser emp ON expresslog.OperatorID = emp.etypeid ";
            }
            if (DefaultSetting.Product == ERPProduct.QiFeng)
            {
                showName = " emp.Fullname ";
                join = " INNER JOIN employee emp ON expresslog.OperatorID = emp.typeId ";
            }

            return Db.ExecuteSQL(string.Format(sql, showName, join));
        }
        #endregion


        #region 转换
        /// <summary>
        /// 转换实体集合
        /// </summary>
        /// <typeparam name="T">对象</typeparam>
        /// <param name="dt">数据</param>
        /// <returns>实体集合</returns>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            // A null or empty table gives an empty list, so callers can iterate without checks.
            List<T> result = (dt != null) && (dt.Rows.Count > 0) ? ConvertUtils.DataTableToList<T>(dt) : new List<T>();
            // A null returned by the converter is also replaced with an empty list.
            if (result == null)
            {
                result = new List<T>();
            }
            return result;
        }
        #endregion
    }
}
