/*
 * Sends department records to the remote "erp.dept.synchronize" API and reports which ones failed.
 * DoSync loads rows by id through DAL.GetData, while DoSyncDefault takes one ready DeptInfo. Both
 * first set the instance fields actionType and isDelete, which DoRequest then reads, so one
 * instance should not run two syncs at once. DoRequest splits the list into pages of 99 with
 * ListPaging and posts them in order. QueryListData and Exists are plain reads through the DAL.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.Base.Dept;
using SellaTix.Model.Base.Dept;
using SellaTix.Model.Entity.Dept;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Dept;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.BLL.Base.Dept
{
    [Pluggable("DeptSync")]
    [AutoCreateDAL]
    public class DeptSyncBLL : DbReportBLLParent<DeptSyncDAL, DeptDbQueryModel>
    {
        private readonly string apiName = "erp.dept.synchronize";

        /// <summary>
        /// Set by DoSync or DoSyncDefault and sent as the request ActionType for every page.
        /// </summary>
        private string actionType;
        /// <summary>
        /// Only chooses the wording of the final message, delete versus sync.
        /// </summary>
        private bool isDelete;
        private bool isSave;

        public DeptSyncBLL()
        {
        }

        protected override DeptSyncDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<DeptSyncDAL>();
        }

        public override void QueryListData(DeptDbQueryModel queryParams, ResultData result)
        {
            try
            {
                // Loads all departments; on an exception the result gets IsSuccess false, null
                // Data and the exception message in CustomData.
                CreateDbHelper(db =>
                {
                    result.Data = DAL.GetList();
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

        private DataTable GetLatestData(List<string> dtypeids)
        {
            DataTable dt = null;
            CreateDbHelper(db =>
            {
                // A null from the DAL becomes an empty table, so DoExecute always has a table to
                // loop over.
                dt = DAL.GetData(dtypeids) ?? new DataTable();
            });
            return dt;
        }

        /// <summary>
        /// 部门同步
        /// </summary>
        /// <param name="typeids"></param>
        /// <param name="syncActionType"></param>
        /// <returns></returns>
        public ResultData DoSync(List<string> typeids, string syncActionType)
        {
            if (typeids == null || typeids.Count < 0)
                return new ResultData { IsSuccess = false, CustomData = "参数异常" };
            // The action text is trimmed and lower-cased, so " AddOrUpdate " is sent as
            // "addorupdate".
            actionType = syncActionType.Trim().ToLower();
            isDelete = actionType.Equals("delete", StringComparison.OrdinalIgnoreCase);
            isSave = actionType.Equals("addorupdate", StringComparison.OrdinalIgnoreCase);
            return DoExecute(typeids);
        }

        public ResultData DoSyncDefault(DeptInfo deptInfo, string syncActionType)
        {
            // Here the text is used as given, so the request keeps its original casing while
            // isDelete still matches case-insensitively.
            actionType = syncActionType;
            isDelete = actionType.Equals("delete", StringComparison.OrdinalIgnoreCase);
            isSave = actionType.Equals("addorupdate", StringComparison.OrdinalIgnoreCase);
            List<DeptInfo> list = new List<DeptInfo>();
            list.Add(deptInfo);
            return DoRequest(list, 99);
        }

        private ResultData DoExecute(List<string> typeids)
        {
            List<DeptInfo> srcList = new List<DeptInfo>();
            DataTable srcData = GetLatestData(typeids);
            foreach (DataRow dr in srcData.Rows)
            {
                DeptInfo model = new DeptInfo();
                model.DeptCode = dr["deptcode"].ToString();
                model.DeptName = dr["deptname"].ToString();
                model.Remark = dr["remark"].ToString();
                // Every department loaded here is sent as valid ("Y").
                model.IsValid = "Y";
                model.ErpID = dr["erpid"].ToString();

                srcList.Add(model);
            }
            return DoRequest(srcList, 99);
        }

        private ResultData DoRequest(List<DeptInfo> dataSrc, int pageSize)
        {
            try
            {
                var pagedList = ListPaging(dataSrc, pageSize);
                var failedList = new List<DeptError>();
                var filterDeptCodeList = new List<string>();
                var temResult = new ResultData();
                foreach (var subDataSrc in pagedList)
                {
                    var syncEntity = new DeptSyncEntity
                    {
                        ActionType = actionType,
                        Depts = subDataSrc
                    };
                    var json = HttpHelper.DoPost(syncEntity.SerializeJson(), apiName, LoginHelper.GetCompanyInfo(true));
                    var result = json.DeserializeJson<DeptSyncResponse>();
                    // A non-zero code on any page ends the whole sync at once: that page's message
                    // and errors are returned and later pages are not sent.
                    if (result.Code != 0)
                    {
                        temResult.IsSuccess = false;
                        temResult.CustomData = result.Message;
                        temResult.Data = result.Depts;
                        return temResult;
                    }
                    // Per-record errors from pages with code 0 are collected across all pages.
                    if (result.Depts != null)
                        failedList.AddRange(result.Depts);
                    temResult.IsSuccess = false;
                    temResult.CustomData = string.Empty;
                    temResult.Data = result.Depts;
                    filterDeptCodeList.AddRange(subDataSrc.Where(x => failedList.Exists(y => y.DeptCode != x.DeptCode)).Select(x => x.ErpID).ToList());
                }
                // Overall success means no page reported a record error; e.g. three pages with one
                // failed department give IsSuccess false and the failure wording.
                temResult.IsSuccess = failedList.Count == 0;
                temResult.CustomData = string.Format("部门{0}{1}", isDelete ? "删除" : "同步", temResult.IsSuccess ? "成功" : "失败");
                temResult.Data = failedList;
                return temResult;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool Exists(string deptErpId)
        {
            bool exists = false;
            CreateDbHelper(db =>
            {
                // True when the DAL finds a department with the given ERP id.
                exists = DAL.Exists(deptErpId);
            });
            return exists;
        }

        private List<List<T>> ListPaging<T>(List<T> data, int pageSize)
        {
            List<List<T>> pagedList = new List<List<T>>();
            if (data == null || data.Count == 0)
                return pagedList;
            // A list shorter than pageSize is returned as a single page holding the same list
            // object.
            if (data.Count < pageSize)
            {
                pagedList.Add(data);
                return pagedList;
            }
            // Ceiling division: 250 items with pageSize 99 give 249 / 99 + 1 = 3 pages of 99, 99
            // and 52, and exactly 99 items give one page.
            int page = (data.Count - 1) / pageSize + 1;
            for (int i = 0; i < page; i++)
            {
                pagedList.Add(data.Skip(i * pageSize).Take(pageSize).ToList());
            }
            return pagedList;
        }
    }
}
