/*
 * Builds and updates express-print data for sales-outbound bills. List and detail queries pick a
 * DAL method by DefaultSetting.Product and add derived columns. Print rows come from
 * DAL.QueryPrintList and are normalized in QueryPrintList before use. A remote offline-print
 * service is called with JSON entities through HttpHelper.DoPost to confirm, get, update and
 * cancel logistics numbers and to read templates and settings. Returned successes are written back
 * through DAL.UpdateLogisticsNo or DAL.ModifyLogisticInfo. Database work runs inside
 * CreateDbHelper callbacks whose results are captured in local variables. A non-zero response Code
 * usually throws with the service message, but UpdateLogisticsNo records it per bill instead.
 */
using SellaTix.DAL.ExpressPrint;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.ExpressPrint;
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Text;
using StructureMap;
using System.Data;
using SellaTix.Utils;
using System.Linq;
using SellaTix.Model.WMS;
using SellaTix.Model.Entity.ExpressPrint;
using SellaTix.Model.Response.ExpressPrint;
using SellaTix.Model.SysSet;
using SellaTix.BLL.SysSet;

namespace SellaTix.BLL.ExpressPrint
{
    /// <summary>批发零售/报表/销售出库管理</summary>
    [Pluggable("ExpressPrintManage")]
    [AutoCreateDAL]
    public class ExpressPrintManageBLL : SellaTix.BLL.Report.SpReportBLLParent<SellaTix.DAL.ExpressPrint.ExpressPrintManageDAL, SellaTix.Model.ExpressPrint.ExpressPrintManageQueryModel>
    {
        /// <summary>打印配置选项</summary>
        private static List<PrintConfig> listPrintConfig;
        /// <summary>打印配置选项</summary>
        public static List<PrintConfig> ListPrintConfig
        {
            // Returns the one shared list built by the static constructor, so every caller sees
            // the same instance, and a change made by one caller is visible to all others.
            get { return ExpressPrintManageBLL.listPrintConfig; }
        }

        /// <summary>
        /// Runs once, before the type is first used, so ListPrintConfig is filled before any
        /// instance or static member can read it.
        /// </summary>
        static ExpressPrintManageBLL()
        {
            InitPrintConfig();
        }

        private static void InitPrintConfig()
        {
            // Builds one PrintConfig per PrintConfigKey value, in Enum.GetValues order (ascending
            // underlying value). FieldName holds the enum member name and PrintField holds the
            // display text that EnumDescription reports for that member.
            listPrintConfig = new List<PrintConfig>();
            foreach (SellaTix.Model.ExpressPrint.PrintConfigKey item in Enum.GetValues(typeof(SellaTix.Model.ExpressPrint.PrintConfigKey)))
            {
                var enumDesc = SellaTix.Model.Model.EnumDescription.GetField(item);
                listPrintConfig.Add(new PrintConfig
                {
                    FieldName = item.ToString(),
                    PrintField = enumDesc.EnumDisplayText
                });
            }
        }

        /// <summary>
        /// The product checks are independent ifs, so the last matching branch sets dt. If no
        /// branch matches, dt stays a new DataTable with no rows. The branches that receive
        /// AnalyzeAddress get it as a delegate, so the DAL can split raw receiver text into area
        /// parts.
        /// </summary>
        public override void QueryListData(ExpressPrintManageQueryModel queryParams, ResultData result)
        {
            DataTable dt = new DataTable();
            if (DefaultSetting.Product == ERPProduct.HHCLOUD || DefaultSetting.Product == ERPProduct.LorveVia)
            {
                dt = DAL.QueryHHListData(queryParams);
            }


            if (DefaultSetting.Product == ERPProduct.FenXiao)
            {
                dt = DAL.QueryFXListData(queryParams, AnalyzeAddress);
            }

            if (DefaultSetting.Product == ERPProduct.FZ)
            {
                dt = DAL.QueryFZNETListData(queryParams);
            }

            if (DefaultSetting.Product == ERPProduct.FZSQUAREUP)
            {
                dt = DAL.QueryFZSListData(queryParams);
            }


            if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.SPCM)
            {
                dt = DAL.QueryCMListData(queryParams, SysConfig.ConfigData, AnalyzeAddress);
            }
            if (DefaultSetting.Product == ERPProduct.QFT)
            {
                dt = DAL.QueryQFListData(queryParams);
            }
            // This column is added after the product-specific query, so every product's table gets
            // it. Each row shows the view text only when both LogistBillCode and LogistBTypeCode
            // are non-blank, and an empty string otherwise.
            dt.Columns.Add("LogisticsAction", typeof(string));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A database null in these columns becomes an empty string through
                // DBNull.ToString, so the blank check below also covers nulls. Both columns must
                // exist in whatever table the chosen DAL query returns.
                string logistBillCode = dt.Rows[i]["LogistBillCode"]?.ToString();
                string logistBTypeCode = dt.Rows[i]["LogistBTypeCode"]?.ToString();
                dt.Rows[i]["LogisticsAction"] = string.IsNullOrWhiteSpace(logistBillCode) || string.IsNullOrWhiteSpace(logistBTypeCode) ? "" : "查看";
            }
            result.Data = dt;
        }

        /// <summary>
        /// Returns nine values: AreaID, province, city, district, AreaName, Address, PostCode,
        /// Receiver and Phone. It returns null when parsing gives no ReceiverAnalyzeModel or
        /// AreaName has fewer than three dash-separated parts. For example, AreaName "A-B-C" fills
        /// elements 1 to 3 with A, B and C. With "A-B-C-D", only the first three parts are used.
        /// </summary>
        private string[] AnalyzeAddress(string jxString, bool needReceiver, bool needMTel)
        {
            #region 解析地址
            //解析地址
            var model = new ReceiverAnalyzeBLL().AnalyzeReceiver(jxString, out CustomNode[] nodes, needReceiver, needMTel, true).Data as ReceiverAnalyzeModel;
            // If the analyzer's Data is not a ReceiverAnalyzeModel, model is null and so is
            // detailAddress, which leads to the null return on the next line.
            var detailAddress = model?.AreaName?.Split('-');
            if (detailAddress == null || detailAddress.Length < 3) { return null; }//省市区格式不能含有-
            return new string[]
            {
                model?.AreaID.ToString(),
                detailAddress[0], detailAddress[1], detailAddress[2],//省市区
                model?.AreaName,
                model?.Address,
                model?.PostCode,
                model?.Receiver,
                model?.Phone
            };
            #endregion
        }
        /// <summary>
        /// 查询打印详细
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchType"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        public DataTable QueryDetail(string vchcode, int vchType, int draft, string kTypeID)
        {
            // All product branches run inside one CreateDbHelper callback, and dt captures
            // whichever branch matched last. When no product matches, an empty table is returned.
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == ERPProduct.HHCLOUD || DefaultSetting.Product == ERPProduct.LorveVia)
                {
                    DataTable data = new DataTable();
                    data = DAL.QueryHHDetail(vchcode, vchType, draft, kTypeID);
                    // For each detail row, BaseQty is turned into a mixed-unit text in AssUnitQty
                    // by walking the goods' unit rows in the order QueryHHUnit returns them.
                    // Example with units box (URate 12) then piece (URate 1, IsBase 1) and BaseQty
                    // 25: box gives truncate(25/12)=2 and text "2box", remainder 25%12=1. Piece
                    // gives 1/1=1 and text "2box1piece", remainder 0, so the loop stops.
                    foreach (DataRow dr in data.Rows)
                    {
                        var assUnitQty = string.Empty;
                        decimal remainingQty = Convert.ToDecimal(dr["BaseQty"]);
                        DataTable unit = DAL.QueryHHUnit(dr["GoodsErpID"].ToString());
                        foreach (DataRow drs in unit.Rows)
                        {
                            decimal unitCount = 0;
                            // The base unit is divided without truncation, so a fractional base
                            // quantity keeps its decimals. For example, 0.5 with URate 1 gives
                            // "0.5" followed by the unit name. URate must be non-zero for both the
                            // division and the modulo.
                            if (Convert.ToInt32(drs["IsBase"]) == 1)
                            {
                                unitCount = remainingQty / Convert.ToDecimal(drs["URate"]);
                            }
                            else
                            {
                                unitCount = decimal.Truncate(remainingQty / Convert.ToDecimal(drs["URate"]));

                            }
                            // Units with a zero count are left out of the text. For example,
                            // BaseQty 5 with a box of 12 gives 0 boxes, so only the piece count
                            // appears.
                            if (unitCount != 0)
                            {
                                assUnitQty = assUnitQty + unitCount + drs["Unit"];
                            }
                            // The remainder carries into the next unit row. A zero remainder ends
                            // the walk early, so smaller units are not appended.
                            decimal remiander = remainingQty % Convert.ToDecimal(drs["URate"]);
                            if (remiander == 0)
                            {
                                break;
                            }
                            remainingQty = remiander;
                        }
                        // Writes into the AssUnitQty column of the table the DAL returned, so that
                        // column must already exist there.
                        dr["AssUnitQty"] = assUnitQty;
                    }
                    dt = data;
                }
                if (DefaultSetting.Product == ERPProduct.FenXiao)
                {
                    dt = DAL.QueryFXDetail(vchcode, vchType);
                }
                if (DefaultSetting.Product == ERPProduct.FZ)
                {
                    dt = DAL.QueryFZNETDetail(vchcode, vchType, kTypeID);
                }
                if (DefaultSetting.Product == ERPProduct.FZSQUAREUP)
                {
                    dt = DAL.QueryFZSDetail(vchcode, vchType, draft, kTypeID);
                }
                if (DefaultSetting.Product == ERPProduct.CaiMao || DefaultSetting.Product == ERPProduct.SPCM)
                {
                    dt = DAL.QueryCMDetail(vchcode, vchType, draft, kTypeID);
                }
                if (DefaultSetting.Product == ERPProduct.QFT)
                {
                    dt = DAL.QueryQFDetail(vchcode, vchType, draft, kTypeID);
                }
            });
            return dt;
        }

        public string LogistBillStartCode(string btypeCode)
        {
            // The result is captured from inside the CreateDbHelper callback. This method,
            // GetBuyInfo and GetLogInfo all follow the same pattern of returning what the DAL call
            // assigned.
            string logistBillStartCode = string.Empty;
            CreateDbHelper(db =>
            {
                logistBillStartCode = DAL.LogistBillStartCode(btypeCode);
            });
            return logistBillStartCode;
        }

        public IHashObject GetBuyInfo(long billNO)
        {
            IHashObject hashObject = new HashObject();
            CreateDbHelper(db =>
            {
                hashObject = DAL.GetHHBuyInfo(billNO);
            });
            return hashObject;
        }
        public DataTable GetLogInfo(long billNO)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetLogInfo(billNO);
            });
            return dt;
        }

        public IHashObjectList GetPackageInfo(long billNO)
        {
            // The Cancel entries are added after the database callback finishes. They change only
            // the in-memory list that is returned.
            IHashObjectList hashObjectList = new HashObjectList();
            CreateDbHelper(db =>
            {
                hashObjectList = DAL.GetPackageInfo(billNO);
            });
            //取消单号
            for (int i = 0; i < hashObjectList.Count; i++)
            {
                // Every package whose Type is not 2 gets a dynamic "Cancel" column built by
                // PageUtils.CreateDynamicColumn, and Type 2 packages get none. A null Type
                // converts to 0, so such a package also gets the column.
                if (Convert.ToInt32(hashObjectList[i]["Type"]) != 2)
                {
                    var columns = new List<DynamicColumnModel>();
                    columns.Add(new DynamicColumnModel
                    {
                        Title = "取消单号"
                    });
                    hashObjectList[i].Add("Cancel", PageUtils.CreateDynamicColumn(columns));
                }
            }
            return hashObjectList;
        }

        /// <summary>获取一个商品配置</summary>
        private PrintGoodsCfg GetGoodsPrintConfig()
        {
            // Reads the current SysConfig.ConfigData print options and builds a new PrintGoodsCfg
            // on each call. Each print row that receives it therefore holds its own instance.
            var sysSetting = SysConfig.ConfigData;
            return new PrintGoodsCfg
            {
                PrintGoodsCode = sysSetting.PrintGoodsNo,
                PrintGoodsName = sysSetting.PrintGoodsName,
                PrintModel =sysSetting.PrintModel,
                PrintSpec = sysSetting.PrintSpec,
                PrintQty = sysSetting.PrintQty,
                PrintUnitQtyName = sysSetting.UnitQtyName,
                PrintSplitSpace = sysSetting.PrintSplitSpace,
                PrintSplitSpaceNum = sysSetting.PrintSplitSpaceNum,
                PrintSplitBackslash = sysSetting.PrintSplitBackslash
            };
        }

        /// <summary>
        /// 获取打印数据
        /// </summary>
        /// <param name="listBillNo">订单号列表</param>
        /// <returns>打印数据列表</returns>
        public ResultData GetPrintData(List<long> listBillNo, bool isConfirm, ExpressParam param)
        {
            if (param == null)
            {
                // A null param is replaced with a default one, so the property reads below do not
                // fail on it.
                param = new ExpressParam();
            }
            ResultData result = new ResultData();
            // ExpressService is always overwritten with a new LogisticsService, whatever the
            // caller passed in.
            param.ExpressService = new LogisticsService();
            // CNBuyerAsSender is true only when a mould is present and its own flag is set. The
            // other fields are copied from param, and PrintType is fixed to true for this path.
            var queryParam = new PrintQueryParam
            {
                CNBuyerAsSender = (param.LogisticsMould != null && param.LogisticsMould.CNBuyerAsSender) ? true : false,
                MainOrderField = param.OrderField,
                ReCreatePrintSNo = param.ReCreatePrintSNo,
                PackageCount = param.OrderPackageCount,
                isGetData = param.isGetData,
                logisticsCode = param.logisticsCode,
                PrintType = true
            };

            result = QueryPrintList(listBillNo, queryParam); //查询打印数据
            var listData = result.Data as List<PrintData>;
            // An empty query result is returned as is, so no remote confirm is attempted.
            if (listData.Count == 0) { return result; }
            // The remote confirm runs only for AssociationInterface moulds when isConfirm is true.
            // For any other mould, the queried rows go back to the caller unchanged.
            if (param.LogisticsMould != null && param.LogisticsMould.TypeID == (int)LogisticsMouldType.AssociationInterface && isConfirm)
            {
                OfflinePrintLogisticsNoConfirmEntity offlineConEntity = new OfflinePrintLogisticsNoConfirmEntity
                {
                    param = param,
                    reqeustDataList = result.Data as List<PrintData>
                };

                string confirmUrl = "offlineprint.logisticsno.confirm";
                var response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoConfirmResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(offlineConEntity), confirmUrl, LoginHelper.GetCompanyInfo(true)));
                if (response.Code == 0)
                {
                    //回填数据到数据库
                    if (response.successData.Count > 0)
                    {
                        // Only rows that the service confirmed are written back, using the same
                        // queryParam that produced them. result.Data is then replaced with those
                        // rows and CustomData with the service's errors, so the caller sees the
                        // remote outcome rather than the queried rows.
                        CreateDbHelper(db =>
                        {
                            DAL.UpdateLogisticsNo(response.successData, SessionManager.UserID, param.ExpressPrintType, SysConfig.ConfigData, queryParam);
                        });
                    }
                    result.Data = response.successData;
                    result.CustomData = response.errorData;
                }
                else
                {
                    // A non-zero Code aborts the whole call before anything is written to the
                    // database.
                    throw new Exception(response.Message.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 保存收件人信息
        /// </summary>
        /// <param name="buyerInfo">收件人信息</param>
        public void SaveBuyInfo(BuyerSaveModel buyerInfo)
        {
            // Saves the receiver data under the current session user in one database callback.
            CreateDbHelper(db =>
            {
                DAL.SaveBuyInfo(buyerInfo, SessionManager.UserID);
            });
        }

        /// <summary>更新物流信息录入单据的物流单号</summary>
        public ResultData UpdateLogisticsNo(List<long> billNOs, BuyerSaveModel buyerInfo)
        {
            // Only buyerInfo.BillNO is re-queried; the billNOs argument takes no part. Each
            // matching print row gets the new receiver data and is sent to the update endpoint in
            // its own request. The database is written only if no row failed, so the update
            // succeeds or fails as a whole.
            List<PrintData> updateSuccess;
            ResultData result = new ResultData();
            var needUpdate = false;
            List<long> idlist = new List<long>();
            idlist.Add(buyerInfo.BillNO);
            var result1 = QueryPrintList(idlist, new PrintQueryParam());
            var ListPrintInfo = result1.Data as List<PrintData>;
            // When no print row is found, CustomData carries the first query error's FailReason,
            // or the fallback text if there is none. IsSuccess keeps its ResultData default.
            if (ListPrintInfo == null || ListPrintInfo.Count == 0)
            {
                var listError = result1.CustomData as List<PrintError>;
                result.CustomData = listError != null && listError.Count > 0 ? listError[0].FailReason : "订单不存在或已删除";
                return result;
            }
            updateSuccess = new List<PrintData>();
            List<PrintError> updateFailed = new List<PrintError>();
            foreach (var info in ListPrintInfo)
            {
                // A row counts as having no number when its code is blank, its ExpressModel is
                // missing, or its TemplateID is 0. Rows of other mould types that have no number
                // are skipped and become neither successes nor failures. If every row is skipped,
                // the method still reports success with an empty list.
                var noneLogisticsNo = string.IsNullOrWhiteSpace(info.LogistBillCode) || info.ExpressModel == null || info.ExpressModel.TemplateID == 0;
                //无单号且是线下物流模板
                if ((info.TypeID != (int)LogisticsMouldType.AssociationInterface) && noneLogisticsNo) { continue; }
                // The new receiver, phones and region fields are copied onto the print row so the
                // remote update carries the changed address.
                var linkMan = buyerInfo.LinkMan;
                var tel = buyerInfo.LinkTel;
                var mTel = buyerInfo.LinkMobile;
                var address = buyerInfo.Address;
                var province = buyerInfo.Province;
                var city = buyerInfo.City;
                var district = buyerInfo.District;
                info.Receiver = linkMan;
                info.Tel = tel;
                info.MTel = mTel;
                info.Province = province;
                info.City = city;
                info.District = district;
                info.Address = address;
                var infos = new List<PrintData>();
                infos.Add(info);
                // The request's ExpressParam carries only the row's mould TypeID. The single-row
                // list is the data to update.
                var entity = new OfflinePrintLogisticsNoUpdateEntity()
                {
                    param = new ExpressParam
                    {
                        LogisticsMould = new LogisticsTemplate
                        {
                            TypeID = info.TypeID
                        }
                    },
                    reqeustDataList = infos
                };

                string updateUrl = "offlineprint.logisticsno.update";
                var response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoUpdateResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), updateUrl, LoginHelper.GetCompanyInfo(true)));
                // A response with a non-zero code records its row as failed.
                if (response.Code == 0)
                {
                    if (response.successData.Count > 0)
                    {
                        updateSuccess.AddRange(response.successData);
                    }
                    if (response.errorData.Count > 0)
                    {
                        updateFailed.AddRange(response.errorData);
                    }
                }
                else
                {
                    updateFailed.Add(new PrintError { BillNO = info.BillNO, FailReason = response.Message });
                }
            }
            // Any failure cancels the database write for every row, including rows the service
            // accepted. These come either from the service's errorData or from a non-zero response
            // Code.
            needUpdate = updateFailed != null && updateFailed.Count > 0;
            if (needUpdate == false)
            {
                CreateDbHelper(db =>
                {
                    // Successful rows are written with print type 4 and no query parameters, which
                    // keeps this path apart from the printing paths that pass their own type and
                    // queryParam.
                    DAL.UpdateLogisticsNo(updateSuccess, SessionManager.UserID, 4, SysConfig.ConfigData, null);
                });
                result.IsSuccess = true;
                result.Data = updateSuccess;
                result.CustomData = string.Empty;
            }
            else
            {
                result.IsSuccess = false;
                // Only the first failure's reason is reported back to the caller.
                result.CustomData = needUpdate ? updateFailed[0].FailReason : string.Empty;
            }
            return result;
        }

        /// <summary>物流信息弹框是否点击继续操作</summary>
        public ResultData ContinueModifyLogisticInfo(List<PrintError> listError, ModifyLogisticParam param)
        {
            // Handles the user choosing to continue after cancel errors. Only errors flagged
            // IsMBCancelError are saved, and this happens without another remote cancel. All other
            // errors are returned in CustomData for the caller to show.
            ResultData result = new ResultData();
            try
            {
                //第一步:继续操作 取消物流单号并且清空物流信息
                if (listError != null && listError.Count != 0 && listError.Exists(c => c.IsMBCancelError == true))
                {
                    // Flagged errors are rebuilt as PrintData with IsDeleteExpress set. They are
                    // passed both as billData and as the direct-modify list with an empty id list,
                    // so SaveLogisticsInfo collects their bill numbers itself.
                    var listCancelError = listError.FindAll(c => c.IsMBCancelError == true);
                    var listOthers = listError.FindAll(c => c.IsMBCancelError == false);
                    List<PrintData> listCancel = new List<PrintData>();
                    var listCancelResult = new List<long>();
                    listCancelError.ForEach(c => listCancel.Add(new PrintData { BillNO = c.BillNO, LogistBillCode = c.LogistBillCode, LogistBTypeID = c.LogistBTypeID, IsDeleteExpress = true }));
                    result.CustomData = listOthers;//直接修改的异常
                    SaveLogisticsInfo(param, listCancelResult, listCancel,listCancel);
                }
                else
                {
                    result.CustomData = listError;//异常数据无法修改
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed. CustomData keeps the non-cancel errors if they were
                // already assigned, and otherwise falls back to the full input list, so the caller
                // still receives every error.
                result.CustomData = result.CustomData == null ? listError : result.CustomData;//点击继续修改可能会发生异常，此处将记录错误原因
            }
            return result;
        }

        /// <summary>
        /// 物流信息维护点击保存
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ResultData ModifyLogisticInfo(ModifyLogisticParam param)
        {
            // Re-reads the selected bills and compares them with the caller's earlier copies in
            // param.ListData. Changed bills with a remote template are cancelled on the platform
            // first, and the other bills are modified directly. Failed cancels are merged into the
            // query errors, and the remaining bills are saved through SaveLogisticsInfo.
            ResultData result = new ResultData();
            var queryData = new ResultData();
            queryData = QueryPrintList(param.BillNos.ToList(), new PrintQueryParam());
            var listData = queryData.Data as List<PrintData>;
            var listErrorData = queryData.CustomData as List<PrintError>;
            var listCancel = new List<PrintData>();
            var listCancelResult = new List<long>();
            var listDirectModify = new List<PrintData>();
            // Query errors seed CustomData, so they are returned even when no rows come back.
            result.CustomData = listErrorData;
            if (listData == null || listData.Count == 0)
            {
                return result;
            }

            var listOldInfo = param.ListData;
            //list的循环
            foreach (var item in listData)
            {
                var oldData = listOldInfo.Find(c => c.BillNO == item.BillNO);
                // A bill with no earlier copy in param.ListData is not added to any list. It stays
                // in listData, which SaveLogisticsInfo uses only when the direct-modify list ends
                // up empty.
                if (oldData == null) { continue; }

                //调用物流平台
                if (item.ExpressModel != null && item.ExpressModel.TemplateID > 0 &&
                    (param.IsLogistics && oldData.LogistBTypeID != item.LogistBTypeID
                    || !param.IsLogistics && oldData.LogistBillCode != item.LogistBillCode))
                {
                    // The enclosing condition reads as (IsLogistics and carrier changed) or (not
                    // IsLogistics and number changed), because && binds tighter than ||. Mould
                    // types numbered up to CNLogisticsTemplate skip the remote cancel, the same
                    // rule CancelLogistics uses. Higher types go to listCancel for the platform.
                    if (item.TypeID <= (int)LogisticsMouldType.CNLogisticsTemplate)
                    {
                        // In carrier mode, a changed carrier clears the old number on the caller's
                        // copy. In number mode, the copy keeps its number.
                        oldData.LogistBillCode = param.IsLogistics && oldData.LogistBTypeID != item.LogistBTypeID ? string.Empty : oldData.LogistBillCode;
                        oldData.IsDeleteExpress = true;
                        listDirectModify.Add(oldData);
                        continue;
                    }

                    oldData.IsDeleteExpress = true;
                    item.IsDeleteExpress = true;
                    listCancel.Add(item);
                    continue;
                }
                // Bills that need no remote cancel are saved from the caller's copy. Their ids are
                // also collected for the database update.
                listCancelResult.Add(item.BillNO);
                oldData.LogistBillCode = param.IsLogistics && oldData.LogistBTypeID != item.LogistBTypeID ? string.Empty : oldData.LogistBillCode;

                listDirectModify.Add(oldData);
            }

            //调用取消单号接口
            var operateResult = CancelLogisticNo(listCancel);//需要取消快递平台上的单据
            var updateSuccessResult = (operateResult.Data as List<PrintData>);
            // A null CustomData from the cancel call becomes an empty list, so the merge below
            // always receives a list.
            var report = operateResult.CustomData as List<PrintError> ?? new List<PrintError>();
            //2.将调用物流公司取消单号，解绑单据失败的信息记录
            if (report != null && report.Count > 0)
            {
                // Each failed cancel gets its values restored from the caller's copy. In number
                // mode it keeps the old number and its own carrier id; in carrier mode the number
                // is cleared and the old carrier id is used. The IsMBCancelError flag lets
                // ContinueModifyLogisticInfo pick these errors out later.
                result.ErrorCode = -1;
                report.ForEach(c =>
                {
                    PrintData var = listOldInfo.Find(b => c.BillNO == b.BillNO);
                    if (var != null)
                    {
                        c.LogistBillCode = !param.IsLogistics ? var.LogistBillCode : string.Empty;
                        c.LogistBTypeID = !param.IsLogistics ? c.LogistBTypeID : var.LogistBTypeID;
                    }
                    c.IsMBCancelError = true;
                });
            }
            // Passing by ref lets AddRange create the list when the query returned no error list.
            // listErrorData is therefore non-null from here on.
            AddRange(ref listErrorData, report);//将报错合并到传入的error数组里
            if (updateSuccessResult != null && updateSuccessResult.Count > 0)
            {
                // Bills the platform cancelled are marked for deletion of their express data and
                // then join the direct-modify list.
                updateSuccessResult.ForEach(c =>
                {
                    c.IsDeleteExpress = true;
                });
            }
            AddRange(ref listDirectModify, updateSuccessResult);//把平台取消了的加入修改列表
            // Drops from listData every bill that appears in any error, from the query or from the
            // cancel. The fallback in SaveLogisticsInfo therefore never writes a failed bill.
            listData.RemoveAll(b => listErrorData.Find(e => b.BillNO == e.BillNO) != null);//去除取消不成功的数据
                                                                                            //更新数据库
            SaveLogisticsInfo(param, listCancelResult, listData, listDirectModify);
            // The merged errors replace the query errors set at the start of the method.
            result.CustomData = listErrorData;
            return result;
        }

        /// <summary>
        /// 修改物流信息逻辑
        /// </summary>
        /// <param name="listCancelResult">取消物流单号</param>
        /// <param name="param">请求需保存的物流信息</param>
        /// <param name="billData">物流是3的和修改等于0的</param>
        private void SaveLogisticsInfo(ModifyLogisticParam param, List<long> listCancelResult, List<PrintData> billData, List<PrintData> listDirectModify)
        {
            // All steps run in one database callback. An empty direct-modify list falls back to
            // billData. In carrier mode every LogistBillCode in that list is blanked, which
            // changes the caller's objects. Bill numbers are then merged into listCancelResult
            // without duplicates; for example, [1] with bills 1 and 2 gives [1,2].
            CreateDbHelper(db =>
            {
                if (listDirectModify == null || listDirectModify.Count == 0)
                {
                    listDirectModify = billData;
                }
                //物流
                if (param.IsLogistics)
                {
                    foreach (var item in listDirectModify)
                    {
                        item.LogistBillCode = string.Empty;
                    }
                }
                listDirectModify.ForEach(c => { if (!listCancelResult.Contains(c.BillNO)) { listCancelResult.Add(c.BillNO); } });
                if (listDirectModify.Count == 0)
                {
                    // This return leaves only the callback, so no database update is made when
                    // there is nothing to modify.
                    return;
                }
                // Both branches pass param.ListData[0] as the data applied to every collected
                // bill, so ListData must have at least one element.
                if (param.IsBatch)
                {
                    DAL.ModifyLogisticInfo(listCancelResult, param.ListData[0], SessionManager.UserID, SysConfig.ConfigData);
                }
                else
                {
                    var item = param.ListData[0];
                    DAL.ModifyLogisticInfo(listCancelResult, item, SessionManager.UserID, SysConfig.ConfigData);
                }
            });
        }
        /// <summary>
        /// 批量操作回填物流单据的发货仓库地址
        /// </summary>
        /// <param name="idList">选中的单据ID</param>
        /// <returns></returns>
        public ResultData BatchUpdateBuyInfo(List<long> idList)
        {
            ResultData re = new ResultData();
            // AnalyzeAddress is passed so the DAL can split addresses while filling the buyer data
            // for the selected bills.
            CreateDbHelper(db =>
            {
                re = DAL.BatchUpdateBuyInfo(idList, SessionManager.UserID, SysConfig.ConfigData, AnalyzeAddress);
            });
            return re;
        }

        /// <summary>
        /// 取消物流单号
        /// </summary>
        /// <param name="listCancel">取消集合订单</param>
        /// <returns>取消结果</returns>
        private ResultData CancelLogisticNo(List<PrintData> listCancel)
        {
            ResultData result = new ResultData();
            // An empty list returns at once, with the same list as Data and an empty error list,
            // and no HTTP call is made.
            if (listCancel.Count == 0 || listCancel == null)
            {
                result.Data = listCancel;
                result.CustomData = new List<PrintError>();
                return result;
            }
            else
            {
                OfflinePrintLogisticsNoCancelEntity entity = new OfflinePrintLogisticsNoCancelEntity
                {
                    reqeustDataList = listCancel,
                    param = new ExpressParam()
                };
                string cancelUrl = "offlineprint.logisticsno.cancel";
                var response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoCancelResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), cancelUrl, LoginHelper.GetCompanyInfo(true)));
                // On success, Data and CustomData are set only when their lists are non-empty, and
                // otherwise stay null. Callers check for null or substitute an empty list.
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
        }

        /// <summary>
        /// 取消物流单号
        /// </summary>
        /// <param name="model">取消条件</param>
        public ResultData CancelLogistics(ExpressPackage model)
        {
            // Loads the print row for model.BillNO directly from the DAL with the goods print
            // config, so QueryPrintList's normalization is skipped. Only the first row is used,
            // and its number is replaced with model.PackageCode so the cancel targets that
            // package.
            PrintData item = new PrintData();
            List<PrintData> list = new List<PrintData>();
            List<long> billnos = new List<long>();
            ResultData cancelResult = new ResultData();
            cancelResult.IsSuccess = true;
            billnos.Add(model.BillNO);
            // The goods print config is requested here, so the row sent to the remote cancel
            // carries it.
            var queryParam = new PrintQueryParam { IsGetGoodsPrintCfg = true };
            //取消订单绑定的物流号
            CreateDbHelper(db =>
            {
                list = DAL.QueryPrintList(billnos, queryParam);
            });
            if (list != null && list.Count > 0)
            {
                var isCancelSuccess = true;
                list[0].LogistBillCode = model.PackageCode;
                item = list[0];
                // Rows without a template, or with a mould type up to CNLogisticsTemplate, keep
                // isCancelSuccess true and go straight to the database update with no remote call.
                if (item.ExpressModel != null && item.ExpressModel.TemplateID > 0)
                {
                    if (item.TypeID <= (int)LogisticsMouldType.CNLogisticsTemplate)
                    {
                        //网店和自己的不需要调用取消单号
                    }
                    else
                    {
                        // The platform cancel counts as successful when it returns at least one
                        // successful row. A non-zero response Code throws out of this method.
                        cancelResult = CancelLogisticNo(list);
                        var successData = cancelResult.Data as List<PrintData>;
                        if (successData != null && successData.Count != 0)
                        {
                            isCancelSuccess = true;
                        }
                        else
                        {
                            isCancelSuccess = false;
                        }
                    }
                }
                if (isCancelSuccess)
                {
                    cancelResult.IsSuccess = true;
                    // The package's logistics data is updated only after a successful or skipped
                    // cancel.
                    UpdatePackageInfo(model, item, isCancelSuccess);//更新物流方式以及物流单号
                }
                else
                {
                    cancelResult.IsSuccess = false;
                    // ErrorCode -1 means the platform returned no successful cancel. ErrorCode -2,
                    // set below, means the bill was not found.
                    cancelResult.ErrorCode = -1;
                }
            }
            else
            {
                cancelResult.IsSuccess = false;
                cancelResult.ErrorCode = -2;
            }
            return cancelResult;
        }

        /// <summary>
        /// 更新物流方式以及物流单号
        /// </summary>
        /// <param name="model">实体信息</param>
        public void UpdatePackageInfo(ExpressPackage model, PrintData item,bool isCancel)
        {
            CreateDbHelper(db =>
            {
                // Passes SysConfig's LogistWrite setting and the cancel outcome so the DAL can
                // decide how to update the package.
                DAL.CancelLogistics(model, item, isCancel, SysConfig.ConfigData.LogistWrite,SessionManager.UserID);
            });
        }

        /// <summary>
        /// 查询打印信息列表
        /// </summary>
        /// <param name="listBillNo">单据编号集合</param>
        /// <param name="queryParam">打印是否作废的标志</param>
        public ResultData QueryPrintList(List<long> listBillNo, PrintQueryParam queryParam)
        {
            // Loads the rows and normalizes each one in memory; nothing is written back to the
            // database. Any exception is rethrown as a new Exception that keeps only the original
            // message, with a prefix added.
            ResultData operateResult = new ResultData();
            try
            {
                operateResult = new ResultData();
                List<PrintData> list = new List<PrintData>();
                CreateDbHelper(db =>
                {
                    list = DAL.QueryPrintList(listBillNo, queryParam);
                });
                // Data is set before the empty check, so callers always get the DAL's list back,
                // even when it has no rows.
                operateResult.Data = list;
                if (list == null || list.Count == 0) { return operateResult; }
                // One timestamp is taken before the loop, so every row in a batch shows the same
                // print time.
                DateTime now = DateTime.Now;
                foreach (var item in list)
                {
                    // When isGetData is set, LogistBillCode takes PackAgeCode. Otherwise an empty
                    // PackAgeCode falls back to LogistBillCode, so both fields end up holding a
                    // number when either has one.
                    if (queryParam.isGetData)
                    {
                        item.LogistBillCode = item.PackAgeCode;
                    }
                    else
                    {
                        item.PackAgeCode = string.IsNullOrEmpty(item.PackAgeCode) ? item.LogistBillCode : item.PackAgeCode;
                    }
                    item.SendPrintDateStr = StringHelper.FormatDate(now);//发货打印时间
                    item.GoodsPrintCfg = queryParam.IsGetGoodsPrintCfg ? GetGoodsPrintConfig() : null;
                    item.MTelAndTel = string.Format("{0} {1}", item.MTel, item.Tel);//收货人号码
                    item.EShopFullAddr_2 = item.EShopFullAddr;//网店完整地址
                    item.EShopLinkMan_2 = item.EShopLinkMan;//网店联系人
                    item.EShopTel_2 = item.EShopTel;//网店电话
                    item.SendDateStr = item.SendDate.HasValue ? StringHelper.FormatDate(item.SendDate.Value) : string.Empty;//发货日期
                    // Strips a leading province, then city, then district from Address, in that
                    // order, before rebuilding FullAddr. Example: Province "P", City "C", District
                    // "D" and Address "PCDRoad 1" give Address "Road 1" and FullAddr "PCDRoad 1".
                    // An empty region part matches as a prefix and removes nothing. All four
                    // fields must be non-null.
                    if (item.Address.StartsWith(item.Province)) { item.Address = item.Address.Substring(item.Province.Length); }
                    if (item.Address.StartsWith(item.City)) { item.Address = item.Address.Substring(item.City.Length); }
                    if (item.Address.StartsWith(item.District)) { item.Address = item.Address.Substring(item.District.Length); }
                    item.FullAddr = string.Format("{0}{1}{2}{3}", item.Province, item.City, item.District, item.Address);//详细地址
                }
                return operateResult;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("获取打印数据发生异常：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 更新打印次数
        /// </summary>
        /// <param name="printData">传入要更改的数据</param>
        public ResultData UpdatePrintInfo(PrintList printData)
        {
            ResultData re = new ResultData();
            // The bill numbers in ListPrint are joined into a comma-separated string before the
            // DAL update, which runs under the current session user.
            CreateDbHelper(db =>
            {
                string strBillNO = ConvertToString(printData.ListPrint);
                re = DAL.UpdatePrintInfo(strBillNO, printData, SessionManager.UserID);
            });
            return re;
        }

        /// <summary>
        /// 查询激活是否可修改物流信息
        /// </summary>
        /// <param name="logistBTypeID">物流ID</param>
        public bool CheckLogisticsStt(int logistBTypeID)
        {
            // Returns the service's Flag for the given carrier id. A non-zero Code throws, so
            // false is returned only when the service itself reports false.
            var flag = false;
            var entity = new OfflinePrintLogisticsSttGetEntity
            {
                LogistBTypeID = logistBTypeID
            };
            string getUrl = "offlineprint.logisticsStt.get";
            var response = StringHelper.DeserializeJson<OfflinePrintLogisticsSttGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), getUrl, LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                flag = response.Flag;
            }
            else
            {
                throw new Exception(response.Message.ToString());
            }
            return flag;
        }

        /// <summary>
        /// 获取菜鸟任务指派入口链接
        /// </summary>
        /// <returns></returns>
        public IHashObject GetCNPrintSetUrl()
        {
            // Copies the two authorization URLs from the service into the returned hash. A
            // non-zero Code throws instead.
            var retObj = new HashObject();
            var entity = new OfflinePrintCNSetInfoGetEntity();
            string getUrl = "offlineprint.cnsetinfo.get";
            var response = StringHelper.DeserializeJson<OfflinePrintCNSetInfoGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), getUrl, LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                retObj["EShopAuthUrl"] = response.EShopAuthUrl;
                retObj["AccountAuthUrl"] = response.AccountAuthUrl;
            }
            else
            {
                throw new Exception(response.Message.ToString());
            }
            return retObj;
        }

        /// <summary>订单的云打印数据</summary>
        public IHashObject GetCloudStackInfo(ExpressParam param)
        {
            // PrintVendor is chosen from IsJDWJ. With that flag set, only CSSite is returned.
            // Otherwise CSSite, ProductType and PTSelected are all filled from the response.
            var retObj = new HashObject();
            var entity = new OfflinePrintCloudStackInfoGetEntity
            {
                EShopID = param.EShopID,
                BTypeCode = param.BTypeCode,
                JDSellerCode = param.JDSellerCode,
                PrintVendor = param.IsJDWJ ? "JDWJ" : "CN"
            };
            //返回指定商家订单应用的网点组、商品类型组、商品类型
            var response = StringHelper.DeserializeJson<OfflinePrintCloudStackInfoGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "offlineprint.cloudstackinfo.get", LoginHelper.GetCompanyInfo(true)));
            if (response.Code == 0)
            {
                if (param.IsJDWJ)
                {
                    retObj["CSSite"] = response.cloudList;//JD无界网点组
                }
                else
                {
                    retObj["CSSite"] = response.cloudList;//网点组
                    retObj["ProductType"] = response.logProductList;//商品类型组
                    retObj["PTSelected"] = response.Index;//应用的商品类型
                }
            }
            else
            {
                throw new Exception(response.Message);
            }
            return retObj;
        }

        /// <summary>
        /// 获取物流单号
        /// </summary>
        /// <param name="expressParam">物流参数</param>
        public ResultData GetLogisticsNo(ExpressParam expressParam)
        {
            // The route depends on the mould type. Types other than CNLogisticsTemplate and
            // MyLogisticsTempalte get their numbers from the remote service. Those two types get
            // them locally from LogisticsNoBLL. Either way, the results are written back inside
            // the same database callback, and LogisticsMould must be non-null.
            ResultData re = new ResultData();
            CreateDbHelper(db =>
            {
                var queryParam = new PrintQueryParam
                {
                    MainOrderField = expressParam.OrderField,
                    ReCreatePrintSNo = expressParam.ReCreatePrintSNo,
                    PackageCount = expressParam.OrderPackageCount
                };
                if (expressParam.LogisticsMould.TypeID != (int)LogisticsMouldType.CNLogisticsTemplate && expressParam.LogisticsMould.TypeID != (int)LogisticsMouldType.MyLogisticsTempalte)
                {
                    // Every row gets a fresh goods print config before it is sent, because the
                    // service receives the rows exactly as built here.
                    var priData = DAL.QueryPrintList(expressParam.ListBillNo, queryParam);
                    foreach (var item in priData)
                    {
                        item.GoodsPrintCfg = GetGoodsPrintConfig();
                    }
                    var entity = new OfflinePrintLogisticsNoGetEntity
                    {
                        param = expressParam,
                        reqeustDataList = priData
                    };
                    string url = "offlineprint.logisticsno.get";
                    var response = StringHelper.DeserializeJson<OfflinePrintLogisticsNoGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), url, LoginHelper.GetCompanyInfo(true)));
                    if (response.Code == 0)
                    {
                        //回填数据到数据库
                        if (response.successData.Count > 0)
                        {
                            // IsMult is copied only just before the write-back, so it affects the
                            // database update and not the query above.
                            queryParam.IsMult = expressParam.IsMult;
                            DAL.UpdateLogisticsNo(response.successData, SessionManager.UserID, expressParam.ExpressPrintType, SysConfig.ConfigData, queryParam);
                        }
                        re.Data = response.successData;
                        re.CustomData = response.errorData;
                    }
                    else
                    {
                        throw new Exception(response.Message.ToString());
                    }
                }
                else
                {
                    // On the local route, priData must be non-empty because the first row's
                    // carrier code keys the start-number update. The code returned by
                    // LogisticsNoBLL is stored as that carrier's start number before the rows are
                    // written.
                    var priData = DAL.QueryPrintList(expressParam.ListBillNo, queryParam);
                    foreach (var item in priData)
                    {
                        item.GoodsPrintCfg = GetGoodsPrintConfig();
                    }
                    var logisticsCode = string.Empty;
                    logisticsCode = new LogisticsNoBLL().GetLogisticsNo(priData, expressParam);
                    queryParam.IsMult = expressParam.IsMult;
                    DAL.UpdateLogisticsStartNo(logisticsCode, priData[0].LogistBTypeCode);
                    DAL.UpdateLogisticsNo(priData, SessionManager.UserID, expressParam.ExpressPrintType, SysConfig.ConfigData, queryParam);
                    re.Data = priData;
                }
            });
            return re;
        }

        /// <summary>
        /// 获取物流模板
        /// </summary>
        public List<LogisticsTemplate> GetTemplateList(LogisticsMouldModel logisticsMouldModel)
        {
            // Requests templates by carrier id and code, and returns the service's list as is. A
            // non-zero Code throws.
            var list = new List<LogisticsTemplate>();
            var entity = new OfflinePrintTemplateGetEntity
            {
                LogistBTypeID = logisticsMouldModel.BTypeID,
                LogistBTypeCode = logisticsMouldModel.BTypeCode
            };
            string getUrl = "offlineprint.template.get";
            var response = StringHelper.DeserializeJson<OfflinePrintTemplateGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), getUrl, LoginHelper.GetCompanyInfo(true)));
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
            // IsSuccess is true only when the DAL returns at least one status row. Exceptions are
            // swallowed, so the caller then gets a ResultData with its default values.
            ResultData result = new ResultData();
            try
            {
                CreateDbHelper(db =>
                {
                    var list = DAL.GetPrintStatus(ConvertToString(listBillNo));
                    result.IsSuccess = list != null && list.Count > 0;
                    result.Data = list;
                });
            }
            catch (Exception)
            {
            }
            return result;
        }

        //根据bill查物流信息
        public LogisticsModel GetLogisticsInfo(List<long> listBillNo)
        {
            // Returns whatever the DAL gives for the comma-joined bill numbers. Exceptions are
            // rethrown as a new Exception with the same message text.
            try
            {
                LogisticsModel data = null;

                CreateDbHelper(db =>
                {
                    data = DAL.GetLogisticsInfo(ConvertToString(listBillNo));
                });
                return data;
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// string类的转化
        /// </summary>
        /// <param name="listBillNo"></param>
        /// <returns></returns>
        private string ConvertToString(List<long> listBillNo)
        {
            // Joins bill numbers with commas and no spaces; for example, [3, 7, 9] gives "3,7,9".
            // Null or empty input gives an empty string.
            if (listBillNo == null || listBillNo.Count == 0)
            { return string.Empty; }
            StringBuilder sb = new StringBuilder();
            foreach (var item in listBillNo)
            {
                sb.AppendFormat("{0}{1}", sb.Length > 0 ? "," : string.Empty, item);
            }
            return sb.ToString();
        }

        //重载传入报错集合排除异常的BILL
        private string ConvertToString<T>(List<T> listBillNo, List<PrintErrors> listError = null) where T : PrintMain
        {
            // Like the overload above, but skips any bill whose BillNO appears in listError. For
            // example, bills 1, 2 and 3 with an error for 2 give "1,3".
            if (listBillNo == null || listBillNo.Count == 0)
            { return string.Empty; }
            StringBuilder sb = new StringBuilder();
            foreach (var item in listBillNo)
            {
                if (listError != null && listError.Count != 0 && listError.Exists(c => c.BillNO == item.BillNO))
                {
                    //异常的数据
                }
                else
                {
                    sb.AppendFormat("{0}{1}", sb.Length > 0 ? "," : string.Empty, item.BillNO);
                }
            }
            return sb.ToString();
        }


        public void AddRange<T>(ref List<T> targetList, List<T> sourceList)
        {
            // The ref parameter lets a null target be replaced by a new list that the caller's
            // variable then holds. A null or empty source leaves the target's contents unchanged.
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
