/*
 * Reads and writes the records that link ERP bills to a WMS outbound order, for several ERP
 * database layouts with different table and column names. Each layout's paged list query fills a
 * SQL template with a WHERE fragment and vetted sort and warehouse text. It then inserts missing
 * consignee rows into Plu_WMSBuyInfo and copies them into the returned table. Syncing runs
 * CheckIsSync for the outbound code, then OutsWmsInfo or BuyReturrnWmsInfo to record planned lines
 * and mark the order synced, then OrderOutStock to set Status 1 and RecordDetail to store actual
 * quantities, then the date and logistics write-backs. Most writes also append a Plu_WMSOrderLog
 * row.
 */
using System.Text;
using System.Data;
using SellaTix.Model.WMS;
using SellaTix.Model.WMS.OrderOutStock;
using SellaTix.DAL.SysInfo;
using Carpa.Web.Script;
using SellaTix.Utils;
using SellaTix.Model.PageParam;
using SellaTix.Model.Model;
using SellaTix.Model.ExpressPrint;
using System;
using System.Collections.Generic;
using SellaTix.Model.Response.Wms;
using SellaTix.Model.Entity.Wms;
using SellaTix.Model.Enumeration;
using System.Text.RegularExpressions;
using SellaTix.Model.Response.BType;

namespace SellaTix.DAL.Wms.OrderOutStock
{
    //单据出库管理数据访问类
    public class OrderOutStockDAL : DALParent
    {
        /// <summary>
        /// 旧版本的汇航餐饮分页列表数据
        /// <param name="queryModel">查询参数</param>
        /// </summary>
        public DataTable QueryHHListData(OrderOutStockQueryModel queryModel)
        {
            // Builds a three-stage query. Data keeps bills of the chosen types saved between
            // @StartTime and @EndTime whose RedWord and RedOld are both 'F' and whose lsRetail is
            // not 10. It skips bills listed in plu_eshopbillrelation, and transfers whose two
            // warehouses sit in plu_WMSWhs under the same WMSWhsCode. For 17 and 21 the bill's
            // KTypeID2 is reported as KTypeID and its KTypeID as BTypeID, so the warehouse filter
            // {2} applies to KTypeID2. PageData keeps one page and repeats the total as RowCount
            // on every row.
            string sql = @";With Data AS(
                        select 0 as Mult,ISNUll(el.efullName,'') AS ElyName,ISNUll(el.eusercode,'') AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.OutOrderCode,'') AS WMSSyncOrderCode,Isnull(B.OutOrderCode,'') AS WMSOrderCode,Isnull(B.WMSOutOrderID,'') AS WMSOrderID
                        , CASE VchType WHEN 11 ThEN '销售出库单' WHEN 6 THEN '采购退货' WHEN 17 THEN '同价调拨单' WHEN 9 THEN '报损单' ELSE '变价调拨单' END AS OrderType
	                    , Savedate AS ECreateTime
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.OutOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,Case WHEN A.vchtype IN(17,21) THEN A.KTypeID2 ELSE A.KTypeID END AS KTypeID,Case WHEN A.vchtype IN(17,21) THEN A.KTypeID ELSE ISNUll(A.BTypeID,'') END AS BTypeID ,ISNUll(BFullName,'') AS BTypeName 
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS OutStockStatus,A.comment as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,'' AS BillNO ,0 AS SHFlag,S.kfullname AS WhsName,B.LogistBTypeID,IsNULL(LB.LogistBTypeCode,'') AS LogistBTypeCode,IsNULL(LB.LogistBTypeName,'') AS LogistBTypeName,A.Summary
                        ,A.Total
                        ,isnull((select Total
	                    from dlya  	
	                    where vchcode = A.vchcode and vchtype = A.vchtype and atypeid = '000040000390000' and usedtype = 2 ),0) AS DiscountTotal 
                        from dlyndx A INNER JOIN stock S ON CASE WHEN A.vchtype IN(17,21) THEN A.KtypeID2 ELSE A.KtypeID END = S.KtypeID 
                            LEFT JOIN BType btype ON BType.BTypeID = A.BTypeID 
                            LEFT JOIN Plu_WMSOutOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN Plu_LogistBtype LB ON B.LogistBTypeID = LB.LogistBTypeID
                            LEFT JOIN Employee el ON A.etypeid=el.etypeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND lsRetail<>10 AND A.vchtype in ({0}) and A.Savedate between @StartTime and @EndTime
                                AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
                                AND (A.VchType NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM plu_WMSWhs w1,plu_WMSWhs w2 
                                 WHERE w1.WhsERPID=A.ktypeid AND w2.WhsERPID=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                                AND S.KtypeID IN ({2}) {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    SELECT distinct A.*,ISNULL(C.BUserCode,'') As BTypeCode,ISNULL(C.BFullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province
                            ,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan LinkMan1,BA.LinkTel LinkTel1,BA.LinkMobile LinkMobile1,BA.Address TelAndAddress
, ISNULL(BA.vchcode,'0') hasBuyer
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.BTypeID 
                                            LEFT JOIN Plu_WMSBuyInfo BA ON A.vchcode = BA.vchcode And BA.Type in (0,1)  WHERE A.vchType in (6,11)
                      UNION ALL
                    SELECT distinct A.*,ISNULL(C.KUserCode,'') As BTypeCode,ISNULL(C.KFullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province
                            ,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan LinkMan1,BA.LinkTel LinkTel1,BA.LinkMobile LinkMobile1,BA.Address TelAndAddress
, ISNULL(BA.vchcode,'0') hasBuyer
                            FROM PageData A LEFT JOIN Stock C ON A.BTypeID = C.KTypeID 
                                        LEFT JOIN Plu_WMSBuyInfo BA ON A.vchcode = BA.vchcode And BA.Type in (0,2) WHERE A.vchType in (17,21,9) 
                ";
            // The caller's sort text is pasted into ROW_NUMBER() OVER(ORDER BY ...) inside the
            // template, so it passes through SafeOrderField first. Any names it keeps must be
            // columns of the Data CTE, such as Number or ECreateTime, or the query fails.
            var orderField = SafeOrderField(queryModel.OrderField);
            // Full list of the bill types this variant can show. It stays in force for
            // OrderType.All and for any OrderType value the switch below does not name.
            string vchtypes = "6,11,17,21,9";
            // The integer from the query model is cast to the enum. An integer with no matching
            // member is not All, so it reaches the default branch and keeps the full list.
            if ((OrderType)queryModel.OrderType != OrderType.All)
            {
                // Each OrderType value narrows the IN list to its own bill type codes. DBD covers
                // both transfer codes, 17 and 21.
                switch ((OrderType)queryModel.OrderType)
                {
                    case OrderType.XSCCD:
                        vchtypes = "11";
                        break;
                    case OrderType.DBD:
                        vchtypes = "17,21";
                        break;
                    case OrderType.CGTHD:
                        vchtypes = "6";
                        break;
                    case OrderType.BSD:
                        vchtypes = "9";
                        break;
                    default:
                        vchtypes = "6,11,17,21,9";
                        break;
                }
            }
            string innerSql = string.Empty;
            // Builds the filter fragment and registers its parameters on Db before the paging
            // parameters are added. The fragment fills slot {4}, directly after the warehouse IN
            // list, which is why each of its clauses starts with AND.
            var sqlwhere = CreateHHWhereSql(queryModel, ref innerSql);
            // The date range includes both ends, since the template compares Savedate with
            // BETWEEN.
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            // With PageNO 3 and PageSize 20 the page keeps ROWID 41 to 60, because the bounds are
            // ROWID > 40 and ROWID <= 60. PageNO 0 or below yields an empty page.
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // Format slots in order: vchtypes {0}, orderField {1}, the vetted warehouse ID list
            // {2}, innerSql {3} and the WHERE fragment {4}. The ID list is pasted into IN (...) as
            // text, so it must already be a comma-separated list of IDs in SQL literal form. The
            // outer SELECT has no ORDER BY of its own; ROWID carries the page order.
            var dt = Db.ExecuteSQL(String.Format(sql, vchtypes, orderField, SafeIdList(queryModel.WhsErpIDList), innerSql, sqlwhere));

            // hasBuyer is '0' when the LEFT JOIN found no Plu_WMSBuyInfo row for the bill. These
            // rows are the bills on this page that still lack consignee data.
            DataRow[] configBuyerList = dt.Select("hasBuyer = '0'");
            // Inserts the missing consignee rows and writes their values into dt, so the first
            // listing already shows address columns. Only rows of the current page are backfilled;
            // bills on other pages wait until their page is listed.
            ConfigHHOrderPrintData(configBuyerList, queryModel.OperatorID, ref dt);
            return dt;
        }

        /// <summary>
        /// 创建汇航餐饮的查询条件
        /// <param name="queryParams">查询参数</param>
        /// </summary>
        private StringBuilder CreateHHWhereSql(OrderOutStockQueryModel queryParams, ref string innerSql)
        {
            // The fragment starts with a space and every clause begins with AND, because it is
            // appended straight after the warehouse condition in the template's WHERE.
            StringBuilder strSql = new StringBuilder(" ");
            var sysdao = new SysInfoDAL(Db);
            // The company record is read through a SysInfoDAL built on the same Db helper. When
            // its AppKey equals the fixed key below, bills whose Number contains 'EC' are left
            // out. A null company record skips this filter, through the null-conditional access.
            var companyInfo = sysdao.CompanyInfo();
            if (companyInfo?.AppKey == "YOUR_APP_KEY")//电商类客户，不看电商单
            {
                strSql.Append(" AND CHARINDEX('EC',A.Number)=0 ");
            }
            // The customer and employee filters are added only for non-empty values, so null and
            // an empty string both mean no filter.
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.btypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.etypeid = @ElyID");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            // IsSyncWMS 0 asks for bills with no synced WMS order, that is, no Plu_WMSOutOrder row
            // with a non-empty OutOrderCode and SyncStatus 1. It also limits them to draft = 1.
            if (queryParams.IsSyncWMS == 0)
            {
                strSql.Append(@" AND NOT EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                // Any other IsSyncWMS requires a synced WMS order. An IsWMSOutStock other than 2
                // is written into the text as an EO.Status filter. Only when IsSyncWMS and
                // IsWMSOutStock are both 2 is OR A.draft = 1 added. Example: IsSyncWMS 1 with
                // IsWMSOutStock 0 gives AND( EXISTS(... AND EO.Status = 0 )), and IsSyncWMS 2 with
                // IsWMSOutStock 2 gives AND( EXISTS(... ) OR A.draft = 1).
                strSql.Append(@" AND( EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType " + (queryParams.IsWMSOutStock != 2 ? $" AND EO.Status = {queryParams.IsWMSOutStock}" : string.Empty) + " )" + (queryParams.IsSyncWMS == 2 && queryParams.IsWMSOutStock == 2 ? "OR A.draft = 1" : string.Empty) + ")");
            }
            if (queryParams.IsPost != 2)//不选择草稿类型，或者选择全部，查询条件都是全部
            {
                strSql.Append(" AND A.draft = @draft ");
                // IsPost 0 sets @draft to 1, and any other value except 2 sets it to 2. Combined
                // with IsSyncWMS 0, which already requires draft = 1, an IsPost of 1 returns no
                // rows.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 2);
            }
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                // The bill number must match exactly; no prefix or partial match is done.
                strSql.Append(" AND A.Number = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                // B is the Plu_WMSOutOrder alias from the template's LEFT JOIN. Filtering on it
                // here means only bills with a matching WMS row remain.
                strSql.Append(" AND B.OutOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            // Keeps only bills for which dbo.fn_getAuditState returns -1 or 2. This clause is
            // added whatever the query model holds.
            strSql.Append(@" AND dbo.fn_getAuditState(A.VchType, A.Vchcode) IN ( -1, 2 )");
            return strSql;
        }

        /// <summary>
        ///  查询汇航出库单详情
        /// <param name="vchcode">出库单号</param>
        /// <param name="vchType">单据类型</param>
        /// <param name="draft">草稿标记</param>
        /// <param name="kTypeID">仓库ID</param>
        /// </summary>
        public DataTable QueryHHDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            // These are the SKU columns for non-food trade versions: the plain goods code and
            // name, with an empty ItemName.
            var skuFields = @",b.PUserCode SKUCode
                            ,b.PFullName SKUName
                            ,'' ItemName";
            // Version 4 comes from the cached TRADEVERSION value. In that version, a line with a
            // kwtypeid gets the SKUCode goodscode_kwcode_unitOrdid and the SKUName
            // goodsname_kwname_unitname, so lines of one goods item with different kwtypeid yield
            // distinct SKUs.
            if (GetHHVersion() == 4)
            {
                skuFields = @" ,Case WHEN ISNULL(kw.Kwtypeid,'') = '' THEN b.PUserCode ELSE b.PUserCode+'_'+ISNULL(KW.kwusercode,'')+'_'+ISNULL(U.Ordid,'') END AS SKUCode
				            ,Case WHEN ISNULL(kw.Kwtypeid,'') = '' THEN b.PFullName ELSE b.PFullName +'_'+ISNULL(KW.kwfullname,'')+'_'+ISNULL(U.Unit1,'') END AS SKUName
                            ,ISNULL(KW.kwfullname,'') ItemName";
            }
            // Slots: {0} line table, {1} extra warehouse filter, {2} SKU columns, {3} the column
            // used as DetailID. That same column is the key joined to Plu_WMSOutOrderDetail to
            // read the recorded shipped quantity as EnQty. Qty is made positive with abs.
            // Sku_ErpID joins ptypeid, '_0_' and kwtypeid, so ptypeid 00012 with kwtypeid 3 gives
            // 00012_0_3. The barcode comes from the base unit's first barcode, Ordid 0.
            var sql = @" select b.ptypeid AS GoodsErpID,b.PFullName AS GoodsName,b.PUserCode AS GoodsCode,b.PName AS SName,a.Price,abs(a.Qty) Qty,U.Unit1 AS BaseUnit,pb.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.PTypeID) + '_0_' + +CONVERT(VARCHAR,A.kwtypeid) AS Sku_ErpID,A.Comment,{3} AS DetailID ,WD.Qty AS EnQty 
                            ,A.tax_total AS TotalInTax,A.TaxPrice AS PriceInTax,A.discounttotal AS TotalInDiscount,A.AssDiscountPrice AS PriceInDiscount
                            ,ISNULL(Blockno,'') AS Blockno,ISNULL(ProDate,'')AS ProDate,ISNULL(UsefulEndDate,'')AS UsefulEndDate 
                            {2}
                            ,isnull(A.kwtypeid,'') AS KWTypeID 
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.PtypeID
                            LEFT JOIN dbo.kwtype KW ON A.kwtypeid = KW.kwtypeid
                            LEFT JOIN xw_PtypeUnit U ON B.PTypeID= U.PtypeID and U.IsBase = 1 
                            LEFT JOIN Plu_WMSOutOrderDetail WD ON {3} = WD.DetailID AND a.Vchcode = WD.BillNO AND a.Vchtype = WD.BillType 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0 where vchcode = @Vchcode {1} ";
            var strTableName = @" DLYBUy ";
            var kwcondition = @" A.DlyOrder ";
            var strSubTotal = string.Empty;
            // draft == 1 reads bakDly for every bill type and keeps DlyOrder as the line key.
            // Other values choose a table by type and use CopySdlyorder, so the DetailID column
            // comes from a different field depending on draft.
            if (draft == 1)
            {
                strTableName = @" bakDly ";
                kwcondition = @" A.DlyOrder ";
            }
            else
            {
                kwcondition = @" A.CopySdlyorder ";
                // Transfers (17, 21) read dlyother narrowed to lines whose KTypeID equals kTypeID.
                // Type 9 also reads dlyother but without that filter, and unknown types fall back
                // to dlysale.
                switch (vchType)
                {
                    case 17:
                        strTableName = @" dlyother ";
                        strSubTotal = " AND A.KTypeID = @KTypeID ";
                        // @KTypeID is registered only in the branches whose filter text names it.
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 21://变价调拨
                        strTableName = @" dlyother ";
                        strSubTotal = " AND A.KTypeID = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 11:
                        strTableName = @" dlysale ";
                        break;
                    case 6:
                        strTableName = @" DlyBuy ";
                        break;
                    case 9://报损单
                        strTableName = @" dlyother ";
                        break;
                    default:
                        strTableName = @" dlysale ";
                        break;
                }
            }
            // Both @Vchcode and any @KTypeID added above are consumed by the single statement
            // below.
            Db.AddParameter("@Vchcode", vchcode);
            // Slots: table {0}, warehouse filter {1}, SKU columns {2}, line-key column {3}.
            return Db.ExecuteSQL(String.Format(sql, strTableName, strSubTotal, skuFields, kwcondition));
        }

        /// <summary>
        ///  查询WMS出库单详情
        /// <param name="outOrderCode">WMS出库单号</param>
        /// </summary>
        public DataTable QueryHHWMSDetail(string outOrderCode)
        {
            // Reads the lines recorded at sync time in Plu_WMSOutOrderDetail4Confirm, keyed by the
            // outbound code rather than the ERP bill. Their EnQty is filled by
            // RecordDetail4Confirm. Only the food version shows the kw name as ItemName.
            var itemField = " ,'' ItemName";
            if (GetHHVersion() == 4)
            {
                itemField = " ,ISNULL(KW.kwfullname,'') ItemName";
            }
            // The inner join to ptype drops confirm lines whose PTypeID has no goods record.
            var sql = @" select b.PFullName AS GoodsName,b.PUserCode AS GoodsCode,b.PName AS SName,A.Qty
                                ,A.DetailID AS DetailID,A.EnQty  {0}
                            from Plu_WMSOutOrderDetail4Confirm A 
	                        Inner JOIN ptype B ON A.PTypeID = b.PTypeID
                            LEFT JOIN dbo.kwtype KW ON A.KWTypeID = KW.kwtypeid
                            LEFT JOIN xw_PtypeUnit U ON B.PTypeID= U.PtypeID and U.IsBase = 1 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0  where OutOrderCode = @OutOrderCode  ";
            Db.AddParameter("@OutOrderCode", outOrderCode);
            return Db.ExecuteSQL(String.Format(sql, itemField));
        }

        /// <summary>
        /// Rewrites a synced sales bill's lines in bakDly to the quantities the WMS shipped,
        /// deleting zero lines. It then resets the header Total to the rounded sum of tax_total.
        /// Lines are matched by DlyOrder = OrderLineNo.
        /// </summary>
        public void WMSUpdateHHDetailQty(string ErpOrderCode, List<OrderDetail> detailInfo)
        {
            var count = detailInfo.Count;
            var zeroAct = detailInfo.FindAll(b => b.ActualQty == 0);

            // Nothing changes when the list is empty or every ActualQty is 0, so a bill never ends
            // up with all of its lines deleted. A single zero line also returns here, so inside
            // the loop a zero line always belongs to a list of two or more lines.
            if ((count > 0 && count == zeroAct.Count) || count == 0)
            {
                return;
            }

            // Recomputes every amount from the new quantity with two-decimal rounding. ActualQty
            // 3, unitrate 2, price 10.5, DiscountPrice 9.8 and TaxPrice 11.2 give assqty 1.5,
            // total 31.5, discounttotal 29.4, tax_total 33.6 and taxtotal 4.2. The joins limit the
            // update to VchType 11 bills whose WMS row carries @ErpOrderCode, and PtypeId <> ''
            // skips lines without goods.
            var sql = @"update bakDly set qty = @ActualQty,assqty = ROUND(@ActualQty / unitrate,2),
		                                    discounttotal = ROUND( @ActualQty * DiscountPrice,2) ,
                                            total = ROUND(@ActualQty * price,2),
		                                    tax_total = ROUND(@ActualQty * TaxPrice,2),
                                            taxtotal = ROUND(@ActualQty * TaxPrice - @ActualQty * DiscountPrice,2) from bakDly detail 
							inner join dlyndx main on detail.Vchcode = main.Vchcode
							inner join Plu_WMSOutOrder wmsmain on wmsmain.billno = main.vchcode
							where detail.DlyOrder = @OrderLineNo and detail.PtypeId <> '' and main.VchType = 11 and wmsmain.OutOrderCode = @ErpOrderCode  ";

            // Deletes the bakDly line whose DlyOrder equals the WMS line number and that has a
            // goods ID.
            var deletesql = @" delete from bakDly where DlyOrder = @OrderLineNo and PtypeId <> ''  ";
            foreach (var detailinfo in detailInfo)
            {
                if (detailinfo.ActualQty == 0 && detailInfo.Count > 1) // 当前单据的明细数量大于1的情况下, 删除明细数量为0的数据
                {
                    Db.AddParameter("@OrderLineNo", detailinfo.OrderLineNo);
                    Db.ExecuteNonQuerySQL(deletesql);
                }
                else
                {
                    // Parameters are supplied per line, because each statement runs once per
                    // detail with that line's own values.
                    Db.AddParameter("@ActualQty", detailinfo.ActualQty);
                    Db.AddParameter("@OrderLineNo", detailinfo.OrderLineNo);
                    Db.AddParameter("@ErpOrderCode", ErpOrderCode);
                    Db.ExecuteNonQuerySQL(sql);
                }
            }

            // Runs after every line change, so the header Total reflects both deleted and
            // rewritten lines. For example, remaining tax_total values of 33.6 and 12.4 set Total
            // to 46.0.
            var sql2 = @" update dlyndx set Total = (select ROUND(SUM(tax_total),2) from bakDly where vchcode = main.vchcode) from dlyndx main
						inner join Plu_WMSOutOrder wmsmain on wmsmain.billno = main.vchcode
						where main.VchType = 11 and wmsmain.OutOrderCode = @ErpOrderCode ";
            Db.AddParameter("@ErpOrderCode", ErpOrderCode);
            Db.ExecuteNonQuerySQL(sql2);
        }

        // 获取汇航的版本号, 1 通用版, 2 服装版, 3 鞋帽版, 4 食品版
        private int GetHHVersion()
        {
            // The value lives in a static field, so after the first successful read every instance
            // in the process reuses it without a query. While sysdata has no TRADEVERSION row, the
            // sentinel stays and the query runs again on every call.
            if (lorveViaVersion == -99999)
            {
                string sql = " SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ";
                var tradeVersion = Db.SelectFirstRow(sql);
                if (tradeVersion != null)
                {
                    // SubValue must hold numeric text, because Convert.ToInt32 throws on anything
                    // else.
                    lorveViaVersion = Convert.ToInt32(tradeVersion["SubValue"]);
                }
            }
            return lorveViaVersion;
        }

        /// <summary>
        /// -99999 means not read yet. Being static, the field is shared by all instances and is
        /// never reset here, so a later change to TRADEVERSION in the database is not picked up by
        /// this process.
        /// </summary>
        private static int lorveViaVersion = -99999;

        /// <summary>
        /// 判断汇航是否食品版
        /// </summary>
        public bool CheckHHFood()
        {
            var sql = " select SubValue from sysdata where subname = 'TradeVersion' ";
            // Unlike GetHHVersion, this reads sysdata on every call instead of using the cached
            // field, and returns true only for the value 4.
            return Db.SelectFirstRow(sql).GetValue<int>("SubValue", 0) == 4;
        }

        #region 方正

        /// <summary>
        /// 方正分页列表数据
        /// <param name="queryModel">查询参数</param>
        /// </summary>
        public DataTable QueryFXListData(OrderOutStockQueryModel queryModel, Func<string, bool, bool, string[]> analyzeAddress)
        {
            // Same three-stage shape as the HH list, but over BillIndex. The bill ID is
            // BillNumberId, the date is BillDate, the type name comes from BillName, and
            // warehouses are matched on stock.KID. The same-WMS-warehouse exclusion covers 17, 21,
            // 187 and 188 and reaches plu_WMSWhs through Stock. The final SELECT joins consignee
            // rows on vchcode alone, with no Type filter.
            string sql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.BillNumberId AS vchcode,A.BillType AS vchType,draft,A.BillCode AS Number,Isnull(B.OutOrderCode,'') AS WMSSyncOrderCode,CheckTime AS ECreateTime
                        ,Isnull(B.OutOrderCode,'') AS WMSOrderCode,Isnull(B.WMSOutOrderID,'') AS WMSOrderID, bn.BillName AS OrderType
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.OutOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.KID AS KTypeID,Isnull(KTypeID2,'') AS KTypeID2,ISNUll(A.BTypeID,'') AS BTypeID,ISNUll(btype.FullName,'') AS BTypeName
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS OutStockStatus,A.explain as Remark
                        ,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr,S.fullname AS WhsName
                        ,'' AS BillNO ,0 AS SHFlag,B.LogistBTypeID,IsNULL(LB.LogistBTypeCode,'') AS LogistBTypeCode,IsNULL(LB.LogistBTypeName,'') AS LogistBTypeName,A.Comment AS Summary 
                        from BillIndex A INNER JOIN stock S ON A.KtypeID = S.TypeID 
                                INNER JOIN BillName bn ON a.BillType=bn.BillType
                                LEFT JOIN BType btype ON BType.TypeID = A.DealBtypeid 
                                LEFT JOIN Plu_WMSOutOrder B ON A.BillNumberId = B.BillNO AND A.BillType = B.BillType
                                LEFT JOIN Employee el ON A.etypeid=el.typeid
                                LEFT JOIN Plu_LogistBtype LB ON B.LogistBTypeID = LB.LogistBTypeID
                                LEFT JOIN dbo.AuditingBill Ad ON Ad.BillNumberId = A.BillNumberId
                         {3} where  A.RedWord=0 AND A.BillType in ({0}) and A.BillDate between @StartTime and @EndTime 
                            AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.BillNumberId)
                             AND(A.BillType NOT IN(17,21,187,188) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.Kid=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.Kid=w2.WhSERPID 
                                    WHERE s1.typeId=A.ktypeid AND s2.typeId=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            AND S.KID in ({2}) {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    SELECT distinct A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNUll(C.FullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan LinkMan1,BA.LinkTel LinkTel1,BA.LinkMobile LinkMobile1,BA.Address TelAndAddress,ISNULL(BA.vchcode,'0') hasBuyer 
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID 
                             LEFT JOIN Plu_WMSBuyInfo BA ON A.vchcode = BA.vchcode ";
            var orderField = SafeOrderField(queryModel.OrderField);

            // This list adds 187, 188 and 202 to the common types; the QF list uses the same set.
            string vchtypes = "6,11,17,21,187,188,202,9";
            if ((OrderType)queryModel.OrderType != OrderType.All)
            {
                // DWHBD maps to 187 here, JMSHHD to 188 and CJXTD to 202. The FZNET and FZS lists
                // map DWHBD to 222 instead.
                switch ((OrderType)queryModel.OrderType)
                {
                    case OrderType.XSCCD:
                        vchtypes = "11";
                        break;
                    case OrderType.DBD:
                        vchtypes = "17,21";
                        break;
                    case OrderType.CGTHD:
                        vchtypes = "6";
                        break;
                    case OrderType.DWHBD:
                        vchtypes = "187";
                        break;
                    case OrderType.JMSHHD:
                        vchtypes = "188";
                        break;
                    case OrderType.CJXTD:
                        vchtypes = "202";
                        break;
                    case OrderType.BSD:
                        vchtypes = "9";
                        break;
                    default:
                        vchtypes = "6,11,17,21,187,188,202,9";
                        break;
                }
            }
            string innerSql = string.Empty;
            // Uses the FX builder, whose column names (DealBtypeid, BillCode, BillNumberID) belong
            // to BillIndex.
            var sqlwhere = CreateFXWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            // The same slot order as the HH list; the warehouse IDs here are compared with
            // stock.KID.
            var dt = Db.ExecuteSQL(String.Format(sql, vchtypes, orderField, SafeIdList(queryModel.WhsErpIDList), innerSql, sqlwhere));

            DataRow[] configBuyerList = dt.Select("hasBuyer = '0'");
            // The FX backfill also gets analyzeAddress, so it can parse the free-text address
            // typed on the bill when the usetransport setting is on.
            ConfigFXOrderPrintData(configBuyerList, queryModel.OperatorID, analyzeAddress, ref dt);
            return dt;
        }

        /// <summary>
        /// 创建方正的查询条件
        /// <param name="queryParams">查询参数</param>
        /// </summary>
        private StringBuilder CreateFXWhereSql(OrderOutStockQueryModel queryParams, ref string innerSql)
        {
            // The customer filter uses DealBtypeid, the column the template joins to BType, rather
            // than BTypeID.
            StringBuilder strSql = new StringBuilder(" ");
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.etypeid = @ElyID ");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.DealBtypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (queryParams.IsSyncWMS == 0)
            {
                // Same synced and unsynced logic as the HH builder, matched on BillNumberID and
                // BillType.
                strSql.Append(@" AND NOT EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.BillNumberID = EO.BillNO AND A.BillType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(@" AND( EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.BillNumberID = EO.BillNO AND A.BillType = EO.BillType " + (queryParams.IsWMSOutStock != 2 ? $" AND EO.Status = {queryParams.IsWMSOutStock}" : string.Empty) + " )" + (queryParams.IsSyncWMS == 2 && queryParams.IsWMSOutStock == 2 ? "OR A.draft = 1" : string.Empty) + ")");
            }
            if (queryParams.IsPost != 2)//不选择草稿类型，或者选择全部，查询条件都是全部
            {
                strSql.Append(" AND A.draft = @draft ");
                // In this layout, posted bills have draft = 0, so IsPost 0 sets @draft to 1 and
                // any other value except 2 sets it to 0. The HH builder uses 2 at that point.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 0);
            }
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                // The bill number column in BillIndex is BillCode.
                strSql.Append(" AND A.BillCode = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.OutOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            // Computes an audit state per bill and keeps states above 0. draft = 0 gives 3. An
            // AuditingBill row with IfAudit = 1 gives 1. No AuditingBill row and no audit flow
            // with a step above 0 for the bill's type and STypeid gives 2. Everything else, such
            // as an AuditingBill row without IfAudit = 1, gives 0 and the bill is excluded.
            strSql.Append(" AND EXISTS( SELECT 1 FROM( SELECT CASE WHEN A.draft=0 THEN 3 WHEN   EXISTS( SELECT 1 FROM dbo.AuditingBill WHERE BillNumberID = A.BillNumberID AND IfAudit = 1 ) THEN 1 WHEN    NOT EXISTS( SELECT 1 FROM dbo.AuditingBill WHERE BillNumberID = A.BillNumberID ) AND NOT EXISTS( SELECT 1 FROM dbo.AuditingFlowDetail d INNER JOIN dbo.AuditingFlowSet s ON s.BillType=d.BillType AND s.AuditingID=d.AuditingID WHERE s.BillType=A.BillType AND s.Stypeid=A.STypeid HAVING ISNULL(MAX(d.AuditingStep), 0) > 0 ) THEN 2 ELSE 0 END AS IfAudit ) t WHERE t.IfAudit > 0 ) ");
            return strSql;
        }

        /// <summary>
        ///  查询WMS出单详情
        /// <param name="orderCode">同步的wms单号</param>
        /// </summary>
        public DataTable QueryFXWMSDetail(string orderCode)
        {
            // ItemName is blank for itemid 0; otherwise it is the item full name with each 'я'
            // replaced by '_'. The item lookup unions two sources tagged IsCombined 1 and 0 and
            // joins on both tag and ID, so equal IDs from the two sources do not collide.
            var sql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty 
                                ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName ,A.DetailID ,A.EnQty 
                                from Plu_WMSOutOrderDetail4Confirm A 
	                            Inner JOIN ptype B ON A.ptypeid = b.pid                            
                                LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                                LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
                                    UNION ALL SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') 
		                            items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined 
                             where OutOrderCode = @OutOrderCode ";
            Db.AddParameter("@OutOrderCode", orderCode);
            // The unit join adds no columns to the result.
            return Db.ExecuteSQL(sql);
        }
        /// <summary>
        ///  搜索出库详情
        /// <param name="vchcode">出库单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public DataTable QueryFXDetail(long vchcode, int vchType)
        {
            // Slots: {0} line table, {1} price column exposed as PriceInTax, {2} barcode column,
            // {3} tax-total column. Sku_ErpID is the pid alone for itemid 0, otherwise
            // pid_IsCombined_itemid_baseUnitId; pid 120, IsCombined 1, itemid 8 and base unit 3
            // give 120_1_8_3. SKUCode and SKUName extend the code and name the same way. EnQty
            // comes from Plu_WMSOutOrderDetail matched on line ID and bill number.
            var sql = @" select b.pid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,{1} PriceInTax,a.Qty,U.fullName AS BaseUnit
							{2}
                            ,CASE WHEN A.itemid = 0 THEN CONVERT(VARCHAR, B.Pid) ELSE CONVERT(VARCHAR, B.Pid)+'_'+CONVERT(VARCHAR, A.IsCombined)+'_'+CONVERT(VARCHAR, A.itemid)+'_'+CONVERT(VARCHAR, Isnull(B.baseUnitId,'')) END AS Sku_ErpID
                            ,b.UserCode+ CASE WHEN A.itemid = 0 THEN '' ELSE '_'+ CAST(items.ItemID AS VARCHAR) + '_' + CAST(b.baseUnitId AS VARCHAR) END AS SKUCode 
                            ,b.FullName+CASE WHEN A.itemid = 0 THEN '' ELSE '_'+REPLACE(items.Fullname,'я','_') + '_' + u.FullName END AS SKUName
                            ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName ,A.Comment,A.ID AS DetailID ,WD.Qty AS EnQty,ISNULL(B.Type,'') AS GoodsType {3} 
                            ,A.IsCombined,A.ItemID 
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID                            
                            LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                            LEFT JOIN Plu_WMSOutOrderDetail WD ON A.ID = WD.DetailID AND a.BillNumberId = WD.BillNO 
                            LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
                                UNION ALL SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined
                             where BillNumberId = @BillNumberId ";
            // The starting values describe a sales bill (11). The default branch resets only the
            // table name, so unknown types keep these same sales settings.
            string tableName = " salebill ";
            string priceName = " saleprice  ";
            string barcode = ", a.EntryCode AS BarCode ";
            string taxTotal = $" ,TaxTotal AS TotalInTax ";
            // Every type except sales has no entry barcode and no tax total, so those columns
            // become the constants '' and 0.
            switch (vchType)
            {
                case 17://同价调拨
                    tableName = " movebill ";
                    priceName = " price  ";
                    barcode = ", '' AS BarCode ";
                    taxTotal = " ,0 AS TotalInTax ";
                    break;
                case 21://变价调拨
                    tableName = " movebjbill ";
                    priceName = " price ";
                    barcode = ", '' AS BarCode ";
                    taxTotal = " ,0 AS TotalInTax ";
                    break;
                case 11:
                    tableName = " salebill ";
                    priceName = " saleprice  ";
                    barcode = ", a.EntryCode AS BarCode ";
                    taxTotal = " ,TaxTotal AS TotalInTax ";
                    break;
                case 6:
                    tableName = " buybackbill "; //采购退货
                    priceName = " saleprice  ";
                    barcode = ", '' AS BarCode ";
                    taxTotal = " ,0 AS TotalInTax ";
                    break;
                // Both 187 and 188 read stypemovebill.
                case 187:
                case 188:
                    tableName = " stypemovebill ";//省内外调拨
                    priceName = " price ";
                    barcode = ", '' AS BarCode ";
                    taxTotal = " ,0 AS TotalInTax ";
                    break;
                case 202:
                    tableName = " otherinoutbill ";//成件下调
                    priceName = " price ";
                    barcode = ", '' AS BarCode ";
                    taxTotal = " ,0 AS TotalInTax ";
                    break;
                case 9:
                    tableName = " losebill ";//报损
                    priceName = " price ";
                    barcode = ", '' AS BarCode ";
                    taxTotal = " ,0 AS TotalInTax ";
                    break;
                default:
                    tableName = " salebill ";
                    break;
            }
            // vchcode is passed as @BillNumberId, the bill key on every FX line table.
            Db.AddParameter("@BillNumberId", vchcode);
            return Db.ExecuteSQL(String.Format(sql, tableName, priceName, barcode, taxTotal));
        }

        /// <summary>
        ///  查询WMS出库单
        /// <param name="queryFields">查询字段</param>
        /// </summary>
        public IHashObject GetFXWmsOutOrder(IHashObject queryFields)
        {
            var result = new HashObject();
            return result;
        }

        #endregion

        #region 方正Net

        /// <summary>
        /// 方正net分页列表数据
        /// <param name="queryModel">查询参数</param>
        /// </summary>
        public DataTable QueryFZNETListData(OrderOutStockQueryModel queryModel)
        {
            // Same dlyndx shape, dated by CreateDate, with stock.Rec reported as KTypeID and the
            // bill's own KTypeID as KTypeID2. For 17, 21 and 222 the warehouse join uses KtypeID2,
            // while the same-WMS-warehouse exclusion covers only 17 and 21. Types that the
            // OrderType CASE does not name are labelled 加盟商配货单.
            string sql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.vchcode,A.vchType,draft,Number,Isnull(B.OutOrderCode,'') AS WMSSyncOrderCode,Isnull(B.OutOrderCode,'') AS WMSOrderCode,Isnull(B.WMSOutOrderID,'') AS WMSOrderID
                        , CASE A.VchType WHEN 11 ThEN '销售出库单' WHEN 6 THEN '采购退货' WHEN 17 THEN '同价调拨单' WHEN 21 THEN '变价调拨单' WHEN 9 THEN '报损单' ELSE '加盟商配货单' END AS OrderType
	                    , CreateDate AS ECreateTime
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.OutOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec AS KTypeID,Isnull(A.KTypeID,'') AS KTypeID2,ISNUll(A.BTypeID,'') AS BTypeID ,ISNUll(bType.FullName,'') AS BTypeName
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS OutStockStatus,A.comment as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,'' AS BillNO ,0 AS SHFlag,S.fullname AS WhsName,B.LogistBTypeID,IsNULL(LB.LogistBTypeCode,'') AS LogistBTypeCode,IsNULL(LB.LogistBTypeName,'') AS LogistBTypeName,A.Summary 
                        from dlyndx A INNER JOIN stock S ON CASE WHEN A.vchtype IN(17,21,222) THEN A.KtypeID2 ELSE A.KtypeID END = S.typeID 
                            LEFT JOIN BType btype ON BType.TypeID = A.BTypeID  
                            LEFT JOIN Plu_WMSOutOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN Employee el ON A.EtypeId=el.typeid
                            LEFT JOIN Plu_LogistBtype LB ON B.LogistBTypeID = LB.LogistBTypeID
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND A.vchtype in ({0}) and A.CreateDate between @StartTime and @EndTime
                            AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
                            AND( A.vchtype NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.rec=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.rec=w2.WhSERPID 
                                    WHERE s1.typeId=A.ktypeid AND s2.typeId=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            AND S.Rec IN ({2}) {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    SELECT distinct A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan LinkMan1,BA.LinkTel LinkTel1,BA.LinkMobile LinkMobile1,BA.Address TelAndAddress
, ISNULL(BA.vchcode,'0') hasBuyer
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID 
                                        LEFT JOIN Plu_WMSBuyInfo BA ON A.vchcode = BA.vchcode WHERE  A.vchType in (6,11,222,17,21,9) ";
            var orderField = SafeOrderField(queryModel.OrderField);

            // This layout lists 222 in place of 187, 188 and 202.
            string vchtypes = "6,11,17,21,222,9";

            if ((OrderType)queryModel.OrderType != OrderType.All)
            {
                switch ((OrderType)queryModel.OrderType)
                {
                    case OrderType.XSCCD:
                        vchtypes = "11";
                        break;
                    case OrderType.DBD:
                        vchtypes = "17,21";
                        break;
                    case OrderType.CGTHD:
                        vchtypes = "6";
                        break;
                    case OrderType.DWHBD:
                        vchtypes = "222";
                        break;
                    case OrderType.BSD:
                        vchtypes = "9";
                        break;
                    default:
                        vchtypes = "6,11,17,21,222,9";
                        break;
                }
            }
            string innerSql = string.Empty;
            // CreateFZNETWhereSql is also used by the FZS list, since both read dlyndx with the
            // same column names.
            var sqlwhere = CreateFZNETWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            var dt = Db.ExecuteSQL(String.Format(sql, vchtypes, orderField, SafeIdList(queryModel.WhsErpIDList), innerSql, sqlwhere));

            DataRow[] configBuyerList = dt.Select("hasBuyer = '0'");
            // Reuses the HH backfill, which reads dlyndx by Vchcode like this layout. That
            // backfill takes the 17, 21 and 9 address from the bill's KTypeID warehouse.
            ConfigHHOrderPrintData(configBuyerList, queryModel.OperatorID, ref dt);
            return dt;
        }

        /// <summary>
        /// 创建方正net的查询条件
        /// <param name="queryParams">查询参数</param>
        /// </summary>
        private StringBuilder CreateFZNETWhereSql(OrderOutStockQueryModel queryParams, ref string innerSql)
        {
            StringBuilder strSql = new StringBuilder(" ");
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                // On NetV6 the employee ID in the query model is a typeid and is translated to the
                // Rec stored on the bill; other products compare it directly.
                if (DefaultSetting.Product == ERPProduct.NetV6)
                {
                    strSql.AppendLine(" AND A.EtypeId =(SELECT Rec FROM Employee WHERE typeid= @ElyID)");
                }
                else
                {
                    strSql.AppendLine(" AND A.EtypeId = @ElyID ");
                }

                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.btypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (queryParams.IsSyncWMS == 0)
            {
                strSql.Append(@" AND NOT EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(@" AND( EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType " + (queryParams.IsWMSOutStock != 2 ? $" AND EO.Status = {queryParams.IsWMSOutStock}" : string.Empty) + " )" + (queryParams.IsSyncWMS == 2 && queryParams.IsWMSOutStock == 2 ? "OR A.draft = 1" : string.Empty) + ")");
            }
            if (queryParams.IsPost != 2)//不选择草稿类型，或者选择全部，查询条件都是全部
            {
                strSql.Append(" AND A.draft = @draft ");
                // IsPost 0 sets @draft to 1, and other values except 2 set it to 2.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 2);
            }
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.Number = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.OutOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }
            // This builder adds no audit-state clause and no AppKey check, unlike the HH builder.
            return strSql;
        }

        /// <summary>
        ///  查询FZNET详情
        /// <param name="vchcode">出库单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public DataTable QueryFZNETDetail(long vchcode, int vchType, string kTypeID)
        {
            // Lines come from a line table {0} joined on DlyOrder to a colour and size table {2},
            // giving one row per colour and size. DetailID is a ROW_NUMBER over DlyOrder, SizeID
            // and ColorID rather than a stored key, so EnQty matches only while the bill's lines
            // keep the same set and order. Sku_ErpID is Rec-ColorID-SizeID, for example 15-2-7.
            // SKUCode uses each colour or size barcode when it is set and its name otherwise.
            var sql = @" WITH Data AS (
                                select c.Vchcode,c.vchtype,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,abs(C.Qty) Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment,ROW_NUMBER() OVER( ORDER BY C.DlyOrder,C.SizeID,C.ColorID) AS DetailID,A.ptypeid AS PTypeID,C.ColorID,C.SizeID   
                                from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN {2} C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID
                                where A.vchcode = @Vchcode {1} 
                            ) 
                            SELECT A.*,WD.Qty AS EnQty FROM Data A LEFT JOIN Plu_WMSOutOrderDetail WD ON A.DetailID = WD.DetailID AND A.vchcode = WD.BillNO AND A.vchtype = WD.BillType 
                            ";
            string tableName = " Salebilldata ";
            string tableDetailName = " SalebilldataDetail ";
            string strwhere = string.Empty;

            // Transfers keep lines whose KTypeID belongs to the stock with Rec equal to kTypeID.
            // Sales, purchase return, 222 and 9 each use their own table pair, and unknown types
            // read the sales tables.
            switch (vchType)
            {
                case 17:
                    tableName = " stockbilldata ";
                    tableDetailName = " StockbilldataDetail ";
                    strwhere = " AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                    Db.AddParameter("@KTypeID", kTypeID);
                    break;
                case 21://变价调拨
                    tableName = " stockbilldata ";
                    tableDetailName = " StockbilldataDetail ";
                    strwhere = " AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID )";
                    Db.AddParameter("@KTypeID", kTypeID);
                    break;
                case 11:
                    tableName = " Salebilldata ";
                    tableDetailName = " SalebilldataDetail ";
                    break;
                case 6:
                    tableName = " Buybilldata "; //采购退货
                    tableDetailName = " Buybilldatadetail ";
                    break;
                case 222:
                    tableName = " Sendbilldata ";//加盟商配货
                    tableDetailName = " SendbilldataDetail ";
                    break;
                case 9:
                    tableName = " StockBilldata ";//报损单
                    tableDetailName = " StockBillDataDetail ";
                    break;
                default:
                    tableName = " Salebilldata ";
                    tableDetailName = " SalebilldataDetail ";
                    break;
            }
            Db.AddParameter("@Vchcode", vchcode);
            // Slot {2} is the colour and size detail table, named after the filter in slot {1}.
            return Db.ExecuteSQL(String.Format(sql, tableName, strwhere, tableDetailName));
        }

        /// <summary>
        ///  查询WMS出单详情
        /// <param name="orderCode">同步的wms单号</param>
        /// </summary>
        public DataTable QueryFZNETWMSDetail(string orderCode)
        {
            // Reads the lines sent to the WMS under this code with their colour and size names.
            // The inner joins drop lines whose colour or size record is missing.
            var sql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
                                ,A.DetailID ,A.EnQty ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName 
                                FROM Plu_WMSOutOrderDetail4Confirm A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN Color cc ON A.ColorID=cc.ColorID
                                INNER JOIN Size cs ON A.SizeID=cs.SizeID 
                                where A.OutOrderCode = @OutOrderCode 
                            ";
            Db.AddParameter("@OutOrderCode", orderCode);
            return Db.ExecuteSQL(sql);
        }

        #endregion

        #region 方正Simba

        /// <summary>
        /// 方正Simba分页列表数据
        /// <param name="queryModel">查询参数</param>
        /// </summary>
        public DataTable QueryFZSListData(OrderOutStockQueryModel queryModel)
        {
            // Same dlyndx shape, dated by AccountTime. Consignee rows are joined per branch. For
            // 6, 11 and 222 the join uses BTypeID and Vchcode with Type 0 or 1. For 17, 21 and 9
            // it uses KTypeID2 and Vchcode with Type 2, which lines up with the BTypeID that
            // ConfigFZSOrderPrintData stores for those types.
            string sql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.OutOrderCode,'') AS WMSSyncOrderCode,Isnull(B.OutOrderCode,'') AS WMSOrderCode,Isnull(B.WMSOutOrderID,'') AS WMSOrderID
                        , CASE VchType WHEN 11 ThEN '销售出库单' WHEN 6 THEN '采购退货' WHEN 17 THEN '同价调拨单' WHEN 21 THEN '变价调拨单' WHEN 9 THEN '报损单' ELSE '加盟商配货单' END AS OrderType
	                    , AccountTime AS ECreateTime
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.OutOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec AS KTypeID,Isnull(KTypeID2,'') AS KTypeID2,ISNUll(A.BTypeID,'') AS BTypeID,ISNUll(btype.FullName,'') AS BTypeName 
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS OutStockStatus,A.comment as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,'' AS BillNO ,0 AS SHFlag,S.fullname AS WhsName,B.LogistBTypeID,IsNULL(LB.LogistBTypeCode,'') AS LogistBTypeCode,IsNULL(LB.LogistBTypeName,'') AS LogistBTypeName,A.Summary 
                        from dlyndx A INNER JOIN stock S ON CASE WHEN A.vchtype IN(17,21,222) THEN A.KtypeID2 ELSE A.KtypeID END = S.typeID 
                            LEFT JOIN Plu_WMSOutOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN BType btype ON BType.TypeID = A.BTypeID 
                            LEFT JOIN Plu_LogistBtype LB ON B.LogistBTypeID = LB.LogistBTypeID
                            LEFT JOIN Employee el ON A.EtypeId=el.typeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND A.vchtype in ({0}) and A.AccountTime between @StartTime and @EndTime
                            AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
                            AND( A.vchtype NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.rec=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.rec=w2.WhSERPID 
                                    WHERE s1.typeId=A.ktypeid AND s2.typeId=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            AND S.Rec IN ({2}) {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    SELECT distinct A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan AS LinkMan1,BA.LinkTel AS LinkTel1,BA.LinkMobile AS LinkMobile1,BA.Address AS TelAndAddress
, ISNULL(BA.vchcode,'0') hasBuyer
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID 
                                        LEFT JOIN Plu_WMSBuyInfo BA ON A.BTypeID = BA.BTypeID and a.Vchcode = ba.Vchcode And BA.Type in (0,1) WHERE  A.vchType in (6,11,222)
                    UNION ALL
                    SELECT distinct A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan AS LinkMan1,BA.LinkTel AS LinkTel1,BA.LinkMobile AS LinkMobile1,BA.Address AS TelAndAddress 
, ISNULL(BA.vchcode,'0') hasBuyer
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID 
                                        LEFT JOIN Plu_WMSBuyInfo BA ON A.KTypeID2 = BA.BTypeID and a.Vchcode = ba.Vchcode And BA.Type = 2 WHERE  A.vchType in (17,21,9)
                    ";
            var orderField = SafeOrderField(queryModel.OrderField);
            string vchtypes = "6,11,17,21,222,9";
            if ((OrderType)queryModel.OrderType != OrderType.All)
            {
                switch ((OrderType)queryModel.OrderType)
                {
                    case OrderType.XSCCD:
                        vchtypes = "11";
                        break;
                    case OrderType.DBD:
                        vchtypes = "17,21";
                        break;
                    case OrderType.CGTHD:
                        vchtypes = "6";
                        break;
                    case OrderType.DWHBD:
                        vchtypes = "222";
                        break;
                    case OrderType.BSD:
                        vchtypes = "9";
                        break;
                    default:
                        vchtypes = "6,11,17,21,222,9";
                        break;
                }
            }
            string innerSql = string.Empty;
            // Shares the FZNET builder; the column names it filters on exist in this layout's
            // dlyndx too.
            var sqlwhere = CreateFZNETWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            var dt = Db.ExecuteSQL(String.Format(sql, vchtypes, orderField, SafeIdList(queryModel.WhsErpIDList), innerSql, sqlwhere));

            DataRow[] configBuyerList = dt.Select("hasBuyer = '0'");
            // Uses the FZS backfill, which stores the KTypeID2 warehouse for 17, 21 and 9 so that
            // the second UNION branch can find it.
            ConfigFZSOrderPrintData(configBuyerList, queryModel.OperatorID, ref dt);
            return dt;
        }
        /// <summary>
        /// For each page row without consignee data, inserts a Plu_WMSBuyInfo row and a log row,
        /// reads the new consignee columns back, and writes them into every row of allList with the
        /// same Vchcode. Types 17, 21 and 9 take the address of warehouse KTypeID2 and store that
        /// warehouse ID as BTypeID. Other types take the customer's default address, and missing
        /// area data becomes empty values through ISNULL.
        /// </summary>
        private void ConfigFZSOrderPrintData(DataRow[] dt, string operatorID, ref DataTable allList)
        {
            //向方正出库单中写入收货人信息
            var printDataSql = @" SELECT AreaID, ISNULL(Province,'') AS Province, IsNULL(City,'') AS City, ISNULL(District,'') AS District, LinkMan AS LinkMan1, LinkTel AS LinkTel1, LinkMobile LinkMobile1, Address AS TelAndAddress FROM Plu_WMSBuyInfo where Vchcode = @Vchcode ";

            //同价调拨.变价调拨.报损单取出库单的供应商信息，其它取单据客户默认的收货地址
            var saveInfoSql = @" declare @type int
select @type = VchType from dlyndx where Vchcode = @Vchcode
                                            if(@type = 17 or @type = 21 or @type = 9)
                                            begin
	                                        INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )
	                                        SELECT bill.Vchcode, bill.kTypeID2, bill.VchType, bill.Number, isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM dlyndx bill 
		                                        LEFT JOIN dbo.Plu_WhsAreaInfo areainfo ON areainfo.whsID = bill.KTypeID2 
		                                        WHERE bill.Vchcode = @Vchcode AND bill.Number = @Number
                                            end
                                            else
                                            begin
                                                INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )
	                                        SELECT bill.Vchcode,bill.BTypeID,bill.VchType,bill.Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM dlyndx bill 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.Vchcode = @Vchcode AND bill.Number = @Number
                                            end
                                            INSERT INTO dbo.Plu_WMSOrderLog 
				                                ( BillNO ,BillType ,LogDate ,Content,OperatorID
				                                )
				                        VALUES  ( @Vchcode ,@BillType,@LogDate,@Content,@OperatorID)";
            foreach (DataRow item in dt)
            {
                Db.AddParameter("@Vchcode", item["Vchcode"].ToString());
                Db.AddParameter("@Number", item["Number"].ToString());
                // The log row is tagged with the page row's VchType.
                Db.AddParameter("@BillType", item["VchType"].ToString());
                Db.AddParameter("@Content", "WMS出库单初始化收货人信息表，从客户资料拷贝信息到收货人信息表");
                Db.AddParameter("@LogDate", DateTime.Now);
                Db.AddParameter("@OperatorID", operatorID);

                // The insert, the log and the read-back run as one batch. The read-back aliases
                // its columns as the list query does (AreaID, Province, City, District, LinkMan1,
                // LinkTel1, LinkMobile1, TelAndAddress). The batch must return a row, because that
                // row's columns drive the copy below.
                DataRow tmpdt = Db.ExecuteFirstRowSQL(saveInfoSql + printDataSql);

                // The whole table is scanned for each backfilled bill, so a bill shown on more
                // than one row has all of those rows updated.
                foreach (DataRow templete in allList.Rows)
                {
                    if (templete["Vchcode"].ToString() == item["Vchcode"].ToString())
                    {
                        foreach (DataColumn column in tmpdt.Table.Columns)
                        {
                            // Copying by column name relies on the read-back aliases existing in
                            // allList. hasBuyer is not among them and stays '0' in the returned
                            // table.
                            templete[column.ColumnName] = tmpdt[column.ColumnName];
                        }
                    }
                }
            }
        }
        #endregion

        #region 方正新普通模式(方正可重构UI版本)
        /// <summary>
        /// For each page row without consignee data, picks one of three insert sources, runs it
        /// with a log insert and a read-back, and copies the result into the matching rows of
        /// allList. Types 17, 21, 187 and 188 use the KtypeID2 warehouse address, and other types,
        /// including 9, use the customer address. A parsed bill address replaces both when that
        /// feature is on.
        /// </summary>
        private void ConfigFXOrderPrintData(DataRow[] dt, string operatorID, Func<string, bool, bool, string[]> analyzeAddress, ref DataTable allList) //向方正出库单中写入收货人信息
        {
            //向方正出库单中写入收货人信息
            var saveInfoSql = @"INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )"; //同价调拨.变价调拨取部门仓库的收货信息
            // Warehouse source: reads the KtypeID2 area row with Type 2. When there is no such row
            // the insert still happens with empty defaults and Type 0, thanks to the LEFT JOIN and
            // ISNULL.
            var saveInfoSql1 = saveInfoSql + @"
	                                        SELECT bill.billnumberid Vchcode,bill.KtypeID2,bill.billtype VchType,bill.billcode Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(areainfo.Type,0) Type FROM billindex bill  
		                                        LEFT JOIN dbo.Plu_WhsAreaInfo areainfo ON areainfo.whsID = bill.KtypeID2 And areainfo.Type = 2
		                                        WHERE bill.billnumberid = @Vchcode ";//报损单，其他单据类型取单据客户默认的收货信息
            // Customer source: reads the customer's area row with Type 0 or 1, with the same empty
            // defaults when there is none.
            var saveInfoSql2 = saveInfoSql + @"
	                                        SELECT bill.billnumberid Vchcode,bill.BTypeID,bill.billtype VchType,bill.billcode Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM billindex bill 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid  And areainfo.Type in (0,1)
		                                        WHERE bill.billnumberid = @Vchcode ";
            //获取单据上的快递信息
            var getinfoSql = "SELECT LinkMan, LinkTel, LinkAddr FROM billindex Where billnumberid = @Vchcode";
            // Appended to whichever insert is chosen, so each backfill logs once and then returns
            // the stored consignee row for the copy.
            var writelogSql = @" INSERT INTO dbo.Plu_WMSOrderLog 
				                                ( BillNO ,BillType ,LogDate ,Content,OperatorID
				                                )
				                        VALUES  ( @Vchcode ,@BillType,@LogDate,@Content,@OperatorID)
 SELECT AreaID, ISNULL(Province,'') AS Province, IsNULL(City,'') AS City, ISNULL(District,'') AS District, LinkMan AS LinkMan1, LinkTel AS LinkTel1, LinkMobile LinkMobile1, Address AS TelAndAddress FROM Plu_WMSBuyInfo where Vchcode = @Vchcode ";
            foreach (DataRow item in dt)
            {
                Db.AddParameter("@Vchcode", item["Vchcode"].ToString());
                Db.AddParameter("@Number", item["Number"].ToString());

                // Reads the contact name, phone and free-text address typed on the bill; they
                // decide whether address parsing is tried.
                DataRow Info = Db.ExecuteFirstRowSQL(getinfoSql);
                string billType = item["VchType"].ToString();
                // Only these four types count as transfers here, so type 9 takes the customer
                // path.
                bool notBuyBill = billType == "17" || billType == "21" || billType == "187" || billType == "188";
                // Parsed source: inserts parameter values instead of area-table values, with
                // BTypeID from the bill and Type from the warehouse or customer area row. @LinkTel
                // fills both LinkTel and LinkMobile. Unlike the other two sources, it also
                // requires billcode = @Number.
                string sql2Use = saveInfoSql + $@"
	                                        SELECT a.billnumberid Vchcode, a.BTypeID, a.billtype VchType, a.billcode Number, @AreaID, @Province, @City, @District, @AreaName, @Address, @PostCode, @LinkMan, @LinkTel, @LinkTel, isnull(b.Type,0) Type FROM billindex a
                                  LEFT JOIN {(notBuyBill ? "Plu_WhsAreaInfo" : "Plu_BTypeAreaInfo")} b ON a.{(notBuyBill ? "KtypeID2" : "btypeid")} = b.{(notBuyBill ? "whsID" : "btypeid")}
		                                        WHERE a.billnumberid = @Vchcode AND a.billcode = @Number ";
                string targetSql = string.Empty;

                // usetransport is read from sysdata once per backfilled row; parsing runs only
                // when it equals 1.
                string sync2addr = Db.ExecuteScalerSQL(@"SELECT SubValue FROM sysdata WHERE SubName = 'usetransport'").ToString();

                Db.AddParameter("@Vchcode", item["Vchcode"].ToString());
                Db.AddParameter("@Number", item["Number"].ToString());
                Db.AddParameter("@BillType", item["VchType"].ToString());
                Db.AddParameter("@Content", "WMS出库单初始化单据信息");
                Db.AddParameter("@LogDate", DateTime.Now);
                Db.AddParameter("@OperatorID", operatorID);

                // Parsing needs both a non-blank address on the bill and the setting on; otherwise
                // one of the area-table sources is used.
                if (!string.IsNullOrWhiteSpace(Info["LinkAddr"].ToString()) && sync2addr == "1")  //智能解析地址以及同步系统收货地址功能开启
                {
                    // analyzeAddress receives the address and whether the bill's contact name and
                    // phone are blank, and returns null when it cannot parse. A non-null result
                    // must hold nine entries: area ID, province, city, district, area name,
                    // address, postcode, contact name and phone.
                    string[] analyzed = analyzeAddress(Info["LinkAddr"].ToString(), string.IsNullOrWhiteSpace(Info["LinkMan"].ToString()), string.IsNullOrWhiteSpace(Info["LinkTel"].ToString()));
                    if (analyzed != null)
                    {
                        // analyzed[0] must be integer text, because int.Parse throws otherwise and
                        // the exception leaves this method.
                        int AreaID = int.Parse(analyzed[0]);
                        string Province = analyzed[1];
                        string City = analyzed[2];

                        string District = analyzed[3];
                        string AreaName = analyzed[4];
                        string addr = analyzed[5];
                        string postcode = analyzed[6];

                        string linkMan = Info["LinkMan"].ToString();
                        string linkTel = Info["LinkTel"].ToString();

                        // The parsed contact name and phone are used only where the bill's own
                        // value is blank; otherwise the bill's values win.
                        if (string.IsNullOrWhiteSpace(Info["LinkMan"].ToString()))
                        {
                            linkMan = analyzed[7];
                        }
                        if (string.IsNullOrWhiteSpace(Info["LinkTel"].ToString()))
                        {
                            linkTel = analyzed[8];
                        }

                        Db.AddParameter("@AreaID", AreaID);
                        Db.AddParameter("@Province", Province);
                        Db.AddParameter("@City", City);
                        Db.AddParameter("@District", District);
                        Db.AddParameter("@AreaName", AreaName);
                        Db.AddParameter("@Address", addr);
                        Db.AddParameter("@PostCode", postcode);
                        Db.AddParameter("@LinkMan", linkMan);
                        Db.AddParameter("@LinkTel", linkTel);

                        //PS:此时的sql只写Plu_WMSBuyInfo的插入和log的插入
                        targetSql = sql2Use + writelogSql;
                    }
                    else
                    {
                        // A null parse result falls back to the area-table source, the same as
                        // when parsing is off.
                        targetSql = (notBuyBill ? saveInfoSql1 : saveInfoSql2) + writelogSql;
                    }
                }

                else
                {
                    targetSql = (notBuyBill ? saveInfoSql1 : saveInfoSql2) + writelogSql;
                }

                // Runs the chosen insert, the log and the read-back as one batch; the read-back
                // must return a row for the copy to work.
                DataRow tmpdt = Db.ExecuteFirstRowSQL(targetSql);

                foreach (DataRow templete in allList.Rows)
                {
                    if (templete["Vchcode"].ToString() == item["Vchcode"].ToString())
                    {
                        foreach (DataColumn column in tmpdt.Table.Columns)
                        {
                            templete[column.ColumnName] = tmpdt[column.ColumnName];
                        }
                    }
                }
            }
        }
        #endregion

        #region 汇航 新普通模式
        /// <summary>
        /// Same backfill as the FZS version, except that for 17, 21 and 9 it takes the address of
        /// the bill's KTypeID warehouse and stores KTypeID as BTypeID. The HH, FZNET and CM lists
        /// all call it, so any change to its SQL affects all three.
        /// </summary>
        private void ConfigHHOrderPrintData(DataRow[] dt, string operatorID, ref DataTable allList) //向汇航出库单中写入收货人信息
        {
            //向汇航出库单中写入收货人信息
            var printDataSql = @" SELECT AreaID, ISNULL(Province,'') AS Province, IsNULL(City,'') AS City, ISNULL(District,'') AS District, LinkMan AS LinkMan1, LinkTel AS LinkTel1, LinkMobile LinkMobile1, Address AS TelAndAddress FROM Plu_WMSBuyInfo where Vchcode = @Vchcode ";

            //同价调拨.变价调拨.报损单取出库单的供应商信息，其它取单据客户默认的收货地址
            var saveInfoSql = @" declare @type int
select @type = VchType from dlyndx where Vchcode = @Vchcode
                                            if(@type = 17 or @type = 21 or @type = 9)
                                            begin
	                                        INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )
	                                        SELECT bill.Vchcode, bill.kTypeID, bill.VchType, bill.Number, isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM dlyndx bill 
		                                        LEFT JOIN dbo.Plu_WhsAreaInfo areainfo ON areainfo.whsID = bill.KTypeID 
		                                        WHERE bill.Vchcode = @Vchcode AND bill.Number = @Number
                                            end
                                            else
                                            begin
                                                INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )
	                                        SELECT bill.Vchcode,bill.BTypeID,bill.VchType,bill.Number,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM dlyndx bill 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.btypeid 
		                                        WHERE bill.Vchcode = @Vchcode AND bill.Number = @Number
                                            end
                                            INSERT INTO dbo.Plu_WMSOrderLog 
				                                ( BillNO ,BillType ,LogDate ,Content,OperatorID
				                                )
				                        VALUES  ( @Vchcode ,@BillType,@LogDate,@Content,@OperatorID)";
            foreach (DataRow item in dt)
            {
                Db.AddParameter("@Vchcode", item["Vchcode"].ToString());
                Db.AddParameter("@Number", item["Number"].ToString());
                // The log row carries the page row's VchType as BillType.
                Db.AddParameter("@BillType", item["VchType"].ToString());
                Db.AddParameter("@Content", "WMS出库单初始化订单信息");
                Db.AddParameter("@LogDate", DateTime.Now);
                Db.AddParameter("@OperatorID", operatorID);

                // The insert, the log and the read-back run as one batch; the read-back must
                // return a row for the copy below to work.
                DataRow tmpdt = Db.ExecuteFirstRowSQL(saveInfoSql + printDataSql);

                foreach (DataRow templete in allList.Rows)
                {
                    // Vchcode values are compared as strings, so the page row and the table row
                    // must format the ID the same way.
                    if (templete["Vchcode"].ToString() == item["Vchcode"].ToString())
                    {
                        foreach (DataColumn column in tmpdt.Table.Columns)
                        {
                            templete[column.ColumnName] = tmpdt[column.ColumnName];
                        }
                    }
                }
            }
        }
        #endregion

        #region 方正Simba
        /// <summary>
        ///  查询WMS出单详情
        /// <param name="orderCode">同步的wms单号</param>
        /// </summary>
        public DataTable QueryFZSWMSDetail(string orderCode)
        {
            // Same statement as QueryFZNETWMSDetail: confirm lines with their colour and size
            // names, where missing colour or size records drop the line.
            var sql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
                                    ,A.DetailID ,A.EnQty ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName 
                                    FROM Plu_WMSOutOrderDetail4Confirm A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                    INNER JOIN Color cc ON A.ColorID=cc.ColorID
                                    INNER JOIN Size cs ON A.SizeID=cs.SizeID 
                                where A.OutOrderCode = @OutOrderCode 
                             ";
            Db.AddParameter("@OutOrderCode", orderCode);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        ///  查询方正Simba详情
        /// <param name="vchcode">出库单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public DataTable QueryFZSDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            // Same colour and size expansion, and the same positional DetailID, as
            // QueryFZNETDetail, but Vchcode and vchtype come from the line table A.
            var sql = @" WITH Data AS (
                                select A.Vchcode,A.vchtype,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,abs(C.Qty) Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
                                ,CONVERT(VARCHAR,B.Rec)+'-'+ CONVERT(VARCHAR,C.ColorID)+'-'+CONVERT(VARCHAR,C.SizeID) AS Sku_ErpID
                                ,b.UserCode+'-'+CASE WHEN cc.barcode='' THEN cc.name ELSE cc.barcode END+'-'+ CASE WHEN cs.barcode='' THEN cs.name ELSE cs.barcode END SKUCode
                                ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName,A.Comment,ROW_NUMBER() OVER( ORDER BY C.DlyOrder,C.SizeID,C.ColorID) AS DetailID 
                                ,A.ptypeid AS PTypeID,C.ColorID,C.SizeID
                                from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN {2} C ON A.DlyOrder = C.DlyOrder
                                INNER JOIN Color cc ON C.ColorID=cc.ColorID
                                INNER JOIN Size cs ON C.SizeID=cs.SizeID
                                where A.vchcode = @Vchcode {1} 
                            ) 
                            SELECT A.*,WD.Qty AS EnQty FROM Data A LEFT JOIN Plu_WMSOutOrderDetail WD ON A.DetailID = WD.DetailID AND A.vchcode = WD.BillNO AND A.vchtype = WD.BillType ";
            string tableName = " DlyData ";
            string tableDetailName = " DlyDataDetail ";
            string strwhere = string.Empty;
            // draft == 1 reads bakDly and its colour and size table. Saved bills read DlyData and
            // DlyDataDetail for every type, and only transfers add the warehouse filter.
            if (draft == 1)
            {
                tableName = " bakDly ";
                tableDetailName = " BakDlyDetaiL ";
            }
            else
            {
                switch (vchType)
                {
                    case 17:
                        // Keeps lines whose KTypeID belongs to the stock with Rec equal to
                        // kTypeID.
                        strwhere = @"  AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 21://变价调拨
                        strwhere = @"  AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    default:
                        tableName = " DlyData ";
                        break;
                }
            }
            Db.AddParameter("@Vchcode", vchcode);
            return Db.ExecuteSQL(String.Format(sql, tableName, strwhere, tableDetailName));
        }
        #endregion

        #region 弘亮新普通模式

        /// <summary>
        /// 弘亮分页列表数据
        /// <param name="queryModel">查询参数</param>
        /// </summary>
        public DataTable QueryCMListData(OrderOutStockQueryModel queryModel)
        {
            // dlyndx layout dated by DATE, with warehouses matched on stock.Rec. OrderType for
            // VchType 21 depends on DifAtype and Appoint: 26 with 1 is labelled 变价调拨单, 0 with 0 is
            // labelled 同价调拨单, and any other combination falls to 报损单. Both KTypeID arms yield
            // S.Rec, which for 17 and 21 comes from the stock of KtypeID2.
            string sql = @";With Data AS(
                        select 0 as Mult,ISNUll(el.FullName,'') AS ElyName,ISNUll(el.UserCode,'') AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.OutOrderCode,'') AS WMSSyncOrderCode,Isnull(B.OutOrderCode,'') AS WMSOrderCode,Isnull(B.WMSOutOrderID,'') AS WMSOrderID
                        , CASE  WHEN VchType = 11 ThEN '销售出库单' WHEN VchType = 6 THEN '采购退货' WHEN VchType = 21 AND DifAtype = 26 AND Appoint = 1 THEN '变价调拨单' WHEN VchType = 21 AND DifAtype = 0 AND Appoint = 0 THEN '同价调拨单' ELSE '报损单' END AS OrderType
	                    , DATE AS ECreateTime
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.OutOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,Case WHEN A.vchtype IN(17,21) THEN S.Rec ELSE S.Rec END AS KTypeID,ISNUll(A.BTypeID,'') AS BTypeID ,ISNUll(btype.FullName,'') AS BTypeName 
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS OutStockStatus,A.summary as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,'' AS BillNO ,0 AS SHFlag,S.FullName AS WhsName,B.LogistBTypeID,IsNULL(LB.LogistBTypeCode,'') AS LogistBTypeCode,IsNULL(LB.LogistBTypeName,'') AS LogistBTypeName,A.Summary 
                        from dlyndx A INNER JOIN stock S ON CASE WHEN A.vchtype IN(17,21) THEN A.KtypeID2 ELSE A.KtypeID END = S.typeID 
                            LEFT JOIN BType btype ON BType.TypeID = A.BTypeID 
                            LEFT JOIN Plu_WMSOutOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN Plu_LogistBtype LB ON B.LogistBTypeID = LB.LogistBTypeID
                            LEFT JOIN Employee el ON A.etypeid=el.typeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND A.vchtype in ({0}) and A.DATE between @StartTime and @EndTime
                                AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
                                AND (A.VchType NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM plu_WMSWhs w1,plu_WMSWhs w2 
                                 WHERE w1.WhsERPID=A.ktypeid AND w2.WhsERPID=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                                AND S.Rec IN ({2}) 
                                {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                    WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    SELECT distinct A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province
                            ,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan LinkMan1,BA.LinkTel LinkTel1,BA.LinkMobile LinkMobile1,BA.Address TelAndAddress
, ISNULL(BA.vchcode,'0') hasBuyer
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID 
                                        LEFT JOIN Plu_WMSBuyInfo BA ON A.vchcode = BA.vchcode WHERE A.vchType in (6,11,17,21,9) 
                ";
            var orderField = SafeOrderField(queryModel.OrderField);
            // Type 17 is not in this list, and DBD maps only to 21 here.
            string vchtypes = "6,11,21,9";
            if ((OrderType)queryModel.OrderType != OrderType.All)
            {
                switch ((OrderType)queryModel.OrderType)
                {
                    case OrderType.XSCCD:
                        vchtypes = "11";
                        break;
                    case OrderType.DBD:
                        vchtypes = "21";
                        break;
                    case OrderType.CGTHD:
                        vchtypes = "6";
                        break;
                    case OrderType.BSD:
                        vchtypes = "9";
                        break;
                    default:
                        vchtypes = "6,11,21,9";
                        break;
                }
            }
            string innerSql = string.Empty;
            // The CM builder matches the HH one except for the audit clause.
            var sqlwhere = CreateCMWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            var dt = Db.ExecuteSQL(String.Format(sql, vchtypes, orderField, SafeIdList(queryModel.WhsErpIDList), innerSql, sqlwhere));

            DataRow[] configBuyerList = dt.Select("hasBuyer = '0'");
            // Reuses the HH backfill, which reads dlyndx like this layout.
            ConfigHHOrderPrintData(configBuyerList, queryModel.OperatorID, ref dt);
            return dt;
        }

        /// <summary>
        /// 创建弘亮的查询条件
        /// <param name="queryParams">查询参数</param>
        /// </summary>
        private StringBuilder CreateCMWhereSql(OrderOutStockQueryModel queryParams, ref string innerSql)
        {
            // Same clauses as the HH builder, including the AppKey check and the IsPost mapping to
            // 2, but with no audit-state condition.
            StringBuilder strSql = new StringBuilder(" ");
            var sysdao = new SysInfoDAL(Db);
            var companyInfo = sysdao.CompanyInfo();
            if (companyInfo?.AppKey == "YOUR_APP_KEY")//电商类客户，不看电商单
            {
                strSql.Append(" AND CHARINDEX('EC',A.Number)=0 ");
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.btypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.etypeid = @ElyID");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            if (queryParams.IsSyncWMS == 0)
            {
                strSql.Append(@" AND NOT EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(@" AND( EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType " + (queryParams.IsWMSOutStock != 2 ? $" AND EO.Status = {queryParams.IsWMSOutStock}" : string.Empty) + " )" + (queryParams.IsSyncWMS == 2 && queryParams.IsWMSOutStock == 2 ? "OR A.draft = 1" : string.Empty) + ")");
            }
            if (queryParams.IsPost != 2)//不选择草稿类型，或者选择全部，查询条件都是全部
            {
                strSql.Append(" AND A.draft = @draft ");
                // IsPost 0 sets @draft to 1, and other values except 2 set it to 2.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 2);
            }
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.Number = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.OutOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }
            return strSql;
        }

        /// <summary>
        ///  查询WMS出单详情
        /// <param name="orderCode">同步的wms单号</param>
        /// </summary>
        public DataTable QueryCMWMSDetail(string orderCode)
        {
            // Joins goods on ptype.Rec, so in this layout the confirm table's PTypeID holds the
            // Rec. ItemName is always empty.
            var sql = @" select b.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,a.Qty,B.Barcode AS BarCode
                                ,A.DetailID ,A.EnQty ,B.Unit1 AS BaseUnit,'' ItemName
                            from Plu_WMSOutOrderDetail4Confirm A Inner JOIN ptype B ON A.ptypeid = b.Rec 
                            LEFT JOIN xw_PtypeUnit U ON B.TypeID= U.PtypeID and U.IsBase = 1 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0  where OutOrderCode = @OrderCode ";
            Db.AddParameter("@OrderCode", orderCode);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Reads bill lines with DlyOrder as DetailID and as the EnQty key in every case. draft ==
        /// 1 reads bakDly; other values read a table chosen by type.
        /// </summary>
        public DataTable QueryCMDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            var skuFields = @",b.UserCode SKUCode
                            ,b.FullName SKUName
                            ,'' ItemName";
            // GoodsErpID and Sku_ErpID are both ptype.Rec. PriceInDiscount is the constant 0 and
            // UsefulEndDate is always empty in this layout.
            var sql = @" select b.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,a.Price,abs(a.Qty) Qty,B.Barcode AS BarCode
                                ,b.Rec AS Sku_ErpID,A.Comment,{3} AS DetailID ,WD.Qty AS EnQty ,B.Unit1 AS BaseUnit
                            ,A.tax_total AS TotalInTax,A.TaxPrice AS PriceInTax,A.discounttotal AS TotalInDiscount,0 AS PriceInDiscount
                            ,ISNULL(Blockno,'') AS Blockno,ISNULL(ProDate,'')AS ProDate,'' AS UsefulEndDate ,A.ptypeid AS PTypeID 
                            {2}
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID 
                            LEFT JOIN Stock s on A.ktypeid = s.typeId 
                            LEFT JOIN xw_PtypeUnit U ON B.TypeID= U.PtypeID and U.IsBase = 1 
                            LEFT JOIN Plu_WMSOutOrderDetail WD ON {3} = WD.DetailID AND a.Vchcode = WD.BillNO AND a.Vchtype = WD.BillType 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0 where vchcode = @Vchcode {1} ";
            string tableName = " DLYBUy ";
            var kwcondition = @" A.DlyOrder ";
            var strSubTotal = string.Empty;
            if (draft == 1)
            {
                tableName = " bakDly ";
                kwcondition = @" A.DlyOrder ";
            }
            else
            {
                kwcondition = @" A.DlyOrder ";
                switch (vchType)
                {
                    case 17:
                        tableName = " dlyother ";
                        // The filter uses s.Rec from the LEFT JOIN on A.ktypeid, so transfers keep
                        // only lines whose warehouse has Rec equal to kTypeID.
                        strSubTotal = " AND s.Rec = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 21://变价调拨
                        tableName = " dlyother ";
                        strSubTotal = " AND s.Rec = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 11:
                        tableName = " dlysale ";
                        break;
                    case 6:
                        tableName = " dlybuy ";
                        break;
                    case 9:
                        tableName = " dlyother ";
                        break;
                    default:
                        tableName = " dlysale ";
                        break;
                }
            }
            Db.AddParameter("@Vchcode", vchcode);
            // Slot {3} is always A.DlyOrder here, and {2} is the fixed SKU column set.
            return Db.ExecuteSQL(String.Format(sql, tableName, strSubTotal, skuFields, kwcondition));
        }
        #endregion

        #region 祺峰新普通模式
        #region 
        /// <summary>
        /// 祺峰分页列表数据
        /// <param name="queryModel">查询参数</param>
        /// </summary>
        public DataTable QueryQFListData(OrderOutStockQueryModel queryModel, Func<string, bool, bool, string[]> analyzeAddress)
        {
            // BillIndex layout keyed by BillId, KRec, BRec and ERec. Only bills with IFChecked = 1
            // and checke 2 or 3 are listed, in place of the audit clause used by the HH and FX
            // builders. Warehouses match on stock.Rec, and consignee rows join on vchcode alone.
            string sql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.BillId AS vchcode,A.BillType AS vchType,draft,A.BillCode AS Number,Isnull(B.OutOrderCode,'') AS WMSSyncOrderCode,BillDate AS ECreateTime
                        ,Isnull(B.OutOrderCode,'') AS WMSOrderCode,Isnull(B.WMSOutOrderID,'') AS WMSOrderID, bn.BillName AS OrderType
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.OutOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec AS KTypeID,Isnull(KRec2,'') AS KTypeID2,ISNUll(A.BRec,'') AS BTypeID,ISNUll(btype.FullName,'') AS BTypeName
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS OutStockStatus,A.explain as Remark
                        ,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr,S.fullname AS WhsName
                        ,'' AS BillNO ,0 AS SHFlag,B.LogistBTypeID,IsNULL(LB.LogistBTypeCode,'') AS LogistBTypeCode,IsNULL(LB.LogistBTypeName,'') AS LogistBTypeName,A.Comment AS Summary 
                        from BillIndex A INNER JOIN stock S ON A.KRec = S.Rec 
                                INNER JOIN BillType bn ON a.BillType=bn.BillType
                                LEFT JOIN BType btype ON BType.Rec = A.BRec 
                                LEFT JOIN Plu_WMSOutOrder B ON A.BillId = B.BillNO AND A.BillType = B.BillType
                                LEFT JOIN Employee el ON A.ERec=el.Rec
                                LEFT JOIN Plu_LogistBtype LB ON B.LogistBTypeID = LB.LogistBTypeID
                            {3} 
		                    where  A.RedWord=0 AND A.IFChecked = 1 AND A.checke IN (2,3) AND A.BillType in ({0}) and A.BillDate between @StartTime and @EndTime 
			                    AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.BillId)
                                AND(A.BillType NOT IN(17,21,187,188) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.Rec=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.Rec=w2.WhSERPID 
                                    WHERE s1.typeId=A.KRec AND s2.typeId=A.KRec2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            AND S.Rec in ({2}) {4}
                    )
                    ,PageData AS(
                                    SELECT * FROM(SELECT COUNT(1) AS[RowCount] FROM Data) A
                                    CROSS JOIN(
                                        SELECT  ROW_NUMBER() OVER(ORDER BY {1}) AS ROWID,
                                        data.* FROM Data
                                    ) B
                                     WHERE B.ROWID > (@PageNO - 1) * @PageSize

                                    AND B.ROWID <= @PageNO * @PageSize
                                )
                    SELECT distinct A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNUll(C.FullName,'') AS BTypeName,BA.AreaID,ISNULL(BA.Province,'') AS Province,IsNULL(BA.City,'') AS City,ISNULL(BA.District,'') AS District
                            ,BA.LinkMan LinkMan1,BA.LinkTel LinkTel1,BA.LinkMobile LinkMobile1,BA.Address TelAndAddress,ISNULL(BA.vchcode,'0') hasBuyer 
                            FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.Rec 
                             LEFT JOIN Plu_WMSBuyInfo BA ON A.vchcode = BA.vchcode ";
            var orderField = SafeOrderField(queryModel.OrderField);

            // Same type set and mapping as the FX list.
            string vchtypes = "6,11,17,21,187,188,202,9";
            if ((OrderType)queryModel.OrderType != OrderType.All)
            {
                switch ((OrderType)queryModel.OrderType)
                {
                    case OrderType.XSCCD:
                        vchtypes = "11";
                        break;
                    case OrderType.DBD:
                        vchtypes = "17,21";
                        break;
                    case OrderType.CGTHD:
                        vchtypes = "6";
                        break;
                    case OrderType.DWHBD:
                        vchtypes = "187";
                        break;
                    case OrderType.JMSHHD:
                        vchtypes = "188";
                        break;
                    case OrderType.CJXTD:
                        vchtypes = "202";
                        break;
                    case OrderType.BSD:
                        vchtypes = "9";
                        break;
                    default:
                        vchtypes = "6,11,17,21,187,188,202,9";
                        break;
                }
            }
            string innerSql = string.Empty;
            // CreateQFWhereSql filters on A.BillCode, which this variant selects as Number.
            var sqlwhere = CreateQFWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);
            var dt = Db.ExecuteSQL(String.Format(sql, vchtypes, orderField, SafeIdList(queryModel.WhsErpIDList), innerSql, sqlwhere));

            DataRow[] configBuyerList = dt.Select("hasBuyer = '0'");
            // Backfills consignee rows through vbillindex with the QF column names.
            ConfigQFOrderPrintData(configBuyerList, queryModel.OperatorID, analyzeAddress, ref dt);
            return dt;
        }
        /// <summary>
        /// 创建祺峰的查询条件
        /// <param name="queryParams">查询参数</param>
        /// </summary>
        private StringBuilder CreateQFWhereSql(OrderOutStockQueryModel queryParams, ref string innerSql)
        {
            // Like the FX builder, but with BRec, ERec and billid. IsPost 0 sets @draft to 1 and
            // other values except 2 set it to 0. No audit clause is added, because the list
            // template already applies IFChecked and checke.
            StringBuilder strSql = new StringBuilder(" ");
            var sysdao = new SysInfoDAL(Db);
            var companyInfo = sysdao.CompanyInfo();
            if (companyInfo?.AppKey == "YOUR_APP_KEY")//电商类客户，不看电商单
            {
                // 'EC' is searched in BillCode, this layout's bill number.
                strSql.Append(" AND CHARINDEX('EC',A.BillCode)=0 ");
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.BRec = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.ERec = @ElyID");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            if (queryParams.IsSyncWMS == 0)
            {
                strSql.Append(@" AND NOT EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.billid = EO.BillNO AND A.BillType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(@" AND( EXISTS(SELECT 1 FROM Plu_WMSOutOrder EO WHERE EO.OutOrderCode <> '' AND EO.SyncStatus = 1 AND A.billid = EO.BillNO AND A.BillType = EO.BillType " + (queryParams.IsWMSOutStock != 2 ? $" AND EO.Status = {queryParams.IsWMSOutStock}" : string.Empty) + " )" + (queryParams.IsSyncWMS == 2 && queryParams.IsWMSOutStock == 2 ? "OR A.draft = 1" : string.Empty) + ")");
            }
            if (queryParams.IsPost != 2)//不选择草稿类型，或者选择全部，查询条件都是全部
            {
                strSql.Append(" AND A.draft = @draft ");
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 0);
            }
            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.BillCode = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.OutOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }
            return strSql;
        }

        /// <summary>
        ///  查询WMS出单详情
        /// <param name="orderCode">同步的wms单号</param>
        /// </summary>
        public DataTable QueryQFWMSDetail(string orderCode)
        {
            // This reads the outbound confirm table keyed by OutOrderCode.
            var sql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty 
                                ,B.Fullname ,A.DetailID ,A.EnQty 
                                from Plu_WMSOutOrderDetail4Confirm A 
	                            Inner JOIN ptype B ON A.ptypeid = b.Rec                            
                                --LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                             where OutOrderCode = @OutOrderCode ";
            // Goods are joined on ptype.Rec. The goods FullName comes back twice, once as
            // GoodsName and once under its own name.
            Db.AddParameter("@OutOrderCode", orderCode);
            return Db.ExecuteSQL(sql);
        }
        /// <summary>
        ///  搜索出库详情
        /// <param name="vchcode">出库单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public DataTable QueryQFDetail(long vchcode, int vchType)
        {
            // Slot {1} is a full price expression including its alias: the sales and
            // purchase-return views alias saleprice AS Price, while the others expose Price
            // directly. SKUCode is the constant '0' and SKUName is the unit name. DetailID is the
            // line's ord, which is also the EnQty join key.
            var sql = @" select b.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName
	                        , {1},a.Qty,b.Unit1 AS BaseUnit 
                            {2}
                            ,B.Rec AS Sku_ErpID,'0' AS SKUCode,B.Unit1 AS SKUName,A.Comment
	                        ,A.ord AS DetailID ,WD.Qty AS EnQty 
                            --,A.IsCombined,A.ItemID 
                            from {0} A Inner JOIN ptype B ON A.PRec = b.Rec                            
                            LEFT JOIN Plu_WMSOutOrderDetail WD ON A.ord = WD.DetailID AND a.BillId = WD.BillNO 
                                where BillId = @BillNumberId ";
            string tableName = " vSaleBill ";
            string priceName = " saleprice AS Price ";
            string barcode = ", BarCode ";
            // Every listed type reads BarCode, and unlisted types read vSaleBill.
            switch (vchType)
            {
                case 17://同价调拨
                    tableName = " vMoveBill ";
                    priceName = " Price ";
                    barcode = ", BarCode ";
                    break;
                case 21://变价调拨
                    tableName = " vMoveBill ";
                    priceName = " Price ";
                    barcode = ", BarCode ";
                    break;
                case 11:
                    tableName = " vSaleBill ";
                    priceName = " saleprice AS Price ";
                    barcode = ", BarCode ";
                    break;
                case 6:
                    tableName = " vBuyBill ";
                    priceName = " saleprice AS Price ";
                    barcode = ", BarCode ";
                    break;
                case 9:
                    tableName = " vStockBill ";
                    priceName = " Price ";
                    barcode = ", BarCode ";
                    break;
                default:
                    tableName = " vSaleBill ";
                    break;
            }
            Db.AddParameter("@BillNumberId", vchcode);
            return Db.ExecuteSQL(String.Format(sql, tableName, priceName, barcode));
        }
        /// <summary>
        /// Same backfill pattern over vbillindex, keyed by BillID and BillCode. Types 17, 21 and 9
        /// take the address of warehouse KRec, and other types take the default address of customer
        /// BRec.
        /// </summary>
        private void ConfigQFOrderPrintData(DataRow[] dt, string operatorID, Func<string, bool, bool, string[]> analyzeAddress, ref DataTable allList)//向祺峰出库单中写入收货人信息
        {
            //向祺峰出库单中写入收货人信息
            var printDataSql = @" SELECT AreaID, ISNULL(Province,'') AS Province, IsNULL(City,'') AS City, ISNULL(District,'') AS District, LinkMan AS LinkMan1, LinkTel AS LinkTel1, LinkMobile LinkMobile1, Address AS TelAndAddress FROM Plu_WMSBuyInfo where Vchcode = @Vchcode ";

            //同价调拨.变价调拨.报损单取出库单的供应商信息，其它取单据客户默认的收货地址
            var saveInfoSql = @" declare @type int
select @type = billType from vbillindex where BillID = @Vchcode
                                            if(@type = 17 or @type = 21 or @type = 9)
                                            begin
	                                        INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )
	                                        SELECT bill.BillID AS Vchcode, bill.KRec, bill.BillType, bill.BillCode, isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM vbillindex bill 
		                                        LEFT JOIN dbo.Plu_WhsAreaInfo areainfo ON areainfo.whsID = bill.KRec 
		                                        WHERE bill.BillID = @Vchcode AND bill.BillCode = @Number
                                            end
                                            else
                                            begin
                                                INSERT INTO dbo.Plu_WMSBuyInfo
			                                        ( Vchcode ,
                                                      BTypeID ,              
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
			                                          LinkMobile,
                                                      Type
			                                        )
	                                        SELECT bill.BillID AS Vchcode,bill.BRec,bill.BillType,bill.BillCode,isnull(areainfo.AreaID,'') AreaID,isnull(areainfo.Province,'') Province,isnull(areainfo.City,'') City,isnull(areainfo.District,'') District,isnull(areainfo.AreaName,'') AreaName,isnull(areainfo.TelAndAddress,'') TelAndAddress,
		                                        isnull(areainfo.PostCode,'') PostCode,isnull(areainfo.LinkMan1,'') LinkMan1,isnull(areainfo.LinkTel1,'') LinkTel1,isnull(areainfo.LinkMobile1,'') LinkMobile1,isnull(Type,0) Type FROM vbillindex bill 
		                                        LEFT JOIN dbo.Plu_BTypeAreaInfo areainfo ON areainfo.BTypeID = bill.BRec 
		                                        WHERE bill.BillID = @Vchcode AND bill.BillCode = @Number
                                            end
                                            INSERT INTO dbo.Plu_WMSOrderLog 
				                                ( BillNO ,BillType ,LogDate ,Content,OperatorID
				                                )
				                        VALUES  ( @Vchcode ,@BillType,@LogDate,@Content,@OperatorID)";
            foreach (DataRow item in dt)
            {
                Db.AddParameter("@Vchcode", item["Vchcode"].ToString());
                Db.AddParameter("@Number", item["Number"].ToString());
                Db.AddParameter("@BillType", item["VchType"].ToString());
                Db.AddParameter("@Content", "WMS出库单初始化订单信息");
                Db.AddParameter("@LogDate", DateTime.Now);
                Db.AddParameter("@OperatorID", operatorID);

                // The insert, the log and the read-back run as one batch; the read-back must
                // return a row for the copy below.
                DataRow tmpdt = Db.ExecuteFirstRowSQL(saveInfoSql + printDataSql);

                foreach (DataRow templete in allList.Rows)
                {
                    if (templete["Vchcode"].ToString() == item["Vchcode"].ToString())
                    {
                        foreach (DataColumn column in tmpdt.Table.Columns)
                        {
                            templete[column.ColumnName] = tmpdt[column.ColumnName];
                        }
                    }
                }
            }
        }
        /// <summary>
        ///  更新单据日期
        /// <param name="confirmTime">出库时间</param>
        /// <param name="erpOrderCode">同步的ERP单号</param>
        /// </summary>
        public void WMSUpdateHHBillDate(string confirmTime, string erpOrderCode)
        {
            // Sets the bill date to the WMS confirm time for the bill linked to erpOrderCode, but
            // only once Status is 1. OrderOutStock must therefore have run first, or this changes
            // nothing. confirmTime is sent as text and converted by the database to the column's
            // type.
            var sql = " UPDATE dlyndx SET Date = @confirmTime FROM dlyndx A \r\n\t            INNER JOIN Plu_WMSOutOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType\r\n\t            WHERE B.OutOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  更新出库单日期
        /// <param name="confirmTime">出库时间</param>
        /// <param name="erpOrderCode">同步的ERP单号</param>
        /// </summary>
        public void WMSUpdateFXBillDate(string confirmTime, string erpOrderCode)
        {
            // Same status gate, on BillIndex keyed by BillNumberId and BillType.
            var sql = " UPDATE BillIndex SET BillDate = @confirmTime FROM BillIndex A\r\n\t            INNER JOIN Plu_WMSOutOrder B ON A.BillNumberId = B.BillNO AND A.BillType = B.BillType \r\n\t            WHERE B.OutOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        public void WMSUpdateCMBillDate(string confirmTime, string erpOrderCode)
        {

        }

        /// <summary>
        ///  更新单据日期
        /// <param name="confirmTime">出库时间</param>
        /// <param name="erpOrderCode">同步的ERP单号</param>
        /// </summary>
        public void WMSUpdateQFBillDate(string confirmTime, string erpOrderCode)
        {
            // Here the row is matched on OutOrderCode.
            var sql = " UPDATE BillIndex SET BillDate = @confirmTime FROM BillIndex A\r\n\t            INNER JOIN Plu_WMSOutOrder B ON A.BillId = B.BillNO AND A.BillType = B.BillType \r\n\t            WHERE B.OutOrderCode = @erpOrderCode AND B.Status = 1  ";
            // Like the FX update, but the bill key is BillId.
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  更新单据日期
        /// <param name="confirmTime">出库时间</param>
        /// <param name="erpOrderCode">同步的ERP单号</param>
        /// </summary>
        public void WMSUpdateFZSBillDate(string confirmTime, string erpOrderCode)
        {
            // Same status gate on Dlyndx keyed by VchCode and VchType.
            var sql = " UPDATE Dlyndx SET Date = @confirmTime FROM Dlyndx A \r\n\t            INNER JOIN Plu_WMSOutOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType\r\n\t            WHERE B.OutOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        public void WMSUpdateFZNETBillDate(string confirmTime, string erpOrderCode)
        {

        }
        #endregion
        #endregion
        /// <summary>
        ///  查询wms点汇航同步信息
        /// <param name="model">同步参数</param>
        /// </summary>
        public ResultData CheckIsSync(WMSCheckSyncModel model)
        {
            // Decides whether a bill still has to be pushed to the WMS and which outbound code to
            // use. The lookup uses BillNO only, so the bill type plays no part in the match.
            ResultData resultData = new ResultData();
            Db.AddParameter("@vchcode", model.Vchcode);
            var sql = " select OutOrderCode,SyncStatus from Plu_WMSOutOrder where BillNO = @vchcode ";
            var orderInfo = Db.SelectFirstRow(sql);
            // With no row yet, creates one with Status 0, SyncStatus 0, LogistBTypeID 0 and an
            // empty WMS order ID, logs it, and returns IsSuccess false with the new code so the
            // caller goes on to sync.
            if (orderInfo == null)
            {
                // The code is the bill number plus the local time to the millisecond, so vchcode
                // 10234 at 14:05:09.123 gives 10234_140509123.
                var outOrderCode = $"{model.Vchcode}_{DateTime.Now.ToString("HHmmssfff")}";
                string intsertSql = string.Empty;
                intsertSql = @" INSERT INTO dbo.Plu_WMSOutOrder 
					        ( BillNO ,WMSType ,OutOrderCode ,Status,WhsID,BillType,LogistBTypeID,WMSOutOrderID,SyncStatus,WMSVendor
					        )
					VALUES  ( @BillNO ,@WMSType,@OutOrderCode,0,@WhsID,@BillType,0,'',0,@WMSVendor) 
                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";

                Db.AddParameter("@BillNO", model.Vchcode);
                Db.AddParameter("@WMSType", model.WmsType);
                Db.AddParameter("@OutOrderCode", outOrderCode);
                Db.AddParameter("@WhsID", model.WhsID);
                Db.AddParameter("@BillType", model.VchType);
                Db.AddParameter("@LogDate", DateTime.Now.ToString());
                Db.AddParameter("@Content", $"WMS出库单同步初始化，创建单号【{outOrderCode}】");
                Db.AddParameter("@OperatorID", model.OperatorID);
                Db.AddParameter("@WMSVendor", model.WMSVendor);
                Db.ExecuteNonQuerySQL(intsertSql);
                resultData.IsSuccess = false;//需要同步
                resultData.Data = outOrderCode;
            }
            //判断当前单据是否已经同步过
            else if (!string.IsNullOrEmpty(orderInfo["OutOrderCode"].ToString()))
            {
                // A stored code with SyncStatus set means the bill is already synced (IsSuccess
                // true). A code without SyncStatus means the row was never marked synced, so the
                // same code is returned for reuse.
                if (Convert.ToBoolean(orderInfo["SyncStatus"]))
                {
                    resultData.IsSuccess = true;
                }
                else
                {
                    resultData.IsSuccess = false;
                    resultData.Data = orderInfo["OutOrderCode"].ToString();
                }
            }
            // A row whose OutOrderCode is empty matches neither branch, so the ResultData is
            // returned as constructed.
            return resultData;
        }

        /// <summary>
        ///  WMS出库单保存
        /// <param name="request">出库单</param>
        /// </summary>
        public void OutsWmsInfo(WmsStockoutOrderCreateEntity request, LogistInfo logistInfo, string operatorID)
        {
            try
            {
                string sql = string.Empty;
                //更新Plu_WMSOutOrder，由于存储过程调用
                sql = @" UPDATE Plu_WMSOutOrder SET LogistBTypeID = @LogistBTypeID,
                                WMSOutOrderID = @WMSOutOrderID,SyncStatus = 1
					WHERE BillNO = @BillNO

                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";

                // Each item becomes a confirm row holding the planned quantity.
                // RecordDetail4Confirm later sets its EnQty, and the WMS detail queries read both.
                var wmsDetailSql2Confirm = @" INSERT INTO Plu_WMSOutOrderDetail4Confirm 
                            (OutOrderCode,DetailID,PTypeID,KWTypeID,ColorID,SizeID,ItemID,IsCombined,Qty) 
                            VALUES  (@OutOrderCode, @DetailID ,@PTypeID,@KWTypeID,@ColorID,@SizeID,@ItemID,@IsCombined,@Qty) ";
                // All inserts and updates for the whole request share one transaction, so a
                // failure in any order rolls back every order in the request.
                Db.BeginTransaction();
                foreach (StockoutOrderCreateModel order in request.orders)
                {
                    foreach (StockoutItem detail in order.Items)
                    {
                        Db.AddParameter("@OutOrderCode", order.DeliveryOrderCode);
                        Db.AddParameter("@DetailID", detail.OrderLineNo);
                        Db.AddParameter("@PTypeID", detail.PTypeID);
                        Db.AddParameter("@KWTypeID", detail.KWTypeID);
                        Db.AddParameter("@ColorID", detail.ColorID);
                        Db.AddParameter("@SizeID", detail.SizeID);
                        Db.AddParameter("@ItemID", detail.FXItemID);
                        Db.AddParameter("@IsCombined", detail.IsCombined);
                        Db.AddParameter("@Qty", detail.PlanQty);
                        Db.ExecuteNonQuerySQL(wmsDetailSql2Confirm);
                    }

                    // After an order's items are written, the Plu_WMSOutOrder row found by BillNO
                    // is marked synced with the WMS order ID and the logistics company, and a log
                    // row is added. The same logistics ID goes to every order in the request.
                    Db.AddParameter("@BillNO", order.Vchcode);
                    Db.AddParameter("@WMSType", order.WmsType);
                    Db.AddParameter("@OutOrderCode", order.DeliveryOrderCode);
                    Db.AddParameter("@WMSOutOrderID", order.DeliveryOrderId);
                    Db.AddParameter("@WhsID", order.WhsID);
                    Db.AddParameter("@BillType", order.VchType);
                    Db.AddParameter("@LogistBTypeID", logistInfo.LogistBTypeID);
                    Db.AddParameter("@LogDate", DateTime.Now.ToString());
                    Db.AddParameter("@Content", $"WMS出库单同步，同步单号【{order.DeliveryOrderCode}】,单据编号【{order.Number}】,单据类型【{order.VchType}】");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(sql);
                }
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                // On any failure, an open transaction is rolled back and the error is logged; the
                // exception is not rethrown.
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                LogUtils.ErrorFormat("出库单OutsWmsInfo，异常{0}", ex.Message, ToString());
            }
        }

        /// <summary>
        ///  WMS发货保存
        /// <param name="request">发货单</param>
        /// </summary>
        public void OutsWmsInfo(WmsDeliveryOrderCreateEntity request, LogistInfo logistInfo, string operatorID)
        {
            // Same steps as the stockout overload, for the delivery orders in request.orderList.
            try
            {
                string sql = string.Empty;
                //更新Plu_WMSOutOrder，由于存储过程调用
                sql = @" UPDATE Plu_WMSOutOrder SET LogistBTypeID = @LogistBTypeID,
                                WMSOutOrderID = @WMSOutOrderID,SyncStatus = 1
					WHERE BillNO = @BillNO

                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";

                var wmsDetailSql2Confirm = @" INSERT INTO Plu_WMSOutOrderDetail4Confirm 
                            (OutOrderCode,DetailID,PTypeID,KWTypeID,ColorID,SizeID,ItemID,IsCombined,Qty) 
                            VALUES  (@OutOrderCode, @DetailID ,@PTypeID,@KWTypeID,@ColorID,@SizeID,@ItemID,@IsCombined,@Qty) ";
                // One transaction spans every order in the request.
                Db.BeginTransaction();
                foreach (DeliveryOrderCreateModel order in request.orderList)
                {
                    foreach (DelieveryItem detail in order.Items)
                    {
                        Db.AddParameter("@OutOrderCode", order.DeliveryOrderCode);
                        Db.AddParameter("@DetailID", detail.OrderLineNo);
                        Db.AddParameter("@PTypeID", detail.PTypeID);
                        Db.AddParameter("@KWTypeID", detail.KWTypeID);
                        Db.AddParameter("@ColorID", detail.ColorID);
                        Db.AddParameter("@SizeID", detail.SizeID);
                        Db.AddParameter("@ItemID", detail.FXItemID);
                        Db.AddParameter("@IsCombined", detail.IsCombined);
                        Db.AddParameter("@Qty", detail.PlanQty);
                        Db.ExecuteNonQuerySQL(wmsDetailSql2Confirm);
                    }

                    Db.AddParameter("@BillNO", order.Vchcode);
                    Db.AddParameter("@WMSType", order.WmsType);
                    Db.AddParameter("@OutOrderCode", order.DeliveryOrderCode);
                    Db.AddParameter("@WMSOutOrderID", order.DeliveryOrderId);
                    Db.AddParameter("@WhsID", order.WhsID);
                    Db.AddParameter("@BillType", order.VchType);
                    Db.AddParameter("@LogistBTypeID", logistInfo.LogistBTypeID);
                    Db.AddParameter("@LogDate", DateTime.Now.ToString());
                    Db.AddParameter("@Content", $"WMS发货单同步，同步单号【{order.DeliveryOrderCode}】,单据编号【{order.Number}】,单据类型【{order.VchType}】");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(sql);
                }
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                LogUtils.ErrorFormat("发货单OutsWmsInfo，异常{0}", ex.Message, ToString());
            }
        }

        /// <summary>
        ///  WMS采购退货保存
        /// <param name="request">采购退货单</param>
        /// </summary>
        public void BuyReturrnWmsInfo(WmsBuyReturnOrderreateEntity request, LogistInfo logistInfo, string operatorID)
        {
            // Same steps again; here the code and the WMS ID come from BuyReturnOrderCode and
            // BuyReturnOrderID.
            try
            {
                string sql = string.Empty;
                //更新Plu_WMSOutOrder，由于存储过程调用
                sql = @" UPDATE Plu_WMSOutOrder SET LogistBTypeID = @LogistBTypeID,
                                WMSOutOrderID = @WMSOutOrderID,SyncStatus = 1
					WHERE BillNO = @BillNO   
                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";

                var wmsDetailSql2Confirm = @" INSERT INTO Plu_WMSOutOrderDetail4Confirm 
                            (OutOrderCode,DetailID,PTypeID,KWTypeID,ColorID,SizeID,ItemID,IsCombined,Qty) 
                            VALUES  (@OutOrderCode, @DetailID ,@PTypeID,@KWTypeID,@ColorID,@SizeID,@ItemID,@IsCombined,@Qty) ";
                Db.BeginTransaction();
                foreach (BuyReturnOrderCreateModel order in request.orders)
                {
                    foreach (BuyReturnItem detail in order.Items)
                    {
                        Db.AddParameter("@OutOrderCode", order.BuyReturnOrderCode);
                        Db.AddParameter("@DetailID", detail.OrderLineNo);
                        Db.AddParameter("@PTypeID", detail.PTypeID);
                        Db.AddParameter("@KWTypeID", detail.KWTypeID);
                        Db.AddParameter("@ColorID", detail.ColorID);
                        Db.AddParameter("@SizeID", detail.SizeID);
                        Db.AddParameter("@ItemID", detail.FXItemID);
                        Db.AddParameter("@IsCombined", detail.IsCombined);
                        Db.AddParameter("@Qty", detail.PlanQty);
                        Db.ExecuteNonQuerySQL(wmsDetailSql2Confirm);
                    }

                    Db.AddParameter("@BillNO", order.Vchcode);
                    Db.AddParameter("@WMSType", order.WmsType);
                    Db.AddParameter("@OutOrderCode", order.BuyReturnOrderCode);
                    Db.AddParameter("@WMSOutOrderID", order.BuyReturnOrderID);
                    Db.AddParameter("@WhsID", order.WhsID);
                    Db.AddParameter("@BillType", order.VchType);
                    Db.AddParameter("@LogistBTypeID", logistInfo.LogistBTypeID);
                    Db.AddParameter("@LogDate", DateTime.Now.ToString());
                    Db.AddParameter("@Content", $"WMS采购退货单同步，同步单号【{order.BuyReturnOrderCode}】,单据编号【{order.Number}】,单据类型【{order.VchType}】");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(sql);
                }

                // Commits only after every order in the request has been written.
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                // Logs and returns without rethrowing, after rolling back any open transaction.
                LogUtils.ErrorFormat("采购退货BuyReturrnWmsInfo，异常{0}", ex.Message.ToString());
            }
        }

        /// <summary>
        ///  WMS订单同步编号回写到单据备注上
        /// <param name="wmsOrderCode">WMS同步订单号</param>
        /// <param name="vchcode">出库单号</param>
        /// <param name="operatorID">操作人员ID</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public void WMSCode2BillReamrk(string wmsOrderCode, string vchcode, string operatorID, int vchType)
        {
            try
            {
                string sql = string.Empty;
                // The product decides where the bill's note lives. It is dlyndx.summary for the
                // dlyndx products and billindex.Comment keyed by BillNumberId for FZ. For QianFang
                // it is read from vbillindex and written to billindex, both keyed by BillId. Other
                // products change nothing.
                var dbVersion = DefaultSetting.Product;
                if (dbVersion == ERPProduct.LorveVia || dbVersion == ERPProduct.HHNew || dbVersion == ERPProduct.XHH ||
                    dbVersion == ERPProduct.WRXZ || dbVersion == ERPProduct.NetV5 || dbVersion == ERPProduct.NetV6)
                {
                    Db.AddParameter("@Vchcode", vchcode);
                    var sqlForSummary = "SELECT TOP 1 ISNULL(summary,'') AS summary FROM Dlyndx WHERE Vchcode = @Vchcode ORDER BY Vchcode DESC";
                    // ISNULL turns a missing note into an empty string, so the tagging works on
                    // empty notes too: an empty note with code Y2 becomes WMS同步订单号:Y2;.
                    var oldSummary = Db.ExecuteFirstRowSQL(sqlForSummary)[0]?.ToString();
                    var newSummary = oldSummary;
                    var pattern = "WMS同步订单号:.+?;";
                    // The lazy pattern removes every earlier tag up to its first semicolon, and
                    // then the new tag is put in front. Old note abc WMS同步订单号:X1;def with code Y2
                    // becomes WMS同步订单号:Y2;abc def.
                    var matchRsList = Regex.Matches(oldSummary, pattern);
                    foreach (Match item in matchRsList)
                    {
                        newSummary = newSummary.Replace(item.Value, string.Empty);
                    }
                    newSummary = $"WMS同步订单号:" + $@"{wmsOrderCode}" + ";" + newSummary;
                    // The update applies only if the note still equals the value just read, so an
                    // edit in between makes it change no rows. The log row is inserted either way.
                    sql = @" UPDATE dbo.Dlyndx SET summary=@NewSummary WHERE Vchcode=@Vchcode AND ISNULL(summary,'')=@OldSummary
                             INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) 
                            VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID )";
                    Db.AddParameter("@Vchcode", vchcode);
                    Db.AddParameter("@OldSummary", oldSummary);
                    Db.AddParameter("@VchType", vchType);
                    Db.AddParameter("@NewSummary", newSummary);
                    Db.AddParameter("@LogDate", DateTime.Now);
                    Db.AddParameter("@Content", "回写WMS出库单同步订单号至单据摘要");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(sql.ToString());
                }
                if (dbVersion == ERPProduct.FZ)
                {
                    Db.AddParameter("@Vchcode", vchcode);
                    var sqlForSummary = "SELECT TOP 1 ISNULL(Comment,'') AS Comment FROM billindex WHERE BillNumberId = @Vchcode ORDER BY BillNumberId DESC";
                    // Same tagging on the FZ layout's Comment column.
                    var oldSummary = Db.ExecuteFirstRowSQL(sqlForSummary)[0]?.ToString();
                    var newSummary = oldSummary;
                    var pattern = "WMS同步订单号:.+?;";
                    var matchRsList = Regex.Matches(oldSummary, pattern);
                    foreach (Match item in matchRsList)
                    {
                        newSummary = newSummary.Replace(item.Value, string.Empty);
                    }
                    newSummary = $"WMS同步订单号:" + $@"{wmsOrderCode}" + ";" + newSummary;
                    sql = @" UPDATE dbo.billindex SET Comment=@NewSummary WHERE BillNumberId=@Vchcode AND ISNULL(Comment,'') = @OldSummary
                             INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) 
                            VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID )";
                    Db.AddParameter("@Vchcode", vchcode);
                    Db.AddParameter("@OldSummary", oldSummary);
                    Db.AddParameter("@VchType", vchType);
                    Db.AddParameter("@NewSummary", newSummary);
                    Db.AddParameter("@LogDate", DateTime.Now);
                    Db.AddParameter("@Content", "回写WMS出库单同步订单号至单据摘要");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(sql.ToString());
                }
                if (dbVersion == ERPProduct.QianFang)
                {
                    Db.AddParameter("@Vchcode", vchcode);
                    var sqlForSummary = "SELECT TOP 1 ISNULL(Comment,'') AS Comment FROM vbillindex WHERE BillId = @Vchcode ORDER BY BillId DESC";
                    // Same tagging; the old note is read from vbillindex.
                    var oldSummary = Db.ExecuteFirstRowSQL(sqlForSummary)[0]?.ToString();
                    var newSummary = oldSummary;
                    var pattern = "WMS同步订单号:.+?;";
                    var matchRsList = Regex.Matches(oldSummary, pattern);
                    foreach (Match item in matchRsList)
                    {
                        newSummary = newSummary.Replace(item.Value, string.Empty);
                    }
                    newSummary = $"WMS同步订单号:" + $@"{wmsOrderCode}" + ";" + newSummary;
                    sql = @" UPDATE billindex SET Comment=@NewSummary WHERE BillId=@Vchcode AND ISNULL(Comment,'') = @OldSummary
                             INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) 
                            VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID )";
                    Db.AddParameter("@Vchcode", vchcode);
                    Db.AddParameter("@OldSummary", oldSummary);
                    Db.AddParameter("@VchType", vchType);
                    Db.AddParameter("@NewSummary", newSummary);
                    Db.AddParameter("@LogDate", DateTime.Now);
                    Db.AddParameter("@Content", "回写WMS出库单同步订单号至单据摘要");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(sql.ToString());
                }
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("回写wms同步单号至ERP单据备注，异常{0}", ex.Message.ToString());
                // Errors are logged and rethrown as a new Exception that carries only the message.
                throw new Exception(ex.Message.ToString());
            }
        }

        /// <summary>
        ///  WMS出库单撤回
        /// <param name="request">撤回单号</param>
        /// <param name="operatorID">操作人ID</param>
        /// </summary>
        public void DelWmsInfo(WmsOrderCancelEntity request, string operatorID)
        {
            string sql = string.Empty;
            // For each cancelled order, deletes its header and confirm-detail rows by WMS code and
            // logs against the ERP bill. Each order runs as its own statement, with no transaction
            // around the loop.
            sql = @" DELETE FROM dbo.Plu_WMSOutOrder WHERE OutOrderCode = @OutOrderCode 
                     DELETE FROM Plu_WMSOutOrderDetail4Confirm WHERE OutOrderCode = @OutOrderCode 
                     INSERT INTO dbo.Plu_WMSOrderLog 
					         ( BillNO ,BillType ,LogDate ,Content,OperatorID
					         )
					 VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
            foreach (OrderCancelModel order in request.cancelOrders)
            {
                Db.AddParameter("@OutOrderCode", order.WMSOrderCode);
                Db.AddParameter("@BillNO", order.Vchcode);
                Db.AddParameter("@BillType", order.VchType);
                Db.AddParameter("@LogDate", DateTime.Now.ToString());
                Db.AddParameter("@Content", "WMS出库单撤回");
                Db.AddParameter("@OperatorID", operatorID);
                Db.ExecuteNonQuerySQL(sql);
            }
        }

        /// <summary>
        ///  WMS出库单强制撤回
        /// <param name="vchcode">ERP单号</param>
        /// <param name="vchType">单据类型</param>
        /// <param name="operatorID">操作人ID</param>
        /// </summary>
        public void ForceDelWmsInfo(string vchcode, int vchType, string operatorID)
        {
            string sql = string.Empty;
            // Deletes every Plu_WMSOutOrder row for the bill whatever its code, without touching
            // Plu_WMSOutOrderDetail4Confirm. Afterwards CheckIsSync finds no row and issues a
            // fresh code.
            sql = @" DELETE FROM dbo.Plu_WMSOutOrder WHERE BillNO = @BillNO 
                     INSERT INTO dbo.Plu_WMSOrderLog 
					         ( BillNO ,BillType ,LogDate ,Content,OperatorID
					         )
					 VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
            Db.AddParameter("@BillNO", vchcode);
            Db.AddParameter("@BillType", vchType);
            Db.AddParameter("@LogDate", DateTime.Now.ToString());
            Db.AddParameter("@Content", "WMS出库单强制撤回");
            Db.AddParameter("@OperatorID", operatorID);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  查询出库单状态
        /// <param name="outOrderCode">出库单号</param>
        /// </summary>
        public IHashObject OrderOutStock(string outOrderCode)
        {
            Db.AddParameter("@OutOrderCode", outOrderCode);
            // Reads the order for the code and, if it is found and not yet 1, sets Status 1 on
            // every Plu_WMSOutOrder row with that BillNO. The returned values are those read
            // before the update. Status 0 tells the caller this call did the marking, Status 1
            // that the order was already stocked out, and an unknown code returns all zeros.
            string sql2Run = @"DECLARE @Status INT=0,@BillNO BIGINT=0,@BillType INT=0,@WMSType INT=0,@WMSVendor INT=0       
                SELECT @BillNO=BillNO,@BillType=BillType,@Status=Status,@WMSType=WMSType,@WMSVendor=WMSVendor FROM Plu_WMSOutOrder WHERE OutOrderCode = @OutOrderCode
                IF @BillNO<>0 AND @Status<>1
                    UPDATE Plu_WMSOutOrder SET Status=1 WHERE BillNO = @BillNO
                SELECT @BillNO BillNO,@Status Status,@BillType BillType,@WMSType WMSType,@WMSVendor WMSVendor ";
            return Db.SelectFirstRow(sql2Run);
        }

        /// <summary>
        ///  查询draftid
        /// <param name="draftID">ERP单号</param>
        /// <param name="billType">单据类型</param>
        /// </summary>
        public string GetKtypeID(long draftID, int billType)
        {
            string ktypeid = string.Empty;
            string sql = string.Empty;
            // Returns KTypeID2 only for transfers (17, 21) on these dlyndx products; every other
            // case returns an empty string.
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHNew)
            {
                if (billType == 17 || billType == 21)
                {
                    sql = @" SELECT ktypeid2 FROM dlyndx WHERE Vchcode = @Vchcode AND VchType = @VchType";
                    Db.AddParameter("@Vchcode", draftID);
                    Db.AddParameter("@VchType", billType);
                    // The bill must exist, because the column is read from the first row without a
                    // null check.
                    ktypeid = Db.SelectFirstRow(sql)["ktypeid2"].ToString();
                }
            }
            if (DefaultSetting.Product == ERPProduct.NetV5 || DefaultSetting.Product == ERPProduct.NetV6)
            {
                if (billType == 17 || billType == 21)
                {
                    sql = @" SELECT A.ktypeid2 FROM dlyndx A left join Stock B on A.KtypeId2 = B.TypeID WHERE A.Vchcode = @Vchcode AND A.VchType = @VchType ";
                    Db.AddParameter("@Vchcode", draftID);
                    Db.AddParameter("@VchType", billType);
                    ktypeid = Db.SelectFirstRow(sql)["ktypeid2"].ToString();
                }
            }
            return ktypeid;
        }

        /// <summary>
        ///  保存反审核或审核失败
        /// <param name="billno">ERP单号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="detailInfo">明细</param>
        /// <param name="erpOrderCode">同步的Erp单号</param>
        /// </summary>
        public void RecordDetail4Confirm(long billno, int billtype, OrderDetail detailInfo, string erpOrderCode)
        {
            // Writes the WMS actual quantity into EnQty on the confirm row for that code and line;
            // QueryHHWMSDetail and the other WMS detail queries show it.
            string sql = @" UPDATE Plu_WMSOutOrderDetail4Confirm SET EnQty = @Qty 
                                    WHERE DetailID = @DetailID AND OutOrderCode = @OutOrderCode ";
            Db.AddParameter("@BillNO", billno);
            Db.AddParameter("@BillType", billtype);
            Db.AddParameter("@Qty", detailInfo.ActualQty);
            Db.AddParameter("@DetailID", detailInfo.OrderLineNo);
            Db.AddParameter("@OutOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  保存实物出库
        /// <param name="billno">ERP单号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="detailInfo">明细</param>
        /// <param name="erpOrderCode">同步的Erp单号</param>
        /// </summary>
        public void RecordDetail(long billno, int billtype, OrderDetail detailInfo, string erpOrderCode)
        {
            // Appends one actual-quantity row per call. The bill detail queries read it back as
            // EnQty by DetailID and bill, so recording the same line twice gives that line two
            // matching rows.
            string sql = @" INSERT INTO dbo.Plu_WMSOutOrderDetail
                                                ( BillNO, BillType,DetailID,Qty )
                                        VALUES  ( @BillNO,@BillType,@DetailID,@Qty)
                             ";
            Db.AddParameter("@BillNO", billno);
            Db.AddParameter("@BillType", billtype);
            Db.AddParameter("@Qty", detailInfo.ActualQty);
            Db.AddParameter("@DetailID", detailInfo.OrderLineNo);
            Db.AddParameter("@OutOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  查询物流公司ID
        /// <param name="logisticsCode">物流公司名称</param>
        /// </summary>
        public IHashObject GetLogisticsIDByCode(string logisticsCode)
        {
            // Looks up by code, not by name. An unknown code yields no row, which SelectFirstRow
            // reports as null, as CheckIsSync relies on.
            string sql = @" SELECT LogistBTypeID,LogistBTypeName FROM Plu_LogistBtype WHERE LogistBTypeCode = @LogistBTypeCode ";
            Db.AddParameter("@LogistBTypeCode", logisticsCode);
            return Db.SelectFirstRow(sql);
        }

        /// <summary>
        ///  保存物流信息
        /// <param name="billNO">ERP单号</param>
        /// <param name="billType">单据类型</param>
        /// <param name="logisticsBTypeID">物流ID</param>
        /// <param name="logisticsBTypeName">物流名称</param>
        /// <param name="packageCode">快递单号</param>
        /// </summary>
        public void SaveOrderOutStockPackage(long billNO, int billType, string logisticsBTypeID, string logisticsBTypeName, string packageCode)
        {
            Db.AddParameter("@BillNO", billNO);
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@LogisticsBTypeID", logisticsBTypeID);
            Db.AddParameter("@LogisticsBTypeName", logisticsBTypeName);
            Db.AddParameter("@PackageCode", packageCode);
            // Inserts without checking for an existing row, so each call adds a package, and
            // GetLogistInfo returns them all.
            var sql = "INSERT INTO Plu_OrderPackage(BillNO,BillType,LogistBTypeID,LogistBTypeName,PackageCode) VALUES(@BillNO,@BillType,@LogisticsBTypeID,@LogisticsBTypeName,@PackageCode)";
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  回写物流信息
        /// <param name="billNO">ERP单号</param>
        /// <param name="billType">单据类型</param>
        /// <param name="logisticsBTypeName">物流名称</param>
        /// <param name="packageCode">快递单号</param>
        /// </summary>
        public void WMSLogisticCallBack(long billNO, int billType, string logisticsBTypeName, string packageCode)
        {
            Db.AddParameter("@BillNO", billNO);
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@LogisticsBTypeName", logisticsBTypeName);
            Db.AddParameter("@PackageCode", packageCode);
            string sql = string.Empty;
            if (DefaultSetting.Product == ERPProduct.XHH || DefaultSetting.Product == ERPProduct.WRXZ)
            {
                // Appends a space and then 物流公司:name,物流单号:code to the note, so note A with SF and
                // 123 becomes A 物流公司:SF,物流单号:123. A null name or code makes the ISNULL drop the
                // tag, leaving only the space. Text beyond the variable's declared length is cut
                // off on assignment.
                sql = @" DECLARE @Summary NVARCHAR(512)
                        SET @Summary = (select summary + ' ' + isnull('物流公司:' + @LogisticsBTypeName + ',物流单号:'+ @PackageCode ,'') from dlyndx WHERE Vchcode = @BillNO) 
                        UPDATE dlyndx SET summary = @Summary WHERE Vchcode = @BillNO ";
            }
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHNew)
            {
                // Same append with a 256-character variable.
                sql = @" DECLARE @Summary VARCHAR(256)
                        SET @Summary = (select summary + ' ' + isnull('物流公司:' + @LogisticsBTypeName + ',物流单号:'+ @PackageCode ,'') from dlyndx WHERE Vchcode = @BillNO) 
                        UPDATE dlyndx SET summary = @Summary WHERE Vchcode = @BillNO  ";
            }
            if (DefaultSetting.Product == ERPProduct.FZ)
            {
                // FZ keeps the note in BillIndex.Comment keyed by BillNumberId.
                sql = @" DECLARE @Summary VARCHAR(256)
                        SET @Summary = (select Comment + ' ' + isnull('物流公司:' + @LogisticsBTypeName + ',物流单号:'+ @PackageCode ,'') from BillIndex WHERE BillNumberId = @BillNO)
                        UPDATE BillIndex SET Comment = @Summary WHERE BillNumberId = @BillNO ";
            }
            if (DefaultSetting.Product == ERPProduct.QianFang)
            {
                // QianFang keeps the note in BillIndex.Comment keyed by BillId.
                sql = @" DECLARE @Summary VARCHAR(256)
                        SET @Summary = (select Comment + ' ' + isnull('物流公司:' + @LogisticsBTypeName + ',物流单号:'+ @PackageCode ,'') from BillIndex WHERE BillId = @BillNO)
                        UPDATE BillIndex SET Comment = @Summary WHERE BillId = @BillNO ";
            }
            // Products with no branch above leave sql empty, and nothing runs.
            if (string.IsNullOrEmpty(sql))
            {
                return;
            }
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  获取物流信息
        /// <param name="billNO">ERP单号</param>
        /// </summary>
        public DataTable GetLogistInfo(long billNO)
        {
            // Prefers the logistics master's current name and falls back to the name stored with
            // the package when there is no matching master row or its name is empty.
            string sql = @"select Case WHEN ISNULL(B.LogistBTypeName,'') = '' THEN A.LogistBTypeName ELSE B.LogistBTypeName END AS LogistBTypeName,ISNULL(PackageCode,'') AS PackageCode 
                                from Plu_OrderPackage A LEFT JOIN Plu_LogistBtype B ON A.LogistBTypeID = B.LogistBTypeID WHERE BillNO = @BillNO";
            Db.AddParameter("@BillNO", billNO);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        ///  获取日志信息
        /// <param name="billNO">ERP单号</param>
        /// <param name="vchtype">单据类型</param>
        /// </summary>
        public DataTable GetLogInfo(long billNO, int vchtype)
        {
            string operater = string.Empty;
            string innerSql = string.Empty;
            string strwhere = string.Empty;
            // Slots: {0} operator name column, {1} join to that product's user table, {2} extra
            // filter; newest entries come first. Because the join is inner, log rows whose
            // OperatorID has no match in that table are not returned.
            var sql = @"SELECT BillNO,LogDate,Content,{0} AS OperatorName FROM Plu_WMSOrderLog expresslog
		                   {1}  WHERE BillNO = @BillNO AND BillType = @BillType {2} ORDER BY LogDate DESC ";
            Db.AddParameter("@BillNO", billNO);
            Db.AddParameter("@BillType", vchtype);
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HHNew)
            {
                operater = @" emp.efullname ";
                innerSql = @" INNER JOIN employee emp ON expresslog.OperatorID = emp.etypeid ";
            }
            if (DefaultSetting.Product == ERPProduct.NetV5 || DefaultSetting.Product == ERPProduct.NetV6 || DefaultSetting.Product == ERPProduct.FZ)
            {
                operater = @" emp.Fullname ";
                innerSql = @" INNER JOIN employee emp ON expresslog.OperatorID = emp.typeid ";
                // For transfers on these products, entries whose text contains 入库 are hidden from
                // the list.
                if (vchtype == 17 || vchtype == 21)
                {
                    strwhere = "  AND Content NOT Like '%入库%' ";
                }
            }
            if (DefaultSetting.Product == ERPProduct.WRXZ || DefaultSetting.Product == ERPProduct.XHH)
            {
                operater = @" emp.Fullname ";
                innerSql = @" INNER JOIN T_GBL_LoginUser emp ON expresslog.OperatorID = emp.etypeid ";
            }
            if (DefaultSetting.Product == ERPProduct.QianFang)
            {
                operater = @" emp.Fullname ";
                // QianFang matches operators on employee.typeId.
                innerSql = @" INNER JOIN employee emp ON expresslog.OperatorID = emp.typeId ";
            }
            return Db.ExecuteSQL(String.Format(sql, operater, innerSql, strwhere));
        }

        /// <summary>
        ///  记录WMS的日志
        /// <param name="vchcode">ERP单号</param>
        /// <param name="vchType">单据类型</param>
        /// <param name="operatorID">操作人</param>
        /// <param name="content">操作信息</param>
        /// </summary>
        public void SaveWMSLog(long vchcode, int vchType, string operatorID, string content)
        {
            var sql = string.Empty;
            sql = @" INSERT INTO dbo.Plu_WMSOrderLog 
					         ( BillNO ,BillType ,LogDate ,Content,OperatorID
					         )
					 VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
            Db.AddParameter("@BillNO", vchcode);
            Db.AddParameter("@BillType", vchType);
            // LogDate is sent as DateTime.Now.ToString(), text in the process's current culture
            // format, for the database to convert.
            Db.AddParameter("@LogDate", DateTime.Now.ToString());
            Db.AddParameter("@Content", content);
            Db.AddParameter("@OperatorID", operatorID);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///  获取汇航客户信息
        /// <param name="vchcode">ERP单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public IHashObject GetHHBuyInfo(long vchcode, int vchType)
        {
            // The LEFT JOIN means a bill without a consignee row still yields one row with null or
            // empty fields. DISTINCT folds duplicate consignee rows that hold the same values.
            string sql = @" select DIStinct B.AreaID,ISNULL(B.Province,'') AS Province,IsNULL(B.City,'') AS City,ISNULL(B.District,'') AS District,ISNULL(B.AreaName,'') AS AreaName,Isnull(PostCode,'') AS PostCode
                       ,ISNULL(B.LinkMan,'') AS LinkMan1,ISNULL(B.LinkTel,'') AS LinkTel1,ISNULL(B.LinkMobile,'') AS LinkMobile1,ISNULL(B.Address,'') AS TelAndAddress 
                       from dlyndx A LEFT JOIN Plu_WMSBuyInfo B ON A.vchcode = B.vchcode WHERE A.VchCode = @VchCode ";
            Db.AddParameter("@VchCode", vchcode);
            return Db.SelectFirstRow(sql);
        }

        /// <summary>
        ///  获取方正客户信息
        /// <param name="billNumberId">ERP单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public IHashObject GetFXBuyInfo(long billNumberId, int vchType)
        {
            // Same read for the FX layout, keyed by BillNumberId.
            string sql = @" select DIStinct B.AreaID,ISNULL(B.Province,'') AS Province,IsNULL(B.City,'') AS City,ISNULL(B.District,'') AS District,ISNULL(B.AreaName,'') AS AreaName,Isnull(PostCode,'') AS PostCode
                       ,ISNULL(B.LinkMan,'') AS LinkMan1,ISNULL(B.LinkTel,'') AS LinkTel1,ISNULL(B.LinkMobile,'') AS LinkMobile1,ISNULL(B.Address,'') AS TelAndAddress 
                       from billindex A LEFT JOIN Plu_WMSBuyInfo B ON A.BillNumberId = B.vchcode WHERE BillNumberId = @BillNumberId  ";
            Db.AddParameter("@BillNumberId", billNumberId);
            return Db.SelectFirstRow(sql);
        }
        /// <summary>
        ///  获取方正Simba客户信息
        /// <param name="vchcode">ERP单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public IHashObject GetFZSBuyInfo(long vchcode, int vchType)
        {
            // Same read for the FZS layout, keyed by VchCode.
            string sql = @" select DIStinct B.AreaID,ISNULL(B.Province,'') AS Province,IsNULL(B.City,'') AS City,ISNULL(B.District,'') AS District,ISNULL(B.AreaName,'') AS AreaName,Isnull(PostCode,'') AS PostCode
                       ,ISNULL(B.LinkMan,'') AS LinkMan1,ISNULL(B.LinkTel,'') AS LinkTel1,ISNULL(B.LinkMobile,'') AS LinkMobile1,ISNULL(B.Address,'') AS TelAndAddress 
                       from dlyndx A LEFT JOIN Plu_WMSBuyInfo B ON b.Vchcode = a.Vchcode WHERE A.VchCode = @VchCode ";
            Db.AddParameter("@VchCode", vchcode);
            return Db.SelectFirstRow(sql);
        }

        /// <summary>
        ///  获取祺峰客户信息
        /// <param name="vchcode">ERP单号</param>
        /// <param name="vchType">单据类型</param>
        /// </summary>
        public IHashObject GetQFBuyInfo(long vchcode, int vchType)
        {
            // Same read for the QF layout, keyed by BillID through vBillIndex.
            string sql = @" select DIStinct B.AreaID,ISNULL(B.Province,'') AS Province,IsNULL(B.City,'') AS City,ISNULL(B.District,'') AS District,ISNULL(B.AreaName,'') AS AreaName,Isnull(PostCode,'') AS PostCode
                       ,ISNULL(B.LinkMan,'') AS LinkMan1,ISNULL(B.LinkTel,'') AS LinkTel1,ISNULL(B.LinkMobile,'') AS LinkMobile1,ISNULL(B.Address,'') AS TelAndAddress 
                       from vBillIndex A LEFT JOIN Plu_WMSBuyInfo B ON b.Vchcode = a.BillID WHERE A.BillID = @VchCode ";
            Db.AddParameter("@VchCode", vchcode);
            return Db.SelectFirstRow(sql);
        }

        /// <summary>
        ///  保存买家信息
        /// <param name="buyerInfo">买家信息</param>
        /// <param name="operatorID">操作人</param>
        /// </summary>
        public void SaveBuyInfo(BuyerSaveModel buyerInfo, string operatorID)
        {
            try
            {
                // Overwrites every consignee field of the bill's Plu_WMSBuyInfo row and logs. If
                // no row exists the update changes nothing, but the log is still written.
                var sql = @" UPDATE Plu_WMSBuyInfo SET AreaID = @AreaID,Province = @Province,City = @City,District = @District,
									AreaName = @AreaName,Address = @Address,PostCode = @PostCode,
									LinkMan = @LinkMan,LinkTel = @LinkTel,LinkMobile = @LinkMobile
									WHERE Vchcode = @Vchcode 
                                INSERT INTO dbo.Plu_WMSOrderLog 
					                    ( BillNO ,BillType ,LogDate ,Content,OperatorID
					                    )
					            VALUES  ( @Vchcode ,@BillType,@LogDate,@Content,@OperatorID) ";
                Db.AddParameter("@AreaID", buyerInfo.AreaID);
                Db.AddParameter("@Province", buyerInfo.Province);
                Db.AddParameter("@City", buyerInfo.City);
                Db.AddParameter("@District", buyerInfo.District);
                Db.AddParameter("@AreaName", buyerInfo.AreaName);
                Db.AddParameter("@Address", buyerInfo.Address);
                Db.AddParameter("@PostCode", buyerInfo.PostCode);
                Db.AddParameter("@LinkMan", buyerInfo.LinkMan);
                // LinkMobile and LinkTel stay separate here, unlike the parsed-address paths,
                // which write the phone to both.
                Db.AddParameter("@LinkMobile", buyerInfo.LinkMobile);
                Db.AddParameter("@LinkTel", buyerInfo.LinkTel);
                Db.AddParameter("@LogDate", DateTime.Now.ToString());
                Db.AddParameter("@Vchcode", buyerInfo.Vchcode);
                Db.AddParameter("@BillType", buyerInfo.VchType);
                Db.AddParameter("@Content", "WMS出库单保存买家信息");
                Db.AddParameter("@OperatorID", operatorID);
                Db.ExecuteNonQuerySQL(sql);
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("保存买家信息SaveBuyInfo，异常{0}", ex.Message.ToString());
                // Errors are logged and rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        ///  批量获取买家信息
        /// <param name="idList">vchcode</param>
        /// <param name="analyzeAddress">系统收货地址</param>
        /// </summary>
        public ResultData BatchUpdateBuyInfo(List<string> idList, Func<string, bool, bool, string[]> analyzeAddress)
        {
            // Refreshes the stored consignee rows of the given bills from the current area tables.
            // The SQL is chosen once by product before the loop. FZ is the exception: its SQL is
            // rebuilt for every bill because address parsing may replace it.
            ResultData resultData = new ResultData();
            try
            {
                var updateSql = string.Empty;
                // On NetV6 both arms read the customer's area row, and a transfer differs only in
                // storing the bill's KTypeID as BTypeID.
                if (DefaultSetting.Product == ERPProduct.NetV6)
                {
                    updateSql = @" 
                            if((select VchType from dlyndx where Vchcode = @BillNO) = 17 OR (select VchType from dlyndx where Vchcode = @BillNO) = 21)
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.KTypeID FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_WMSBuyInfo.Vchcode AND bill.Number = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                            else
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.BTypeID FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_WMSBuyInfo.Vchcode AND bill.Number = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                             ";
                }
                // On these products, types 17, 21 and 9 take the address of warehouse ktypeid, and
                // other types take the customer's address.
                if (DefaultSetting.Product == ERPProduct.HHNew || DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.XHH || DefaultSetting.Product == ERPProduct.WRXZ || DefaultSetting.Product == ERPProduct.NetV5)
                {
                    updateSql = @" 
                            DECLARE @type int;
                            select @type = VchType from dlyndx where Vchcode = @BillNO
                            if(@type = 17 OR @type = 21 OR @type = 9)
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.KTypeID FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_WMSBuyInfo.Vchcode AND bill.Number = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_WhsAreaInfo area ON area.whsID = bill.ktypeid
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                            else
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.BTypeID FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.dlyndx bill ON bill.Vchcode = Plu_WMSBuyInfo.Vchcode AND bill.Number = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                             ";
                }
                // On QianFang, types 17, 21, 187 and 188 take the address of warehouse KRec2, and
                // other types take customer BRec's address.
                if (DefaultSetting.Product == ERPProduct.QianFang)
                {
                    updateSql = @" 
                            DECLARE @type int;
                            select @type = billtype from vbillindex where billid = @BillNO
                            if(@type = 17 OR @type = 21 OR @type = 187 OR @type = 188)
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.KRec2 FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.vbillindex bill ON bill.billid = Plu_WMSBuyInfo.Vchcode AND bill.billcode = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_WhsAreaInfo area ON area.whsID = bill.KRec2
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                            else
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.BRec FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.billindex bill ON bill.billid = Plu_WMSBuyInfo.Vchcode AND bill.billcode = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.BRec
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                             ";
                }
                // Products not named above, other than FZ, reach the loop with an empty statement.
                foreach (var idInfo in idList)
                {
                    if (DefaultSetting.Product == ERPProduct.FZ)
                    {
                        // Resetting updateSql at the start of each FZ iteration keeps a
                        // parsed-address statement built for one bill from being reused for the
                        // next.
                        updateSql = @" 
                            DECLARE @type int;
                            select @type = billtype from billindex where billnumberid = @BillNO
                            if(@type = 17 OR @type = 21 OR @type = 187 OR @type = 188)
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.KTypeID2 FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.billindex bill ON bill.billnumberid = Plu_WMSBuyInfo.Vchcode AND bill.billcode = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_WhsAreaInfo area ON area.whsID = bill.ktypeid2
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                            else
                                UPDATE Plu_WMSBuyInfo SET Address = area.TelAndAddress,PostCode = area.PostCode,LinkMan = area.LinkMan1,LinkTel = area.LinkTel1,
                                                            Province = area.Province,City = area.City,District = area.District,AreaName = area.AreaName,LinkMobile = area.LinkMobile1,
                                                            AreaID = area.AreaID ,
                                                            BTypeID = bill.BTypeID FROM Plu_WMSBuyInfo 
                                    INNER JOIN dbo.billindex bill ON bill.billnumberid = Plu_WMSBuyInfo.Vchcode AND bill.billcode = Plu_WMSBuyInfo.Number 
                                    INNER JOIN Plu_BTypeAreaInfo area ON area.BTypeID = bill.btypeid
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO 
                             ";

                        //智能解析地址
                        Db.AddParameter("@Vchcode", idInfo);
                        string smartSql = " SELECT LinkMan, LinkTel, LinkAddr FROM billindex Where billnumberid = @Vchcode ";
                        DataRow Info = Db.ExecuteFirstRowSQL(smartSql);
                        string sync2addr = Db.ExecuteScalerSQL(@"SELECT SubValue FROM sysdata WHERE SubName = 'usetransport'").ToString();
                        // Same gate as ConfigFXOrderPrintData: a non-blank bill address and
                        // usetransport equal to 1.
                        if (!string.IsNullOrWhiteSpace(Info["LinkAddr"].ToString()) && sync2addr == "1")
                        {
                            string[] analyzed = analyzeAddress(Info["LinkAddr"].ToString(), string.IsNullOrWhiteSpace(Info["LinkMan"].ToString()), string.IsNullOrWhiteSpace(Info["LinkTel"].ToString()));
                            if (analyzed != null)
                            {
                                // analyzed[0] must be integer text; an exception here ends the
                                // whole batch with IsSuccess false.
                                int AreaID = Int32.Parse(analyzed[0]);
                                string Province = analyzed[1];
                                string City = analyzed[2];

                                string District = analyzed[3];
                                string AreaName = analyzed[4];
                                string addr = analyzed[5];
                                string postcode = analyzed[6];

                                string linkMan = Info["LinkMan"].ToString();
                                string linkTel = Info["LinkTel"].ToString();

                                // The parsed contact name and phone fill in only where the bill's
                                // own value is blank.
                                if (string.IsNullOrWhiteSpace(Info["LinkMan"].ToString()))
                                {
                                    linkMan = analyzed[7];
                                }
                                if (string.IsNullOrWhiteSpace(Info["LinkTel"].ToString()))
                                {
                                    linkTel = analyzed[8];
                                }

                                Db.AddParameter("@AreaID", AreaID);
                                Db.AddParameter("@Province", Province);
                                Db.AddParameter("@City", City);
                                Db.AddParameter("@District", District);
                                Db.AddParameter("@AreaName", AreaName);
                                Db.AddParameter("@Address", addr);
                                Db.AddParameter("@PostCode", postcode);
                                Db.AddParameter("@LinkMan", linkMan);
                                Db.AddParameter("@LinkTel", linkTel);

                                // The parsed update writes @LinkTel into LinkMobile as well and
                                // leaves BTypeID as it was.
                                updateSql = @"UPDATE Plu_WMSBuyInfo SET Address = @Address, PostCode = @PostCode, LinkMan = @LinkMan, LinkTel = @LinkTel, Province = @Province, City = @City, District = @District, AreaName = @AreaName, LinkMobile = @LinkTel, AreaID = @AreaID 
                                    WHERE dbo.Plu_WMSBuyInfo.Vchcode = @BillNO ";
                            }
                        }
                    }
                    Db.AddParameter("@BillNO", idInfo);
                    // In the area-based statements the inner joins leave a bill unchanged when it
                    // has no matching area row, or when its Plu_WMSBuyInfo Number no longer equals
                    // the bill number.
                    Db.ExecuteNonQuerySQL(updateSql);
                }
                // Success is reported only after every ID has been processed.
                resultData.IsSuccess = true;
                return resultData;
            }
            catch (Exception ex)
            {
                // Any exception stops the loop: bills already processed keep their changes, and
                // the caller only sees IsSuccess false, with nothing logged.
                resultData.IsSuccess = false;
                return resultData;
            }
        }

        // 排序字段只允许字段名及升降序，防止拼接注入
        private static string SafeOrderField(string orderField)
        {
            // Accepts one or more comma-separated names made of letters, digits, underscores or
            // dots, each optionally followed by ASC or DESC in any case, such as Number desc,
            // ECreateTime. Anything else, including a semicolon or a parenthesis, falls back to
            // ECreateTime.
            if (!string.IsNullOrEmpty(orderField) &&
                Regex.IsMatch(orderField, @"^\s*[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
            {
                return orderField;
            }
            // ECreateTime exists in every list variant's Data CTE, so the fallback sort is valid
            // for all of them.
            return "ECreateTime";
        }

        // 仓库ID列表只允许字母数字、引号、逗号和空白，防止拼接注入
        private static string SafeIdList(string idList)
        {
            // Allows letters, digits, underscores, single quotes, commas, whitespace and hyphens,
            // so '001','002' passes. Text containing a parenthesis or a semicolon is replaced by a
            // single empty quoted literal. Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(idList) || Regex.IsMatch(idList, @"^[\w',\s\-]*$"))
            {
                return idList;
            }
            return "''";
        }
    }
}
