/*
 * Sends operator records from the local ERP database to a remote service through an HTTP POST to
 * "erp.operator.synchronize", then updates the database for the operators it accepted. Save and
 * Delete set the shared mode fields (actionType, isDelete, isSave) and then call DoExecute.
 * DoExecute reloads the rows through GetLatestData, maps them to OperatorInfo and posts them in
 * pages of 99 through DoRequest. It then collects the reported failures and updates the other rows
 * inside a transaction. Before each page is posted, DoRequest checks departments through
 * DeptSyncBLL and, when saving, uploads them first. The mode lives in instance fields, so each
 * Save or Delete call must finish before the next one sets them.
 */
#region [ Using ]

using SellaTix.DAL.Base.Operator;
using SellaTix.Model.Base.Emp;
using SellaTix.Model.Base.Operator;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Operator;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using StructureMap;
using Carpa.Web.Script;
using SellaTix.DAL;
using SellaTix.BLL.Base.Dept;
using SellaTix.Model.Entity.Dept;
using SellaTix.Model.Response.Dept;
using SellaTix.BLL.Report;

#endregion

namespace SellaTix.BLL.Base.Operator
{
    /// <summary>
    /// 操作员同步类
    /// </summary>
    [Pluggable("OperatorSync")]
    [AutoCreateDAL]
    public class OperatorSyncBLL : DbReportBLLParent<OperatorSyncDAL, OperatorDbQueryModel>
    {
        /// <summary>
        /// Endpoint name passed to HttpHelper.DoPost for every page of operators.
        /// </summary>
        private string apiName = "erp.operator.synchronize";

        /// <summary>
        /// Either "addorupdate" or "delete". It is sent in every request body and also passed on to
        /// the department sync calls.
        /// </summary>
        private string actionType;

        /// <summary>
        /// True only during Delete. It selects the status value given to DAL.Update and the
        /// "删除"/"同步" wording in result messages.
        /// </summary>
        private bool isDelete;

        /// <summary>
        /// When true, DoRequest uploads the operators' departments before posting each page. Delete
        /// clears it.
        /// </summary>
        private bool isSave;

        /// <summary>
        /// Copied into the query model by GetLatestData. Only GetInstanceForMsgApi sets it, and
        /// nothing resets it.
        /// </summary>
        private bool isMsgApi;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OperatorSyncBLL()
        {
        }

        /// <summary>
        /// 获取消息型的实例
        /// </summary>
        public OperatorSyncBLL GetInstanceForMsgApi()
        {
            // Changes this instance instead of creating a new one, so the flag stays on for every
            // later query made through it.
            this.isMsgApi = true;
            return this;
        }

        /// <summary>
        /// 创建数据访问层
        /// </summary>
        /// <returns></returns>
        protected override OperatorSyncDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<OperatorSyncDAL>();
        }

        /// <summary>
        /// 查看同步的操作日志数据
        /// </summary>
        /// <param name="queryParams">查询参数实体</param>
        public override ResultData QueryListData(OperatorDbQueryModel queryParams, DbHelper db)
        {
            // The db argument is not used. This overload only copies IsReporting and delegates to
            // the ResultData overload.
            this.IsReporting = queryParams.IsReporting;
            ResultData result = new ResultData();
            this.QueryListData(queryParams, result);
            return result;
        }

        /// <summary>
        /// 查看同步的操作日志数据
        /// </summary>
        /// <param name="queryParams">查询参数实体</param>
        public override void QueryListData(OperatorDbQueryModel queryParams, ResultData result)
        {
            try
            {
                // DAL exceptions are caught below and returned as the message in CustomData, with
                // Data set to null, rather than rethrown.
                this.CreateDbHelper(db => result.Data = this.DAL.GetList(queryParams));
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Data = null;
                result.CustomData = ex.Message;
            }
        }

        /// <summary>
        /// 获得需要操作的数据（取最新的ERP端数据）
        /// </summary>
        /// <param name="erpIds">ERPID列表</param>
        /// <returns></returns>
        public DataTable GetLatestData(List<string> erpIds)
        {
            OperatorDbQueryModel queryParams = new OperatorDbQueryModel
            {
                IsMsgApi = isMsgApi,
                ErpIds = erpIds
            };
            DataTable dt = null;
            // Callers get an empty table instead of null when the DAL returns nothing.
            CreateDbHelper(db => { dt = DAL.GetList(queryParams) ?? new DataTable(); });
            return dt;
        }

        private void Update(List<string> erpIds)
        {
            // Passes status 0 when deleting and 1 when saving. DoExecute calls this inside the
            // transaction it opens.
            CreateDbHelper(db => { DAL.Update(erpIds, isDelete ? 0 : 1); });
        }


        /// <summary>
        /// 批量保存操作员数据
        /// </summary>
        /// <param name="erpIds">ERPID列表</param>
        public ResultData Save(List<string> erpIds)
        {
            // A null or empty list returns a failure without touching the database or the remote
            // service.
            if (erpIds == null || erpIds.Count == 0)
            {
                return new ResultData { IsSuccess = false, CustomData = "未选择数据！", Data = null };
            }
            // These fields must be set before DoExecute, because DoExecute and DoRequest read them
            // to choose the action and the department upload.
            actionType = "addorupdate";
            isDelete = false;
            isSave = true;
            return DoExecute(erpIds);
        }

        /// <summary>
        /// 批量删除操作员数据
        /// </summary>
        /// <param name="erpIds">ERPID列表</param>
        public ResultData Delete(List<string> erpIds)
        {
            if (erpIds == null || erpIds.Count == 0)
            {
                return new ResultData { IsSuccess = false, CustomData = "未选择数据！", Data = null };
            }
            actionType = "delete";
            isDelete = true;
            isSave = false;
            return DoExecute(erpIds);
        }

        private ResultData DoExecute(List<string> erpIds)
        {
            ResultData result = new ResultData();
            // Rows are reloaded from the database rather than built from the caller's data, so ids
            // with no matching row are left out. If none match, the call fails with "操作员不存在".
            DataTable data = GetLatestData(erpIds);
            if (data == null || data.Rows.Count == 0)
            {
                result.IsSuccess = false;
                result.CustomData = string.Format("操作员{0}失败！原因：操作员不存在。", isDelete ? "删除" : "同步");
                result.Data = null;
                return result;
            }
            List<OperatorInfo> list = new List<OperatorInfo>();
            foreach (DataRow row in data.Rows)
            {
                OperatorInfo item = new OperatorInfo();
                item.OperatorCode = row["operatorcode"].ToString();
                item.OperatorName = row["operatorname"].ToString();
                // The password is transformed according to the configured ERP product; see
                // DealPassword.
                item.PassWord = DealPassword(row);
                item.Mobile = row["Mobile"].ToString();
                item.Remark = row["remark"].ToString();
                // Stopped operators are sent as invalid ("N") and all others as valid ("Y").
                item.IsValid = (row["IsStop"] ?? (object)false).ToBool() ? "N" : "Y";
                item.Dept_ErpID = row["dept_erpid"].ToString();
                item.ErpID = row["erpid"].ToString();
                list.Add(item);
            }
            // Exceptions thrown in DoRequest, such as a department upload failure or an unexpected
            // response code, are not caught here and leave Save/Delete unhandled.
            List<OperatorSyncResponse> responses = DoRequest(list, 99);
            List<OperatorError> failedList = new List<OperatorError>();
            List<OperatorInfo> actionSucceedList = new List<OperatorInfo>();
            // Code 0 means the page succeeded. Any other code that reaches this point, in practice
            // -1 because DoRequest throws on all others, counts as a failure.
            bool anySuccess = responses.Exists(x => x.Code == 0);
            bool anyFailure = responses.Exists(x => x.Code != 0);

            if (anyFailure)
            {
                foreach (var res in responses)
                {
                    foreach (var item in res.Operators)
                    {
                        // Responses list operators by code and name only, so the ErpId is
                        // recovered by matching both against the sent list. It stays null when
                        // nothing matches.
                        item.ErpId = list.Find(x => x.OperatorCode == item.OperatorCode && x.OperatorName == item.OperatorName)?.ErpID;
                    }
                    // Once any page fails, the Operators of every response are added, so a
                    // successful page's listed operators would also count as failed.
                    failedList.AddRange(res.Operators);
                }

            }

            // Overall success requires every page to return 0. Data always carries failedList,
            // which is empty on success.
            result.IsSuccess = !anyFailure;
            result.CustomData = string.Format("操作员{0}{1}", isDelete ? "删除" : "同步", (result.IsSuccess ? "成功！" : "失败！"));
            result.Data = failedList;

            try
            {
                // The condition reduces to "no failure, or at least one reported operator". A
                // failing page that lists no operators therefore blocks the update for everyone.
                if (!anyFailure || (anyFailure && failedList.Count > 0))
                {
                    // Operators are matched to failures by OperatorCode alone. For example, if 100
                    // were sent and 2 came back failed, the other 98 are updated.
                    actionSucceedList = list.Where(x => !failedList.Exists(y => y.OperatorCode == x.OperatorCode)).ToList();
                    List<string> erpIdList = actionSucceedList.Select(x => x.ErpID).ToList();
                    if (erpIdList != null && erpIdList.Count > 0)
                    {
                        CreateDbHelper(db =>
                        {
                            try
                            {
                                db.BeginTransaction();
                                Update(erpIdList);
                                db.CommitTransaction();
                            }
                            catch (Exception)
                            {
                                // Rolls back and rethrows to the outer catch, so no operator in
                                // this call is marked in the database.
                                if (db.HasBegunTransaction) db.RollbackTransaction();
                                throw;
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // A database update failure keeps IsSuccess unchanged but appends the error. It
                // also logs the operators that already reached the remote side.
                result.CustomData = result.CustomData?.ToString() + $"更新ERP失败！原因：{ex.ToString()}";
                var loggedList = actionSucceedList.Select(x => new { x.ErpID, x.OperatorCode, x.OperatorName }).ToList();
                LogUtils.Error($"{result.CustomData}\r\n堆栈：{ex.StackTrace}\r\n已同步至全渠道的数据：【{StringHelper.SerializeJson(loggedList)}】");
            }
            return result;
        }

        private List<OperatorSyncResponse> DoRequest(List<OperatorInfo> dataSrc, int pageSize)
        {
            // For example, 250 operators with pageSize 99 become pages of 99, 99 and 52.
            List<List<OperatorInfo>> operators = ListPaging(dataSrc, pageSize);
            List<OperatorSyncResponse> responses = new List<OperatorSyncResponse>();
            DeptSyncBLL deptBll = new DeptSyncBLL();

            #region  检查部门，无归属部门或部门不存在Dept_ErpID为空
            // All pages are checked before any request is sent. An operator whose department is
            // missing locally gets an empty Dept_ErpID.
            for (int i = 0; i < operators.Count; i++)
            {
                for (int j = 0; j < operators[i].Count; j++)
                {
                    if (!deptBll.Exists(operators[i][j].Dept_ErpID))
                    {
                        operators[i][j].Dept_ErpID = string.Empty;
                    }
                }
            }
            #endregion

            foreach (var ops in operators)
            {
                #region 保存部门

                List<OperatorInfo> ordersToSave = ops;
                if (isSave)
                {
                    ResultData result = new ResultData();
                    // If any operator on this page lacks a department, the default department
                    // "00000" is uploaded first and assigned to those operators. If that upload
                    // fails, an exception is thrown and the remaining pages are abandoned.
                    if (ops.Exists(x => string.IsNullOrWhiteSpace(x.Dept_ErpID)))
                    {
                        #region 默认部门

                        var deptInfo = new DeptInfo
                        {
                            ErpID = "00000",
                            DeptCode = "Default",
                            DeptName = "默认部门",
                            Remark = "ERP操作员缺少部门信息默认上传",
                            IsValid = "Y",
                        };
                        result = deptBll.DoSyncDefault(deptInfo, actionType);
                        if (result.IsSuccess)
                        {
                            for (int x = 0; x < ops.Count; x++)
                            {
                                if (string.IsNullOrWhiteSpace(ops[x].Dept_ErpID))
                                {
                                    ops[x].Dept_ErpID = deptInfo.ErpID;
                                }
                            }
                        }
                        else
                        {
                            var errorArr = result.Data as List<DeptError>;
                            StringBuilder upFailMsg = new StringBuilder();
                            upFailMsg.AppendLine(result.CustomData?.ToString());
                            upFailMsg.AppendLine("上传默认部门失败");
                            throw new Exception(upFailMsg.ToString());
                        }

                        #endregion
                    }

                    // The default id is excluded and duplicates are removed, so each real
                    // department is synced once per page. On failure the exception text lists each
                    // department error with a number.
                    var deptErpIds = ops.Where(x => !string.IsNullOrWhiteSpace(x.Dept_ErpID) && !x.Dept_ErpID.Equals("00000")).Select(x => x.Dept_ErpID).Distinct().ToList();
                    if (deptErpIds != null && 0 < deptErpIds.Count)
                    {
                        result = deptBll.DoSync(deptErpIds, actionType);
                        if (!result.IsSuccess)
                        {
                            var errorArr = result.Data as List<DeptError>;
                            StringBuilder upFailMsg = new StringBuilder();
                            upFailMsg.AppendLine(result.CustomData?.ToString());
                            for (int index = 0; index < errorArr.Count; index++)
                            {
                                upFailMsg.AppendLine($"{index + 1}.部门编号[{errorArr[index].DeptCode}]\t\t部门名称：{errorArr[index].DeptName}，\t\t错误信息：{errorArr[index].Message}");
                            }
                            throw new Exception(upFailMsg.ToString());
                        }
                    }
                }

                #endregion

                OperatorSyncEntity entity = new OperatorSyncEntity
                {
                    ActionType = actionType,
                    Operators = ops
                };
                // Serializes this page with the action type, posts it with the current company
                // info and deserializes the reply.
                OperatorSyncResponse rsp =StringHelper.DeserializeJson<OperatorSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), apiName, LoginHelper.GetCompanyInfo(true)));
                // Any code other than 0 or -1 throws, which abandons the remaining pages. Pages
                // already posted stay posted, but their responses are not returned.
                if (rsp.Code != 0 && rsp.Code != -1)
                {
                    throw new Exception(rsp.Message);
                }

                responses.Add(rsp);
            }
            return responses;
        }

        private string GetDbVersion()
        {
            string version = null;
            // Runs the DAL version query inside a db helper and returns the captured value, which
            // may be null.
            CreateDbHelper(db => version = DAL.GetDbVersion());
            return version;
        }

        /// <summary>
        /// 拆分数据源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private List<List<T>> ListPaging<T>(List<T> data, int pageSize)
        {
            List<List<T>> result = new List<List<T>>();

            if (data == null || data.Count == 0)
            {
                return result;
            }
            // A list shorter than pageSize is returned as one page holding the same list instance.
            // A list of exactly pageSize still goes through the loop below.
            if (data.Count < pageSize)
            {
                result.Add(data);
                return result;
            }

            // Ceiling division: 250 items at 99 gives (249)/99 + 1 = 3 pages.
            int pageCount = (data.Count - 1) / pageSize + 1;
            for (int i = 1; i <= pageCount; i++)
            {
                result.Add(data.Skip((i - 1) * pageSize).Take(pageSize).ToList());
            }
            return result;
        }

        private string DealPassword(DataRow row)
        {
            // A null or whitespace password becomes empty, so products that hash it will hash the
            // empty string.
            string pwd = string.IsNullOrWhiteSpace(row["password"]?.ToString()) ? string.Empty : row["password"].ToString();

            switch (DefaultSetting.Product)
            {
                case ERPProduct.Sungoin: //不处理
                    return pwd;
                case ERPProduct.Diankong: //MD5
                    return CryptoUtils.MD5Encoding(pwd);
                case ERPProduct.HNErp: //MD5
                    return CryptoUtils.MD5Encoding(pwd);
                case ERPProduct.O2O_HIS: //大写
                    return pwd.ToUpper();
                // The IsEncrypt column is read only for BestErp9 and JDErp9, so only those two
                // products need it in the row.
                case ERPProduct.BestErp9: //已加密时大写，否则MD5
                    return Convert.ToBoolean(row["IsEncrypt"]) ? pwd.ToUpper() : CryptoUtils.MD5Encoding(pwd);
                case ERPProduct.JDErp9: //已加密时不处理，否则MD5(MD5())小写
                    // Unencrypted passwords are MD5-hashed, lowercased, hashed again and
                    // lowercased again.
                    return Convert.ToBoolean(row["IsEncrypt"]) ? pwd : CryptoUtils.MD5Encoding(CryptoUtils.MD5Encoding(pwd).ToLower()).ToLower();
                case ERPProduct.Coram:
                    return pwd;
                case ERPProduct.Jdl:
                    return pwd;
                case ERPProduct.Luban: //MD5
                    return CryptoUtils.MD5Encoding(pwd);
                // Products without a case here pass the password through unchanged.
                default:
                    return pwd;
            }
        }
    }
}
