/*
 * Sends selected BType records from the database to a WMS service for one WMS account, and
 * supplies the paged grid that lists them. DoSync checks the account and fetches its warehouses
 * over HTTP. It then reads the selected IDs twice, with flag 0 for records to add and flag 1 for
 * records to update, and posts each record as its own "add" or "update" request. Failures go into
 * a shared error list that becomes the result data. The IDs of successful adds are passed to the
 * DAL's UpdateFlag for the account. QueryListData fills the grid and adds a readable status
 * column.
 */
namespace SellaTix.BLL.Wms.BTypeUpload
{
    using SellaTix.BLL.Report;
    using SellaTix.DAL.Base.BType;
    using SellaTix.DAL.Wms.BTypeUpload;
    using SellaTix.Interface;
    using SellaTix.Model.Base.BType;
    using SellaTix.Model.Entity.BType;
    using SellaTix.Model.Entity.Wms;
    using SellaTix.Model.Enumeration;
    using SellaTix.Model.Model;
    using SellaTix.Model.Response;
    using SellaTix.Model.Response.BType;
    using SellaTix.Model.Response.Wms;
    using SellaTix.Model.WMS;
    using SellaTix.Model.WMS.Account;
    using SellaTix.Model.WMS.BTypeUpload;
    using SellaTix.Utils;
    using Newtonsoft.Json;
    using StructureMap;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Carpa.Web.Script;
    using SellaTix.BLL.Base.BType;
[Pluggable("WmsBTypeSync")]
    [AutoCreateDAL]
    public class WmsBTypeSyncBLL : DbReportBLLParent<WmsBTypeSyncDAL, WmsBTypeSyncModel>, IWmsBTypeSyncBLL
    {
        

        public ResultData DoDeleteSync(List<string> deleteSyncList)
        {
            return null;
        }
        
        /// <summary>
        /// Runs synchronously. It either returns a result whose Data is the sorted error list, or
        /// it throws a wrapped exception.
        /// </summary>
        public ResultData DoSync(List<string> syncList, WMSAccountInfo accountInfo)
        {
            // A WMSAccountID of 0 counts as no selection, so the check happens before any HTTP or
            // database work.
            if (accountInfo == null || accountInfo.WMSAccountID == 0)
            {
                throw new Exception("WMS往来单位上传失败，原因：请选择货主名称！");
            }

            ResultData result = new ResultData();

            IEnumerable<WMSWarehouseGetInfo> wmsList = QueryWmsWareHouse(accountInfo.WMSAccountID);

            // QueryWmsWareHouse returns an empty sequence rather than null, so Count() is safe
            // here.
            if (wmsList.Count() == 0)
            {
                throw new Exception("WMS往来单位上传失败，原因：未找到全渠道仓库！");
            }

            this.CreateDbHelper(db =>
            {
                try
                {
                    // Only the first returned warehouse is used; its code goes into every request.
                    WMSWarehouseGetInfo wareHouse = wmsList.FirstOrDefault();

                    List<BTypeError> errors = new List<BTypeError>();
                    List<string> successs = new List<string>();
                    
                    // Flag 0 and flag 1 select different rows from the same ID list; they become
                    // the "add" and "update" batches below.
                    List<WMSBTypeInfo> whsList = GetBTypeList(syncList, db, 0, accountInfo.WMSAccountID);

                    List<WMSBTypeInfo> updateWhsList = GetBTypeList(syncList, db, 1, accountInfo.WMSAccountID);
                    //新增
                    string action = "add";
                    // Add runs before update on purpose. The successs list is shared, and
                    // UpdateFlag fires at the end of the add pass, so at that point the list holds
                    // only IDs added successfully.
                    AddUpdate(errors, successs, accountInfo, result, wareHouse, whsList,action);

                    //修改
                    AddUpdate(errors, successs, accountInfo, result, wareHouse, updateWhsList, "update");

                    // With no failures, Data is an empty list and IsSuccess is true. A single
                    // failed record makes the whole call unsuccessful, but the other records are
                    // still sent.
                    result.Data = errors.OrderBy(a => a.BTypeCode).ToList();
                    result.IsSuccess = errors.Count == 0;
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    // The full stack trace goes to the log, and the caller gets only the message
                    // wrapped in the upload-failure text.
                    throw new Exception($"WMS往来单位上传失败，原因：{ex.Message}！");
                }
            });

            return result;
        }

        /// <summary>
        /// Joins the IDs with commas into one BTypeID string, for example ["12","15"] becomes
        /// "12,15", and then delegates the query.
        /// </summary>
        private List<WMSBTypeInfo> GetBTypeList(List<string> syncList, DbHelper db, int flag,int accountId)
        {
            List<WMSBTypeInfo> list = new List<WMSBTypeInfo>();

            BTypeSyncModel queryParams = new BTypeSyncModel
            {
                BTypeID = string.Join(",", syncList)
            };

            list = GetLorveViaBTypeList(db, queryParams, flag, accountId);
            return list;
        }

        /// <summary>
        /// Sets UpFlag on the shared query object before querying. The caller builds a new
        /// BTypeSyncModel per call, so the two flag values do not interfere.
        /// </summary>
        private List<WMSBTypeInfo> GetLorveViaBTypeList(DbHelper db, BTypeSyncModel queryParams, int flag, int accountId)
        {
            List<WMSBTypeInfo> list = new List<WMSBTypeInfo>();

            var bm = new BTypeSyncDAL { Db = db };
            queryParams.UpFlag = flag;

            var dt = bm.QueryListDataAgain(queryParams, db, accountId);

            foreach (DataRow dr in dt.Rows)
            {
                // The query can return several rows per btypeid. Only the first row for each ID is
                // kept, so each record is sent once per batch.
                if (list.Exists(a => a.ErpID == dr["btypeid"].ToString()))
                {
                    continue;
                }

                // isStop "1" maps to IsValid "N", and any other value, including empty, maps to
                // "Y".
                WMSBTypeInfo bentity = new WMSBTypeInfo()
                {
                    ErpID = dr["btypeid"].ToString(),
                    BTypeCode = dr["busercode"].ToString(),
                    BTypeName = dr["bfullname"].ToString(),
                    IsValid = dr["isStop"].ToString() == "1" ? "N" : "Y",
                    Remark = dr["bcomment"].ToString(),
                    LinkMan = dr["person"].ToString(),
                    Tel = dr["telandaddress"].ToString(),
                    Address = dr["area"].ToString(),
                    AreaName = dr["rfullname"].ToString(),
                    Spell = dr["bnamepy"].ToString()
                };

                list.Add(bentity);
            }

            return list;
        }

        private void AddUpdate(List<BTypeError> errors, List<string> successs, WMSAccountInfo accountInfo, ResultData result, WMSWarehouseGetInfo wareHouse, List<WMSBTypeInfo> whsList,string action)
        {
            // An empty batch returns early, which also skips UpdateFlag.
            if (whsList.Count == 0)
            {
                return;
            }

            foreach (var whs in whsList)
            {
                   // Owner and supplier codes both come from the account's ShipperCode. The
                   // warehouse code is the same for every record.
                   WmsBTypeSyncEntity entity = new WmsBTypeSyncEntity()
                    {
                        ActionType = action,
                        BType = new Model.Entity.Wms.BTypeInfo()
                        {
                            BTypeName = whs.BTypeName,
                            Remark = whs.Remark,
                            BTypeCode = whs.BTypeCode,
                            ErpID = whs.ErpID,
                            IsValid = whs.IsValid,
                            LinkMan = whs.LinkMan,
                            Tel = whs.Tel,
                            Address = whs.Address,
                            AreaName = whs.AreaName,
                            Spell = whs.Spell
                        },
                        OwnerCode = accountInfo.ShipperCode,
                        UserID = accountInfo.UserID,
                        SupplierCode = accountInfo.ShipperCode,
                        SupplierName = accountInfo.ShipperName,
                        WarehouseCode = wareHouse.WMSWhsCode,
                        WmsType = accountInfo.WMSTypeID
                    };
                ExecuteSync(errors, successs, entity, whs.ErpID, whs.BTypeCode,whs.BTypeName);
            }
            // Only the add pass marks records through UpdateFlag, and it passes every ID collected
            // so far in successs.
            if (action == "add")
            {
                DAL.UpdateFlag(successs, accountInfo.WMSAccountID);
            }
        }

        /// <summary>
        /// 单个请求
        /// </summary>
        private bool ExecuteSync(List<BTypeError> errors, List<string> successs, WmsBTypeSyncEntity request, string erpId, string btypeCode, string name)
        {
            // Each record is a separate HTTP round trip, so a large selection means one request
            // per record.
            string post = StringHelper.SerializeJson(request);

            string str = HttpHelper.DoPost(post, "wms.btype.sync", LoginHelper.GetCompanyInfo(true));

            var response = StringHelper.DeserializeJson<WmsBTypeSyncResponse>(str);

            // A null or unparsable response counts as a failure, because null != 0.
            if (response?.Code != 0)
            {
                // An empty message is stored as is. Otherwise a known missing-barcode fragment in
                // the service text is replaced with a shorter notice.
                errors.Add(new BTypeError() { BTypeCode = btypeCode, BTypeName = name, Message = !string.IsNullOrEmpty(response?.Message) ? response?.Message?.Replace("必填字段/request/item/barCode缺少内容;", "商品条码不能为空！") : response?.Message });
            }
            else
            {
                // 上传成功的记录
                if (!successs.Exists(a => a == erpId))
                {
                    successs.Add(erpId);
                }
            }

            // Returns true on failure and false on success.
            return response?.Code != 0;
        }

        public IEnumerable<WMSWarehouseGetInfo> QueryWmsWareHouse(int wmsAccountId)
        {
            // Asks for page 1 with up to 99 warehouses; any beyond that are not fetched.
            WMSWhsGetEntity param = new WMSWhsGetEntity
            {
                Page = 1,
                PageSize = 99,
                WMSAccountID = wmsAccountId
            };
            string req = JsonConvert.SerializeObject(param);

            string str = HttpHelper.DoPost(req, "erp.wms.warehouse.get", LoginHelper.GetCompanyInfo(true));

            var wmsList = JsonConvert.DeserializeObject<WMSWhsGetResponse>(str);

            // A missing list in the response becomes an empty sequence, which DoSync reports as
            // "no warehouse found".
            return wmsList.WMSWhsList ?? Enumerable.Empty<WMSWarehouseGetInfo>();
        }

        public override IPagerDataSource PageDataSource(WmsBTypeSyncModel queryParams)
        {
            // The pager calls QueryListData for each page request.
            return new GridDbPagerSource<WmsBTypeSyncModel>(queryParams, this.QueryListData);
        }
        public override ResultData QueryListData(WmsBTypeSyncModel queryParams, DbHelper dbHelper)
        {
            ResultData result = new ResultData();
            this.CreateDbHelper(db =>
            {
                var data = new DataTable();

                // The query is scoped to the session user and the WMS account from the query
                // parameters.
                data = new BTypeSyncDAL().QueryListData(queryParams, SessionManager.UserID, db, queryParams.WMSAccountID);

                if (data != null && data?.Rows?.Count > 0)
                {
                    // The text column is added only when rows exist. A null or empty table is
                    // returned without it.
                    data.Columns.Add("isStopStr");

                    foreach (DataRow row in data.Rows)
                    {
                        // isStop "1" shows as disabled, and any other value shows as enabled.
                        row["isStopStr"] = (row["isStop"].ToString() == "1" ? "已停用" : "已启用");
                    }
                }

                result.Data = data;
            });
            return result;
        }

        public override void QueryListData(WmsBTypeSyncModel queryParams, ResultData result)
        {
        }
    }
}
