/*
 * Pushes ERP warehouses to a WMS account through remote calls, and feeds a paged grid of
 * warehouses to sync. DoSync first fetches the account's channel warehouses, then loads the
 * selected ERP warehouses twice from the database, once per upload flag. AddUpdate sends one
 * wms.whs.sync request per warehouse through ExecuteSync, which on success also registers a
 * warehouse config record. Failures are collected as WhsError rows instead of being thrown, and
 * one success list is shared across both passes. After the add pass, the ERP ids that succeeded
 * are flagged in the database.
 */
using Carpa.Web.Script;
using SellaTix.DAL.Wms.Whs;
using SellaTix.DAL.Base.Whs;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.Whs;
using SellaTix.Model.Entity.Wms;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Wms;
using SellaTix.Model.Response.Whs;
using SellaTix.Model.WMS.Account;
using SellaTix.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.BLL.Report;
using Newtonsoft.Json;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.Model.WMS.Whs;
using SellaTix.Interface;
using System;

namespace SellaTix.BLL.Wms.Whs
{
    [StructureMap.Pluggable("WmsWhsSync")]
    [AutoCreateDAL]
    public class WmsWhsSyncBLL : DbReportBLLParent<DAL.Wms.Whs.WmsWhsSyncDAL, SellaTix.Model.WMS.Whs.WmsWhsSyncModel>, IWmsWhsSyncBLL
    {

        public ResultData DoSync(System.Collections.Generic.List<string> syncList, WMSAccountInfo accountInfo)
        {
            // An account id of 0 is rejected before any remote call is made.
            if (accountInfo?.WMSAccountID == 0)
            {
                throw new System.Exception("WMS仓库上传失败，原因：请选择货主名称！");
            }

            var result = new ResultData();
            //1 需要往BS 请求全渠道仓库 
            var wmsList = QueryWmsWareHouse(accountInfo.WMSAccountID);

            if (wmsList.Count() == 0)
            {
                throw new System.Exception("WMS仓库上传失败，原因：未找到全渠道仓库！");
            }

            this.CreateDbHelper(db =>
            {
                //2 SYNC 往BS添加或者修改
                try
                {
                    // Only the first channel warehouse is used, and every request in both passes
                    // targets its WMSWhsCode.
                    var wareHouse = wmsList.FirstOrDefault();
                    var error = new List<WhsError>();
                    var success = new List<string>();
                    // Both lists are built from the same selected ids; only the UpFlag passed to
                    // the query differs.
                    var addList = GetWhsList(syncList, db, 0, accountInfo.WMSAccountID); //0:新增 1：修改
                    var updateList = GetWhsList(syncList, db, 1, accountInfo.WMSAccountID);
                    var action = "add";
                    // The add pass runs first with an empty success list, so the update pass sees
                    // the ids the add pass already registered and does not register them again.
                    AddUpdate(error, success, accountInfo, result, wareHouse, addList, action);

                    action = "update";
                    AddUpdate(error, success, accountInfo, result, wareHouse, updateList, action);
                    // Errors are sorted by warehouse code for display. IsSuccess is true only when
                    // neither pass recorded an error, and in that case Data holds an empty list.
                    result.Data = error.OrderBy(a => a.WhsCode).ToList();
                    result.IsSuccess = error.Count == 0 ? true : false;
                }
                catch (System.Exception ex)
                {
                    // Any failure in this block, including a remote call or JSON error, is logged
                    // with its stack trace and rethrown with a wrapped message.
                    LogUtils.Error(ex.Message + System.Environment.NewLine + ex.StackTrace);
                    throw new System.Exception(string.Format("WMS仓库上传失败，原因：{0}！", ex.Message));
                }
            });

            return result;
        }

        private List<WMSWhsInfo> GetWhsList(List<string> syncList, DbHelper db, int flag, int accountId)
        {
            var whsList = new List<WMSWhsInfo>();
            var queryParams = new WhsSyncModel();
            // The selected ids are joined into one comma-separated KTypeID value, so ["3","7"]
            // becomes "3,7".
            queryParams.KTypeID = string.Join(",", syncList);
            var erpType = DefaultSetting.Product;
            // Products outside the three listed cases get an empty list, which AddUpdate treats as
            // nothing to send.
            switch (erpType)
            {
                case ERPProduct.Rtx_LorveVia:
                case ERPProduct.Rtx_Cloud:
                case ERPProduct.Juga_BS:
                    whsList = GetLorveViaWhsList(db, queryParams, flag, accountId);
                    break;
            }

            return whsList;
        }

        /// <summary>
        /// 汇航 从admin前端系数，通过业务逻辑进行转换
        /// </summary>
        /// <param name="db"></param>
        /// <param name="queryParams"></param>
        /// <param name="flag"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        private List<WMSWhsInfo> GetLorveViaWhsList(DbHelper db, WhsSyncModel queryParams, int flag, int accountId)
        {
            var whsList = new List<WMSWhsInfo>();
            var dal = new WhsSyncDAL(db);
            queryParams.UpFlag = flag;
            // The query can return several rows for one ktypeid, and only the first row for each
            // id is kept. For example, two rows for id 5 produce a single WMSWhsInfo built from
            // the first row.
            var dt = dal.QueryListDataAgain(queryParams, accountId);
            foreach (DataRow dr in dt.Rows)
            {
                if (whsList.Exists(a => a.ErpID == dr["ktypeid"].ToString()))
                {
                    continue;
                }
                var item = new WMSWhsInfo()
                {
                    ErpID = dr["ktypeid"].ToString(),
                    WhsCode = dr["kusercode"].ToString(),
                    WhsName = dr["kfullname"].ToString(),
                    IsValid = dr["isStop"].ToString() == "1" ? "N" : "Y",
                    Remark = dr["kcomment"].ToString(),
                    Spell = dr["knamepy"].ToString()
                };
                whsList.Add(item);
            }

            return whsList;
        }

        private void AddUpdate(List<WhsError> errors, List<string> successs, WMSAccountInfo accountInfo, ResultData result, WMSWarehouseGetInfo wareHouse, List<WMSWhsInfo> whsList, string action)
        {
            // An empty pass returns before the flag update below, so nothing is flagged when there
            // was nothing to add.
            if (whsList.Count == 0)
            {
                return;
            }
            var whsType = new List<ERPProduct>()
            {
                ERPProduct.Rtx_Cloud,
                ERPProduct.Juga_BS
            }.Contains(DefaultSetting.Product) ? "-" : "_";
            var list = new List<WhsSyncEntity>();
            foreach (var whs in whsList)
            {
                // Owner and supplier code both come from ShipperCode. The target warehouse is the
                // channel warehouse chosen in DoSync.
                var request = new WMSWhsSyncEntity()
                {
                    ActionType = action,
                    Whs = new SellaTix.Model.Entity.Wms.WhsInfo()
                    {
                        WhsName = whs.WhsName,
                        Remark = whs.Remark,
                        WhsCode = whs.WhsCode,
                        ErpID = whs.ErpID,
                        Spell = whs.Spell,
                        IsValid = whs.IsValid
                    },
                    WMSAccountID = accountInfo.WMSAccountID,
                    OwnerCode = accountInfo.ShipperCode,
                    UserID = accountInfo.UserID,
                    SupplierCode = accountInfo.ShipperCode,
                    SupplierName = accountInfo.ShipperName,
                    WarehouseCode = wareHouse.WMSWhsCode,
                    WmsType = accountInfo.WMSTypeID
                };
                // Each warehouse is sent on its own, and a failed one is recorded while the loop
                // moves on to the next.
                ExecuteSync(errors, successs, request, whs.ErpID, whs.WhsCode, whs.WhsName);
            }
            // Only the add pass marks rows as uploaded, and only for ids in the success list,
            // which at this point holds just the ids registered in this pass.
            if (action == "add")
            {
                this.DAL.UpdateFlag(successs, accountInfo.WMSAccountID);
            }
        }

        private bool ExecuteSync(List<WhsError> errors, List<string> successs, WMSWhsSyncEntity request, string erpId, string whsCode, string name)
        {
            // The warehouse is posted to wms.whs.sync with the current company's info. A missing
            // reply or a non-zero Code is recorded as an error.
            var retContent = HttpHelper.DoPost(
                           request.SerializeJson()
                           , "wms.whs.sync"
                           , LoginHelper.GetCompanyInfo(true));
            var ret = retContent.DeserializeJson<WmsWhsSyncResponse>();
            if (ret?.Code != 0)
            {
                errors.Add(new WhsError()
                {
                    WhsCode = whsCode,
                    WhsName = name,
                    Message = string.IsNullOrEmpty(ret?.Msg) ? ret?.Message?.Replace("必填字段/request/item/barCode缺少内容;", "商品条码不能为空！") : ret?.Msg
                });
            }
            else
            {
                // The success list also acts as a guard, so a warehouse that succeeds in both
                // passes registers its config only once.
                if (!successs.Exists(a => a == erpId))
                {
                    // The config for this ERP id is looked up first. The first returned WMSWhsID,
                    // or 0 when the list is empty, is sent as WmsWhsID with the addorupdate
                    // action.
                    var getEntity = new WmsWhsConfigGetEntity()
                    {
                        Page = 1,
                        PageSize = 99,
                        QueryStr = "",
                        WhsErpID = request.Whs.ErpID,
                        Stt = 1
                    };
                    var retCont = HttpHelper.DoPost(JsonConvert.SerializeObject(getEntity)
                      , "erp.wms.warehouse.get"
                      , LoginHelper.GetCompanyInfo(true));
                    var getRet = JsonConvert.DeserializeObject<WMSWhsGetResponse>(retCont);
                    // If the lookup fails, the method returns without adding the id to the success
                    // list. The add pass then does not flag that warehouse as uploaded, even
                    // though its WMS sync succeeded.
                    if (getRet.Code != 0)
                    {
                        return false;
                    }
                    var id = getRet.WMSWhsList == null || getRet.WMSWhsList.Count == 0 ? 0 : getRet.WMSWhsList[0].WMSWhsID;
                    var list = new List<WmsWhsConfigInfo>();
                    list.Add(new WmsWhsConfigInfo()
                    {
                        WhsErpID = request.Whs.ErpID,
                        Isvalid = request.Whs.IsValid,
                        Stt = 1,
                        WmsAccountID = request.WMSAccountID,
                        WmsWhsCode = request.Whs.WhsCode,
                        PaymentAccount = "00000",//默认都传00000
                        WmsWhsID = id
                    });

                    var resu = SaveWmsWhsConfig(new WmsWhsConfigEntity()
                    {
                        ActionType = "addorupdate",
                        WmsWhsList = list
                    });

                    successs.Add(erpId);
                }
            }
            return ret?.Code != 0;
        }

        /// <summary>
        /// Sends the config list to erp.wms.warehouse.synchronize and returns the parsed reply;
        /// WmsWhsConfigBLL has the same method.
        /// </summary>
        public WmsWhsConfigResponse SaveWmsWhsConfig(WmsWhsConfigEntity wmsWhsConfigEntity)
        {
            var retContent = HttpHelper.DoPost(JsonConvert.SerializeObject(wmsWhsConfigEntity)
                 , "erp.wms.warehouse.synchronize"
                 , LoginHelper.GetCompanyInfo(true));
            return JsonConvert.DeserializeObject<WmsWhsConfigResponse>(retContent);
        }

        /// <summary>
        /// 查询云仓仓库列表
        /// </summary>
        /// <param name="wmsAccountId"></param>
        /// <returns></returns>
        public IEnumerable<WMSWarehouseGetInfo> QueryWmsWareHouse(int wmsAccountId)
        {
            // Asks for at most 99 warehouses of the account in a single page. A reply without a
            // list yields an empty sequence, which DoSync rejects.
            var getEntity = new WMSWhsGetEntity()
            {
                Page = 1,
                PageSize = 99,
                WMSAccountID = wmsAccountId
            };
            var retContent = HttpHelper.DoPost(JsonConvert.SerializeObject(getEntity)
              , "erp.wms.warehouse.get"
              , LoginHelper.GetCompanyInfo(true));
            var ret = JsonConvert.DeserializeObject<WMSWhsGetResponse>(retContent);
            return ret.WMSWhsList ?? Enumerable.Empty<WMSWarehouseGetInfo>();
        }

        public ResultData DoDeleteSync(List<string> deleteSyncList)
        {
            return null;
        }

        #region override methods
        public override IPagerDataSource PageDataSource(SellaTix.Model.WMS.Whs.WmsWhsSyncModel queryParams)
        {
            // The pager calls back into the QueryListData overload that takes a DbHelper to fetch
            // its rows.
            return new GridDbPagerSource<SellaTix.Model.WMS.Whs.WmsWhsSyncModel>(queryParams,
                new Func<SellaTix.Model.WMS.Whs.WmsWhsSyncModel, DbHelper, ResultData>(this.QueryListData));
        }
        public override ResultData QueryListData(SellaTix.Model.WMS.Whs.WmsWhsSyncModel queryParams, DbHelper dbHelper)
        {
            var result = new ResultData();
            this.CreateDbHelper(db =>
            {
                DataTable dt = new DataTable();
                var erptype = DefaultSetting.Product;
                switch (erptype)
                {
                    case ERPProduct.Rtx_LorveVia:
                    case ERPProduct.Juga_BS:
                    case ERPProduct.Rtx_Cloud:
                        // Rows are filtered by the current session user and by the account in the
                        // query parameters. Other products return an empty table.
                        dt = new WhsSyncDAL(db).QueryListData(queryParams, SessionManager.UserID, queryParams.WMSAccountID);
                        // The status text column is added only when rows exist, so an empty result
                        // has no isStopStr column.
                        if (dt != null && dt?.Rows?.Count > 0)
                        {
                            dt.Columns.Add("isStopStr");
                            foreach (DataRow row in dt.Rows)
                            {
                                // Uses the same rule as IsValid in GetLorveViaWhsList: "1" shows
                                // as stopped, and any other value shows as enabled.
                                row["isStopStr"] = row["isStop"].ToString() == "1" ? "已停用" : "已启用";
                            }
                        }
                        break;
                }
                result.Data = dt;
            });
            return result;
        }
        public override void QueryListData(SellaTix.Model.WMS.Whs.WmsWhsSyncModel queryParams, ResultData result)
        {
        }
        #endregion

    }
}
