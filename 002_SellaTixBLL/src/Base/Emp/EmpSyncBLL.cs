/*
 * Pushes clerk records from the local database to a remote service, then marks the pushed rows in
 * the local database. Save and Delete set the action type and flags on the instance and then call
 * DoExecute. DoExecute reads the rows for the given ErpIDs and builds EmpInfo objects. It hands
 * them to DoRequest, which posts them in pages of 99; for saves it first makes sure their
 * departments exist remotely. Clerks reported back as failed are left out, and the rest are
 * updated through the DAL inside a transaction. QueryListData serves the list view from the same
 * DAL query.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Carpa.Logging;
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.Base.Emp;
using SellaTix.Model.Model;
using SellaTix.Model.Base.Emp;
using SellaTix.Model.Response;
using SellaTix.Model.Response.Emp;
using SellaTix.Utils;
using Newtonsoft.Json.Linq;
using StructureMap;
using SellaTix.Model.Entity.Dept;
using SellaTix.BLL.Base.Dept;
using SellaTix.Model.Response.Dept;

namespace SellaTix.BLL.Base.Emp
{
    [Pluggable("EmpSync")]
    [AutoCreateDAL]
    public class EmpSyncBLL : DbReportBLLParent<EmpSyncDAL, EmpSyncDbQueryModel>
    {
        /// <summary>
        /// Method name passed to HttpHelper.DoPost for every clerk page.
        /// </summary>
        private const string apiName = "erp.clerk.synchronize";

        /// <summary>
        /// Set by Save or Delete before DoExecute runs. It is sent as ActionType in each posted
        /// page and passed to the department sync calls.
        /// </summary>
        private string actionType;

        /// <summary>
        /// Chooses the 0 or 1 flag passed to DAL.Update and the wording of the result messages.
        /// </summary>
        private bool isDelete;

        /// <summary>
        /// DoRequest syncs departments before posting clerks only when this is true.
        /// </summary>
        private bool isSave;

        /// <summary>
        /// Copied into the query model by GetLatestData; it is set only through
        /// GetInstanceForMsgApi.
        /// </summary>
        private bool isMsgApi;

        public EmpSyncBLL() { }

        /// <summary>
        /// Sets the flag on this same instance and returns it, so every later query on it runs with
        /// IsMsgApi true.
        /// </summary>
        public EmpSyncBLL GetInstanceForMsgApi()
        {
            this.isMsgApi = true;
            return this;
        }

        protected override EmpSyncDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<EmpSyncDAL>();
        }

        /// <summary>
        /// The passed helper is not used: IsReporting is copied from the query, then the overload
        /// below opens its own helper.
        /// </summary>
        public override ResultData QueryListData(EmpSyncDbQueryModel queryParams, DbHelper db)
        {            
            IsReporting = queryParams.IsReporting;
            var result = new ResultData();
            QueryListData(queryParams, result);
            return result;
        }

        /// <summary>
        /// Query errors are not thrown. They give IsSuccess false, null Data and the exception
        /// message in CustomData.
        /// </summary>
        public override void QueryListData(EmpSyncDbQueryModel queryParams, ResultData result)
        {
            try
            {
                CreateDbHelper(db =>
                {
                    result.Data = DAL.GetList(queryParams);
                });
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
        /// A null DAL result becomes an empty table, so callers only need to check the row count.
        /// </summary>
        private DataTable GetLatestData(List<string> erpIds)
        {
            var queryParams = new EmpSyncDbQueryModel()
            {
                IsMsgApi = isMsgApi,
                ErpIds = erpIds
            };
            DataTable result = null;
            CreateDbHelper(db =>
            {
                result = DAL.GetList(queryParams) ?? new DataTable();
            });
            return result;
        }

        /// <summary>
        /// Passes 0 after a delete and 1 after a save, as chosen by isDelete.
        /// </summary>
        private void Update(List<string> erpIds)
        {
            CreateDbHelper(db =>
            {
                DAL.Update(erpIds, isDelete ? 0 : 1);
            });
        }

        /// <summary>
        /// 职员保存
        /// </summary>
        /// <param name="erpIds"></param>
        /// <returns></returns>
        public ResultData Save(List<string> erpIds)
        {
            // A null or empty list returns a failure without touching the instance flags or the
            // database.
            if (erpIds == null || erpIds.Count == 0) return new ResultData
            {
                IsSuccess = false,
                CustomData = "未选择数据！",
                Data = null
            };
            // These fields must be set before DoExecute, because DoRequest and Update read them.
            actionType = "addorupdate";
            isDelete = false;
            isSave = true;
            return DoExecute(erpIds);
        }

        /// <summary>
        /// 职员删除
        /// </summary>
        /// <param name="erpIds"></param>
        /// <returns></returns>
        public ResultData Delete(List<string> erpIds)
        {
            if (erpIds == null || erpIds.Count == 0) return new ResultData
            {
                IsSuccess = false,
                CustomData = "未选择数据！",
                Data = null
            };
            // Same order as Save. With isSave false, DoRequest skips the department sync.
            actionType = "delete";
            isDelete = true;
            isSave = false;
            return DoExecute(erpIds);
        }

        private ResultData DoExecute(List<string> erpIds)
        {
            var resultData = new ResultData();

            //获取职员基础数据
            var dataTable = GetLatestData(erpIds);
            // With no matching rows nothing is posted, and a failure saying the clerk does not
            // exist is returned.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                resultData.IsSuccess = false;
                resultData.CustomData = $"职员{(isDelete ? "删除" : "同步")}失败！原因：职员不存在。";
                resultData.Data = null;
                return resultData;
            }
            //职员集合
            var employees = new List<EmpInfo>();
            foreach (DataRow row in dataTable.Rows)
            {
                // A stopped clerk (IsStop true) is sent with IsValid N, and any other clerk with
                // Y. DoRequest later edits Dept_ErpID on these same objects, because its pages
                // hold references to them.
                employees.Add(new EmpInfo
                {
                    ClerkCode = row["ClerkCode"].ToString(),
                    ClerkName = row["ClerkName"].ToString(),
                    Tel = row["Tel"].ToString(),
                    Mobile = row["Mobile"].ToString(),
                    QQ = row["QQ"].ToString(),
                    Email = row["Email"].ToString(),
                    Remark = row["Remark"].ToString(),
                    IsValid = (row["IsStop"] ?? false).ToBool() ? "N" : "Y",
                    Dept_ErpID = row["Dept_ErpID"].ToString(),
                    ErpID = row["ErpID"].ToString()
                });
            }
            //职员同步
            var response = DoRequest(employees, 99);
            //职员错误列表
            var failedList = new List<EmpError>();
            //以上传的职员集合
            var uploadSuccess = new List<EmpInfo>();

            // Response holds one entry per page, with Code 0 or -1, because DoRequest throws for
            // any other code. That exception is not caught in this method. A single -1 page marks
            // the whole run as failed.
            var hasSuccess = response.Exists(x => x.Code == 0);//存在成功项
            var hasFailure = response.Exists(x => x.Code != 0);//存在失败项
            if (hasFailure)//存在失败项
            {
                // Once any page has failed, the clerks listed in every response are gathered. Each
                // gets its ErpId by matching code and name against the sent employees, or null
                // when none matches.
                foreach (var item in response)
                {
                    foreach (var clerk in item.Clerks)
                    {
                        clerk.ErpId = employees.Find(x => x.ClerkCode == clerk.ClerkCode && x.ClerkName == clerk.ClerkName)?.ErpID;
                    }
                    failedList.AddRange(item.Clerks);
                }
            }
            //响应结果
            resultData.IsSuccess = !hasFailure;
            resultData.CustomData = $"职员{(isDelete ? "删除" : "同步")}{(resultData.IsSuccess ? "成功！" : "失败！")}";
            resultData.Data = failedList;

            try
            {
                // Runs when nothing failed, or when the failures came with listed clerks; a failed
                // page with no listed clerks means nothing is updated locally. Example: 5 clerks
                // sent and 2 listed as failed, so the other 3 are updated.
                if (!hasFailure || (hasFailure && failedList.Count > 0))
                {
                    // Failed clerks are matched to sent employees by ClerkCode only.
                    uploadSuccess = employees
                        .Where(x => !failedList.Exists(y => y.ClerkCode == x.ClerkCode))
                        .ToList();

                    //上传成功职员对应的ErpId
                    var erpIdList = uploadSuccess.Select(x => x.ErpID).ToList();
                    if (erpIdList != null && erpIdList.Count > 0)
                    {
                        CreateDbHelper(db =>
                        {
                            try
                            {
                                db.BeginTransaction();
                                // The commit is reached only after Update returns without an
                                // exception.
                                Update(erpIdList);
                                db.CommitTransaction();
                            }
                            catch (Exception)
                            {
                                // The failure path rolls back, and then
                                // rethrows so the outer handler logs the error.
                                if (db.HasBegunTransaction)
                                {
                                    db.RollbackTransaction();
                                }
                                throw;
                            }
                        });
                    }
                }
            }
            catch (Exception exx)
            {
                // The update error is appended to the message, but IsSuccess and Data keep the
                // values set from the remote response. The log also records which clerks were
                // already sent.
                resultData.CustomData += $"更新ERP失败！原因：{exx.ToString()}";
                LogUtils.Error($"{resultData.CustomData}\r\n堆栈：{exx.StackTrace}\r\n已同步至全渠道的数据：【{StringHelper.SerializeJson(uploadSuccess)}】");
            }

            return resultData;
        }

        /// <summary>
        /// 分页调用服务端接口
        /// </summary>
        /// <param name="dataSrc"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private List<EmpSyncResponse> DoRequest(List<EmpInfo> dataSrc, int pageSize)
        {
            // The pages share the EmpInfo objects with the caller's list.
            var pageData = ListPaging(dataSrc, pageSize);
            var result = new List<EmpSyncResponse>();

            //替换部门Id
            var deptBll = new DeptSyncBLL();
            // Any department ErpID that DeptSyncBLL.Exists rejects is blanked on every page, so
            // those clerks are treated below as having no department.
            for (var i = 0; i < pageData.Count; i++)
            {
                for (var j = 0; j < pageData[i].Count; j++)
                {
                    if (!deptBll.Exists(pageData[i][j].Dept_ErpID))
                    {
                        pageData[i][j].Dept_ErpID = string.Empty;
                    }
                }
            }

            foreach (var emps in pageData)
            {
                if (isSave)//先判断部门是否已经上传，如没有上传则先上传部门
                {
                    var tempResult = new ResultData();
                    // A default department with ErpID 00000 is synced. On success it is assigned
                    // to each clerk whose department is blank; on failure an exception is thrown
                    // and the remaining pages are skipped.
                    if (emps.Exists(x => string.IsNullOrWhiteSpace(x.Dept_ErpID)))//职员无部门信息，则上传创建默认部门
                    {
                        var dept = new DeptInfo
                        {
                            ErpID = "00000",
                            DeptCode = "Default",
                            DeptName = "默认部门",
                            Remark = "ERP职员缺少部门信息默认上传",
                            IsValid = "Y"
                        };
                        tempResult = deptBll.DoSyncDefault(dept, actionType);
                        if (tempResult.IsSuccess)
                        {
                            for (int i = 0; i < emps.Count; i++)
                            {
                                if (string.IsNullOrWhiteSpace(emps[i].Dept_ErpID))
                                    emps[i].Dept_ErpID = dept.ErpID;
                            }
                        }
                        else
                        {
                            var deptFailedList = tempResult.Data as List<DeptError>;
                            var sber = new StringBuilder();
                            sber.AppendLine($"{tempResult.CustomData?.ToString()}");
                            sber.AppendLine("上传默认部门失败");
                            throw new Exception(sber.ToString());
                        }
                    }

                    // The default department is left out and duplicates are removed, so each
                    // department is synced once per page.
                    var erpIds = emps.Where(x => !string.IsNullOrWhiteSpace(x.Dept_ErpID) && !x.Dept_ErpID.Equals("00000"))
                        .Select(x => x.Dept_ErpID).Distinct().ToList();
                    if (erpIds != null && 0 < erpIds.Count)
                    {
                        tempResult = deptBll.DoSync(erpIds, actionType);

                        if (!tempResult.IsSuccess)
                        {
                            var deptFailedList = tempResult.Data as List<DeptError>;
                            // Failures whose message says the department code already exists are
                            // ignored. Any other failures are listed, numbered from 1, in the
                            // thrown message.
                            deptFailedList = deptFailedList.FindAll(x => !x.Message.Contains("部门编号已经存在"));
                            if (0 < deptFailedList.Count)
                            {
                                var sber = new StringBuilder();
                                sber.AppendLine($"{tempResult.CustomData?.ToString()}");
                                for (int i = 0; i < deptFailedList.Count; i++)
                                {
                                    sber.AppendLine($"{i + 1}.部门编号[{deptFailedList[i].DeptCode}]\t\t部门名称：{deptFailedList[i].DeptName}，\t\t错误信息：{deptFailedList[i].Message}");
                                }

                                throw new Exception(sber.ToString());
                            }
                        }
                    }
                }

                //职员实体
                var empInfo = new EmpSyncEntity
                {
                    ActionType = actionType,
                    Clerks = emps
                };

                //调用服务端接口，请求上传
                var feedback = StringHelper.DeserializeJson<EmpSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(empInfo), apiName, LoginHelper.GetCompanyInfo(true)));

                //从服务器返回的结果：Code：0成功，其他则失败
                if (feedback.Code != 0 && feedback.Code != -1)
                {
                    // Codes 0 and -1 are both kept for DoExecute to inspect. Any other code stops
                    // the remaining pages with the server message, and earlier pages stay posted.
                    throw new Exception(feedback.Message);
                }

                result.Add(feedback);
            }
            return result;
        }

        private bool CheckDepartmentExists(DeptSyncBLL deptBll, string deptErpId)
        {
            return deptBll.Exists(deptErpId);
        }

        private string GetDbVersion()
        {
            string version = null;

            CreateDbHelper(db =>
            {
                // The version is null if the DAL call inside the helper never sets it.
                version = DAL.GetDbVersion();
            });
            return version;
        }


        /// <summary>
        /// List分页
        /// <para>数据长度小于<paramref name="pageSize"/>时：总共一页</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">原始数据</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        private List<List<T>> ListPaging<T>(List<T> data, int pageSize)
        {
            var result = new List<List<T>>();
            if (data == null || data.Count == 0) return result;
            if (data.Count < pageSize) //页大小不满一页，直接添加
            {
                // With fewer items than pageSize, the input list itself becomes the only page.
                result.Add(data);
                return result;
            }
            //页大小超过一页，逐页添加
            int batch = (data.Count - 1) / pageSize + 1;//总页数
            // Example: 250 items with pageSize 99 give batch = 249 / 99 + 1 = 3, so pages of 99,
            // 99 and 52. Exactly 99 items give batch 1.
            for (int i = 1; i <= batch; i++)
            {
                result.Add(data.Skip(((i - 1) * pageSize)).Take(pageSize).ToList());
            }
            return result;
        }



    }
}
