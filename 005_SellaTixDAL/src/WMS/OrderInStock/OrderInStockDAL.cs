using System;
using System.Linq;
using System.Text;
using System.Data;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using System.Text.RegularExpressions;
using SellaTix.Utils;
using SellaTix.Model;
using SellaTix.Model.PageParam;

using SellaTix.Model.WMS;
using SellaTix.Model.WMS.OrderInStock;
using SellaTix.Model.Entity.Wms;

namespace SellaTix.DAL.Wms.OrderInStock
{
    /// <summary>
    /// Data access for inbound WMS sync, using the Db object inherited from DALParent. The
    /// product-specific methods are grouped by back end and are chosen by the caller. The shared
    /// methods at the end branch on DefaultSetting.Product where table names differ.
    /// </summary>
    public class OrderInStockDAL : DALParent
    {
        /// <summary>
        /// HH软件版本
        /// </summary>
        private static int lorveViaVersion = -99999;

        #region 方法

        #region 慧衡
        /// <summary>
        /// 查询HH入库单
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public DataTable QueryHHListData(OrderInStockQueryModel queryModel)
        {
            // Filter for sales returns (VchType 45), substituted into {5}. Because AND binds
            // tighter than OR, a return passes only if three things hold: none of its bakdly lines
            // has OrderCode 0, all of its non-zero OrderCodes are one distinct value, and that
            // source order has a Plu_WMSOutOrder row with Status 1. Every other bill type passes
            // through the first OR branch unchanged.
            string strBackbill = @"  AND (A.VChType <> 45 OR NOT EXISTS(SELECT 1 FROM bakdly WHERE vchcode=a.vchcode AND OrderCode=0 )  
	                                AND EXISTS(SELECT 1 FROM bakdly WHERE vchcode=a.vchcode AND OrderCode<>0 Having COUNT(DISTINCT(OrderCode))=1)  
	                                AND EXISTS(SELECT 1 FROM bakdly SB INNER JOIN Plu_WMSOutOrder PW ON SB.ordercode = PW.BillNO WHERE vchcode=a.vchcode AND PW.Status = 1))";
            //如果是销售出库后自由组单WMS下传，则无以下条件限制
            if (queryModel.AftWMSFree == 1)
            {
                // With AftWMSFree set to 1, {5} becomes empty. Returns are then listed even if
                // they have several sources or their source has no confirmed WMS outbound order.
                strBackbill = string.Empty;
            }

            // Placeholders: {0} is the bill-type list, {1} the ORDER BY expression, {2} the
            // warehouse id list, {3} extra join text, {4} the builder's AND conditions and {5} the
            // return filter. Data drops reversed bills (RedWord and RedOld must be 'F'), lsRetail
            // 10 rows and bills present in plu_eshopbillrelation. It also drops transfers whose
            // two warehouses map to the same WMSWhsCode. PageData cross joins the total count onto
            // every numbered row, so each page carries RowCount. For example, PageNO 3 with
            // PageSize 20 keeps ROWID 41 to 60. A page past the end returns no rows, and so no
            // count either.
            string strSql = @";With Data AS(
                        select 0 as Mult,ISNUll(el.efullName,'') AS ElyName,ISNUll(el.eusercode,'') AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.InOrderCode,'') AS WMSSyncOrderCode,Isnull(B.InOrderCode,'') AS WMSOrderCode,Isnull(B.WMSInOrderID,'') AS WMSOrderID
                        , CASE VchType WHEN 34 ThEN '采购入库单' WHEN 45 THEN '销售退货' WHEN 17 THEN '同价调拨单' WHEN 14 THEN '报溢单' ELSE '变价调拨单' END AS OrderType
	                    , Savedate AS ECreateTime,'' as LogistBTypeName,'' AS LogistBillCode
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.InOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,A.KTypeID,ISNUll(A.BTypeID,'') AS BTypeID ,ISNUll(BFullName,'') AS BTypeName 
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS InStockStatus,A.comment as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,'' AS BillNO ,0 AS SHFlag,S.kfullname AS WhsName
                        ,case when A.billtype=45 then ISNULL((select PWO.OutOrderCode FROM dlyndx b INNER JOIN Plu_WMSOutOrder PWO ON B.vchcode = PWO.BillNO where vchcode=(select top 1 OrderCode FROm bakdly where vchcode=a.vchcode)),'') else '' end OutOrderCode
                        ,case when A.billtype=45 then ISNULL((select PWO.WMSOutOrderID FROM dlyndx b INNER JOIN Plu_WMSOutOrder PWO ON B.vchcode = PWO.BillNO where vchcode=(select top 1 OrderCode FROm bakdly where vchcode=a.vchcode)),'') else '' end WMSOutOrderID,A.Summary 
                        from dlyndx A INNER JOIN stock S ON A.KtypeID = S.KtypeID 
                            LEFT JOIN BType btype ON BType.BTypeID = A.BTypeID 
                            LEFT JOIN Plu_WMSInOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN Employee el ON A.etypeid=el.etypeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND lsRetail<>10 AND A.vchtype in ({0}) and A.Savedate between @StartTime and @EndTime 
                            AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
                             AND (A.VchType NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM plu_WMSWhs w1,plu_WMSWhs w2 
                                 WHERE w1.WhsERPID=A.ktypeid AND w2.WhsERPID=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            {5}
                            AND A.KtypeID IN ({2}) {4}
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
                    SELECT A.*,ISNULL(C.BUserCode,'') As BTypeCode,ISNULL(C.BFullName,'') AS BTypeName FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.BTypeID  ";

            //排序字段
            string orderField = queryModel.OrderField ?? "ECreateTime";
            // The default list covers every type this query labels. OrderType 1, 2, 3 and 7 narrow
            // it to 34, to 17 and 21, to 45, or to 14. Any other OrderType value keeps the full
            // list. The chosen text is pasted into IN ({0}).
            string orderType = "17,21,34,45,14";
            switch (queryModel.OrderType)
            {
                case 1: { orderType = "34"; break; }
                case 2: { orderType = "17,21"; break; }
                case 3: { orderType = "45"; break; }
                case 7: { orderType = "14"; break; }
                default: break;
            }
            // innerSql is passed by reference and ends up in {3}. The builder also adds its own
            // parameters to Db while it appends conditions, so it has to run before ExecuteSQL.
            string innerSql = string.Empty;
            StringBuilder queryWhere = CreateHHWhereSql(queryModel, ref innerSql);
            // Both ends of the range are inclusive, because the template uses BETWEEN on Savedate.
            // A date-only EndDate therefore stops at midnight at the start of that day.
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            // PageNO is 1-based. The template keeps ROWID values greater than (PageNO - 1) *
            // PageSize and up to PageNO * PageSize.
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            // orderField falls back to ECreateTime twice: when it is null, and again inside
            // SafeOrderField when it fails that method's pattern. A WhsErpIDList that fails
            // SafeIdList becomes NULL, and IN (NULL) matches no warehouse, so the list comes back
            // empty.
            return Db.ExecuteSQL(string.Format(strSql, orderType, SafeOrderField(orderField), SafeIdList(queryModel.WhsErpIDList), innerSql, queryWhere, strBackbill));
        }

        /// <summary>
        /// 慧衡入库条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="innerSql"></param>
        /// <returns></returns>
        private StringBuilder CreateHHWhereSql(OrderInStockQueryModel queryParams, ref string innerSql)
        {
            // Every condition appended here begins with AND, so the text can follow the warehouse
            // IN filter directly. A builder with no optional filters still contributes the sync
            // and audit clauses.
            StringBuilder strSql = new StringBuilder(" ");

            // Employee and partner filters are added only for non-empty ids, and their parameters
            // are added in the same step, so Db receives only the parameters the text refers to.
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.etypeid = @ElyID");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.btypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }

            // IsSyncWMS 0 lists only drafts (draft 1) that have no synced WMS row, meaning a row
            // with a non-empty InOrderCode and SyncStatus 1. A row that CheckIsSync created but
            // that never synced does not hide the bill.
            if (queryParams.IsSyncWMS == 0)
            {
                strSql.Append(" AND NOT EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                // Any other IsSyncWMS value requires a synced WMS row. If IsWMSInStock is not 2,
                // that row's Status must also equal IsWMSInStock, whose value is formatted
                // straight into the text. For example, IsSyncWMS 1 with IsWMSInStock 1 gives "AND(
                // EXISTS(... AND EO.Status = 1 ))". When both values are 2, an "OR A.draft = 1"
                // branch also admits unsynced drafts, so synced and unsynced bills appear
                // together.
                strSql.Append(" AND( EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType " + ((queryParams.IsWMSInStock != 2) ? string.Format(" AND EO.Status = {0}", queryParams.IsWMSInStock) : string.Empty) + " )" + ((queryParams.IsSyncWMS == 2 && queryParams.IsWMSInStock == 2) ? "OR A.draft = 1" : string.Empty) + ")");
            }

            // IsPost 2 means no posting filter. IsPost 0 selects draft 1 and any other value
            // selects draft 2. This matches DraftStr, which shows draft 1 as 否 and every other
            // value as 是.
            if (queryParams.IsPost != 2)
            {
                strSql.Append(" AND A.draft = @draft ");
                Db.AddParameter("@draft", (queryParams.IsPost == 0) ? 1 : 2);
            }

            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.Number = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }

            //WMS同步订单号
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.InOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            // Always appended. The database function fn_getAuditState must return -1 or 2 for the
            // bill, and what those states mean is defined by that function.
            strSql.Append(" AND dbo.fn_getAuditState(A.VchType, A.Vchcode) IN ( -1, 2 )");

            return strSql;
        }

        /// <summary>
        /// 查询HH详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="draft"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryHHDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            // Default SKU columns: the plain product code and name, with an empty ItemName.
            string strColomn = @",b.PUserCode SKUCode
                            ,b.PFullName SKUName
                            ,'' ItemName";

            // When TRADEVERSION is 4, lines that have a kw type get a composite SKU code: product
            // code, kw code and base-unit Ordid joined by underscores. For example, P01, K2 and 1
            // give "P01_K2_1". The SKU name is built the same way from names. Lines without a kw
            // type keep the plain values.
            if (GetHHVersion() == 4)
            {
                strColomn = @" ,Case WHEN ISNULL(kw.Kwtypeid,'') = '' THEN b.PUserCode ELSE b.PUserCode+'_'+ISNULL(KW.kwusercode,'')+'_'+ISNULL(U.Ordid,'') END AS SKUCode
				            ,Case WHEN ISNULL(kw.Kwtypeid,'') = '' THEN b.PFullName ELSE b.PFullName +'_'+ISNULL(KW.kwfullname,'')+'_'+ISNULL(U.Unit1,'') END AS SKUName
                            ,ISNULL(KW.kwfullname,'') ItemName";
            }

            // Placeholders: {0} is the line table, {1} the warehouse filter, {2} the SKU columns
            // and {3} the column used as DetailID. {3} is also the join key to
            // Plu_WMSInOrderDetail, so EnQty shows the actual quantity RecordDetail stored for
            // that line. Sku_ErpID is ptypeid + '_0_' + kwtypeid.
            string strSql = @" select b.ptypeid AS GoodsErpID,b.PFullName AS GoodsName,b.PUserCode AS GoodsCode,b.PName AS SName,a.Price,a.Qty,U.Unit1 AS BaseUnit,pb.Barcode AS BarCode
                            ,CONVERT(VARCHAR,B.PTypeID) + '_0_' + +CONVERT(VARCHAR,A.kwtypeid) AS Sku_ErpID,A.Comment,{3} AS DetailID,WD.Qty AS EnQty 
                            ,ISNULL(Blockno,'') AS Blockno,ISNULL(ProDate,'')AS ProDate,ISNULL(UsefulEndDate,'')AS UsefulEndDate 
                            {2}
                            ,isnull(A.kwtypeid,'') AS KWTypeID 
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.PtypeID
                            LEFT JOIN dbo.kwType KW ON A.kwtypeid = KW.kwtypeid
                            LEFT JOIN xw_PtypeUnit U ON B.PTypeID= U.PtypeID and U.IsBase = 1
                            LEFT JOIN Plu_WMSInOrderDetail WD ON {3} = WD.DetailID AND a.Vchcode = WD.BillNO AND a.Vchtype = WD.BillType 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0 where vchcode = @Vchcode  {1} ";

            string strTable = " DLYBUy ";
            string strColumn = " A.DlyOrder ";
            string innerSql = string.Empty;
            // Drafts (draft 1) read from bakDly, keyed by DlyOrder. Posted bills read the per-type
            // table and use CopySdlyorder as DetailID. For either state, the DetailID returned
            // here is the same value that is matched against Plu_WMSInOrderDetail.
            if (draft == 1)
            {
                strTable = " bakDly ";
                strColumn = " A.DlyOrder ";
            }
            else
            {
                strColumn = " A.CopySdlyorder ";
                // Transfers 17 and 21 read dlyother with an extra KTypeID filter, so only the
                // lines for the warehouse passed as kTypeID are returned. The @KTypeID parameter
                // is added only in these two branches, matching the text that uses it. Unknown
                // types fall back to DLYBUy.
                switch (vchType)
                {
                    case 17: //同价调拨
                        strTable = " dlyother ";
                        innerSql = " AND A.KTypeID = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 21: //变价调拨
                        strTable = " dlyother ";
                        innerSql = " AND A.KTypeID = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 34: //采购入库
                        strTable = " DLYBUy ";
                        break;
                    case 45: //销售退货
                        strTable = " dlysale ";
                        break;
                    default: strTable = " DLYBUy "; break;
                }
            }

            Db.AddParameter("@Vchcode", vchcode);
            // Argument order matters: table, warehouse filter, SKU columns, then the DetailID
            // column, matching {0} to {3} in the template.
            return Db.ExecuteSQL(string.Format(strSql, strTable, innerSql, strColomn, strColumn));
        }

        /// <summary>
        /// 根据WMS入库单号,查询HH的WMS入库单详情
        /// </summary>
        /// <param name="inOrderCode"></param>
        /// <returns></returns>
        public DataTable QueryHHWMSDetail(string inOrderCode)
        {
            // ItemName is the kw full name only when TRADEVERSION is 4; otherwise it is empty.
            string strColomn = @" ,'' ItemName";

            if (GetHHVersion() == 4)
            {
                strColomn = @" ,ISNULL(KW.kwfullname,'') ItemName";
            }

            // Reads the planned lines InsWmsInfo stored under a WMS order code. EnQty holds
            // whatever RecordDetail4Confirm later wrote for each DetailID.
            string strSql = @" select b.PFullName AS GoodsName,b.PUserCode AS GoodsCode,b.PName AS SName,A.Qty
                                ,A.DetailID AS DetailID,A.EnQty  {0}
                            from Plu_WMSInOrderDetail4Confirm A 
	                        Inner JOIN ptype B ON A.PTypeID = b.PTypeID
                            LEFT JOIN dbo.kwtype KW ON A.KWTypeID = KW.kwtypeid
                            LEFT JOIN xw_PtypeUnit U ON B.PTypeID= U.PtypeID and U.IsBase = 1 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0  where InOrderCode = @InOrderCode  ";
            Db.AddParameter("@InOrderCode", inOrderCode);

            return Db.ExecuteSQL(string.Format(strSql, strColomn));
        }

        /// <summary>
        /// 获取HH软件版本
        /// </summary>
        /// <returns></returns>
        private int GetHHVersion()
        {
            // The sentinel check means sysdata is queried on the first call and, after a
            // successful read, never again for the life of the process. A change to TRADEVERSION
            // is therefore not seen until restart.
            if (lorveViaVersion == -99999)
            {
                string strSql = @" SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ";
                IHashObject dr = Db.SelectFirstRow(strSql);
                if (dr != null)
                {
                    // Convert.ToInt32 throws if SubValue is DBNull or not numeric text, and
                    // nothing here catches it. The cached value is only assigned on success.
                    lorveViaVersion = Convert.ToInt32(dr["SubValue"]);
                }
            }

            return lorveViaVersion;
        }
        #endregion 慧衡

        #region 标品
        /// <summary>
        /// 查询标品入库单筛选
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public DataTable QueryFXListData(OrderInStockQueryModel queryModel)
        {
            // FX form of the sales-return filter. A return passes only if none of its salebackbill
            // rows has oldbillnumberid 0, all of them share one non-zero source, and that source
            // has a Plu_WMSOutOrder row with Status 1. It fills {5} and is dropped when AftWMSFree
            // is 1.
            string strBackbill = @"AND (A.BillType<>45 OR NOT EXISTS(SELECT 1 FROM salebackbill WHERE billnumberid=a.billnumberid AND oldbillnumberid=0 ) 
                                        AND EXISTS(SELECT 1 FROM salebackbill WHERE billnumberid=a.billnumberid AND oldbillnumberid<>0 Having COUNT(DISTINCT(oldbillnumberid))=1)
                                        AND EXISTS(SELECT 1 FROM salebackbill SB INNER JOIN Plu_WMSOutOrder PW ON SB.oldbillnumberid = PW.BillNO WHERE billnumberid=a.billnumberid AND PW.Status = 1))";
            //如果是销售出库后自由组单WMS下传，则无以下条件限制
            if (queryModel.AftWMSFree == 1)
            {
                strBackbill = string.Empty;
            }
            // Same placeholders and paging as the HH query, with FX columns. The type label comes
            // from BillName. The stock join uses KtypeID2 for types 17, 21, 187 and 188 and
            // KtypeID otherwise, so those types are listed under that second warehouse. The
            // warehouse filter is on S.KID and the date range on BillDate. Reversals are excluded
            // through RedWord 0.
            string strSql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.BillNumberId AS vchcode,A.BillType AS vchType,draft,BillCode AS Number,Isnull(B.InOrderCode,'') AS WMSSyncOrderCode
                        ,Isnull(B.InOrderCode,'') AS WMSOrderCode,Isnull(B.WMSInOrderID,'') AS WMSOrderID, bn.BillName AS OrderType
	                    , BillDate AS ECreateTime,'' as LogistBTypeName,'' AS LogistBillCode
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.InOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.KID AS KTypeID,ISNUll(A.BTypeID,'') AS BTypeID,ISNUll(btype.FullName,'') AS BTypeName
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS InStockStatus,A.explain as Remark
                        ,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr,S.fullname AS WhsName
                        ,'' AS BillNO ,0 AS SHFlag
                        ,case when A.billtype=45 then ISNULL((select PWO.OutOrderCode FROM billindex b INNER JOIN Plu_WMSOutOrder PWO ON B.billnumberid = PWO.BillNO where billnumberid=(select top 1 oldbillnumberid FROm salebackbill where billnumberid=a.billnumberid)),'') else '' end OutOrderCode
                        ,case when A.billtype=45 then ISNULL((select PWO.WMSOutOrderID FROM billindex b INNER JOIN Plu_WMSOutOrder PWO ON B.billnumberid = PWO.BillNO where billnumberid=(select top 1 oldbillnumberid FROm salebackbill where billnumberid=a.billnumberid)),'') else '' end WMSOutOrderID,A.Comment AS Summary 
                        from BillIndex A 
                        LEFT JOIN BType btype ON btype.TypeID = A.DealBtypeid 
                        INNER JOIN BillName bn ON a.BillType=bn.BillType
                        INNER JOIN stock S ON CASE WHEN A.BillType IN(17,21,187,188) THEN A.KtypeID2 ELSE A.KtypeID END = S.TypeID 
                        LEFT JOIN Plu_WMSInOrder B ON A.BillNumberId = B.BillNO AND A.BillType = B.BillType 
                        LEFT JOIN Employee el ON A.etypeid=el.typeId 
                         {3} 
                        where  A.RedWord=0 AND A.BillType in ({0}) 
                       AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.BillNumberId)
                        AND (A.BillType NOT IN(17,21,187,188) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.Kid=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.Kid=w2.WhSERPID 
                            WHERE s1.typeId=A.ktypeid AND s2.typeId=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                       {5}
                       and BillDate between @StartTime and @EndTime AND S.KID in ({2}) {4}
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
                    SELECT A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNUll(C.FullName,'') AS BTypeName FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID ";

            string orderField = queryModel.OrderField ?? "ECreateTime";
            // FX also lists types 187, 188 and 201. OrderType 4, 5 and 6 select each of those
            // alone, and unknown OrderType values keep the full list.
            string orderType = "17,21,34,45,187,188,201,14";
            switch (queryModel.OrderType)
            {
                case 1: { orderType = "34"; break; }
                case 2: { orderType = "17,21"; break; }
                case 3: { orderType = "45"; break; }
                case 4: { orderType = "187"; break; }
                case 5: { orderType = "188"; break; }
                case 6: { orderType = "201"; break; }
                case 7: { orderType = "14"; break; }
                default: break;
            }

            string innerSql = string.Empty;
            StringBuilder queryWhere = CreateFXWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            return Db.ExecuteSQL(string.Format(strSql, orderType, SafeOrderField(orderField), SafeIdList(queryModel.WhsErpIDList), innerSql, queryWhere, strBackbill));
        }

        /// <summary>
        /// 创建标品入库单查询条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="innerSql"></param>
        /// <returns></returns>
        private StringBuilder CreateFXWhereSql(OrderInStockQueryModel queryParams, ref string innerSql)
        {
            StringBuilder strSql = new StringBuilder(" ");

            //业务员
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.etypeid = @ElyID ");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }

            //往来单位
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.DealBtypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }

            if (queryParams.IsSyncWMS == 0)
            {
                // Unlike HH, any Plu_WMSInOrder row hides the bill from the unsynced list. This
                // includes a row CheckIsSync created that never reached SyncStatus 1.
                strSql.Append(" AND NOT EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE A.BillNumberId = EO.BillNO AND A.BillType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                // Here the existence of any WMS row counts as synced; there is no InOrderCode or
                // SyncStatus check. The IsWMSInStock and "both equal 2" rules are the same as in
                // the HH builder.
                strSql.Append(" AND( EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE A.BillNumberId = EO.BillNO AND A.BillType = EO.BillType " + ((queryParams.IsWMSInStock != 2) ? string.Format(" AND EO.Status = {0}", queryParams.IsWMSInStock) : string.Empty) + " )" + ((queryParams.IsSyncWMS == 2 && queryParams.IsWMSInStock == 2) ? "OR A.draft = 1" : string.Empty) + ")");
            }

            if (queryParams.IsPost != 2)
            {
                strSql.Append(" AND A.draft = @draft ");
                // FX marks posted bills with draft 0, so IsPost 1 selects draft 0 here instead of
                // 2.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 0);
            }

            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.BillCode = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }

            //WMS同步订单号
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.InOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            // Audit gate. A derived IfAudit is 3 for posted bills (draft 0). It is 1 when an
            // AuditingBill row has IfAudit 1. It is 2 when there is no AuditingBill row and no
            // audit flow with a step above 0 for this bill type and STypeid. Otherwise it is 0.
            // Bills are kept only when IfAudit is above 0, so drafts still waiting in an audit
            // flow are left out.
            strSql.Append(" AND EXISTS( SELECT 1 FROM( SELECT CASE WHEN A.draft=0 THEN 3 WHEN   EXISTS( SELECT 1 FROM dbo.AuditingBill WHERE BillNumberID = A.BillNumberID AND IfAudit = 1 ) THEN 1 WHEN    NOT EXISTS( SELECT 1 FROM dbo.AuditingBill WHERE BillNumberID = A.BillNumberID ) AND NOT EXISTS( SELECT 1 FROM dbo.AuditingFlowDetail d INNER JOIN dbo.AuditingFlowSet s ON s.BillType=d.BillType AND s.AuditingID=d.AuditingID WHERE s.BillType=A.BillType AND s.Stypeid=A.STypeid HAVING ISNULL(MAX(d.AuditingStep), 0) > 0 ) THEN 2 ELSE 0 END AS IfAudit ) t WHERE t.IfAudit > 0 ) ");

            return strSql;
        }

        /// <summary>
        /// 查询标品入库单WMS详情
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        public DataTable QueryFXWMSDetail(string orderCode)
        {
            // ItemName comes from the union of CustomReferenceValue (IsCombined 1) and non-root
            // xw_SelfData rows (IsCombined 0), matched on both ItemID and IsCombined so ids from
            // the two sources cannot collide. One character in the name is replaced with an
            // underscore. Lines with itemid 0 get an empty ItemName.
            string strSql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty 
                                ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName ,A.DetailID ,A.EnQty 
                                from Plu_WMSInOrderDetail4Confirm A 
	                            Inner JOIN ptype B ON A.ptypeid = b.pid                            
                                LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                                LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
                                    UNION ALL SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') 
		                            items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined 
                             where InOrderCode = @InOrderCode ";
            Db.AddParameter("@InOrderCode", orderCode);
            return Db.ExecuteSQL(strSql);
        }

        /// <summary>
        /// 查询标品入库单详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public DataTable QueryFXDetail(long vchcode, int vchType)
        {
            // Placeholders: {0} is the line table, {1} the price column and {2} the barcode
            // column. Sku_ErpID is the bare pid when itemid is 0; otherwise it is
            // pid_IsCombined_itemid_baseUnitId. For example, pid 12, IsCombined 1, itemid 5 and
            // base unit 3 give "12_1_5_3". EnQty joins Plu_WMSInOrderDetail on line ID and bill
            // only, not on type.
            string strSql = @" select b.pid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,{1} Price,a.Qty,U.fullName AS BaseUnit
							{2}
                            ,CASE WHEN A.itemid = 0 THEN CONVERT(VARCHAR, B.Pid) ELSE CONVERT(VARCHAR, B.Pid)+'_'+CONVERT(VARCHAR, A.IsCombined)+'_'+CONVERT(VARCHAR, A.itemid)+'_'+CONVERT(VARCHAR, Isnull(B.baseUnitId,'')) END AS Sku_ErpID
                            ,b.UserCode+ CASE WHEN A.itemid = 0 THEN '' ELSE '_'+ CAST(items.ItemID AS VARCHAR) + '_' + CAST(b.baseUnitId AS VARCHAR) END AS SKUCode 
                            ,b.FullName+CASE WHEN A.itemid = 0 THEN '' ELSE '_'+REPLACE(items.Fullname,'я','_') + '_' + u.FullName END AS SKUName
                            ,CASE WHEN A.itemid = 0 THEN '' ELSE REPLACE(items.Fullname,'я','_') END ItemName,A.Comment,A.ID AS DetailID ,WD.Qty AS EnQty 
                            ,A.IsCombined,A.ItemID 
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID                            
                            LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                            LEFT JOIN Plu_WMSInOrderDetail WD ON A.ID = WD.DetailID AND a.BillNumberId = WD.BillNO 
                            LEFT JOIN (SELECT 1 AS IsCombined,id itemID,Fullname FROM CustomReferenceValue
                                UNION ALL SELECT 0 AS IsCombined,_id itemID,Fullname FROM dbo.xw_SelfData WHERE ParTypeId<>'root') items ON items.ItemID=A.ItemID AND items.IsCombined=a.IsCombined
                             where BillNumberId = @BillNumberId";
            // Defaults suit purchase receipts (34): buybill, saleprice and EntryCode as barcode.
            // Only that type keeps a real barcode; the other types return an empty BarCode.
            // Unknown types read buybill but keep whichever price and barcode defaults were set.
            string strTable = " buybill ";
            string strPriceColumn = " saleprice ";
            string strBarCodeColumn = ", a.EntryCode AS BarCode ";
            switch (vchType)
            {
                case 17:
                    strTable = " movebill ";
                    strPriceColumn = " price ";
                    strBarCodeColumn = ", '' AS BarCode ";
                    break;
                case 21:
                    strTable = " movebjbill ";
                    strPriceColumn = " price ";
                    strBarCodeColumn = ", '' AS BarCode ";
                    break;
                case 34:
                    strTable = " buybill ";
                    strPriceColumn = " saleprice ";
                    strBarCodeColumn = ", a.EntryCode AS BarCode ";
                    break;
                case 45:
                    strTable = " salebackbill ";
                    strPriceColumn = " saleprice ";
                    strBarCodeColumn = ", '' AS BarCode ";
                    break;
                case 187:
                case 188:
                    strTable = " stypemovebill ";
                    strPriceColumn = " price ";
                    strBarCodeColumn = ", '' AS BarCode ";
                    break;
                case 201:
                    strTable = " otherinoutbill ";
                    strPriceColumn = " price ";
                    strBarCodeColumn = ", '' AS BarCode ";
                    break;
                case 14: //报溢单
                    strTable = " overflowbill ";
                    strPriceColumn = " price ";
                    strBarCodeColumn = ", '' AS BarCode ";
                    break;
                default: strTable = " buybill "; break;
            }

            Db.AddParameter("@BillNumberId", vchcode);
            return Db.ExecuteSQL(string.Format(strSql, strTable, strPriceColumn, strBarCodeColumn));
        }
        #endregion 标品

        #region 方正NET
        /// <summary>
        /// 查询方正NET入库单
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public DataTable QueryFZNETListData(OrderInStockQueryModel queryModel)
        {
            // FZNET stores the source of a return on the header. A return passes only when
            // OgnVchCode is not '0' and that source has a Plu_WMSOutOrder row with Status 1. There
            // is no one-source count check because the header can name only one source.
            string strBackbill = @" AND (A.vchtype<>45 OR A.OgnVchCode <> '0' AND EXISTS(SELECT 1 FROM Plu_WMSOutOrder PW WHERE A.OgnVchCode= PW.BillNO AND PW.Status = 1))  ";
            //如果是销售出库后自由组单WMS下传，则无以下条件限制
            if (queryModel.AftWMSFree == 1)
            {
                strBackbill = string.Empty;
            }

            // FZNET variant of the shared template. The date range applies to CreateDate, the
            // warehouse id is S.Rec, and BillNO is the literal 0. The CASE gives every type not
            // listed, including 234, the ELSE label.
            string strSql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.InOrderCode,'') AS WMSSyncOrderCode,Isnull(B.InOrderCode,'') AS WMSOrderCode,Isnull(B.WMSInOrderID,'') AS WMSOrderID
                        , CASE VchType WHEN 34 ThEN '采购入库单' WHEN 45 THEN '销售退货' WHEN 17 THEN '同价调拨单' WHEN 21 THEN '变价调拨单' WHEN 14 THEN '报溢单' ELSE '加盟商退货单' END AS OrderType
	                    , CreateDate AS ECreateTime,'' as LogistBTypeName,'' AS LogistBillCode
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.InOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec as KTypeID,ISNUll(A.BTypeID,'') AS BTypeID ,ISNUll(bType.FullName,'') AS BTypeName
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS InStockStatus,A.comment as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,0 AS BillNO ,0 AS SHFlag,S.fullname AS WhsName
                        ,case when A.vchtype=45 then ISNULL((select PWO.OutOrderCode FROM dlyndx b INNER JOIN Plu_WMSOutOrder PWO ON B.VchCode = PWO.BillNO where B.VchCode=A.OgnVchCode),'') else '' end OutOrderCode
                        ,case when A.vchtype=45 then ISNULL((select PWO.WMSOutOrderID FROM dlyndx b INNER JOIN Plu_WMSOutOrder PWO ON B.VchCode = PWO.BillNO where B.VchCode=A.OgnVchCode),'') else '' end WMSOutOrderID,A.Summary 
                        from dlyndx A INNER JOIN stock S ON  A.KtypeID = S.TypeID 
                            LEFT JOIN Plu_WMSInOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType 
                            LEFT JOIN BType btype ON BType.TypeID = A.BTypeID  
                            LEFT JOIN Employee el ON A.EtypeId=el.typeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND A.vchtype in ({0}) and A.CreateDate between @StartTime and @EndTime 
                            AND( A.vchtype NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.rec=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.rec=w2.WhSERPID 
                                    WHERE s1.typeId=A.ktypeid AND s2.typeId=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            {5}
                            AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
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
                    SELECT A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID  ";

            string orderField = queryModel.OrderField ?? "ECreateTime";
            // FZNET adds type 234, which OrderType 4 selects alone. There are no 187, 188 or 201
            // types here.
            string orderType = "17,21,34,45,234,14";
            switch (queryModel.OrderType)
            {
                case 1: { orderType = "34"; break; }
                case 2: { orderType = "17,21"; break; }
                case 3: { orderType = "45"; break; }
                case 4: { orderType = "234"; break; }
                case 7: { orderType = "14"; break; }
                default: break;
            }

            string innerSql = string.Empty;
            StringBuilder queryWhere = CreateFZNETWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            return Db.ExecuteSQL(string.Format(strSql, orderType, SafeOrderField(orderField), SafeIdList(queryModel.WhsErpIDList), innerSql, queryWhere, strBackbill));
        }

        /// <summary>
        /// 方正NET入库条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="innerSql"></param>
        /// <returns></returns>
        private StringBuilder CreateFZNETWhereSql(OrderInStockQueryModel queryParams, ref string innerSql)
        {
            StringBuilder strSql = new StringBuilder(" ");

            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                // For FZAPPLICATION_NET the incoming ElyID is an Employee typeid and is mapped to
                // that employee's Rec through a subquery. Other products compare EtypeId with
                // ElyID directly. Either way, a single @ElyID parameter is added afterwards.
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZAPPLICATION_NET)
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
                // Same sync rule as HH: only a row with a non-empty InOrderCode and SyncStatus 1
                // counts as synced. Unsynced listing is limited to draft 1.
                strSql.Append(" AND NOT EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(" AND( EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType " + ((queryParams.IsWMSInStock != 2) ? string.Format(" AND EO.Status = {0}", queryParams.IsWMSInStock) : string.Empty) + " )" + ((queryParams.IsSyncWMS == 2 && queryParams.IsWMSInStock == 2) ? "OR A.draft = 1" : string.Empty) + ")");
            }

            if (queryParams.IsPost != 2)
            {
                strSql.Append(" AND A.draft = @draft ");
                // FZNET, like HH and CM, uses draft 2 for posted bills.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 2);
            }

            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.Number = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }

            //WMS同步订单号
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.InOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            return strSql;
        }

        /// <summary>
        /// 查询方正NET入库单详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryFZNETDetail(long vchcode, int vchType, string kTypeID)
        {
            // Each header line is expanded into its colour and size cells, so one product line can
            // yield several rows. DetailID is computed with ROW_NUMBER over DlyOrder, SizeID and
            // ColorID on every read rather than stored, so it stays the same only while those rows
            // and that ordering are unchanged. EnQty is joined on that computed id. Qty is taken
            // as an absolute value. Sku_ErpID is Rec-ColorID-SizeID, for example "15-3-7". SKUCode
            // uses each colour or size barcode when it is non-empty and the name otherwise.
            string strColomn = @" WITH Data AS (
                                select c.Vchcode,c.vchtype,b.typeid AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Price,abs(C.Qty) Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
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
                            SELECT A.*,WD.Qty AS EnQty FROM Data A LEFT JOIN Plu_WMSInOrderDetail WD ON A.DetailID = WD.DetailID AND A.vchcode = WD.BillNO AND A.vchtype = WD.BillType ";
            string strTable = " Buybilldata ";
            string strDetail = " BuybilldataDetail ";
            string innerSql = string.Empty;
            // Transfers (17, 21) read stockbilldata and keep only the lines whose warehouse's
            // Stock.Rec equals kTypeID. Overflow bills (14) read the same table without that
            // filter. Unknown types fall back to the Buybill header with BuybilldataDetail cells.
            switch (vchType)
            {
                case 17:
                    strTable = " stockbilldata ";
                    strDetail = " StockbilldataDetail ";
                    innerSql = " AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                    Db.AddParameter("@KTypeID", kTypeID);
                    break;
                case 21:
                    strTable = " stockbilldata ";
                    strDetail = " StockbilldataDetail ";
                    innerSql = " AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                    Db.AddParameter("@KTypeID", kTypeID);
                    break;
                case 34:
                    strTable = " Buybilldata ";
                    strDetail = " BuybilldataDetail ";
                    break;
                case 45:
                    strTable = " Salebilldata ";
                    strDetail = " SalebilldataDetail ";
                    break;
                case 234:
                    strTable = " Sendbilldata ";
                    strDetail = " SendbilldataDetail ";
                    break;
                case 14:
                    strTable = " StockBilldata ";
                    strDetail = " StockBillDataDetail ";
                    break;
                default: strTable = " Buybill "; strDetail = " BuybilldataDetail "; break;
            }

            Db.AddParameter("@Vchcode", vchcode);
            return Db.ExecuteSQL(string.Format(strColomn, strTable, innerSql, strDetail));
        }

        /// <summary>
        /// 根据WMS入库单号,查询方正NET入库单WMS详情
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        public DataTable QueryFZNETWMSDetail(string orderCode)
        {
            // Confirmed lines stored per colour and size; the SKU name is rebuilt from the
            // product, colour and size names. Because the joins to Color and Size are inner joins,
            // a line whose colour or size is missing drops out.
            string strSql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
                                ,A.DetailID ,A.EnQty ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName 
                                FROM Plu_WMSInOrderDetail4Confirm A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                INNER JOIN Color cc ON A.ColorID=cc.ColorID
                                INNER JOIN Size cs ON A.SizeID=cs.SizeID 
                                where A.InOrderCode = @InOrderCode 
                            ";
            Db.AddParameter("@InOrderCode", orderCode);

            return Db.ExecuteSQL(strSql);
        }


        /// <summary>
        /// 查询方正批发入库单
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public DataTable QueryFZSListData(OrderInStockQueryModel queryModel)
        {
            // FZS variant. The date range applies to AccountTime, there is no return filter slot,
            // and OutOrderCode and WMSOutOrderID are always empty.
            string strSql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.InOrderCode,'') AS WMSSyncOrderCode,Isnull(B.InOrderCode,'') AS WMSOrderCode,Isnull(B.WMSInOrderID,'') AS WMSOrderID
                        , CASE VchType WHEN 34 ThEN '采购入库单' WHEN 45 THEN '销售退货' WHEN 17 THEN '同价调拨单' WHEN 21 THEN '变价调拨单' WHEN 14 THEN '报溢单' ELSE '加盟商退货单' END AS OrderType
	                    , AccountTime AS ECreateTime,'' as LogistBTypeName,'' AS LogistBillCode
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.InOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec as KTypeID,ISNUll(A.BTypeID,'') AS BTypeID ,ISNUll(btype.FullName,'') AS BTypeName 
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS InStockStatus,A.comment as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,0 AS BillNO ,0 AS SHFlag,S.fullname AS WhsName
                        ,'' AS OutOrderCode,'' AS WMSOutOrderID,A.Summary 
                        from dlyndx A INNER JOIN stock S ON  A.KtypeID = S.TypeID 
                            LEFT JOIN Plu_WMSInOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN BType btype ON BType.TypeID = A.BTypeID 
                            LEFT JOIN Employee el ON A.EtypeId=el.typeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND A.vchtype in ({0}) and A.AccountTime between @StartTime and @EndTime 
                            --AND (A.vchtype<>45 OR A.OgnVchCode <> '0' AND EXISTS(SELECT 1 FROM Plu_WMSOutOrder PW WHERE A.OgnVchCode= PW.BillNO AND PW.Status = 1))  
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
                    SELECT A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID  ";

            string orderField = queryModel.OrderField ?? "ECreateTime";
            // Sales returns (45) are included in the default list only when AftWMSFree is 1.
            // OrderType 0 keeps that default. OrderType 3 without AftWMSFree becomes "0", so no
            // sales returns are listed. Any OrderType value outside the handled cases falls to the
            // default branch, whose list includes 45 whatever AftWMSFree is.
            string orderType = "17,21,34,234,14";
            if (queryModel.AftWMSFree == 1)
            {
                orderType = orderType + ",45";
            }
            switch (queryModel.OrderType)
            {
                case 0: break;
                case 1:
                    {
                        orderType = "34"; break; }
                case 2: { orderType = "17,21"; break; }
                case 3:
                    {
                        orderType = queryModel.AftWMSFree == 1 ? "45" : "0";
                        break;
                    }
                case 4: { orderType = "234"; break; }
                case 7: { orderType = "14"; break; }
                default: { orderType = "17,21,34,45,234,14"; break; }
            }

            string innerSql = string.Empty;
            // FZS reuses the FZNET builder, so its employee mapping, sync rules and draft 2
            // posting code are the same.
            StringBuilder queryWhere = CreateFZNETWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            // Only five values are formatted, because this template stops at {4}.
            return Db.ExecuteSQL(string.Format(strSql, orderType, SafeOrderField(orderField), SafeIdList(queryModel.WhsErpIDList), innerSql, queryWhere));
        }
        /// <summary>
        /// 查询方正批发入库单详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="draft"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryFZSDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            // Same colour and size expansion and computed DetailID as the FZNET detail. The
            // header's Vchcode and vchtype feed the join to Plu_WMSInOrderDetail.
            string strColomn = @" WITH Data AS (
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
                            SELECT A.*,WD.Qty AS EnQty FROM Data A LEFT JOIN Plu_WMSInOrderDetail WD ON A.DetailID = WD.DetailID AND A.vchcode = WD.BillNO AND A.vchtype = WD.BillType ";

            string strTable = " DlyData ";
            string strDetail = " DlyDataDetail ";
            string innerSql = string.Empty;
            // Drafts read bakDly with BakDlyDetaiL cells. Posted bills of every type read DlyData
            // with DlyDataDetail cells, and transfers (17, 21) also get the warehouse Rec filter
            // with its @KTypeID parameter.
            if (draft == 1)
            {
                strTable = " bakDly ";
                strDetail = " BakDlyDetaiL ";
            }
            else
            {
                switch (vchType)
                {
                    case 17:
                        innerSql = "  AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 21:
                        innerSql = "  AND EXists ( SELECT 1 FROM Stock S WHERE A.KTypeID = S.TypeID AND S.Rec = @KTypeID ) ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    default: strTable = " DlyData "; break;
                }
            }

            Db.AddParameter("@Vchcode", vchcode);
            return Db.ExecuteSQL(string.Format(strColomn, strTable, innerSql, strDetail));
        }

        /// <summary>
        /// 根据WMS入库单号,查询方正批发入库单WMS详情
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        public DataTable QueryFZSWMSDetail(string orderCode)
        {
            string strSql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty,B.Unit1 AS BaseUnit,B.Barcode AS BarCode
                                    ,A.DetailID ,A.EnQty ,b.FullName+'-'+cc.name +'-'+ cs.name  SKUName,cc.name +'-'+ cs.name ItemName 
                                    FROM Plu_WMSInOrderDetail4Confirm A Inner JOIN ptype B ON A.ptypeid = b.typeID
                                    INNER JOIN Color cc ON A.ColorID=cc.ColorID
                                    INNER JOIN Size cs ON A.SizeID=cs.SizeID 
                                where A.InOrderCode = @InOrderCode 
                             ";
            Db.AddParameter("@InOrderCode", orderCode);

            return Db.ExecuteSQL(strSql);
        }
        #endregion 方正NET

        #region 科蚁
        /// <summary>
        /// 查询科蚁入库单
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public DataTable QueryCMListData(OrderInStockQueryModel queryModel)
        {
            
            // CM return filter. A return passes when none of its bakdly lines has SourceVchCode 0
            // and all non-zero SourceVchCode values are one distinct value. There is no check on
            // the source's WMS outbound status.
            string strBackbill = @"  AND (A.VChType <> 45 OR NOT EXISTS(SELECT 1 FROM bakdly WHERE vchcode=a.vchcode AND SourceVchCode=0 )  
	                                AND EXISTS(SELECT 1 FROM bakdly WHERE vchcode=a.vchcode AND SourceVchCode<>0 Having COUNT(DISTINCT(SourceVchCode))=1)  
	                                )";
            //如果是销售出库后自由组单WMS下传，则无以下条件限制
            if (queryModel.AftWMSFree == 1)
            {
                strBackbill = string.Empty;
            }

            // CM variant. Type 21 is labelled by DifAtype and Appoint; 34 and 45 get their own
            // labels; anything else gets the overflow label. The date range applies to DATE, and
            // the warehouse id is S.Rec.
            string strSql = @";With Data AS(
                        select 0 as Mult,ISNUll(el.FullName,'') AS ElyName,ISNUll(el.UserCode,'') AS ElyCode,A.vchcode,vchType,draft,Number,Isnull(B.InOrderCode,'') AS WMSSyncOrderCode,Isnull(B.InOrderCode,'') AS WMSOrderCode,Isnull(B.WMSInOrderID,'') AS WMSOrderID
                        , CASE  WHEN VchType = 34 THEN '采购入库单' WHEN VchType = 45 THEN '销售退货' WHEN VchType = 21 AND DifAtype = 26 AND Appoint = 1 THEN '变价调拨单' WHEN VchType = 21 AND DifAtype = 0 AND Appoint = 0 THEN '同价调拨单' ELSE '报溢单' END AS OrderType
	                    , DATE AS ECreateTime,'' as LogistBTypeName,'' AS LogistBillCode
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.InOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec AS KTypeID,ISNUll(A.BTypeID,'') AS BTypeID ,ISNUll(btype.FullName,'') AS BTypeName 
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS InStockStatus,A.summary as Remark,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr
                        ,'' AS BillNO ,0 AS SHFlag,S.FullName AS WhsName
                        ,case when A.billtype=45 then ISNULL((select PWO.OutOrderCode FROM dlyndx b INNER JOIN Plu_WMSOutOrder PWO ON B.vchcode = PWO.BillNO where vchcode=(select top 1 OrderCode FROm bakdly where vchcode=a.vchcode)),'') else '' end OutOrderCode
                        ,case when A.billtype=45 then ISNULL((select PWO.WMSOutOrderID FROM dlyndx b INNER JOIN Plu_WMSOutOrder PWO ON B.vchcode = PWO.BillNO where vchcode=(select top 1 OrderCode FROm bakdly where vchcode=a.vchcode)),'') else '' end WMSOutOrderID,A.Summary 
                        from dlyndx A INNER JOIN stock S ON A.KtypeID = S.typeID 
                            LEFT JOIN BType btype ON BType.TypeID = A.BTypeID 
                            LEFT JOIN Plu_WMSInOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
                            LEFT JOIN Employee el ON A.etypeid=el.typeid
                            {3} where A.RedWord='F' AND A.RedOld = 'F' AND A.vchtype in ({0}) and A.DATE between @StartTime and @EndTime 
                            AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.vchcode)
                             AND (A.VchType NOT IN(17,21) OR NOT EXISTS(SELECT 1 FROM plu_WMSWhs w1,plu_WMSWhs w2 
                                 WHERE w1.WhsERPID=A.ktypeid AND w2.WhsERPID=A.ktypeid2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                            {5}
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
                    SELECT A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNULL(C.FullName,'') AS BTypeName FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.TypeID  ";

            string orderField = queryModel.OrderField ?? "ECreateTime";
            // CM lists 21, 34, 45 and 14 only, and OrderType 2 selects 21 alone.
            string orderType = "21,34,45,14";
            switch (queryModel.OrderType)
            {
                case 1:
                    {
                        orderType = "34"; break;
                    }
                case 2: { orderType = "21"; break; }
                case 3: { orderType = "45"; break; }
                case 7: { orderType = "14"; break; }
                default: break;
            }
            string innerSql = string.Empty;
            StringBuilder queryWhere = CreateCMWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            return Db.ExecuteSQL(string.Format(strSql, orderType, SafeOrderField(orderField), SafeIdList(queryModel.WhsErpIDList), innerSql, queryWhere, strBackbill));
        }


        /// <summary>
        /// 科蚁条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="innerSql"></param>
        /// <returns></returns>
        private StringBuilder CreateCMWhereSql(OrderInStockQueryModel queryParams, ref string innerSql)
        {
            StringBuilder strSql = new StringBuilder(" ");

            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                strSql.AppendLine(" AND A.etypeid = @ElyID");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.btypeid = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }

            if (queryParams.IsSyncWMS == 0)
            {
                // Same sync rule as HH: a WMS row counts as synced only with a non-empty
                // InOrderCode and SyncStatus 1.
                strSql.Append(" AND NOT EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(" AND( EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND EO.InOrderCode <> '' AND EO.SyncStatus = 1 AND A.vchcode = EO.BillNO AND A.VchType = EO.BillType " + ((queryParams.IsWMSInStock != 2) ? string.Format(" AND EO.Status = {0}", queryParams.IsWMSInStock) : string.Empty) + " )" + ((queryParams.IsSyncWMS == 2 && queryParams.IsWMSInStock == 2) ? "OR A.draft = 1" : string.Empty) + ")");
            }

            if (queryParams.IsPost != 2)
            {
                strSql.Append(" AND A.draft = @draft ");
                // CM uses draft 2 for posted bills.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 2);
            }

            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.Number = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }

            //WMS同步订单号
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.InOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            return strSql;
        }

        /// <summary>
        /// 根据WMS入库单号,查询科蚁WMS入库单详情
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        public DataTable QueryCMWMSDetail(string orderCode)
        {
            // CM joins ptype on Rec, matching the GoodsErpID the CM detail query returns. ItemName
            // is always empty.
            string strColomn = @" select b.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,a.Qty,B.Barcode AS BarCode
                                ,A.DetailID ,A.EnQty ,B.Unit1 AS BaseUnit,'' ItemName
                            from Plu_WMSInOrderDetail4Confirm A Inner JOIN ptype B ON A.ptypeid = b.Rec 
                            LEFT JOIN xw_PtypeUnit U ON B.TypeID= U.PtypeID and U.IsBase = 1 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0  where InOrderCode = @OrderCode ";
            Db.AddParameter("@OrderCode", orderCode);

            return Db.ExecuteSQL(strColomn);
        }

        /// <summary>
        /// 查询科蚁入库单详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="draft"></param>
        /// <param name="kTypeID"></param>
        /// <returns></returns>
        public DataTable QueryCMDetail(long vchcode, int vchType, int draft, string kTypeID)
        {
            // CM SKU code and name are the plain product code and name, and Sku_ErpID is the
            // product Rec. UsefulEndDate is always empty.
            string strColomn = @",b.UserCode SKUCode
                              ,b.FullName SKUName
                            ,'' ItemName";

            string strSql = @" select b.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,a.Price,a.Qty,B.Barcode AS BarCode
                            ,b.Rec AS Sku_ErpID,A.Comment,{3} AS DetailID,WD.Qty AS EnQty ,B.Unit1 AS BaseUnit
                            ,ISNULL(Blockno,'') AS Blockno,ISNULL(ProDate,'')AS ProDate,'' AS UsefulEndDate 
                            {2}
                            from {0} A Inner JOIN ptype B ON A.ptypeid = b.typeID 
                            LEFT JOIN Stock s on A.ktypeid = s.typeId 
                            LEFT JOIN xw_PtypeUnit U ON B.TypeID= U.PtypeID and U.IsBase = 1
                            LEFT JOIN Plu_WMSInOrderDetail WD ON  A.DlyOrder  = WD.DetailID AND a.Vchcode = WD.BillNO AND a.Vchtype = WD.BillType 
                            LEFT JOIN xw_PtypeBarCode PB ON U.OrdID = PB.UnitID AND PB.PTypeID= U.PtypeID AND PB.Ordid=0 where vchcode = @Vchcode  {1} ";

            string strTable = " dlybuy ";
            string strColumn = " A.DlyOrder ";
            string innerSql = string.Empty;
            // Drafts read bakDly and posted bills read a per-type table. DlyOrder is the line id
            // in both cases. Transfers filter on the warehouse's Stock Rec through the left-joined
            // Stock row. Overflow bills (14) read dlyother without that filter. Unknown types read
            // dlybuy.
            if (draft == 1)
            {
                strTable = " bakDly ";
                strColumn = " A.DlyOrder ";
            }
            else
            {
                strColumn = " A.DlyOrder ";
                switch (vchType)
                {
                    case 17: //同价调拨
                        strTable = " dlyother ";
                        innerSql = " AND s.Rec = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 21: //变价调拨
                        strTable = " dlyother ";
                        innerSql = " AND s.Rec = @KTypeID ";
                        Db.AddParameter("@KTypeID", kTypeID);
                        break;
                    case 34: //采购入库
                        strTable = " dlybuy ";
                        break;
                    case 14: //报溢单
                        strTable = " dlyother ";
                        break;
                    case 45: //销售退货
                        strTable = " DlySale ";
                        break;
                    default: strTable = " dlybuy "; break;
                }
            }

            Db.AddParameter("@Vchcode", vchcode);
            return Db.ExecuteSQL(string.Format(strSql, strTable, innerSql, strColomn, strColumn));
        }
        #endregion 科蚁

        #region 勤方

        /// <summary>
        /// 查询勤方入库单
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public DataTable QueryQFListData(OrderInStockQueryModel queryModel)
        {
            // QF form of the return filter, which works with bill codes rather than ids. A return
            // passes when none of its vSaleBill rows has an empty oldbillcode, all of them name
            // one code, and that code resolves through vbillindex to a bill with a Plu_WMSOutOrder
            // row at Status 1.
            string strBackbill = @"AND (A.BillType<>45 OR NOT EXISTS(SELECT 1 FROM vSaleBill WHERE billid=a.billid AND oldbillcode='' ) 
                                    AND EXISTS(SELECT 1 FROM vSaleBill WHERE billid=a.billid AND oldbillcode<>'' Having COUNT(DISTINCT(oldbillcode))=1)
                                    AND EXISTS(SELECT 1 FROM vSaleBill SB INNER JOIN vbillindex VB ON SB.oldbillcode = VB.BillCode INNER JOIN Plu_WMSOutOrder PW ON VB.BillId = PW.BillNO WHERE SB.billid=a.billid AND PW.Status = 1))";
            //如果是销售出库后自由组单WMS下传，则无以下条件限制
            if (queryModel.AftWMSFree == 1)
            {
                strBackbill = string.Empty;
            }
            // QF variant over vBillIndex. Rows must have IFChecked 1 and checke 2 or 3. The
            // partner, employee and warehouse links use BRec, ERec and KRec (KRec2 for types 17,
            // 21, 187 and 188). The warehouse filter is on S.Rec.
            string strSql = @";With Data AS(
                        select 0 as Mult,el.FullName AS ElyName,el.UserCode AS ElyCode,A.BillId AS vchcode,A.BillType AS vchType,draft,BillCode AS Number,Isnull(B.InOrderCode,'') AS WMSSyncOrderCode
                        ,Isnull(B.InOrderCode,'') AS WMSOrderCode,Isnull(B.WMSInOrderID,'') AS WMSOrderID, bn.BillName AS OrderType
	                    , BillDate AS ECreateTime,'' as LogistBTypeName,'' AS LogistBillCode
                        ,CASE WHEN B.SyncStatus = 0 OR Isnull(B.InOrderCode,'') = '' THEN '未同步' ELSE '已同步' END as SyncStatus,S.Rec AS KTypeID,ISNUll(A.BRec,'') AS BTypeID,ISNUll(btype.FullName,'') AS BTypeName
                        ,CASE B.Status WHEN 1 THEN '是' else '否' END AS InStockStatus,A.explain as Remark
                        ,CASE draft WHEN 1 THEN '否' ELSE '是' END AS DraftStr,S.fullname AS WhsName
                        ,'' AS BillNO ,0 AS SHFlag
                        ,case when A.billtype=45 then ISNULL((select PWO.OutOrderCode FROM vbillindex b INNER JOIN Plu_WMSOutOrder PWO ON B.BillId = PWO.BillNO where BillCode=(select top 1 oldbillcode FROM vSaleBill where BillId=a.BillId)),'') else '' end OutOrderCode
                        ,case when A.billtype=45 then ISNULL((select PWO.WMSOutOrderID FROM vbillindex b INNER JOIN Plu_WMSOutOrder PWO ON B.BillId = PWO.BillNO where BillCode=(select top 1 oldbillcode FROM vSaleBill where BillId=a.BillId)),'') else '' end WMSOutOrderID
	                    ,A.Comment AS Summary 
                        from vBillIndex A 
                        LEFT JOIN BType btype ON btype.Rec = A.BRec 
                        INNER JOIN BillType bn ON a.BillType=bn.BillType
                        INNER JOIN stock S ON CASE WHEN A.BillType IN(17,21,187,188) THEN A.KRec2 ELSE A.KRec END = S.Rec 
                        LEFT JOIN Plu_WMSInOrder B ON A.BillId = B.BillNO AND A.BillType = B.BillType 
                        LEFT JOIN Employee el ON A.ERec=el.Rec 
                         {3} 
                        where  A.RedWord=0 AND A.IFChecked = 1 AND A.checke IN (2,3) AND A.BillType in ({0}) 
                       AND not exists (select 1 from plu_eshopbillrelation PE WHERE PE.LCBillNO = A.BillId)
                        AND (A.BillType NOT IN(17,21,187,188) OR NOT EXISTS(SELECT 1 FROM dbo.Stock s1 INNER JOIN plu_WMSWhs w1 ON s1.Rec=w1.WhSERPID,dbo.Stock s2 INNER JOIN plu_WMSWhs w2 ON s2.Rec=w2.WhSERPID 
                            WHERE s1.Rec=A.KRec AND s2.Rec=A.KRec2 AND w1.WMSAccountID=w1.WMSAccountID AND w1.WMSWhsCode=w2.WMSWhsCode ))
                       {5}
                       and BillDate between @StartTime and @EndTime AND S.Rec in ({2}) {4}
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
                    SELECT A.*,ISNULL(C.UserCode,'') As BTypeCode,ISNUll(C.FullName,'') AS BTypeName FROM PageData A LEFT JOIN BType C ON A.BTypeID = C.Rec ";

            string orderField = queryModel.OrderField ?? "ECreateTime";
            string orderType = "17,21,34,45,187,188,201,14";
            switch (queryModel.OrderType)
            {
                case 1: { orderType = "34"; break; }
                case 2: { orderType = "17,21"; break; }
                case 3: { orderType = "45"; break; }
                case 4: { orderType = "187"; break; }
                case 5: { orderType = "188"; break; }
                case 6: { orderType = "201"; break; }
                case 7: { orderType = "14"; break; }
                default: break;
            }

            string innerSql = string.Empty;
            StringBuilder queryWhere = CreateQFWhereSql(queryModel, ref innerSql);
            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            return Db.ExecuteSQL(string.Format(strSql, orderType, SafeOrderField(orderField), SafeIdList(queryModel.WhsErpIDList), innerSql, queryWhere, strBackbill));
        }

        /// <summary>
        /// 创建勤方入库单查询条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="innerSql"></param>
        /// <returns></returns>
        private StringBuilder CreateQFWhereSql(OrderInStockQueryModel queryParams, ref string innerSql)
        {
            StringBuilder strSql = new StringBuilder(" ");

            //业务员
            if (!string.IsNullOrEmpty(queryParams.ElyID))
            {
                // QF filters the employee and partner through the Rec columns of vBillIndex, so
                // ElyID and BTypeID must be Rec values.
                strSql.AppendLine(" AND A.ERec = @ElyID ");
                Db.AddParameter("@ElyID", queryParams.ElyID);
            }

            //往来单位
            if (!string.IsNullOrEmpty(queryParams.BTypeID))
            {
                strSql.AppendLine(" AND A.BRec = @BTypeID");
                Db.AddParameter("@BTypeID", queryParams.BTypeID);
            }

            if (queryParams.IsSyncWMS == 0)
            {
                // As in FX, any Plu_WMSInOrder row for the bill hides it from the unsynced list,
                // synced or not.
                strSql.Append(" AND NOT EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE A.BillId = EO.BillNO AND A.BillType = EO.BillType) AND A.draft = 1 ");
            }
            else
            {
                strSql.Append(" AND( EXISTS(SELECT 1 FROM Plu_WMSInOrder EO WHERE A.BillId = EO.BillNO AND A.BillType = EO.BillType " + ((queryParams.IsWMSInStock != 2) ? string.Format(" AND EO.Status = {0}", queryParams.IsWMSInStock) : string.Empty) + " )" + ((queryParams.IsSyncWMS == 2 && queryParams.IsWMSInStock == 2) ? "OR A.draft = 1" : string.Empty) + ")");
            }

            if (queryParams.IsPost != 2)
            {
                strSql.Append(" AND A.draft = @draft ");
                // QF marks posted bills with draft 0.
                Db.AddParameter("@draft", queryParams.IsPost == 0 ? 1 : 0);
            }

            //单据编号
            if (!string.IsNullOrEmpty(queryParams.BillCode))
            {
                strSql.Append(" AND A.BillCode = @Number ");
                Db.AddParameter("@Number", queryParams.BillCode);
            }

            //WMS同步订单号
            if (!string.IsNullOrEmpty(queryParams.WMSSyncOrderCode))
            {
                strSql.Append(" AND B.InOrderCode = @WMSSyncOrderCode ");
                Db.AddParameter("@WMSSyncOrderCode", queryParams.WMSSyncOrderCode);
            }

            return strSql;
        }

        /// <summary>
        /// 查询勤方入库单WMS详情
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        public DataTable QueryQFWMSDetail(string orderCode)
        {
            string strSql = @" select b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName,A.Qty 
                                ,B.Fullname, A.DetailID ,A.EnQty 
                                from Plu_WMSInOrderDetail4Confirm A 
	                            Inner JOIN ptype B ON A.ptypeid = b.Rec                            
                                --LEFT JOIN PType_Units U ON b.baseUnitId= U.UnitsID 
                             where InOrderCode = @InOrderCode ";
            Db.AddParameter("@InOrderCode", orderCode);
            return Db.ExecuteSQL(strSql);
        }

        /// <summary>
        /// 查询勤方入库单详情
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public DataTable QueryQFDetail(long vchcode, int vchType)
        {
            // Placeholders: {0} is the line view, {1} the price expression and {2} the barcode
            // column. Each {1} choice ends in a column named Price, either through an alias or the
            // column's own name. SKUCode is the constant '0' and SKUName is the unit name.
            // DetailID is A.ord, and EnQty joins on ord and BillId only.
            string strSql = @" select b.Rec AS GoodsErpID,b.FullName AS GoodsName,b.UserCode AS GoodsCode,b.Name AS SName
	                        , {1},a.Qty,b.Unit1 AS BaseUnit 
                            {2}
                            ,B.Rec AS Sku_ErpID,'0' AS SKUCode,B.Unit1 AS SKUName,A.Comment
	                        ,A.ord AS DetailID ,WD.Qty AS EnQty 
                            --,A.IsCombined,A.ItemID 
                            from {0} A Inner JOIN ptype B ON A.PRec = b.Rec                            
                            LEFT JOIN Plu_WMSInOrderDetail WD ON A.ord = WD.DetailID AND a.BillId = WD.BillNO 
                                where BillId = @BillNumberId ";
            // All QF cases take BarCode from the view. Transfers (17, 21) share vMoveBill,
            // overflow bills (14) read vStockBill, and unknown types read vBuyBill with the
            // purchase price expression.
            string strTable = " vBuyBill ";
            string strPriceColumn = " saleprice AS Price ";
            string strBarCodeColumn = ", BarCode ";
            switch (vchType)
            {
                case 17:
                    strTable = " vMoveBill ";
                    strPriceColumn = " Price ";
                    strBarCodeColumn = ", BarCode ";
                    break;
                case 21:
                    strTable = " vMoveBill ";
                    strPriceColumn = " Price ";
                    strBarCodeColumn = ", BarCode ";
                    break;
                case 34:
                    strTable = " vBuyBill ";
                    strPriceColumn = " saleprice AS Price ";
                    strBarCodeColumn = ", BarCode ";
                    break;
                case 45:
                    strTable = " vSaleBill ";
                    strPriceColumn = " saleprice AS Price ";
                    strBarCodeColumn = ", BarCode ";
                    break;
                case 14: //报溢单
                    strTable = " vStockBill ";
                    strPriceColumn = " Price ";
                    strBarCodeColumn = ", BarCode ";
                    break;
                default: strTable = " vBuyBill "; break;
            }

            Db.AddParameter("@BillNumberId", vchcode);
            return Db.ExecuteSQL(string.Format(strSql, strTable, strPriceColumn, strBarCodeColumn));
        }
        #endregion 勤方

        #region 公共
        /// <summary>
        /// 校验排序字段，不合法时使用默认排序字段
        /// </summary>
        /// <param name="orderField"></param>
        /// <returns></returns>
        private static string SafeOrderField(string orderField)
        {
            // Accepts one or more comma-separated sort keys. Each key is an identifier, optionally
            // bracketed and optionally prefixed by one table alias, followed by an optional ASC or
            // DESC. For example, "ECreateTime DESC, A.Number" passes, while anything with
            // parentheses, quotes or semicolons falls back to ECreateTime.
            if (orderField != null && Regex.IsMatch(orderField, @"^\s*\[?\w+\]?(\.\[?\w+\]?)?(\s+(ASC|DESC))?(\s*,\s*\[?\w+\]?(\.\[?\w+\]?)?(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase))
            {
                return orderField;
            }
            return "ECreateTime";
        }

        /// <summary>
        /// 校验仓库ID列表，不合法时不返回任何仓库
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        private static string SafeIdList(string idList)
        {
            // A list passes only if it is made of word characters, whitespace, single quotes,
            // commas and hyphens, with no "--" sequence. For example, "'3','7'" and "3,7" pass. A
            // list that fails becomes NULL, so the query matches no warehouse. Null or empty input
            // is returned unchanged.
            if (string.IsNullOrEmpty(idList) || (Regex.IsMatch(idList, @"^[\w\s',\-]*$") && !idList.Contains("--")))
            {
                return idList;
            }
            return "NULL";
        }

        /// <summary>
        /// 将wms入库同步单号回写到ERP单据备注
        /// </summary>
        /// <param name="wmsOrderCode"></param>
        /// <param name="vchcode"></param>
        /// <param name="operatorID"></param>
        /// <param name="vchType"></param>
        public void WMSCode2BillReamrk(string wmsOrderCode, string vchcode, string operatorID, int vchType)
        {
            // Writes the WMS order code into the bill's summary or comment, in the table that
            // holds it for the configured product. Products outside these three groups do nothing.
            // Any exception is logged and swallowed, so callers never see a failure.
            try
            {
                string strSqlCommend = string.Empty;

                // These products keep the text in Dlyndx.summary. A null summary is read as an
                // empty string.
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_ERP
                    || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_ERP2
                    || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZERPNET
                    || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZCSERPNET
                    || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_NET
                    || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZAPPLICATION_NET)
                {
                    Db.AddParameter("@Vchcode", vchcode);
                    string strSql = @"SELECT TOP 1 ISNULL(summary,'') AS summary FROM Dlyndx WHERE Vchcode = @Vchcode ORDER BY Vchcode DESC";
                    string curSummary = Db.ExecuteFirstRowSQL(strSql)[0].ToString();

                    string chSummary = curSummary;
                    // The lazy pattern removes every earlier "WMS同步订单号:...;" segment up to its
                    // first semicolon before the new code is added at the front. For example,
                    // "WMS同步订单号:A1;note" with code B2 becomes "WMS同步订单号:B2;note", so repeated
                    // syncs never stack prefixes.
                    string pattern = "WMS同步订单号:.+?;";//通配符
                    foreach (Match matche in Regex.Matches(curSummary, pattern))
                    {
                        chSummary = chSummary.Replace(matche.Value, "");
                    }
                    chSummary = "WMS同步订单号:" + wmsOrderCode + ";" + chSummary;

                    // The UPDATE only applies when the summary still equals the value read above.
                    // If someone edits it in between, the write is skipped, but the log row is
                    // still inserted in the same batch.
                    strSqlCommend = @" UPDATE dbo.Dlyndx SET summary=@NewSummary WHERE Vchcode=@Vchcode AND ISNULL(summary,'')=@OldSummary
                             INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) 
                            VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID )";
                    Db.AddParameter("@Vchcode", vchcode);
                    Db.AddParameter("@OldSummary", curSummary);
                    Db.AddParameter("@VchType", vchType);
                    Db.AddParameter("@NewSummary", chSummary);
                    Db.AddParameter("@LogDate", DateTime.Now);
                    Db.AddParameter("@Content", "回写WMS入库单同步订单号至单据摘要");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(strSqlCommend.ToString());
                }

                // FZAPPLICATION keeps the text in billindex.Comment, keyed by BillNumberId, and
                // uses the same strip-and-prepend and compare-before-update steps.
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZAPPLICATION)
                {
                    Db.AddParameter("@Vchcode", vchcode);
                    string strSql = @"SELECT TOP 1 ISNULL(Comment,'') AS Comment FROM billindex WHERE BillNumberId = @Vchcode ORDER BY BillNumberId DESC";
                    string curComment = Db.ExecuteFirstRowSQL(strSql)[0].ToString();

                    string chComment = curComment;
                    string pattern = "WMS同步订单号:.+?;";//通配符
                    foreach (Match matche in Regex.Matches(curComment, pattern))
                    {
                        chComment = chComment.Replace(matche.Value, "");
                    }
                    chComment = "WMS同步订单号:" + wmsOrderCode + ";" + chComment;

                    strSqlCommend = @" UPDATE dbo.billindex SET Comment=@NewSummary WHERE BillNumberId=@Vchcode AND ISNULL(Comment,'') = @OldSummary
                             INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) 
                            VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID )";
                    Db.AddParameter("@Vchcode", vchcode);
                    Db.AddParameter("@OldSummary", curComment);
                    Db.AddParameter("@VchType", vchType);
                    Db.AddParameter("@NewSummary", chComment);
                    Db.AddParameter("@LogDate", DateTime.Now);
                    Db.AddParameter("@Content", "回写WMS入库单同步订单号至单据摘要");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(strSqlCommend.ToString());
                }

                // FZINSIGHTS reads the comment from vbillindex but updates billindex by BillId.
                // The compare-before-update guard only matches if both return the same comment.
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZINSIGHTS)
                {
                    Db.AddParameter("@Vchcode", vchcode);
                    string strSql = @"SELECT TOP 1 ISNULL(Comment,'') AS Comment FROM vbillindex WHERE BillId = @Vchcode ORDER BY BillId DESC";
                    string curSummary = Db.ExecuteFirstRowSQL(strSql)[0].ToString();

                    string chSummary = curSummary;
                    string pattern = "WMS同步订单号:.+?;";//通配符
                    foreach (Match matche in Regex.Matches(curSummary, pattern))
                    {
                        chSummary = chSummary.Replace(matche.Value, "");
                    }
                    chSummary = "WMS同步订单号:" + wmsOrderCode + ";" + chSummary;

                    strSqlCommend = @" UPDATE billindex SET Comment=@NewSummary WHERE BillId=@Vchcode AND ISNULL(Comment,'') = @OldSummary
                             INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) 
                            VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID )";
                    Db.AddParameter("@Vchcode", vchcode);
                    Db.AddParameter("@OldSummary", curSummary);
                    Db.AddParameter("@VchType", vchType);
                    Db.AddParameter("@NewSummary", chSummary);
                    Db.AddParameter("@LogDate", DateTime.Now);
                    Db.AddParameter("@Content", "回写WMS入库单同步订单号至单据摘要");
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(strSqlCommend.ToString());
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Because the catch wraps every product
                // branch, a failure in the read, the regex or the update all end up here.
                LogUtils.ErrorFormat("回写wms同步单号至ERP单据备注，异常{0}", ex.Message.ToString());
            }
        }


        /// <summary>
        /// 将单据日期改为wms订单的入库完结日期
        /// </summary>
        /// <param name="confirmTime"></param>
        /// <param name="erpOrderCode"></param>
        public void WMSUpdateHHBillDate(string confirmTime, string erpOrderCode)
        {
            // Moves the bill date to the WMS confirmation time, but only for bills whose
            // Plu_WMSInOrder row matches the WMS order code and already has Status 1. It therefore
            // has an effect only after OrderInStock has marked the order. confirmTime is passed as
            // a string and converted by the database.
            string strSqlCommend = @" UPDATE dlyndx SET Date = @confirmTime FROM dlyndx A 
	            INNER JOIN Plu_WMSInOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
	            WHERE B.InOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }

        /// <summary>
        /// 将单据日期改为wms订单的入库完结日期
        /// </summary>
        /// <param name="confirmTime"></param>
        /// <param name="erpOrderCode"></param>
        public void WMSUpdateFXBillDate(string confirmTime, string erpOrderCode)
        {
            // FX equivalent of the date update, on BillIndex.BillDate joined by BillNumberId and
            // BillType. It has the same Status 1 requirement.
            string strSqlCommend = @" UPDATE BillIndex SET BillDate = @confirmTime FROM BillIndex A
	            INNER JOIN Plu_WMSInOrder B ON A.BillNumberId = B.BillNO AND A.BillType = B.BillType 
	            WHERE B.InOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }

        /// <summary>
        /// 科蚁不修改单据日期
        /// </summary>
        /// <param name="confirmTime"></param>
        /// <param name="erpOrderCode"></param>
        public void WMSUpdateCMBillDate(string confirmTime, string erpOrderCode)
        {
        }

        /// <summary>
        /// 将单据日期改为wms订单的入库完结日期
        /// </summary>
        /// <param name="confirmTime"></param>
        /// <param name="erpOrderCode"></param>
        public void WMSUpdateQFBillDate(string confirmTime, string erpOrderCode)
        {
            // QF equivalent of the date update, on BillIndex joined by BillId and BillType, with
            // the same Status 1 requirement.
            string strSqlCommend = @" UPDATE BillIndex SET BillDate = @confirmTime FROM BillIndex A
	            INNER JOIN Plu_WMSInOrder B ON A.BillId = B.BillNO AND A.BillType = B.BillType 
	            WHERE B.InOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }

        /// <summary>
        /// 将单据日期改为wms订单的入库完结日期
        /// </summary>
        /// <param name="confirmTime"></param>
        /// <param name="erpOrderCode"></param>
        public void WMSUpdateFZSBillDate(string confirmTime, string erpOrderCode)
        {
            // FZS uses the same Dlyndx.Date update as HH.
            string strSqlCommend = @" UPDATE Dlyndx SET Date = @confirmTime FROM Dlyndx A 
	            INNER JOIN Plu_WMSInOrder B ON A.VchCode = B.BillNO AND A.VchType = B.BillType
	            WHERE B.InOrderCode = @erpOrderCode AND B.Status = 1  ";
            Db.AddParameter("@confirmTime", confirmTime);
            Db.AddParameter("@erpOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }

        /// <summary>
        /// 方正NET不修改单据日期
        /// </summary>
        /// <param name="confirmTime"></param>
        /// <param name="erpOrderCode"></param>
        public void WMSUpdateFZNETBillDate(string confirmTime, string erpOrderCode)
        {
        }

        /// <summary>
        /// 检查单据是否已经插入过该单据，如未插则初始化，如已有则返回数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData CheckIsSync(WMSCheckSyncModel model)
        {
            // Reserves or reports the WMS order code for a bill. Returning IsSuccess false with
            // Data tells the caller which code to push. Returning IsSuccess true means the bill is
            // already synced.
            ResultData result = new ResultData();

            Db.AddParameter("@vchcode", model.Vchcode);
            // The lookup matches BillNO only, not BillType. The first matching row decides the
            // outcome.
            IHashObject inWMSBill = Db.SelectFirstRow(" select InOrderCode,SyncStatus from Plu_WMSInOrder where BillNO = @vchcode ");
            if (inWMSBill == null)
            {
                // The new code is the bill id plus the time of day to the millisecond. For
                // example, bill 1024 at 14:05:09.123 gives "1024_140509123". The same bill retried
                // within the same millisecond would get the same code.
                string orderNO = model.Vchcode + "_" + DateTime.Now.ToString("HHmmssfff");

                string strSqlCommend = string.Empty;
                // The new row starts with Status 0, SyncStatus 0 and an empty WMSInOrderID.
                // InsWmsInfo later fills in the WMS id and sets SyncStatus. A log row is written
                // in the same batch.
                strSqlCommend = @" INSERT INTO dbo.Plu_WMSInOrder
					        ( BillNO ,WMSType ,InOrderCode ,Status,WhsID,BillType,WMSInOrderID,SyncStatus,WMSVendor
					        )
					VALUES  ( @BillNO ,@WMSType,@InOrderCode,0,@WhsID,@BillType,'',0,@WMSVendor) 

                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
                Db.AddParameter("@BillNO", model.Vchcode);
                Db.AddParameter("@WMSType", model.WmsType);
                Db.AddParameter("@InOrderCode", orderNO);
                Db.AddParameter("@WhsID", model.WhsID);
                Db.AddParameter("@BillType", model.VchType);
                Db.AddParameter("@LogDate", DateTime.Now.ToString());
                Db.AddParameter("@Content", "WMS入库单同步初始化，创建单号【" + orderNO + "】");
                Db.AddParameter("@OperatorID", model.OperatorID);
                Db.AddParameter("@WMSVendor", model.WMSVendor);
                Db.ExecuteNonQuerySQL(strSqlCommend);

                result.IsSuccess = false;
                result.Data = orderNO;
            }
            else
            {
                // When the stored InOrderCode is empty, neither flag is set and the result goes
                // back as it was constructed.
                if (!string.IsNullOrEmpty(inWMSBill["InOrderCode"].ToString()))
                {
                    // SyncStatus is read through Convert.ToBoolean, so any non-zero value counts
                    // as synced. An unsynced row hands back its existing code, so a retry reuses
                    // it instead of creating a new one.
                    if (Convert.ToBoolean(inWMSBill["SyncStatus"]))
                    {
                        result.IsSuccess = true;
                    }
                    else
                    {
                        result.IsSuccess = false;
                        result.Data = inWMSBill["InOrderCode"].ToString();
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// wms入库单同步成功后，往ERP回写wms订单信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="operatorID"></param>
        public void InsWmsInfo(WmsEntryOrderCreateEntity request, string operatorID)
        {
            // Records a successful push of entry orders. It writes each order's planned lines,
            // then marks its Plu_WMSInOrder row synced and logs it. Everything runs in one
            // transaction, so either all orders are recorded or none are.
            try
            {
                string strSqlCommend = string.Empty;
                strSqlCommend = @" UPDATE Plu_WMSInOrder SET WMSInOrderID = @WMSInOrderID,SyncStatus = 1
					WHERE BillNO = @BillNO 

                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";

                string strDetailCommend = @" INSERT INTO Plu_WMSInOrderDetail4Confirm 
                            (InOrderCode,DetailID,PTypeID,KWTypeID,ColorID,SizeID,ItemID,IsCombined,Qty) 
                            VALUES  (@InOrderCode, @DetailID ,@PTypeID,@KWTypeID,@ColorID,@SizeID,@ItemID,@IsCombined,@Qty) ";
                // The transaction starts before the loop, so a failure on any line of any order
                // rolls back the work for every order in the request.
                Db.BeginTransaction();
                foreach (EntryOrderCreateModel item in request.orders)
                {
                    // One Plu_WMSInOrderDetail4Confirm row is written per WMS line, keyed by the
                    // order code and OrderLineNo. Those are the keys RecordDetail4Confirm later
                    // uses to store the confirmed quantity, and QueryHHWMSDetail and the other WMS
                    // detail queries use to read it.
                    foreach (EntryItem detail in item.Items)
                    {
                        Db.AddParameter("@InOrderCode", item.EntryOrderCode);
                        Db.AddParameter("@DetailID", detail.OrderLineNo);
                        Db.AddParameter("@PTypeID", detail.PTypeID);
                        Db.AddParameter("@KWTypeID", detail.KWTypeID);
                        Db.AddParameter("@ColorID", detail.ColorID);
                        Db.AddParameter("@SizeID", detail.SizeID);
                        Db.AddParameter("@ItemID", detail.FXItemID);
                        Db.AddParameter("@IsCombined", detail.IsCombined);
                        Db.AddParameter("@Qty", detail.PlanQty);
                        Db.ExecuteNonQuerySQL(strDetailCommend);
                    }
                    // The header update matches BillNO only, so every Plu_WMSInOrder row for that
                    // bill gets the WMS id and SyncStatus 1.
                    Db.AddParameter("@BillNO", item.Vchcode);
                    Db.AddParameter("@WMSType", item.WmsType);
                    Db.AddParameter("@InOrderCode", item.EntryOrderCode);
                    Db.AddParameter("@WMSInOrderID", item.EntryOrderID);
                    Db.AddParameter("@WhsID", item.WhsID);
                    Db.AddParameter("@BillType", item.VchType);
                    Db.AddParameter("@LogDate", DateTime.Now.ToString());
                    Db.AddParameter("@Content", string.Format("WMS入库单同步，同步单号【{0}】,单据编号【{1}】,单据类型【{2}】", item.EntryOrderCode, item.Number, item.VchType));
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(strSqlCommend);
                }
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                // The rollback only runs if the transaction had begun. Afterwards the error is
                // logged and not rethrown, so the caller cannot tell that nothing was saved.
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                LogUtils.ErrorFormat("入库单InsWmsInfo，异常{0}", ex.Message.ToString());
            }

        }


        /// <summary>
        /// wms入库单同步成功后，往ERP回写wms订单信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="operatorID"></param>
        public void InsWmsInfo(WmsReturnOrderCreateEntity request, string operatorID)
        {
            // Same flow as the entry-order overload, for return orders. It reads ReturnOrderCode
            // and ReturnOrderID in place of the entry codes, and writes to the same tables in the
            // same order within one transaction.
            try
            {
                string strSqlCommend = string.Empty;
                strSqlCommend = @" UPDATE Plu_WMSInOrder SET WMSInOrderID = @WMSInOrderID,SyncStatus = 1
					WHERE BillNO = @BillNO 

                    INSERT INTO dbo.Plu_WMSOrderLog 
					        ( BillNO ,BillType ,LogDate ,Content,OperatorID
					        )
					VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";

                string strDetailCommend = @" INSERT INTO Plu_WMSInOrderDetail4Confirm 
                            (InOrderCode,DetailID,PTypeID,KWTypeID,ColorID,SizeID,ItemID,IsCombined,Qty) 
                            VALUES  (@InOrderCode, @DetailID ,@PTypeID,@KWTypeID,@ColorID,@SizeID,@ItemID,@IsCombined,@Qty) ";
                Db.BeginTransaction();
                foreach (ReturnOrderCreateModel item in request.orderList)
                {
                    foreach (ReturnItem detail in item.Items)
                    {
                        Db.AddParameter("@InOrderCode", item.ReturnOrderCode);
                        Db.AddParameter("@DetailID", detail.OrderLineNo);
                        Db.AddParameter("@PTypeID", detail.PTypeID);
                        Db.AddParameter("@KWTypeID", detail.KWTypeID);
                        Db.AddParameter("@ColorID", detail.ColorID);
                        Db.AddParameter("@SizeID", detail.SizeID);
                        Db.AddParameter("@ItemID", detail.FXItemID);
                        Db.AddParameter("@IsCombined", detail.IsCombined);
                        Db.AddParameter("@Qty", detail.PlanQty);
                        Db.ExecuteNonQuerySQL(strDetailCommend);
                    }
                    Db.AddParameter("@BillNO", item.Vchcode);
                    Db.AddParameter("@WMSType", item.WmsType);
                    Db.AddParameter("@InOrderCode", item.ReturnOrderCode);
                    Db.AddParameter("@WMSInOrderID", item.ReturnOrderID);
                    Db.AddParameter("@WhsID", item.WhsID);
                    Db.AddParameter("@BillType", item.VchType);
                    Db.AddParameter("@LogDate", DateTime.Now.ToString());
                    Db.AddParameter("@Content", string.Format("WMS入库单同步，同步单号【{0}】,单据编号【{1}】,单据类型【{2}】", item.ReturnOrderCode, item.Number, item.VchType));
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.ExecuteNonQuerySQL(strSqlCommend);
                }
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                LogUtils.ErrorFormat("销售退货InsWmsInfo，异常{0}", ex.Message.ToString());
            }
        }

        /// <summary>
        /// wms订单撤回，删除wms入库相关信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="operatorID"></param>
        public void DelWmsInfo(WmsOrderCancelEntity request, string operatorID)
        {
            // Removes the Plu_WMSInOrder rows for each cancelled WMS order code and logs the
            // withdrawal. Each order runs as its own batch with no surrounding transaction, so if
            // a later order fails, the earlier ones stay deleted. Confirm lines in
            // Plu_WMSInOrderDetail4Confirm are left in place.
            string strSqlCommend = string.Empty;
            strSqlCommend = @" DELETE FROM dbo.Plu_WMSInOrder WHERE InOrderCode = @InOrderCode 
                     INSERT INTO dbo.Plu_WMSOrderLog 
					         ( BillNO ,BillType ,LogDate ,Content,OperatorID
					         )
					 VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
            foreach (OrderCancelModel item in request.cancelOrders)
            {
                Db.AddParameter("@InOrderCode", item.WMSOrderCode);
                Db.AddParameter("@BillNO", item.Vchcode);
                Db.AddParameter("@BillType", item.VchType);
                Db.AddParameter("@LogDate", DateTime.Now.ToString());
                Db.AddParameter("@Content", "WMS入库单撤回");
                Db.AddParameter("@OperatorID", operatorID);
                Db.ExecuteNonQuerySQL(strSqlCommend);
            }
        }

        /// <summary>
        /// wms订单撤回，强制撤回wms入库相关信息
        /// </summary>
        /// <param name="vchCode"></param>
        /// <param name="vchType"></param>
        /// <param name="operatorID"></param>
        public void ForceDelWmsInfo(string vchCode, int vchType, string operatorID)
        {
            // Deletes by bill id instead of WMS code, so every Plu_WMSInOrder row for that bill
            // goes, whatever its BillType. The bill becomes eligible for the unsynced list again.
            string strSqlCommend = string.Empty;
            strSqlCommend = @" DELETE FROM dbo.Plu_WMSInOrder WHERE BillNO = @BillNO 
                     INSERT INTO dbo.Plu_WMSOrderLog 
					         ( BillNO ,BillType ,LogDate ,Content,OperatorID
					         )
					 VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
            Db.AddParameter("@BillNO", vchCode);
            Db.AddParameter("@BillType", vchType);
            Db.AddParameter("@LogDate", DateTime.Now.ToString());
            Db.AddParameter("@Content", "WMS入库单强制撤回");
            Db.AddParameter("@OperatorID", operatorID);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }


        /// <summary>
        /// 查出入库单WMS回写状态
        /// </summary>
        /// <param name="inOrderCode"></param>
        /// <returns></returns>
        public IHashObject OrderInStock(string inOrderCode)
        {
            // Confirms an inbound order by its WMS code and returns the row's values as they were
            // before the update. A Status of 0 in the result means this call made the change; 1
            // means it was already confirmed. An unknown code returns all zeros and changes
            // nothing.
            Db.AddParameter("@InOrderCode", inOrderCode);
            // Because the UPDATE keys on BillNO, every Plu_WMSInOrder row for that bill is set to
            // Status 1, not just the one matching the code.
            string strSql = @"DECLARE @Status INT=0,@BillNO BIGINT=0,@BillType INT=0,@WMSType INT=0,@WMSVendor INT=0    
                SELECT @BillNO=BillNO,@Status=Status,@BillType=BillType,@WMSType=WMSType,@WMSVendor=WMSVendor FROM Plu_WMSInOrder WHERE InOrderCode = @InOrderCode
                IF @BillNO<>0 AND @Status<>1
                    UPDATE Plu_WMSInOrder SET Status=1 WHERE BillNO = @BillNO
                SELECT @BillNO BillNO,@Status Status,@BillType BillType,@WMSType WMSType,@WMSVendor WMSVendor ";
            return Db.SelectFirstRow(strSql);
        }

        /// <summary>
        /// 根据单据草稿ID，获取调入调出仓库ERP编码
        /// </summary>
        /// <param name="draftID"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public string GetKtypeID(long draftID, int billType)
        {
            // Used only for transfers (17, 21) on two product groups; every other case returns an
            // empty string. For FZWEBIIS_ERP and FZWEBIIS_ERP2 it returns dlyndx.ktypeid. For
            // FZWEBIIS_NET and FZAPPLICATION_NET it returns the Stock.Rec of ktypeid2. The result
            // is the kTypeID the detail queries use to filter transfer lines.
            string kTypeID = string.Empty;
            string strSqlCommend = string.Empty;
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_ERP || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_ERP2)
            {
                if (billType == 17 || billType == 21)
                {
                    strSqlCommend = @" SELECT ktypeid FROM dlyndx WHERE Vchcode = @Vchcode AND VchType = @VchType";
                    Db.AddParameter("@Vchcode", draftID);
                    Db.AddParameter("@VchType", billType);
                    kTypeID = Db.SelectFirstRow(strSqlCommend)["ktypeid"].ToString();
                }
            }

            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_NET || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZAPPLICATION_NET)
            {
                if (billType == 17 || billType == 21)
                {
                    strSqlCommend = @" SELECT B.Rec FROM dlyndx A left join Stock B on A.KtypeId2 = B.TypeID WHERE A.Vchcode = @Vchcode AND A.VchType = @VchType ";
                    Db.AddParameter("@Vchcode", draftID);
                    Db.AddParameter("@VchType", billType);
                    kTypeID = Db.SelectFirstRow(strSqlCommend)["Rec"].ToString();
                }
            }
            return kTypeID;
        }


        /// <summary>
        /// 回写EPR入库单订单确认详情
        /// </summary>
        /// <param name="billno"></param>
        /// <param name="billtype"></param>
        /// <param name="detailInfo"></param>
        /// <param name="erpOrderCode"></param>
        public void RecordDetail4Confirm(long billno, int billtype, Model.Response.Wms.OrderDetail detailInfo, string erpOrderCode)
        {
            // Stores the confirmed quantity on the planned line written by InsWmsInfo, matched by
            // WMS line number and WMS order code. A line with no planned row is not inserted.
            string strSqlCommend = string.Empty;
            strSqlCommend = @" UPDATE Plu_WMSInOrderDetail4Confirm SET EnQty = @Qty 
                                    WHERE DetailID = @DetailID AND InOrderCode = @InOrderCode ";
            Db.AddParameter("@BillNO", billno);
            Db.AddParameter("@BillType", billtype);
            Db.AddParameter("@Qty", detailInfo.ActualQty);
            Db.AddParameter("@DetailID", detailInfo.OrderLineNo);
            Db.AddParameter("@InOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }

        /// <summary>
        /// 回写ERP入库单表体
        /// </summary>
        /// <param name="billno"></param>
        /// <param name="billtype"></param>
        /// <param name="detailInfo"></param>
        /// <param name="erpOrderCode"></param>
        public void RecordDetail(long billno, int billtype, Model.Response.Wms.OrderDetail detailInfo, string erpOrderCode)
        {
            string strSqlCommend = string.Empty;
            // Inserts one actual-quantity row per confirmed line. The ERP detail queries join this
            // table on bill, type and line id to show EnQty. It is a plain INSERT, so recording
            // the same line twice stores two rows.
            strSqlCommend = @" INSERT INTO dbo.Plu_WMSInOrderDetail
                                                ( BillNO, BillType,DetailID,Qty )
                                        VALUES  ( @BillNO,@BillType,@DetailID,@Qty) 
                             ";
            Db.AddParameter("@BillNO", billno);
            Db.AddParameter("@BillType", billtype);
            Db.AddParameter("@Qty", detailInfo.ActualQty);
            Db.AddParameter("@DetailID", detailInfo.OrderLineNo);
            Db.AddParameter("@InOrderCode", erpOrderCode);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }

        /// <summary>
        /// 查询WMS订单操作日志
        /// </summary>
        /// <param name="billNO"></param>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public DataTable GetLogInfo(long billNO, int vchtype)
        {
            string OperatorName = string.Empty;
            string opeCondition = string.Empty;
            string innerSql = string.Empty;
            // Placeholders: {0} is the operator-name column, {1} the employee join and {2} an
            // extra content filter. All three are chosen by product below. The join is an INNER
            // JOIN, so log rows whose OperatorID has no matching user are not returned. Newest
            // entries come first.
            string strSqlCommend = "SELECT BillNO,LogDate,Content,{0} AS OperatorName FROM Plu_WMSOrderLog expresslog\r\n\t\t                   {1}  WHERE BillNO = @BillNO AND BillType = @BillType {2} ORDER BY LogDate DESC ";
            Db.AddParameter("@BillNO", billNO);
            Db.AddParameter("@BillType", vchtype);
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_ERP || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_ERP2)
            {
                OperatorName = " emp.efullname "; opeCondition = " INNER JOIN employee emp ON expresslog.OperatorID = emp.etypeid ";
            }
            // For these products, transfer bills (17, 21) hide log entries whose content contains
            // 出库 (outbound), so only the inbound side's history shows.
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWEBIIS_NET || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZAPPLICATION || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZAPPLICATION_NET)
            {
                OperatorName = " emp.Fullname "; opeCondition = " INNER JOIN employee emp ON expresslog.OperatorID = emp.typeid ";
                if (vchtype == 17 || vchtype == 21)
                {
                    innerSql = "  AND Content NOT Like '%出库%' ";
                }
            }
            // These two products resolve operators through T_GBL_LoginUser instead of employee.
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZCSERPNET || DefaultSetting.Product == Model.Enumeration.ERPProduct.FZERPNET)
            {
                OperatorName = " emp.Fullname "; opeCondition = " INNER JOIN T_GBL_LoginUser emp ON expresslog.OperatorID = emp.etypeid ";
            }
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZINSIGHTS)
            {
                OperatorName = " emp.Fullname "; opeCondition = " INNER JOIN employee emp ON expresslog.OperatorID = emp.typeId ";
            }

            return Db.ExecuteSQL(string.Format(strSqlCommend, OperatorName, opeCondition, innerSql));
        }

        /// <summary>
        /// 保存操作日志
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="operatorID"></param>
        /// <param name="content"></param>
        public void SaveWMSLog(long vchcode, int vchType, string operatorID, string content)
        {
            string strSqlCommend = string.Empty;
            // Appends one log row for a bill. LogDate is passed as DateTime.Now.ToString(), so its
            // text follows the current culture and the database converts it.
            strSqlCommend = @" INSERT INTO dbo.Plu_WMSOrderLog 
					         ( BillNO ,BillType ,LogDate ,Content,OperatorID
					         )
					 VALUES  ( @BillNO ,@BillType,@LogDate,@Content,@OperatorID) ";
            Db.AddParameter("@BillNO", vchcode);
            Db.AddParameter("@BillType", vchType);
            Db.AddParameter("@LogDate", DateTime.Now.ToString());
            Db.AddParameter("@Content", content);
            Db.AddParameter("@OperatorID", operatorID);
            Db.ExecuteNonQuerySQL(strSqlCommend);
        }



        #endregion 公共

        #endregion
    }
}
