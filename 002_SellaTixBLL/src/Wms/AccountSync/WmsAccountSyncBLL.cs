/*
 * Manages WMS owner accounts by posting JSON requests to a remote service through
 * HttpHelper.DoPost, with the company info from LoginHelper. It covers listing accounts for a
 * paged grid, picking accounts that another account can be linked to, saving and deleting through
 * "erp.wms.account.synchronize", and authorizing, cancelling or checking authorization through
 * "erp.wms.account.auth". For the grid, each returned account first gets its operation column and
 * status image from CreateBaseHandle, and the list is then flattened into a DataTable by the
 * ConvertTo extension. Each request is built, sent and parsed on its own, with the session and
 * login helpers as the only shared context.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.WMS.WMSAccountSync;
using SellaTix.Model;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;
using SellaTix.Model.WMS;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SellaTix.BLL.SysSet;

namespace SellaTix.BLL.WMS.AccountSync
{
    public static class ConvertTo
        {
            /// <summary>
            /// Builds one column per public property of T, in TypeDescriptor order, and one row per
            /// item. Columns are added by name only, so each one gets the default string type. An
            /// empty sequence yields a table that has the columns but no rows.
            /// </summary>
            public static DataTable CopyToDataTable<T>(this IEnumerable<T> array)
            {
                var result = new DataTable();
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof(T)))
                    result.Columns.Add(prop.Name);
                foreach (T item in array)
                {
                    var row = result.NewRow();
                    // Reads every property again for each item, so the row's cells line up with
                    // the columns created above.
                    foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof(T)))
                        row[prop.Name] = prop.GetValue(item);
                    result.Rows.Add(row);
                }
                return result;
            }
        }
    [Pluggable("WmsAccountSync"), AutoCreateDAL]
    public class WmsAccountSyncBLL : DbReportBLLParent<WmsAccountSyncDAL, WMSAccountGetEntity>
    {
        #region 重写方法

        /// <summary>
        /// Left empty. Grid data comes from the DbHelper overload below, which the pager source is
        /// built around.
        /// </summary>
        public override void QueryListData(WMSAccountGetEntity queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(WMSAccountGetEntity queryParams)
        {
            return new GridDbPagerSource<WMSAccountGetEntity>(queryParams, QueryListData);
        }

        /// <summary>
        /// 按照查询参数查询
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public override ResultData QueryListData(WMSAccountGetEntity queryParams,DbHelper db)
        {
            ResultData result = new ResultData();
            // queryParams is serialized as it is, so its paging and filter fields go straight to
            // the service. The db argument plays no part in the lookup.
            WMSAccountGetResponse response = StringHelper.DeserializeJson<WMSAccountGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(queryParams), "erp.wms.account.get", LoginHelper.GetCompanyInfo(true)));
            DataTable dtResult = new DataTable();
            // A response whose Code is not 0 reads AccountList.Count only when the list is present.
            if (response.Code == 0 || (response.AccountList != null && response.AccountList.Count != 0))
            {
                #region 列表处理
                // When Code is 0 but the list is null or empty, result.Data is a DataTable with no
                // columns and no rows.
                if (response.AccountList != null && response.AccountList.Count > 0)
                {
                    // Must run before CopyToDataTable so that BaseHandle and SttImage are already
                    // set when the properties become columns.
                    CreateBaseHandle(response.AccountList);
                    dtResult = response.AccountList.CopyToDataTable();
                }
                result.Data = dtResult;
                #endregion
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Fetches only the first page of up to 100 accounts, with no filter. It returns those
        /// accounts that are not wmsAccountID itself, have IsAuth 1 and are not yet linked
        /// (RelWMSAccountID 0). Accounts beyond the first 100 are never considered.
        /// </summary>
        public List<WMSAccountInfo> GetRelWMSAccounts(int wmsAccountID, int wmsTypeID = 3)
        {
            WMSAccountGetEntity dataInfo = new WMSAccountGetEntity()
            {
                Page = 1,
                PageSize = 100
            };

            WMSAccountGetResponse response = StringHelper.DeserializeJson<WMSAccountGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(dataInfo), "erp.wms.account.get", LoginHelper.GetCompanyInfo(true)));
            // A null AccountList becomes an empty result instead of throwing.
            return (response.AccountList ?? new List<WMSAccountInfo>()).Where(x => x.WMSAccountID != wmsAccountID && x.IsAuth == 1 && x.RelWMSAccountID == 0).ToList();
        }

        /// <summary>
        /// Gives each account an ordered set of action titles. For example, type 6, IsAuth 1,
        /// unlinked, with an admin session, gets 修改, 删除, 取消授权 and 退订购费. Type 3 with IsAuth 0 gets
        /// 修改, 删除 and 授权. Any account with a nonzero RelWMSAccountID gets only the first two.
        /// </summary>
        public void CreateBaseHandle(List<WMSAccountInfo> list)
        {

            foreach (WMSAccountInfo item in list)
            {
                #region 生成动态列（操作列）
                List<DynamicColumnModel> listCol = new List<DynamicColumnModel>();
                AddDynamicItem(new DynamicColumnModel() { Title = "修改", }, ref listCol);
                AddDynamicItem(new DynamicColumnModel() { Title = "删除", }, ref listCol);

                if ((item.WMSTypeID == 3 || item.WMSTypeID == 6) && item.RelWMSAccountID == 0)
                {
                    AddDynamicItem(new DynamicColumnModel() { Title = item.IsAuth == 1 ? "取消授权" : "授权" }, ref listCol);

                    if (item.WMSTypeID == 6 && item.IsAuth == 1 && SessionManager.IsAdmin)
                    {
                        AddDynamicItem(new DynamicColumnModel() { Title = "退订购费", }, ref listCol);

                    }
                }
                // The order in which items were added sets the order of the rendered operation
                // links.
                item.BaseHandle = PageUtils.CreateDynamicColumn(listCol);
                // Stt goes through Convert.ToBoolean. A true value picks On.png and any other
                // value picks Off.png.
                item.SttImage = Convert.ToBoolean(item.Stt) ? "Image/Button/Common/On.png" :
                    "Image/Button/Common/Off.png";
                #endregion
            }
        }

        /// <summary>
        /// Appends to the caller's list, so the call order decides where each column appears.
        /// </summary>
        public void AddDynamicItem(DynamicColumnModel dynamicItem, ref List<DynamicColumnModel> listDynamic)
        {
            listDynamic.Add(dynamicItem);
        }

        public WMSAccountSyncResponse Delete(WMSAccountSyncInfo model)
        {
            // There is no catch block, so transport or parse exceptions reach the caller. The
            // service response is returned unchanged.
            WMSAccountSyncResponse response = null;

            try
            {
                List<WMSAccountSyncInfo> list = new List<WMSAccountSyncInfo>();
                list.Add(model);

                LoginUser loginUser = SessionManager.GetLoginUser(false);

                // Sends the single account as a one-element list, because the synchronize endpoint
                // takes a list together with an ActionType.
                WMSAccountSyncEntity dataInfo = new WMSAccountSyncEntity()
                {
                    ActionType = "delete",
                    AccountList = list
                };
                response = StringHelper.DeserializeJson<WMSAccountSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(dataInfo) ,"erp.wms.account.synchronize", LoginHelper.GetCompanyInfo(true)));
                return response;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 货主授权
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData Auth(WMSAccountSyncInfo model)
        {
            ResultData result = new ResultData();

            // WMSVendorID is copied into the entity's WMSVenderID field. Only the Action value
            // differs between Auth, CancelAuth and CheckAuth.
            WMSAccountAuthEntity dataInfo = new WMSAccountAuthEntity()
            {
                WMSAccountID = model.WMSAccountID,
                WMSTypeID=model.WMSTypeID,
                WMSVenderID=model.WMSVendorID,
                Action = "AUTH",
            };

            WMSAccountAuthResponse response = StringHelper.DeserializeJson<WMSAccountAuthResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(dataInfo), "erp.wms.account.auth", LoginHelper.GetCompanyInfo(true)));

            // Success puts the returned Url in Data. Failure puts the service Message in
            // CustomData, so callers must read different fields depending on IsSuccess.
            if (response.Code == 0)
            {
                result.IsSuccess = true;
                result.Data = response.Url; 
            }
            else
            {
                result.IsSuccess = false;
                result.CustomData = response.Message; 
            }
            return result;
        }
        /// <summary>
        /// 取消授权
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData CancelAuth(WMSAccountSyncInfo model)
        {
            ResultData result = new ResultData();

            // Same endpoint and the same result shaping as Auth, but with Action "CANCEL".
            WMSAccountAuthEntity dataInfo = new WMSAccountAuthEntity()
            {
                WMSAccountID = model.WMSAccountID,
                WMSTypeID = model.WMSTypeID,
                WMSVenderID = model.WMSVendorID,
                Action = "CANCEL",
            };

            WMSAccountAuthResponse response = StringHelper.DeserializeJson<WMSAccountAuthResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(dataInfo), "erp.wms.account.auth", LoginHelper.GetCompanyInfo(true)));

            if (response.Code == 0)
            {
                result.IsSuccess = true;
                result.Data = response.Url;
            }
            else
            {
                result.IsSuccess = false;
                result.CustomData = response.Message;
            }
            return result;
        }
        /// <summary>
        /// 检查授权
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData CheckAuth(WMSAccountSyncInfo model)
        {
            ResultData result = new ResultData();

            // Same endpoint as Auth, with Action "CHECK". On success it also sets a fixed
            // confirmation text in CustomData.
            WMSAccountAuthEntity dataInfo = new WMSAccountAuthEntity()
            {
                WMSAccountID = model.WMSAccountID,
                WMSTypeID = model.WMSTypeID,
                WMSVenderID = model.WMSVendorID,
                Action = "CHECK"
            };

            WMSAccountAuthResponse response = StringHelper.DeserializeJson<WMSAccountAuthResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(dataInfo), "erp.wms.account.auth", LoginHelper.GetCompanyInfo(true)));
            
            if (response.Code == 0)
            {
                result.IsSuccess = true;
                result.CustomData = "授权成功";
                result.Data = response.Url; 
            }
            else
            {
                result.IsSuccess = false;
                result.CustomData = response.Message;
            }
            return result;
        }

        /// <summary>
        /// ActionType is always "addorupdate", so the service decides between creating and
        /// updating. The action argument does not reach the request.
        /// </summary>
        public WMSAccountSyncResponse Save(WMSAccountSyncInfo model, string action)
        {

            try
            {
                List<WMSAccountSyncInfo> list = new List<WMSAccountSyncInfo>();
                list.Add(model);

                LoginUser loginUser = SessionManager.GetLoginUser(false);

                WMSAccountSyncEntity dataInfo = new WMSAccountSyncEntity()
                {
                    ActionType = "addorupdate",
                    AccountList = list
                };


                WMSAccountSyncResponse response = StringHelper.DeserializeJson<WMSAccountSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(dataInfo),"erp.wms.account.synchronize", LoginHelper.GetCompanyInfo(true)));
                return response;
            }
            finally
            {
            }
        }
    }
}
