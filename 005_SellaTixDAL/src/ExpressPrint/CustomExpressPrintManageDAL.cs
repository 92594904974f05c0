/*
 * Stores and reads free-print express bills: bills in Plu_FreePrintBill, their parcel waybill
 * numbers in Plu_FreePrintPackage, and action logs in Plu_FreePrintLog. QueryListData lists bills
 * one page at a time. Printing first gathers rows with QueryPrintList, then writes the returned
 * waybill numbers with UpdateLogisticsNo, which hands package rows to AddLogistBillCode, and
 * records the print with UpdatePrintInfo. CancelLogistics removes one parcel again. Every
 * statement reads parameters registered on the inherited Db, so each one must be added before the
 * Execute or Select call that runs it. Bill ids reach IN lists only as longs or after passing
 * through ToIdList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using Carpa.Web.Script;
using SellaTix.Model;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using Newtonsoft.Json;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;


namespace SellaTix.DAL.ExpressPrint
{
    /// <summary>
    /// Inherits Db from DALParent. Helpers such as CreateWhereSql add parameters to that same
    /// object, so they must run before the statement that references those parameters is executed.
    /// </summary>
    public class CustomExpressPrintManageDAL : DALParent
    {
        /// <summary>
        /// 快递单打印查询
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryListData(CustomExpressPrintManageQueryModel queryModel)
        {
            // Data applies the date range and the extra filters. PageData numbers the filtered
            // rows by the sort field, keeps one page, and cross joins the total so every returned
            // row carries RowCount. Example: PageNO 3 and PageSize 20 keep ROWID above 40 and up
            // to 60, i.e. rows 41 to 60. The {0} slot takes the sort text and {1} the filter text.
            string spSql = @";With Data AS(
                                SELECT 0 as Mult,orderprint.BillNO,orderprint.EShopBillCode,
                                    orderprint.Receiver,orderprint.MTel,
                                    orderprint.Province + ' ' + orderprint.City + ' ' + orderprint.District + '' + orderprint.Address AS Address,orderprint.Tel,
                                    orderprint.CreateTime AS CreateTime,
                                    lb.LogistBTypeName,orderprint.LogistBillCode,orderprint.LogistBTypeID,
				                    lb.LogistBTypeCode,sender.Sender,IsLogisticsPrint,
                                    IsMultPackage FROM Plu_FreePrintBill orderprint 
                                    LEFT JOIN Plu_SenderInfo sender ON orderprint.SenderID = sender.SenderID 
				                    LEFT JOIN Plu_LogistBtype lb ON orderprint.LogistBTypeID = lb.LogistBTypeID
                                    WHERE  orderprint.CreateTime between @StartTime and @EndTime {1}  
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

            // OrderField is spliced into ORDER BY instead of being passed as a parameter; a null
            // value becomes CreateTime.
            string orderField = queryModel.OrderField ?? "CreateTime";
            // Only a single identifier made of letters, digits, underscores and dots passes,
            // optionally followed by ASC or DESC. "CreateTime DESC" is kept, while "Receiver, Tel"
            // or any other character falls back to CreateTime.
            if (!Regex.IsMatch(orderField, @"^[A-Za-z_][A-Za-z0-9_\.]*(\s+(ASC|DESC))?$", RegexOptions.IgnoreCase))
            {
                orderField = "CreateTime";
            }
            // Adds its own filter parameters to Db and returns only SQL text, so it has to run
            // before ExecuteSQL below.
            StringBuilder whereSql = CreateWhereSql(queryModel);

            Db.AddParameter("@StartTime", queryModel.StartDate);
            Db.AddParameter("@EndTime", queryModel.EndDate);
            Db.AddParameter("@PageNO", queryModel.PageNo);
            Db.AddParameter("@PageSize", queryModel.PageSize);

            // Both slots are filled in one Format call: the checked sort text goes to {0} and the
            // filter clauses to {1}.
            return Db.ExecuteSQL(string.Format(spSql, orderField, whereSql));
        }

        /// <summary>
        /// 公共查询条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        private StringBuilder CreateWhereSql(CustomExpressPrintManageQueryModel queryParams)
        {
            // Starts with a space, so with no filters the {1} slot stays blank and the WHERE ends
            // at the date range. Each active filter appends one AND clause and registers its
            // parameter.
            StringBuilder where = new StringBuilder(" ");
            // Receiver is a substring match, with % on both sides, while Tel and MTel below must
            // match exactly.
            if (!string.IsNullOrEmpty(queryParams.Receiver))
            {
                where.Append(@" AND orderprint.Receiver LIKE  '%' + @Receiver + '%'  ");
                Db.AddParameter("@Receiver", queryParams.Receiver);
            }
            if (!string.IsNullOrEmpty(queryParams.Tel))
            {
                where.Append(" AND orderprint.Tel = @Tel ");
                Db.AddParameter("@Tel", queryParams.Tel);
            }
            if (!string.IsNullOrEmpty(queryParams.MTel))
            {
                where.Append(" AND orderprint.MTel = @MTel ");
                Db.AddParameter("@MTel", queryParams.MTel);
            }
            // AllStatus means no print-status filter; any other value is compared directly with
            // IsLogisticsPrint.
            if (queryParams.IsPrint != (int)E_ExpressPrintStatus.AllStatus)
            {
                where.Append(@" AND IsLogisticsPrint = @IsPrint ");
                Db.AddParameter("@IsPrint", queryParams.IsPrint);
            }
            // Matches the text against every package row of the bill, not only the bill's own
            // LogistBillCode, so a bill is found by the number of any of its parcels.
            if (!string.IsNullOrEmpty(queryParams.LogistBillCode))
            {
                where.Append(@" AND Exists(select 1 from Plu_FreePrintPackage where packagecode LIKE  '%' + @LogistBillCode + '%' and billno = orderprint.billno )    ");
                Db.AddParameter("@LogistBillCode", queryParams.LogistBillCode);
            }

            // Builds the same concatenation as the Address column above: a space after province
            // and after city, none between district and street. A search text that spans those
            // parts therefore matches the way it is displayed.
            if (!string.IsNullOrEmpty(queryParams.QueryAddress))
            {
                where.Append(@" AND (orderprint.Province + ' ' + orderprint.City + ' ' + orderprint.District + '' + orderprint.Address) LIKE  '%' + @QueryAddress + '%'  ");
                Db.AddParameter("@QueryAddress", queryParams.QueryAddress);
            }
            return where;
        }

        /// <summary>
        /// 快递单物流单号起始号
        /// </summary>
        /// <param name="btypeCode"></param>
        /// <returns></returns>
        public string LogistBillStartCode(string btypeCode)
        {
            // Reads the stored starting waybill number for one logistics type code;
            // UpdateLogisticsStartNo writes the same column.
            string sql = " SELECT StartCode FROM Plu_LogistBtype WHERE LogistBTypeCode = @BTypeCode ";
            Db.AddParameter("@BTypeCode", btypeCode);

            IHashObject retVal = Db.SelectFirstRow(sql);
            // When no logistics type row matches, the caller gets an empty string rather than
            // null.
            if (retVal == null)
            {
                return "";
            }
            return retVal["StartCode"].ToString();
        }

        /// <summary>
        /// 删除订单信息
        /// </summary>
        /// <param name="billNOs"></param>
        public void DeleteBill(List<long> billNOs)
        {
            // Bill numbers are longs, so the text holds only numbers and commas. [5, 6] becomes
            // "5,6," and the trailing comma is trimmed before formatting.
            StringBuilder sbBilNo = new StringBuilder();
            foreach (long billNo in billNOs)
            {
                sbBilNo.AppendFormat("{0},", billNo);
            }

            // One batch removes the bills, their log rows and their package rows, each filtered by
            // the same id list.
            string sql = @" delete from Plu_FreePrintBill where billno in ({0})
                            delete from Plu_FreePrintLog where billno in ({0}) 
                            delete from Plu_FreePrintPackage where billno in ({0}) ";
            Db.ExecuteNonQuerySQL(string.Format(sql, sbBilNo.ToString().TrimEnd(',')));
        }

        #region 修改物流信息
        /// <summary>
        /// 修改物流信息
        /// </summary>
        /// <param name="listCancelResult"></param>
        public void ModifyLogisticInfo(List<long> listCancelResult, PrintData printData, string operatorID, int logistWrite)
        {
            #region SQL

            string sql = string.Empty;
            string sql2 = string.Empty;

            // Used per bill when a waybill number is given. The DELETE must run first because its
            // join matches the package whose code equals the bill's current LogistBillCode; once
            // the UPDATE changes that code, the old package row could no longer be found. A new
            // package row follows, with ExpressID and TemplateID fixed at 1, and then a log row.
            sql = @"        
                            delete a from Plu_FreePrintPackage a inner join Plu_FreePrintBill b on a.BillNO = b.BillNO and a.PackageCode = b.LogistBillCode
							where a.BillNO = @BillNO 

                            UPDATE Plu_FreePrintBill SET 
                                LogistBTypeID = @LogistBTypeID,
                                LogistBillCode = @LogistBillCode FROM Plu_FreePrintBill express 
		                    WHERE express.BillNO = @BillNO

                            insert into Plu_FreePrintPackage (BillNO,ExpressID,TemplateID,PackageCode,PrintDate)	
				            values (@BillNO,1,1,@LogistBillCode,GETDATE())	                            

                            INSERT INTO Plu_FreePrintLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'修改物流信息',@OperatorID) ";

            // Used when LogistBillCode is empty. The bill still gets the new logistics type and
            // the empty code, and the log row is written, but no package row is inserted.
            sql2 = @" 

                            UPDATE Plu_FreePrintBill SET 
                                LogistBTypeID = @LogistBTypeID,
                                LogistBillCode = @LogistBillCode FROM Plu_FreePrintBill express 
		                    WHERE express.BillNO = @BillNO
                           

                            INSERT INTO Plu_FreePrintLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'修改物流信息',@OperatorID) ";

            #endregion

            foreach (long billNO in listCancelResult)
            {
                // Parameters are added again on every pass because each bill runs its own batch.
                Db.AddParameter("@LogistBTypeID", printData.LogistBTypeID);
                Db.AddParameter("@BillNO", billNO);
                Db.AddParameter("@LogistBillCode", printData.LogistBillCode);
                Db.AddParameter("@OperatorID", operatorID);

                // A non-empty code takes the full batch that replaces the old package row; an
                // empty code takes sql2.
                if (string.IsNullOrEmpty(printData.LogistBillCode))
                {
                    Db.ExecuteNonQuerySQL(sql2);
                }
                else
                {
                    Db.ExecuteNonQuerySQL(sql);

                }

                // With an empty code, the bill's package rows are also deleted. DBUtils.Delete
                // matches rows whose ExpressID equals the bill number, which is the value
                // AddLogistBillCode stores there.
                if (string.IsNullOrEmpty(printData.LogistBillCode))
                {
                    DBUtils.Delete<ExpressPackage>(this, "Plu_FreePrintPackage", new ExpressPackage() { ExpressID = billNO }, "ExpressID");
                }


            }
        }
        #endregion

        #region 保存买家信息
        /// <summary>
        /// 保存买家信息
        /// </summary>
        /// <param name="buyerInfo"></param>
        public void SaveBuyInfo(BuyerSaveModel buyerInfo, string operatorID)
        {
            // Exceptions are rethrown, so the caller learns when the update or the log insert
            // fails.
            try
            {
                // Maps the model onto bill columns: LinkMan to Receiver, LinkTel to Tel,
                // LinkMobile to MTel. GetHHBuyInfo reads them back under those same alias names.
                // The update and the log insert run in one batch.
                string sql = @" UPDATE Plu_FreePrintBill SET AreaID = @AreaID,Province = @Province,City = @City,District = @District,
									Address = @Address,PostCode = @PostCode,
									Receiver = @LinkMan,Tel = @LinkTel,MTel = @LinkMobile
									WHERE BillNO = @BillNO 
                                INSERT INTO Plu_FreePrintLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'保存买家信息',@OperatorID)";

                Db.AddParameter("@AreaID", buyerInfo.AreaID);
                Db.AddParameter("@Province", buyerInfo.Province);
                Db.AddParameter("@City", buyerInfo.City);
                Db.AddParameter("@District", buyerInfo.District);
                Db.AddParameter("@Address", buyerInfo.Address);
                Db.AddParameter("@LinkMan", buyerInfo.LinkMan);
                Db.AddParameter("@LinkMobile", buyerInfo.LinkMobile);
                Db.AddParameter("@LinkTel", buyerInfo.LinkTel);
                Db.AddParameter("@PostCode", buyerInfo.PostCode);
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
        #endregion

        #region 保存买家备注
        /// <summary>
        /// 保存买家备注
        /// </summary>
        /// <param name="remarkInfo"></param>
        public void SaveRemark(RemarkSaveModel remarkInfo, string operatorID)
        {
            // Exceptions are rethrown, as in SaveBuyInfo.
            try
            {
                // Both stored remarks are replaced by the model's values, and the log row is
                // written in the same batch.
                string sql = @" UPDATE Plu_FreePrintBill SET Remark = @Remark,Remark2 = @Remark2 
									WHERE BillNO = @BillNO 
                                INSERT INTO Plu_FreePrintLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),'保存备注信息',@OperatorID)";

                Db.AddParameter("@Remark", remarkInfo.Remark);
                Db.AddParameter("@Remark2", remarkInfo.Remark2);
                Db.AddParameter("@BillNO", remarkInfo.BillNO);
                Db.AddParameter("@OperatorID", operatorID);

                Db.ExecuteNonQuerySQL(sql);

            }
            catch (Exception)
            {
                throw;
            }

        }
        #endregion

        /// <summary>
        /// 更新打印日志
        /// </summary>
        /// <param name="listLog"></param>
        /// <returns></returns>
        public ResultData UpdatePrintInfo(string billNos, PrintList printData, string operatorID)
        {
            // Failures end up in IsSuccess rather than as an exception, so callers must check the
            // flag.
            ResultData result = new ResultData();
            try
            {
                string spSqlLog = @" INSERT INTO Plu_FreePrintLog (BillNO,LogDate,Content,OperatorID) VALUES (@BillNO,GetDate(),@Content,@OperatorID) ";

                string content = string.Empty;
                string printTypeTxt = string.Empty;
                string mutTxt = string.Empty;

                // Every print type except Logistics, which only records waybill numbers, marks all
                // listed bills as printed. billNos passes through ToIdList first, so "3,x,4"
                // updates bills 3 and 4.
                if (printData.ExpressPrintType != (int)E_ExpressPrintType.Logistics)
                {
                    string spSql = @" Update Plu_FreePrintBill Set IsLogisticsPrint = 1 WHERE BillNO IN ({0}) ";

                    Db.ExecuteNonQuerySQL(string.Format(spSql, ToIdList(billNos)));
                }

                string[] billsNo = billNos.Split(',');
             
                // Writes one log row per printed item. The content is the repeat reason (only for
                // a reprint), then the multi-parcel marker (when IsMult is set), then the text for
                // the print type. Example: a reprint with reason R, type LogisticsPrint, type name
                // N and code C gives R, the marker, then N and C in brackets.
                foreach (PrintLog item in printData.ListPrint)
                {
                    printTypeTxt = item.IsRepeat ? printData.RepeatPrintReason : "";
                    mutTxt = printData.IsMult ? "一单多包裹" : "";
                    if (printData.ExpressPrintType == (int)E_ExpressPrintType.Logistics)
                    {

                        content = printTypeTxt + string.Format("{2} 【{0}】仅填写物流单号【{1}】", item.LogistBTypeName, item.LogistBillCode, mutTxt);
                    }
                    if (printData.ExpressPrintType == (int)E_ExpressPrintType.LogisticsPrint)
                    {
                        content = printTypeTxt + string.Format("{2} 【{0}】填写物流单号并打印【{1}】", item.LogistBTypeName, item.LogistBillCode, mutTxt);
                    }
                    if (printData.ExpressPrintType == (int)E_ExpressPrintType.Print)
                    {
                        content = printTypeTxt + string.Format("{2} 【{0}】仅打印物流单【{1}】", item.LogistBTypeName, item.LogistBillCode, mutTxt);
                    }

                    Db.AddParameter("@BillNO", item.BillNO);
                    Db.AddParameter("@OperatorID", operatorID);
                    Db.AddParameter("@Content", content);

                    Db.ExecuteNonQuerySQL(spSqlLog);
                }
                // Stamps the current time on the package row whose code and bill match the printed
                // item. Items without such a row change nothing.
                string sqlPrint = " update Plu_FreePrintPackage set PrintDate = @PrintDate where PackageCode = @PackageCode AND BillNO = @BillNO ";

                foreach (PrintLog printInfo in printData.ListPrint)
                {
                    Db.AddParameter("@BillNO", printInfo.BillNO);
                    Db.AddParameter("@PrintDate", DateTime.Now);
                    Db.AddParameter("@PackageCode", printInfo.LogistBillCode);

                    Db.ExecuteNonQuerySQL(sqlPrint);
                }

                result.IsSuccess = true;

                return result;
            }
            catch (Exception)
            {
                // Any exception becomes IsSuccess false. Statements that already ran before the
                // failure are not undone here.
                result.IsSuccess = false;
                return result;
            }
        }


        #region 查询快递面单打印信息
        /// <summary>
        /// 查询快递面单打印信息
        /// </summary>
        /// <param name="billNos">订单内码列表</param>
        /// <param name="queryParam">包含层数信息，如果是针对已有物流单号，并且打印层数为1，则传null</param>
        /// <returns></returns>
        public List<PrintData> QueryPrintList(List<long> billNos, PrintQueryParam queryParam = null)
        {
            string sql = string.Empty;
            // Builds one multi-row INSERT for the @BillNOList table variable declared in the main
            // query; the query's {0} slot receives this text.
            StringBuilder strList = new StringBuilder("INSERT INTO @BillNOList VALUES");
            foreach (long billNo in billNos)
            {
                // A null queryParam counts as PackageCount 0. PackageCount 0 adds each bill once.
                // A count of N adds it N times,
                // so the join returns N rows per bill: bills 5 and 6 with PackageCount 2 give four
                // rows.
                if (queryParam == null || queryParam.PackageCount == 0)
                {
                    strList.AppendFormat("({0}),", billNo);
                }
                else
                {
                    for (int i = 0; i < queryParam.PackageCount; i++)
                    {
                        strList.AppendFormat("({0}),", billNo);
                    }
                }
            }
            // Removes the comma after the last tuple, giving for example "VALUES(5),(6)".
            string strBillList = strList.ToString().TrimEnd(',');

            // The inner joins keep a bill only if its sender row resolves through district, city
            // and province in Plu_Area_Sys. The logistics type join is a left join, so a bill
            // without a type still appears, with null type fields. PackageCount counts the bill's
            // stored package rows, and ObjectID and PackageCode fall back to the bill's own values
            // when no package joins.
            sql = @"    DECLARE @BillNOList TABLE(BillNO BIGINT,RID INT IDENTITY(1,1)) {0}
                        SELECT express.BillNO AS EShopBillCode,GetDATE() AS PayTime,GetDATE() AS ECreateTime, express.BillNO AS BillNO,express.BillNO AS BillCode, LogistBTypeCode AS BTypeCode,LogistBTypeCode,LogistBTypeName AS BTypeName,LogistBTypeName,0.00 AS Size,0.00 AS Weight, express.Receiver, express.MTel, express.Tel,
                            express.Province,express.City,express.District,express.Address,LogistBillCode,IsLogisticsPrint,LogisticsPrintDate,EShopID ,express.TemplateID ,SFDestinationCode ,DestAllocateName ,
                            DestAllocateId ,OrderSerialNo ,SourcetSortCenterName ,
                            OriginalCrossCode ,TargetSortCenterName ,DestinationCrossCode ,
                            SiteName ,Road ,Aging ,SecondSegmentCode ,
                            ThirdSegmentCode ,GatherCenterCode ,GatherCenterName,express.TypeID,ProductCode,isnull(Pack.ObjectID,express.billno) AS ObjectID,
                            whsarea.Tel AS PostTel,whsarea.Sender AS PostLinkMan,
                            Province.AreaName AS PostProvince,City.AreaName AS PostCity,District.AreaName AS PostDistrict,whsarea.Address AS PostAddress,
                            Province.AreaName + ' ' + City.AreaName + ' ' + District.AreaName + ' ' + whsarea.Address AS PostFullAddr,
                            express.Province + ' ' + express.City + ' ' + express.District + ' ' + express.Address AS FullAddr,
                            express.SendProvince,express.SendCity,express.SendDistrict,express.SendAddress,
                            express.SendProvince + ' ' + express.SendCity + ' ' + express.SendDistrict + ' ' + express.SendAddress AS SendFullAddr,
                            (select COUNT(1) from Plu_FreePrintPackage p Where p.BillNO = express.BillNO) PackageCount,ISNULL(Pack.PackageCode,express.LogistBillCode) AS PackageCode  
                                FROM dbo.Plu_FreePrintBill express 
                            INNER JOIN @BillNOList l ON express.BillNO = l.BillNO 
							LEFT JOIN Plu_LogistBtype btype on express.LogistBTypeID = btype.LogistBTypeID 
                            INNER JOIN dbo.Plu_SenderInfo whsarea ON express.SenderID = whsarea.SenderID
							INNER JOIN Plu_Area_Sys District on whsarea.AreaID = District.AreaID 
							INNER JOIN Plu_Area_Sys City on District.ParID = City.AreaID 
							INNER JOIN Plu_Area_Sys Province on City.ParID = Province.AreaID 
                             ";

            // 增加物流公司筛选
            string temp = string.Empty;
            // Each requested code becomes its own parameter (@LogisticsCode0, @LogisticsCode1 and
            // so on), and the names are collected for the IN list below.
            if (queryParam != null && queryParam.logisticsCode != null && queryParam.logisticsCode.Count > 0)
            {
                int codeIndex = 0;
                foreach (string item in queryParam.logisticsCode)
                {
                    temp += "@LogisticsCode" + codeIndex + ",";
                    Db.AddParameter("@LogisticsCode" + codeIndex, item);
                    codeIndex++;
                }
                temp = temp.TrimEnd(',');

            }
            // With isGetData, the query returns one row per package whose code is in the requested
            // list. Otherwise only the package that carries the bill's current LogistBillCode is
            // left-joined.
            string condition = queryParam != null && queryParam.isGetData ? " and Pack.PackAgeCode in ( " + temp + " ) " : string.Empty;
            string str = queryParam != null && queryParam.isGetData ? " Inner Join Plu_FreePrintPackage Pack on express.billno=Pack.billno" : " Left Join Plu_FreePrintPackage Pack on express.billno=Pack.billno and express.LogistBillCode=Pack.PackAgeCode";
            sql += str + condition;

            DataTable dt = new DataTable();
            // Format runs after the join text is appended. That text has no braces, so {0} is the
            // only slot and it receives the INSERT built above.
            dt = Db.ExecuteSQL(string.Format(sql, strBillList));

            // PrintData and ExpressModel are both mapped from the same rows, while details come
            // from QueryPrintDetail using the comma list of requested bills.
            List<PrintData> listPrintData = ConvertToList<PrintData>(dt); //快递单信息列表
            List<PrintDetail> listPrintDetail = QueryPrintDetail(ConvertToString(billNos)); //快递单明细列表
            List<ExpressModel> listExpressModel = ConvertToList<ExpressModel>(dt) ?? new List<ExpressModel>();
            foreach (PrintData bill in listPrintData)
            {
                // Details are matched on EShopBillCode, which both queries fill with BillNO. They
                // are copied into new objects, so each PrintData row, including repeated rows of
                // one bill, holds its own instances.
                var details = from t in listPrintDetail
                              where t.EShopBillCode == bill.EShopBillCode
                              select new PrintDetail()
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
                              };   //最终使用的明细列表
                // A fresh list per row keeps repeated rows of one bill from sharing or doubling
                // their details.
                bill.Details = new List<PrintDetail>();
                bill.Details.AddRange(details);
                // Find returns the first ExpressModel with this BillNO, so all repeated rows of a
                // bill share the model built from its first row.
                bill.ExpressModel = listExpressModel.Find(delegate (ExpressModel c) { return c.BillNO == bill.BillNO; });
                // Type 2 bills use the send address stored on the bill instead of the sender's
                // area-based address. This step must run before the EShop copies below so they
                // pick up the overridden values.
                if (bill.TypeID == 2) //第三方合仓
                {
                    bill.PostCity = bill.SendCity;
                    bill.PostProvince = bill.SendProvince;
                    bill.PostDistrict = bill.SendDistrict;
                    bill.PostAddress = bill.SendAddress;
                    bill.PostFullAddr = bill.SendFullAddr;
                }
                // The EShop sender fields always end equal to the final Post fields.
                bill.EShopCity = bill.PostCity;
                bill.EShopProvince = bill.PostProvince;
                bill.EShopDistrict = bill.PostDistrict;
                bill.EShopAddress = bill.PostAddress;
                bill.EShopFullAddr = bill.PostFullAddr;
                bill.EShopLinkMan = bill.PostLinkMan;
                bill.EShopTel = bill.PostTel;

            }
            return listPrintData;
        }//end QueryPrintList
        #endregion

        /// <summary>
        /// 更新快递单物流单号
        /// </summary>
        /// <param name="successData"></param>
        /// <param name="operatorID"></param>
        /// <param name="expressPrintType"></param>
        /// <param name="logistWrite"></param>
        /// <param name="queryParam"></param>
        public void UpdateLogisticsNo(List<PrintData> successData, string operatorID, int expressPrintType, int logistWrite, PrintQueryParam queryParam = null)
        {
            // The {0} slot takes the optional IsMultPackage assignment. The trailing INSERT sits
            // in an SQL comment and does not run.
            string sqlExpress = @" UPDATE dbo.Plu_FreePrintBill SET LogistBillCode = @LogistBillCode,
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

            // item.ExpressModel is read unconditionally for the parameters, so each item needs one
            // set, as QueryPrintList does when a row with that BillNO exists.
            foreach (var item in successData)
            {
                string multSql = "";
                int mult = 0;
                // 将多包裹字段的更新移到这里
                if (queryParam != null)
                {
                    // A bill is multi-parcel if it already is, if more than one package was
                    // requested, or if it has at least one package and IsMult is set. Example:
                    // IsMultPackage 0, requested count 1, item.PackageCount 0 and IsMult true give
                    // 0. AddLogistBillCode applies the same rule.
                    if ((item.IsMultPackage == 1 || queryParam.PackageCount > 1) || (item.PackageCount == 1 && queryParam.IsMult || item.PackageCount > 1 && queryParam.IsMult))
                    {
                        mult = 1;
                    }
                    // Without queryParam, the IsMultPackage column is left untouched.
                    multSql = " , IsMultPackage = @IsMultPackage ";
                    Db.AddParameter("@IsMultPackage", mult);
                }
                Db.AddParameter("@LogistBillCode", item.LogistBillCode);
                Db.AddParameter("@BillNO", item.BillNO);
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
                Db.ExecuteNonQuerySQL(string.Format(sqlExpress, multSql));

                // Package rows are maintained only when queryParam is given and the type is not
                // Print, i.e. only when a waybill number is being written.
                if (queryParam != null && expressPrintType != (int)E_ExpressPrintType.Print)
                {
                    // A single-parcel bill loses its existing package rows before the new one is
                    // added; an empty code clears them as well.
                    if (mult == 0)
                    {
                        DBUtils.Delete<ExpressPackage>(this, "Plu_FreePrintPackage",
                            new ExpressPackage() { ExpressID = item.BillNO }, "ExpressID");
                    }
                    // 仅填写物流单号存储包裹信息
                    if (string.IsNullOrEmpty(item.LogistBillCode))
                    {
                        DBUtils.Delete<ExpressPackage>(this, "Plu_FreePrintPackage",
                            new ExpressPackage() { ExpressID = item.BillNO }, "ExpressID");
                    }

                    // 增加是否存入包裹信息表的判断，已有当前的直接更新物流单号，无新增
                    if (item.ExpressModel == null || item.ExpressModel.TemplateID <= 0 || item.ExpressModel.ListPackage == null || item.ExpressModel.ListPackage.Count <= 1)
                    {
                        // Runs when the model has no template, or has no more than one package in
                        // ListPackage. It inserts the package row and refreshes IsMultPackage and
                        // the bill's main code.
                        AddLogistBillCode(item, queryParam.PackageCount, queryParam.TemplateID, queryParam.IsMult);
                    }
                }

            }
        }


        /// <summary>
        /// Adds one package row for the bill, then recomputes IsMultPackage and points the bill's
        /// LogistBillCode at its earliest package. Count, TemplateID and IsMult come from the print
        /// query parameters.
        /// </summary>
        public void AddLogistBillCode(PrintData list, int Count, int TemplateID, bool IsMult)
        {
            List<ExpressPackage> packageList = new List<ExpressPackage>();
            // ExpressID and BillNO both take the bill number, a null ObjectID is stored as an
            // empty string, and Type is 0.
            packageList.Add(new ExpressPackage()
            {
                ExpressID = list.BillNO,
                BillNO = list.BillNO,
                PackageCode = list.LogistBillCode,
                PrintDate = DateTime.Now,
                Weight = list.Weight,
                FreightTotal = list.FreightTotal,
                WeightStatus = list.WeightStatus,
                SendStatus = list.SendStatus,
                ZTID = list.ZTID,
                TemplateID = TemplateID,
                ObjectID = (list.ObjectID == null ? string.Empty : list.ObjectID),
                Type = 0,
            });
            int mult = 0; //是否一单多包
            // Same multi-parcel rule as UpdateLogisticsNo, with Count as the requested package
            // count.
            if (list.IsMultPackage == 1 || Count > 1 || (list.PackageCount == 1 && IsMult) || (list.PackageCount > 1 && IsMult))
            {
                mult = 1;
            }
            else
            {
                // For a single-parcel bill, every existing package row with this BillNO is deleted
                // first, so the inserted row becomes its only package.
                DBUtils.Delete<ExpressPackage>(this, "Plu_FreePrintPackage", packageList[0], "BillNO");
            }
            DBUtils.InsertList<ExpressPackage>(this, "Plu_FreePrintPackage", packageList, "ID", "ZTID");

            // IsMultPackage is written on every call, so the bill always reflects the rule
            // evaluated just above.
            string sql = @"update Plu_FreePrintBill set IsMultPackage = @IsMultPackage where Billno=@billnos";
            Db.AddParameter("@billnos", list.BillNO);
            Db.AddParameter("@IsMultPackage", mult);
            Db.ExecuteNonQuerySQL(sql);
            // The bill's main code becomes the package with the lowest ID. Example: a multi-parcel
            // bill with package ID 10 code A and new ID 11 code B keeps A, while a single-parcel
            // bill takes the new code. @billnos is added again before this second statement.
            string sqlBill = @" update Plu_FreePrintBill set LogistBillCode = (select Top 1 PackageCode from Plu_FreePrintPackage where billno = @billnos order by ID asc) where billno = @billnos ";
            Db.AddParameter("@billnos", list.BillNO);
            Db.ExecuteNonQuerySQL(sqlBill);

        }

        /// <summary>
        /// 查询快递面单打印信息-明细
        /// </summary>
        /// <param name="billNos"></param>
        /// <returns></returns>
        public List<PrintDetail> QueryPrintDetail(string billNos)
        {
            string sql = string.Empty;

            // Returns one placeholder detail per bill: empty goods fields, quantity 1, and
            // EShopBillCode set to BillNO so QueryPrintList can match it.
            sql = @" SELECT express.BillNO AS EShopBillCode,'' AS GoodsName,'' AS GoodsCode,'' AS GoodsInfo,
                            1 AS UnitQty,'' AS UnitName,'' AS Spec,'' AS Model,'' Unit,1 AS Qty
                        FROM Plu_FreePrintBill express
                        WHERE express.BillNO IN ({0}) ";

            // ToIdList keeps only numeric ids, so stray text in billNos is dropped rather than
            // spliced into the IN list.
            DataTable dt = Db.ExecuteSQL(string.Format(sql, ToIdList(billNos)));
            List<PrintDetail> tmpList = ConvertToList<PrintDetail>(dt);

            return tmpList;
        }

        /// <summary>
        /// Joins bill numbers with commas, skipping any that have an entry in listError; null or
        /// empty input gives an empty string. Example: [1, 2, 3] with an error for 2 gives "1,3".
        /// </summary>
        private string ConvertToString(List<long> listBillNo, List<PrintError> listError = null)
        {
            if (listBillNo == null || listBillNo.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (long billNo in listBillNo)
            {
                if (listError == null || listError.Count == 0 || (!listError.Exists(delegate (PrintError c) { return c.BillNO == billNo; })))
                {
                    // A comma is written only once the builder already holds a value, so no
                    // trailing comma needs trimming.
                    sb.AppendFormat("{0}{1}", sb.Length > 0 ? "," : string.Empty, billNo);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 只保留逗号分隔的数字内码
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private static string ToIdList(string ids)
        {
            // Keeps only the comma-separated parts that parse as long and rejoins them. "12,abc,7"
            // becomes "12,7", and null or empty input returns an empty string.
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(ids))
            {
                return string.Empty;
            }
            foreach (string part in ids.Split(','))
            {
                long id;
                // With default settings, long.TryParse accepts surrounding whitespace, so " 7" is
                // kept as 7; empty parts and text are dropped.
                if (long.TryParse(part, out id))
                {
                    sb.AppendFormat("{0}{1}", sb.Length > 0 ? "," : string.Empty, id);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 更新运单起始号
        /// </summary>
        /// <param name="startNo"></param>
        /// <param name="btypeCode"></param>
        public void UpdateLogisticsStartNo(string startNo, string btypeCode)
        {
            // Updates every logistics type row that has this code.
            string sql = " UPDATE Plu_LogistBtype SET StartCode = @StartCode WHERE LogistBTypeCode = @BtypeCode ";
            Db.AddParameter("@StartCode", startNo);
            Db.AddParameter("@BtypeCode", btypeCode);

            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 获取单据物流公司信息
        /// </summary>
        /// <param name="billNos"></param>
        /// <returns></returns>
        public LogisticsModel GetLogisticsInfo(string billNos)
        {
            // The inner join drops bills whose logistics type has no row in Plu_LogistBtype, and
            // the returned code is upper-cased.
            string sql = @"SELECT b.LogistBTypeID AS BTypeID, c.LogistBTypeName AS BTypeName, UPPER(c.LogistBTypeCode) AS BTypeCode FROM dbo.Plu_FreePrintBill b 
				INNER JOIN Plu_LogistBtype c on c.LogistBTypeID = b.LogistBTypeID WhERE b.BillNO IN ({0}) ";
            List<LogisticsModel> listBType = ConvertToList<LogisticsModel>(Db.ExecuteSQL(string.Format(sql, ToIdList(billNos))));
            // Failures are reported as exceptions, not return values: no rows, a type id of 0, or
            // mixed types.
            if (listBType == null || listBType.Count == 0)
            {
                throw new Exception("订单不存在或已删除");
            }
            if (listBType.Exists(delegate (LogisticsModel c) { return c.BTypeID == 0; }))
            {
                throw new Exception("存在未分配物流公司的订单");
            }
            // Compares every pair of rows and throws if any two differ in BTypeID, so on return
            // listBType[0] stands for all requested bills.
            if (listBType.Exists(delegate (LogisticsModel c)
            {
                return listBType.Exists(delegate (LogisticsModel b) { return b.BTypeID != c.BTypeID; });
            }))
            {
                throw new Exception("请选择相同物流公司的订单");
            }
            return listBType[0];
        }

        /// <summary>
        /// 获取打印状态
        /// </summary>
        /// <param name="billNos"></param>
        /// <returns></returns>
        public IHashObjectList GetPrintStatus(string billNos)
        {
            // Ids pass through ToIdList before being spliced in, and each returned row carries
            // BillNO and PrintStatus.
            string sql = string.Format(@"SELECT BillNO, PrintStatus FROM Plu_FreePrintBill WHERE BillNO IN ({0}) ", ToIdList(billNos));
            return Db.Select(sql);
        }        
       
        /// <summary>
        /// 获取换货单买家信息
        /// </summary>
        /// <param name="billNO"></param>
        /// <returns></returns>
        public IHashObject GetHHBuyInfo(long billNO)
        {
            // The column aliases match the field names SaveBuyInfo reads from its model, and
            // AreaName joins province, city and district with hyphens.
            string sql = @" SELECT AreaID ,Province ,City ,District ,Province + '-' + City + '-' + District AS AreaName ,Address  ,Receiver AS LinkMan ,Tel AS LinkTel ,
                                MTel As LinkMobile,Remark,Remark2,PostCode FROM dbo.Plu_FreePrintBill WHERE BillNO = @BillNO";

            Db.AddParameter("@BillNO", billNO);

            return Db.SelectFirstRow(sql);
        }

        /// <summary>
        /// 获取订单包裹
        /// </summary>
        /// <param name="billNO"></param>
        /// <returns></returns>
        public IHashObjectList GetPackageInfo(long billNO)
        {
            // Joins each package row to its bill and adds a constant mul column of 0. SELECT *
            // returns the columns of both tables, so names such as BillNO appear twice.
            string sql = @"SELECT 0 mul,* FROM Plu_FreePrintPackage expresslog 
                    inner join Plu_FreePrintBill info on expresslog.BillNO = info.BillNO WHERE info.BillNO = @BillNO ";

            Db.AddParameter("@BillNO", billNO);

            return Db.Select(sql);

        }

        /// <summary>
        /// 取消物流
        /// </summary>
        /// <param name="ExpressID"></param>
        /// <returns></returns>
        public ResultData CancelLogistics(ExpressPackage model, PrintData item, bool isCancel, int logistWrite, string operatorID)
        {
            ResultData result = new ResultData();

            try
            {
                // The package removal and the cancel log row commit together; on failure both are
                // rolled back and the exception is rethrown.
                Db.BeginTransaction();

                #region 根据物流单打印情况判断是否删除订单

                string strSQL = string.Empty;

                #region SQL

                string strWhere = "PackageCode=@PackageCode";
                // Counts the bill's packages of a type other than 2 before deleting. More than
                // two: only updateBill runs. Exactly two: IsMultPackage is cleared, then
                // updateBill runs. Otherwise IsMultPackage is cleared and LogistBillCode emptied.
                // In every branch, the package with the cancelled code is deleted afterwards.
                strSQL = @"if exists(select COUNT(1) from Plu_FreePrintPackage where BillNO=@BillNo and type!=2  group by BillNO having COUNT(1)>2) 
                        begin   {0}  end 
                        else if exists(select COUNT(1) from Plu_FreePrintPackage where BillNO=@BillNo  and type!=2  group by BillNO having COUNT(1)=2 ) 
                        begin  
                            update Plu_FreePrintBill set IsMultPackage = 0 where BillNO = @BillNo {0} 
                        end 
                        else 
                        begin 
                            update Plu_FreePrintBill set IsMultPackage = 0,LogistBillCode = '' where BillNO = @BillNo 
                            {2}
                        end  
                            delete Plu_FreePrintPackage where BillNO=@BillNo  and    {1}     
                            --UPDATE PD_EShopOrderExpress SET MBStatus = @MBStatus, LastModifyTime = @LastModifyTime WHERE BillNO = @BillNO and ID=@expressid and WaybillCode=@PackageCode ";

                // If the bill's main code is the one being cancelled, it becomes the code of the
                // second package by ID. This runs before the DELETE, so the cancelled row still
                // counts. Example: packages ID 1 A, 2 B, 3 C with main code A; cancelling A sets
                // the code to B, then A is deleted.
                string updateBill = @"if exists(select 1 from Plu_FreePrintBill where BillNO = @BillNo and LogistBillCode = @PackageCode) 
                                        update Plu_FreePrintBill set LogistBillCode = (select top 1 PackageCode from (select top 2 * from Plu_FreePrintPackage where BillNO = @BillNo and type!=2 order by ID )t order by ID desc) 
                                            where BillNO = @BillNo and LogistBillCode = @PackageCode";
                string updateStatus = string.Empty;

                #endregion

                // {0} takes updateBill, {1} the package filter used by the DELETE, and {2}
                // updateStatus, which is empty.
                strSQL = string.Format(strSQL, updateBill, strWhere, updateStatus);
                Db.AddParameter("@BillNo", model.BillNO);
                Db.AddParameter("@PackageCode", model.PackageCode);
                Db.AddParameter("@expressid", model.ExpressID);
                Db.ExecuteNonQuerySQL(strSQL);

                #endregion

                #region 增加物流取消日志

                string spLog = string.Empty;
                spLog = @" INSERT INTO Plu_FreePrintLog (BillNO,LogDate,OperatorID,Content) 
                    VALUES (@BillNO,@LogDate,@OperatorID,@Content) ";
                Db.AddParameter("@BillNO", model.BillNO);
                Db.AddParameter("@LogDate", DateTime.Now);
                // The log text names the logistics type taken from item and the cancelled package
                // code.
                Db.AddParameter("@Content", "取消【" + item.BTypeName + "】电子面单【" + model.PackageCode + "】");
                Db.AddParameter("@OperatorID", operatorID);

                Db.ExecuteNonQuerySQL(spLog);

                #endregion

                Db.CommitTransaction();
            }
            catch (Exception)
            {
                // The rollback runs before the rethrow, so a failed cancel leaves neither the
                // deletion nor the log row behind.
                Db.RollbackTransaction();
                throw;
            }

            return result;
        }

        /// <summary>
        /// 订单操作日志
        /// </summary>
        /// <param name="billNO"></param>
        /// <returns></returns>
        public DataTable GetLogInfo(long billNO)
        {

            string strYGName = string.Empty;
            string strYG = string.Empty;
            // {0} is the operator name column and {1} the join to the operator table. The INNER
            // JOIN drops log rows whose operator is not found, and the newest entries come first.
            string sqllog = "SELECT BillNO,LogDate,Content,{0} AS OperatorName FROM Plu_FreePrintLog expresslog\r\n\t\t                   {1}  WHERE BillNO = @BillNO ORDER BY LogDate DESC ";
            Db.AddParameter("@BillNO", billNO);
            //零售
            if (DefaultSetting.Product == ERPProduct.erpLS || DefaultSetting.Product == ERPProduct.erpDS)
            {
                // The table and id column depend on DefaultSetting.Product: employee by etypeid
                // here, employee by typeid in the next group, and T_GBL_LoginUser by etypeid in
                // the last.
                strYGName = " emp.efullname ";
                strYG = " INNER JOIN employee emp ON expresslog.OperatorID = emp.etypeid ";
            }
            //标准版
            if (DefaultSetting.Product == ERPProduct.erpQJ || DefaultSetting.Product == ERPProduct.erpTL || DefaultSetting.Product == ERPProduct.erpTH || DefaultSetting.Product == ERPProduct.erpQJ_Old)
            {
                strYGName = " emp.Fullname ";
                strYG = " INNER JOIN employee emp ON expresslog.OperatorID = emp.typeid ";
            }
            //渠道分销
            if (DefaultSetting.Product == ERPProduct.QDFX || DefaultSetting.Product == ERPProduct.ERPQDFXZT)
            {
                strYGName = " emp.Fullname ";
                strYG = " INNER JOIN T_GBL_LoginUser emp ON expresslog.OperatorID = emp.etypeid ";
            }

            string sql = string.Format(sqllog, strYGName, strYG);

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// A null or empty table, and a null result from ConvertUtils, both yield an empty list, so
        /// callers never receive null.
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            List<T> list = dt != null && dt.Rows.Count > 0 ? ConvertUtils.DataTableToList<T>(dt) : new List<T>();
            if (list == null)
            {
                list = new List<T>();
            }

            return list;
        }
    }
}
