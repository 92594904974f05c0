/*
 * Handles express label printing for orders. It loads each order's print data through the DAL,
 * fills in derived fields such as dates, the combined phone field and the trimmed full address,
 * and calls a remote offline-print service for logistics numbers. Each remote call posts a JSON
 * entity with a method name through HttpHelper.DoPost. A response Code of 0 counts as success:
 * successData is written back through the DAL and errorData goes back to the caller in CustomData.
 * Any other code throws with the service message. QueryPrintList is the shared loader for
 * GetPrintData, UpdateLogisticsNo and ModifyLogisticInfo. ModifyLogisticInfo and
 * ContinueModifyLogisticInfo both end in SaveLogisticsInfo, and the static print-field list is
 * shared by every instance.
 */
namespace SellaTix.BLL.ExpressPrint
{
    using SellaTix.DAL.ExpressPrint;
    using SellaTix.Model.ExpressPrint;
    using SellaTix.Model.Model;
    using SellaTix.Model.Response.ExpressPrint;
    using SellaTix.Model.WMS;
    using SellaTix.Utils;
    using Carpa.Web.Script;
    using StructureMap;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using SellaTix.Model.Entity.ExpressPrint;
    using System.Data.SqlClient;
    using SellaTix.BLL.SysSet;
    using D9.Cache;
    using Newtonsoft.Json;
    using System.Data.OleDb;
    using SellaTix.Model.SysSet;
    using SellaTix.BLL.Report;
    using SellaTix.Model.Enumeration;

    /// <summary>
    /// Derives from SpReportBLLParent, which supplies the DAL instance and CreateDbHelper used by
    /// every data-access call below.
    /// </summary>
    [PluggableAttribute("CustomExpressPrintManage")]
    [AutoCreateDAL]
    public class CustomExpressPrintManageBLL : SpReportBLLParent<CustomExpressPrintManageDAL, CustomExpressPrintManageQueryModel>
    {
        /// <summary>
        /// Static, so one list is shared by all instances and threads. It is filled once by the
        /// static constructor and never changed afterwards in this class.
        /// </summary>
        private static List<PrintConfig> listPrintConfig;
        /// <summary>
        /// Returns the shared list itself rather than a copy, so anything a caller adds or removes
        /// is seen by every later reader.
        /// </summary>
        public static List<PrintConfig> ListPrintConfig
        {
            get
            {
                return listPrintConfig;
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so ListPrintConfig is already populated by the
        /// time any code reads it.
        /// </summary>
        static CustomExpressPrintManageBLL()
        {
            InitPrintConfig();
        }

        private static void InitPrintConfig()
        {
            listPrintConfig = new List<PrintConfig>();
            // Adds one PrintConfig per PrintConfigKey value, in the order Enum.GetValues returns
            // them (ascending underlying value). FieldName is the enum member's name and
            // PrintField is its display text from EnumDescription.
            foreach (PrintConfigKey fieldright in Enum.GetValues(typeof(PrintConfigKey)))
            {
                EnumDescription des = EnumDescription.GetField(fieldright);
                listPrintConfig.Add(new PrintConfig
                {
                    FieldName = fieldright.ToString(),
                    PrintField = des.EnumDisplayText
                });
            }
        }

        /// <summary>
        /// Overrides the base list query to add a computed action column after the DAL has filled
        /// the table.
        /// </summary>
        public override void QueryListData(CustomExpressPrintManageQueryModel queryParams, ResultData result)
        {
            DataTable dt = DAL.QueryListData(queryParams);
            // The column is added after the query, so the SQL does not return it, and it must
            // exist before the loop below writes to it.
            dt.Columns.Add("LogisticsAction", typeof(string));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A DBNull cell turns into an empty string through ToString, so it counts as blank
                // in the check below.
                string logistBillCode = dt.Rows[i]["LogistBillCode"]?.ToString();
                string logistBTypeCode = dt.Rows[i]["LogistBTypeCode"]?.ToString();

                // The fixed label is set only when both the logistics bill code and the logistics
                // company code are non-blank. Otherwise the cell holds an empty string.
                dt.Rows[i]["LogisticsAction"] = (!string.IsNullOrWhiteSpace(logistBillCode) && !string.IsNullOrWhiteSpace(logistBTypeCode)) ? "查看" : "";
            }
            result.Data = dt;
        }

        public string LogistBillStartCode(string btypeCode)
        {
            string logistBillStartCode = string.Empty;
            // The lambda assigns the captured local, so the method returns whatever the DAL
            // produced inside CreateDbHelper. The empty-string default survives only if the lambda
            // never assigns it.
            CreateDbHelper(db => logistBillStartCode = DAL.LogistBillStartCode(btypeCode));
            return logistBillStartCode;
        }

        public IHashObject GetBuyInfo(long billNO)
        {
            IHashObject re = new HashObject();
            // Same capture pattern: the new HashObject is replaced by the DAL result.
            CreateDbHelper(db => re = DAL.GetHHBuyInfo(billNO));
            return re;
        }

        public DataTable GetLogInfo(long billNO)
        {
            DataTable re = new DataTable();
            // Same capture pattern: the empty DataTable is replaced by the DAL result.
            CreateDbHelper(db => re = DAL.GetLogInfo(billNO));
            return re;
        }

        /// <summary>
        /// Loads the packages of one bill and adds a cancel action column to the packages that may
        /// be cancelled.
        /// </summary>
        public IHashObjectList GetPackageInfo(long billNO)
        {
            IHashObjectList re = new HashObjectList();
            CreateDbHelper(db => re = DAL.GetPackageInfo(billNO));

            for (int i = 0; i < re.Count; i++)
            {
                // Packages whose Type is 2 get no Cancel column. Convert.ToInt32 turns null into
                // 0, so a package with a null Type still gets one.
                if (Convert.ToInt32(re[i]["Type"]) != 2)
                {
                    var fields = new List<DynamicColumnModel>();
                    fields.Add(new DynamicColumnModel { Title = "取消单号" });
                    re[i].Add("Cancel", PageUtils.CreateDynamicColumn(fields));
                }
            }
            return re;
        }

        /// <summary>
        /// Builds the goods print settings afresh from the current global SysConfig.ConfigData on
        /// every call, so each PrintData receives its own object that reflects the configuration at
        /// that moment.
        /// </summary>
        private PrintGoodsCfg GetGoodsPrintConfig()
        {
            SysSetGridModel m = SysConfig.ConfigData;
            return new PrintGoodsCfg
            {
                PrintGoodsCode = m.PrintGoodsNo,
                PrintGoodsName = m.PrintGoodsName,
                PrintModel = m.PrintModel,
                PrintSpec = m.PrintSpec,
                PrintQty = m.PrintQty,
                PrintUnitQtyName = m.UnitQtyName,
                PrintSplitSpace=m.PrintSplitSpace,
                PrintSplitSpaceNum=m.PrintSplitSpaceNum,
                PrintSplitBackslash=m.PrintSplitBackslash
            };
        }

        /// <summary>
        /// Loads the print data for the given bills. For association-interface templates, when
        /// isConfirm is set, it also confirms the logistics numbers with the remote service and
        /// saves the confirmed ones.
        /// </summary>
        public ResultData GetPrintData(List<long> listBillNo, bool isConfirm, ExpressParam param)
        {
            // A null param is replaced with defaults so the property reads below do not throw.
            if (param == null)
            {
                param = new ExpressParam();
            }

            ResultData result = new ResultData();
            // ExpressService is always replaced with a new LogisticsService, whatever the caller
            // passed.
            param.ExpressService = new LogisticsService();

            // CNBuyerAsSender is false when no logistics template is set. PrintType is always true
            // on this path.
            PrintQueryParam queryParam = new PrintQueryParam()
            {
                CNBuyerAsSender = param.LogisticsMould != null && param.LogisticsMould.CNBuyerAsSender,
                MainOrderField = param.OrderField,
                ReCreatePrintSNo = param.ReCreatePrintSNo,
                PackageCount = param.OrderPackageCount,
                isGetData = param.isGetData,
                logisticsCode = param.logisticsCode,
                PrintType = true
            };

            result = QueryPrintList(listBillNo, queryParam);

            List<PrintData> listPrintData = (List<PrintData>)result.Data;
            // With no orders found, the result still holds the empty list and no remote call is
            // made.
            if (listPrintData.Count == 0)
                return result;

            // Only association-interface templates with isConfirm set reach the remote confirm.
            // Every other case returns the loaded print list unchanged.
            if (param.LogisticsMould != null && param.LogisticsMould.TypeID == (int)LogisticsMouldType.AssociationInterface && isConfirm)
            {
                OfflinePrintLogisticsNoConfirmEntity reqeustEntity = new OfflinePrintLogisticsNoConfirmEntity()
                {
                    param = param,
                    reqeustDataList = (List<PrintData>)result.Data
                };
                OfflinePrintLogisticsNoConfirmResponse response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoConfirmResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(reqeustEntity), "offlineprint.logisticsno.confirm", LoginHelper.GetCompanyInfo(true)));
                // On success, Data is replaced by the confirmed orders and CustomData by the
                // failed ones. Callers then get only the remote outcome, not the full print list.
                if (response.Code == 0)
                {
                    if (response.successData.Count != 0)
                    {
                        // The queryParam built above is passed to the DAL so the save uses the
                        // same package-count and order-field settings as the load.
                        CreateDbHelper(db => DAL.UpdateLogisticsNo(response.successData, SessionManager.UserID, param.ExpressPrintType, SysConfig.ConfigData.LogistWrite,queryParam));
                    }

                    result.Data = response.successData;
                    result.CustomData = response.errorData;
                }
                else
                {
                    // On a non-zero code, nothing is written locally and the service message is
                    // raised as an exception.
                    throw new Exception(response.Message.ToString());
                }
            }
            return result;
        }

        public void DeleteBill(List<long> billNOs)
        {
            CreateDbHelper(db => DAL.DeleteBill(billNOs));
        }

        public void SaveBuyInfo(BuyerSaveModel buyerInfo)
        {
            // Records the current session user with the buyer change.
            CreateDbHelper(db => DAL.SaveBuyInfo(buyerInfo, SessionManager.UserID));
        }

        public void SaveRemark(RemarkSaveModel remarkInfo)
        {
            CreateDbHelper(db => DAL.SaveRemark(remarkInfo, SessionManager.UserID));
        }

        /// <summary>
        /// Pushes an edited receiver address to the remote service for the order named by
        /// buyerInfo.BillNO, then saves the returned logistics data locally only if no order
        /// failed.
        /// </summary>
        public ResultData UpdateLogisticsNo(List<long> billNOs, BuyerSaveModel buyerInfo)
        {
            ResultData result = new ResultData();
            bool isError = false;

            List<long> billList = new List<long>();
            billList.Add(buyerInfo.BillNO);
            ResultData queryRe = QueryPrintList(billList, new PrintQueryParam());
            List<PrintData> paramListTemp = (List<PrintData>)queryRe.Data;
            List<PrintError> listError = (List<PrintError>)queryRe.CustomData;

            if (paramListTemp == null || paramListTemp.Count == 0)
            {
                // With no print data, CustomData holds the first failure reason from
                // QueryPrintList, or the fixed fallback message when there are none. IsSuccess
                // keeps its default value.
                result.CustomData = listError != null && listError.Count > 0 ? listError[0].FailReason : "订单不存在或已删除";
                return result;
            }
            List<PrintData> modifyParamList = new List<PrintData>();
            List<PrintError> updateError = new List<PrintError>();
            List<PrintData> uneffectedOrder = new List<PrintData>();
            foreach (PrintData data in paramListTemp)
            {
                // Orders that are not association-interface orders and have no bill code or no
                // active template (TemplateID 0) are set aside. They are neither sent nor saved.
                // Association-interface orders always go on to the remote update.
                if (data.TypeID != (int)LogisticsMouldType.AssociationInterface && (string.IsNullOrWhiteSpace(data.LogistBillCode) || data.ExpressModel == null || data.ExpressModel.TemplateID == 0))
                {
                    uneffectedOrder.Add(data);
                    continue;
                }
                // The buyer's edited contact and address overwrite the loaded values so the remote
                // update carries the new receiver.
                data.Receiver = buyerInfo.LinkMan;
                data.Tel = buyerInfo.LinkTel;
                data.MTel = buyerInfo.LinkMobile;
                data.Province = buyerInfo.Province;
                data.City = buyerInfo.City;
                data.District = buyerInfo.District;
                data.Address = buyerInfo.Address;
                // Each order is sent in its own request. The request's param carries only the
                // order's template TypeID.
                List<PrintData> reqeustDataList = new List<PrintData>();
                reqeustDataList.Add(data);
                //先修改远端
                OfflinePrintLogisticsNoUpdateEntity requestEntity = new OfflinePrintLogisticsNoUpdateEntity()
                {
                    param = new ExpressParam() { LogisticsMould = new LogisticsTemplate() { TypeID = data.TypeID } },
                    reqeustDataList = reqeustDataList
                };
                OfflinePrintLogisticsNoUpdateResponse response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoUpdateResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(requestEntity), "offlineprint.logisticsno.update", LoginHelper.GetCompanyInfo(true)));
                // A non-zero response code records the order as failed.
                if (response.Code == 0)
                {
                    if (response.successData.Count != 0)
                    {
                        modifyParamList.AddRange(response.successData);
                    }

                    if (response.errorData.Count != 0)
                    {
                        updateError.AddRange(response.errorData);
                    }
                }
                else
                {
                    updateError.Add(new PrintError { BillNO = data.BillNO, FailReason = response.Message });
                }
            }

            // A single error from any order stops the local write. Orders the remote service
            // reported as updated are then not saved here either.
            isError = (updateError != null && updateError.Count > 0);
            if (!isError)
            {
                CreateDbHelper(db =>
                {
                    // Saved with a fixed print type of 4 and no query parameters.
                    DAL.UpdateLogisticsNo(modifyParamList, SessionManager.UserID, 4, SysConfig.ConfigData.LogistWrite, null);
                });

                result.IsSuccess = true;
                result.Data = modifyParamList;
                result.CustomData = string.Empty;
            }
            else
            {
                result.IsSuccess = false;
                // Only the first failure reason is returned to the caller.
                result.CustomData = isError ? updateError[0].FailReason : string.Empty;
            }
            return result;
        }

        /// <summary>
        /// 继续修改物流信息（点否按钮后)
        /// </summary>
        /// <param name="listError">不能进行物流修改的物流订单列表</param>
        /// <param name="param">物流修改参数</param>
        /// <returns></returns>
        public ResultData ContinueModifyLogisticInfo(List<PrintError> listError, ModifyLogisticParam param)
        {
            // Retries the modification after the user declines to stop. Errors marked
            // IsMBCancelError are turned into delete requests. All other errors are returned as
            // orders that cannot be modified.
            ResultData result = new ResultData();
            try
            {
                // With no cancel errors, the error list is returned unchanged and nothing is
                // saved.
                if (listError == null || listError.Count == 0 || !listError.Exists(c => c.IsMBCancelError))
                {
                    result.CustomData = listError;
                    return result;
                }

                List<PrintError> cancelErrorList = listError.FindAll(c =>c.IsMBCancelError);
                List<PrintError> canNotModifyList = listError.FindAll(c => !c.IsMBCancelError);
                List<PrintData> listCancel = new List<PrintData>();
                List<long> billNOs = new List<long>();
                // Each cancel error becomes a PrintData that keeps its bill code and logistics
                // company and is flagged IsDeleteExpress.
                cancelErrorList.ForEach(c => listCancel.Add(new PrintData { BillNO = c.BillNO, LogistBillCode = c.LogistBillCode, LogistBTypeID = c.LogistBTypeID, IsDeleteExpress = true }));
                result.CustomData = canNotModifyList;
                // listCancel is passed as both the fallback and the direct-modify list. The empty
                // billNOs is filled by SaveLogisticsInfo with their bill numbers.
                SaveLogisticsInfo(param, billNOs, listCancel, listCancel);
            }
            catch (Exception)
            {
                // Any exception is swallowed. CustomData keeps the split list if it was already
                // set, and otherwise falls back to the original errors.
                result.CustomData = result.CustomData == null ? listError : result.CustomData;
            }
            return result;
        }

        /// <summary>
        /// Changes the logistics company (IsLogistics) or the bill code of the given orders. Orders
        /// whose template is active and whose relevant value changes are either cleared locally or
        /// cancelled remotely first. Cancel failures come back marked for
        /// ContinueModifyLogisticInfo.
        /// </summary>
        public ResultData ModifyLogisticInfo(ModifyLogisticParam param)
        {
            ResultData result = new ResultData();

            ResultData queryRe = new ResultData();
            queryRe = QueryPrintList(param.BillNos.ToList(), new PrintQueryParam());

            List<PrintData> listBillData = (List<PrintData>)queryRe.Data;
            List<PrintError> listErrorData = (List<PrintError>)queryRe.CustomData;
            List<PrintData> listCancel = new List<PrintData>();
            List<long> billNOs = new List<long>();
            List<PrintData> listForModify = new List<PrintData>();
            // CustomData starts with the load errors, so an early return still reports them.
            result.CustomData = listErrorData;

            if (listBillData == null || listBillData.Count == 0)
                return result;

            List<PrintData> billData = param.ListData;
            foreach (PrintData item in listBillData)
            {
                // Each loaded order is matched to the caller's edit by BillNO. Orders without a
                // matching edit are left out of every list.
                PrintData data = billData.Find(c => c.BillNO == item.BillNO);
                if (data == null)
                    continue;
                // Example: with IsLogistics true, a loaded LogistBTypeID of 5 and an edited value
                // of 7, the company has changed. With IsLogistics false, only a different
                // LogistBillCode counts as a change.
                if (item.ExpressModel != null && item.ExpressModel.TemplateID > 0 && (param.IsLogistics && data.LogistBTypeID != item.LogistBTypeID || !param.IsLogistics && data.LogistBillCode != item.LogistBillCode))//开启了物流设置,物流类型必须一致
                {
                    // TypeID 0 or 1 is handled locally. The bill code is cleared when the company
                    // changed, and the edit is flagged for deletion and applied directly. Higher
                    // types must first be cancelled at the remote service.
                    if (item.TypeID <= 1)
                    {
                        data.LogistBillCode = param.IsLogistics && data.LogistBTypeID != item.LogistBTypeID ? string.Empty : data.LogistBillCode;
                        data.IsDeleteExpress = true;
                        listForModify.Add(data);
                    }
                    else
                    {
                        data.IsDeleteExpress = true;
                        item.IsDeleteExpress = true;
                        listCancel.Add(item);
                    }
                }
                else
                {
                    // Orders without an active template, or without a change, are applied directly
                    // and their bill numbers recorded in billNOs.
                    billNOs.Add(item.BillNO);
                    data.LogistBillCode = param.IsLogistics && data.LogistBTypeID != item.LogistBTypeID ? string.Empty : data.LogistBillCode;
                    listForModify.Add(data);
                }
            }

            //目前只有两个类型，先进行物流单号清空
            ResultData cancelResult = CancelLogisticNo(listCancel);
            // CancelLogisticNo leaves Data unset when the service reports no successes, so this
            // can be null before the call below.
            List<PrintData> cancelSuccessList = (List<PrintData>)cancelResult.Data;
            // Only the orders the remote service reported as cancelled are in the success list.
            // If cancelResult.Data was null, AddRange replaces it with a new list.
            AddRange(ref cancelSuccessList, null);

            List<PrintError> errorDataList = (List<PrintError>)cancelResult.CustomData;
            // Failed cancels set ErrorCode to -1 and are marked IsMBCancelError so a later
            // ContinueModifyLogisticInfo call can turn them into deletions.
            if (errorDataList != null && errorDataList.Count > 0)
            {
                result.ErrorCode = -1;
                errorDataList.ForEach(c =>
                {
                    PrintData pprintData = billData.Find(b => b.BillNO == c.BillNO);
                    if (pprintData != null)
                    {
                        // For a bill-code change, the error carries the edited code and keeps its
                        // company. For a company change, the code is emptied and the edited
                        // company is used.
                        c.LogistBillCode = !param.IsLogistics ? pprintData.LogistBillCode : string.Empty;
                        c.LogistBTypeID = !param.IsLogistics ? c.LogistBTypeID : pprintData.LogistBTypeID;
                    }
                    c.IsMBCancelError = true;
                });
            }
            // Merges the cancel failures into the load errors, creating the list if the load
            // returned none.
            AddRange(ref listErrorData, errorDataList);

            if (cancelSuccessList != null && cancelSuccessList.Count > 0)
            {
                // Orders cancelled at the remote service are flagged for deletion and join the
                // direct-modify list.
                cancelSuccessList.ForEach(c => c.IsDeleteExpress = true);
            }
            AddRange(ref listForModify, cancelSuccessList);

            //任何分类的物流信息修改均有暂去不能进行修改的物流HHSALE_B1NO进行过滤
            listBillData.RemoveAll(b => listErrorData.Find(e => b.BillNO == e.BillNO) != null);

            // By now listBillData has lost every order that has an error. SaveLogisticsInfo uses
            // it only when listForModify is empty.
            SaveLogisticsInfo(param, billNOs, listBillData, listForModify);

            // The merged load and cancel errors go back to the caller.
            result.CustomData = listErrorData;
            return result;
        }

        /// <summary>
        /// Writes the logistics change for every affected bill number in one DAL call, inside
        /// CreateDbHelper.
        /// </summary>
        private void SaveLogisticsInfo(ModifyLogisticParam param, List<long> listCancelResult, List<PrintData> billData, List<PrintData> listDirectModify)
        {
            CreateDbHelper(db =>
            {
                // When no orders are marked for direct modification, all loaded orders are used
                // instead.
                if (listDirectModify == null || listDirectModify.Count == 0)
                {
                    listDirectModify = billData;
                }

                // For a company change, every bill code is cleared. These objects are the caller's
                // own, so the caller's lists see the change too.
                if (param.IsLogistics)
                {
                    foreach (PrintData item in listDirectModify)
                    {
                        item.LogistBillCode = string.Empty;
                    }
                }

                // Adds each order's BillNO to the caller's list, skipping numbers already present.
                // Example: listCancelResult [1] and orders 1 and 2 give [1, 2].
                listDirectModify.ForEach(c =>
                {
                    if (!listCancelResult.Contains(c.BillNO))
                    {
                        listCancelResult.Add(c.BillNO);
                    }
                });

                // Nothing is written when the chosen list is empty.
                if (listDirectModify.Count == 0)
                    return;

                // Both branches apply the first entry of param.ListData to every collected bill
                // number, so ListData must hold at least one item.
                if (param.IsBatch)
                {
                    DAL.ModifyLogisticInfo(listCancelResult, param.ListData[0], SessionManager.UserID, SysConfig.ConfigData.LogistWrite);
                }
                else
                {
                    PrintData data = param.ListData[0];
                    DAL.ModifyLogisticInfo(listCancelResult, data, SessionManager.UserID, SysConfig.ConfigData.LogistWrite);
                }
            });
        }

        /// <summary>
        /// Sends the orders to the remote cancel. Data receives the cancelled orders and CustomData
        /// the failures. Either property stays unset when its list is empty.
        /// </summary>
        private ResultData CancelLogisticNo(List<PrintData> listCancel)
        {
            ResultData result = new ResultData();
            // An empty list returns at once without a remote call. Data holds the input list and
            // CustomData an empty error list.
            if (listCancel.Count == 0 || listCancel == null)
            {
                result.Data = listCancel;
                result.CustomData = new List<PrintError>();
                return result;
            }

            ///取消订单物流
            OfflinePrintLogisticsNoCancelEntity reqeustEntity = new OfflinePrintLogisticsNoCancelEntity()
            {
                reqeustDataList = listCancel,
                param = new ExpressParam()
            };
            OfflinePrintLogisticsNoCancelResponse response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoCancelResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(reqeustEntity), "offlineprint.logisticsno.cancel", LoginHelper.GetCompanyInfo(true)));
            // A non-zero code throws, so callers never receive a partial result from a rejected
            // request.
            if (response.Code == 0)
            {
                if (response.errorData.Count > 0)
                {
                    result.CustomData = response.errorData;
                }

                if (response.successData.Count > 0)
                {
                    result.Data = response.successData;
                }
            }
            else
            {
                throw new Exception(response.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Cancels one package of a bill. ErrorCode -1 means the remote cancel returned no
        /// cancelled order, and -2 means the bill was not found.
        /// </summary>
        public ResultData CancelLogistics(ExpressPackage model)
        {
            PrintData item = new PrintData();
            List<PrintData> listData = new List<PrintData>();
            List<long> billnos = new List<long>();
            ResultData re = new ResultData();
            re.IsSuccess = true;

            billnos.Add(model.BillNO);
            PrintQueryParam queryParam = new PrintQueryParam() { IsGetGoodsPrintCfg = true };
            CreateDbHelper(db => listData = DAL.QueryPrintList(billnos, queryParam));
            if (listData != null && listData.Count > 0)
            {
                bool isCancel = true;
                // The package code replaces the loaded bill code so the remote cancel targets this
                // package.
                listData[0].LogistBillCode = model.PackageCode;
                item = listData[0];
                if (item.ExpressModel != null && item.ExpressModel.TemplateID > 0)//开启了物流设置
                {
                    // With an active template, only TypeID values above 1 need the remote cancel.
                    // Lower types and orders without a template are cancelled locally only.
                    if (item.TypeID > 1)
                    {
                        ///取消订单物流
                        re = CancelLogisticNo(listData);

                        // The cancel counts as successful only when the service returned at least
                        // one cancelled order.
                        if (re.Data != null && ((List<PrintData>)re.Data).Count != 0)
                        {
                            isCancel = true;
                        }
                        else
                        {
                            isCancel = false;
                        }
                    }
                }

                if (isCancel)
                {
                    re.IsSuccess = true;
                    // The local package update runs only after a successful remote cancel, or when
                    // none was needed.
                    UpdatePackageInfo(model, item, isCancel);
                }
                else
                {
                    re.IsSuccess = false;
                    re.ErrorCode = -1;
                }
            }
            else
            {
                re.IsSuccess = false;
                re.ErrorCode = -2;
            }
            return re;
        }

        public void UpdatePackageInfo(ExpressPackage model, PrintData item, bool isCancel)
        {
            // Passes the global LogistWrite setting and the session user to the DAL along with the
            // cancel flag.
            CreateDbHelper(db => DAL.CancelLogistics(model, item, isCancel, SysConfig.ConfigData.LogistWrite, SessionManager.UserID));
        }

        /// <summary>
        /// Loads the print data for the given bills and fills in the derived fields the print
        /// templates use.
        /// </summary>
        public ResultData QueryPrintList(List<long> listBillNo, PrintQueryParam queryParam)
        {
            try
            {
                ResultData result = new ResultData();
                List<PrintData> listPrintData = new List<PrintData>();

                CreateDbHelper(db =>
                {
                    listPrintData = DAL.QueryPrintList(listBillNo, queryParam);
                });

                result.Data = listPrintData;
                // With nothing loaded, the list is returned as is, and no derived fields or
                // address trimming are applied.
                if (listPrintData == null || listPrintData.Count == 0)
                {
                    return result;
                }

                // One timestamp is taken for the whole batch, so every order gets the same print
                // date string.
                DateTime now = DateTime.Now;
                foreach (PrintData item in listPrintData)
                {
                    // With isGetData set, the package code replaces the bill code. Otherwise an
                    // empty package code is filled from the bill code.
                    if (queryParam.isGetData)
                    {
                        item.LogistBillCode = item.PackAgeCode;
                    }
                    else
                    {
                        item.PackAgeCode = string.IsNullOrEmpty(item.PackAgeCode) ? item.LogistBillCode : item.PackAgeCode;
                    }
                    item.SendPrintDateStr = StringHelper.FormatDate(now);
                    // Goods settings are attached only when requested. Otherwise the field is
                    // null.
                    item.GoodsPrintCfg = queryParam.IsGetGoodsPrintCfg ? GetGoodsPrintConfig() : null;
                    // Mobile and landline are joined with one space. If either is empty, the
                    // result has a leading or trailing space.
                    item.MTelAndTel = $"{item.MTel} {item.Tel}";
                    item.EShopFullAddr_2 = item.EShopFullAddr;
                    item.EShopLinkMan_2 = item.EShopLinkMan;
                    item.EShopTel_2 = item.EShopTel;
                    // An order with no send date gets an empty string instead of a formatted date.
                    item.SendDateStr = item.SendDate.HasValue ? StringHelper.FormatDate(item.SendDate.Value) : string.Empty;
                    //如果地址中已经有省市区，则去除重复的省市区
                    if (item.Address.StartsWith(item.Province))
                    {
                        // Example: Province "P", City "C", District "D" and Address "PCDX" are
                        // stripped step by step to "X", and FullAddr becomes "PCDX" again. Address
                        // and the region fields must be non-null, because StartsWith throws on
                        // null.
                        item.Address = item.Address.Substring(item.Province.Length);
                    }

                    if (item.Address.StartsWith(item.City))
                    {
                        item.Address = item.Address.Substring(item.City.Length);
                    }

                    if (item.Address.StartsWith(item.District))
                    {
                        item.Address = item.Address.Substring(item.District.Length);
                    }

                    //获取完整地址
                    item.FullAddr = $"{item.Province}{item.City}{item.District}{item.Address}";
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any failure is raised again as a new exception. Only the original message is
                // kept, behind a prefix.
                throw new Exception($"获取打印数据发生异常：{ex.Message}");
            }
        }

        public ResultData UpdatePrintInfo(PrintList printData)
        {
            ResultData re = new ResultData();
            CreateDbHelper(db =>
            {
                // Bill numbers are joined with commas through the PrintMain overload. No error
                // list is passed, so every entry is included.
                string listbill = ConvertToString(printData.ListPrint);
                re = DAL.UpdatePrintInfo(listbill, printData, SessionManager.UserID);
            });
            return re;
        }

        /// <summary>
        /// Returns the Flag the remote service reports for the given logistics company, and throws
        /// on a non-zero code.
        /// </summary>
        public bool CheckLogisticsStt(int logistBTypeID)
        {
            bool re = false;
            OfflinePrintLogisticsSttGetEntity entity = new OfflinePrintLogisticsSttGetEntity()
            {
                LogistBTypeID = logistBTypeID
            };
            OfflinePrintLogisticsSttGetResponse response = StringHelper.DeserializeJson<OfflinePrintLogisticsSttGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "offlineprint.logisticsStt.get", LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                re = response.Flag;
            }
            else
            {
                throw new Exception(response.Message.ToString());
            }
            return re;
        }

        /// <summary>
        /// Returns the two authorization URLs from the remote settings call under fixed keys.
        /// </summary>
        public IHashObject GetCNPrintSetUrl()
        {
            IHashObject result = new HashObject();

            OfflinePrintCNSetInfoGetEntity entity = new OfflinePrintCNSetInfoGetEntity();
            OfflinePrintCNSetInfoGetResponse response = StringHelper.DeserializeJson<OfflinePrintCNSetInfoGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "offlineprint.cnsetinfo.get", LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                result["EShopAuthUrl"] = response.EShopAuthUrl;
                result["AccountAuthUrl"] = response.AccountAuthUrl;
            }
            else
            {
                throw new Exception(response.Message.ToString());
            }

            return result;
        }

        public IHashObject GetCloudStackInfo(ExpressParam param)
        {
            IHashObject result = new HashObject();

            OfflinePrintCloudStackInfoGetEntity entity = new OfflinePrintCloudStackInfoGetEntity
            {
                EShopID = param.EShopID,
                BTypeCode = param.BTypeCode,
                JDSellerCode = param.JDSellerCode,
                PrintVendor = param.IsJDWJ ? "JDWJ" : "CN"
            };
            OfflinePrintCloudStackInfoGetResponse response = StringHelper.DeserializeJson<OfflinePrintCloudStackInfoGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "offlineprint.cloudstackinfo.get", LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                // IsJDWJ requests get only the site list. Other requests also get the product
                // types and the selected index.
                if (param.IsJDWJ)
                {
                    result["CSSite"] = response.cloudList;
                }
                else
                {
                    result["CSSite"] = response.cloudList;
                    result["ProductType"] = response.logProductList;
                    result["PTSelected"] = response.Index;
                }
            }
            else
            {
                throw new Exception(response.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets logistics numbers for the listed bills, either from the remote service or from the
        /// local number store, and saves them. Everything runs inside one CreateDbHelper call.
        /// LogisticsMould must not be null.
        /// </summary>
        public ResultData GetLogisticsNo(ExpressParam expressParam)
        {
            ResultData result = new ResultData();
            CreateDbHelper(db =>
            {
                PrintQueryParam queryParam = new PrintQueryParam()
                {
                    MainOrderField = expressParam.OrderField,
                    ReCreatePrintSNo = expressParam.ReCreatePrintSNo,
                    PackageCount = expressParam.OrderPackageCount
                };

                // All template types except MyLogisticsTempalte and CNLogisticsTemplate get their
                // numbers from the remote service.
                if (expressParam.LogisticsMould.TypeID != (int)LogisticsMouldType.MyLogisticsTempalte &&
                    !(expressParam.LogisticsMould.TypeID == (int)LogisticsMouldType.CNLogisticsTemplate))
                {
                    List<PrintData> reqeustDataList = DAL.QueryPrintList(expressParam.ListBillNo, queryParam);
                    foreach (PrintData item in reqeustDataList)
                    {
                        item.GoodsPrintCfg = GetGoodsPrintConfig();
                    }
                    //线上电子面单发送快递100,取单号
                    OfflinePrintLogisticsNoGetEntity requestEntity = new OfflinePrintLogisticsNoGetEntity()
                    {
                        param = expressParam,
                        reqeustDataList = reqeustDataList
                    };
                    OfflinePrintLogisticsNoGetResponse response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(requestEntity), "offlineprint.logisticsno.get", LoginHelper.GetCompanyInfo(true)));
                    // On success, only the orders that received a number are saved. The failed
                    // ones go back in CustomData.
                    if (response.Code == 0)
                    {
                        if (response.successData.Count != 0)
                        {
                            // IsMult is set only before the save, so the query above runs without
                            // it.
                            queryParam.IsMult = expressParam.IsMult;
                            DAL.UpdateLogisticsNo(response.successData, SessionManager.UserID, expressParam.ExpressPrintType, SysConfig.ConfigData.LogistWrite, queryParam);
                        }

                        result.Data = response.successData;
                        result.CustomData = response.errorData;
                    }
                    else
                    {
                        throw new Exception(response.Message.ToString());
                    }
                }
                else //底单生成物流存储号
                {
                    //线下物流存号,先获取订单信息
                    List<PrintData> listPrintData = DAL.QueryPrintList(expressParam.ListBillNo, queryParam);
                    // The goods settings are attached before the list is handed to LogisticsNoBLL
                    // to generate the numbers.
                    foreach (PrintData item in listPrintData)
                    {
                        item.GoodsPrintCfg = GetGoodsPrintConfig();
                    }

                    string logisticsCode = string.Empty;
                    LogisticsNoBLL bll = new LogisticsNoBLL();
                    // GetLogisticsNo returns a code that is stored as the new start number for
                    // that logistics company.
                    logisticsCode = bll.GetLogisticsNo(listPrintData, expressParam);
                    queryParam.IsMult = expressParam.IsMult;
                    // The company is taken from the first order, so this path needs at least one
                    // order, and the whole batch is treated as one company.
                    DAL.UpdateLogisticsStartNo(logisticsCode, listPrintData[0].LogistBTypeCode);
                    DAL.UpdateLogisticsNo(listPrintData, SessionManager.UserID, expressParam.ExpressPrintType, SysConfig.ConfigData.LogistWrite, queryParam);

                    result.Data = listPrintData;
                }
            });

            return result;
        }

        /// <summary>
        /// Returns the remote templates for one logistics company, and throws on a non-zero code.
        /// </summary>
        public List<LogisticsTemplate> GetTemplateList(LogisticsMouldModel logisticsMouldModel)
        {
            List<LogisticsTemplate> list = new List<LogisticsTemplate>();
            OfflinePrintTemplateGetEntity entity = new OfflinePrintTemplateGetEntity
            {
                LogistBTypeID = logisticsMouldModel.BTypeID,
                LogistBTypeCode = logisticsMouldModel.BTypeCode
            };
            OfflinePrintTemplateGetResponse response = StringHelper.DeserializeJson<OfflinePrintTemplateGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "offlineprint.template.get", LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                list = response.TemplateList;
            }
            else
            {
                throw new Exception(response.Message.ToString());
            }

            return list;
        }

        public ResultData GetPrintStatus(List<long> listBillNo)
        {
            ResultData result = new ResultData();
            try
            {
                // IsSuccess is true only when at least one status row comes back.
                CreateDbHelper(db =>
                {
                    IHashObjectList list = DAL.GetPrintStatus(ConvertToString(listBillNo));

                    result.IsSuccess = list != null && list.Count > 0;
                    result.Data = list;
                });
            }
            catch (Exception)
            {
            }
            return result;
        }

        public LogisticsModel GetLogisticsInfo(List<long> listBillNo)
        {
            try
            {
                LogisticsModel re = null;
                // Returns null when the DAL returns null. Failures are raised again with only
                // their message.
                CreateDbHelper(db => re = DAL.GetLogisticsInfo(ConvertToString(listBillNo)));
                return re;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// List转化为string
        /// </summary>
        /// <param name="listBillNo"></param>
        /// <returns></returns>
        private string ConvertToString(List<long> listBillNo)
        {
            // Joins bill numbers with commas, with no trailing separator. Example: [3, 7, 9] gives
            // "3,7,9". Null or empty gives "".
            if (listBillNo == null || listBillNo.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                StringBuilder billnos = new StringBuilder();
                foreach (long item in listBillNo)
                {
                    billnos.AppendFormat("{0}{1}", billnos.Length > 0 ? "," : string.Empty, item);
                }
                return billnos.ToString();
            }
        }

        /// <summary>
        /// Same join over PrintMain items, skipping any bill that appears in listError. Example:
        /// bills 1, 2, 3 with an error on 2 give "1,3".
        /// </summary>
        private string ConvertToString<T>(List<T> listBillNo, List<PrintErrors> listError = null) where T : PrintMain
        {
            if (listBillNo == null || listBillNo.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                StringBuilder billnos = new StringBuilder();
                foreach (PrintMain item in listBillNo)
                {
                    if (listError != null && listError.Count > 0 && listError.Exists(c => c.BillNO == item.BillNO))
                    {
                        continue;
                    }
                    billnos.AppendFormat("{0}{1}", billnos.Length > 0 ? "," : string.Empty, item.BillNO);
                }
                return billnos.ToString();
            }
        }

        /// <summary>
        /// Appends the source items to the target and creates the target when it is null. Through
        /// ref, the caller's variable is never null afterwards. A null or empty source changes
        /// nothing else.
        /// </summary>
        public void AddRange<T>(ref List<T> targetList, List<T> sourceList)
        {
            if (targetList == null)
            {
                targetList = new List<T>();
            }

            if (sourceList != null && sourceList.Count > 0)
            {
                targetList.AddRange(sourceList);
            }
        }
    }
}
