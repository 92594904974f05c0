/*
 * Pushes trading-partner (BType) records to a remote service and writes the outcome back to the
 * local database. Every sync entry point funnels into BTypeSyncApi. That method loads rows through
 * DAL.GetBTypeData and maps each row into a BTypeInfo. It then posts them in batches of 99 to the
 * "erp.btype.synchronize" API and passes the records the service accepted to DAL.UpdateBTypeData.
 * The error list it returns is reshaped either into a ResultData keyed by code (BTypeSync) or into
 * a PublicResponse keyed by ERP id (BTypeMessageSync), while AutoSync feeds it ids chosen by
 * number and reports a number back.
 */
using Carpa.Logging;
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.Base.BType;
using SellaTix.Model;
using SellaTix.Model.Base.BType;
using SellaTix.Model.Entity.BType;
using SellaTix.Model.ERPMessage;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.BType;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.BLL.Base.BType
{
    [Pluggable("BTypeSync")]
    [AutoCreateDAL]
    public class BTypeSyncBLL : DbReportBLLParent<BtypeDAL, BTypeSyncModel>
    {
        /// <summary>
        /// Remote method name sent with every batch post in BTypeSyncApi.
        /// </summary>
        private const string apiName = "erp.btype.synchronize";

        protected override BtypeDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<BtypeDAL>();
        }

        public override ResultData QueryListData(BTypeSyncModel queryParams, DbHelper db)
        {
            // The caller's helper is attached to the DAL before querying, since GetBtypeList takes
            // no helper argument.
            DAL.Db = db;
            ResultData rd = new ResultData();
            rd.Data = DAL.GetBtypeList(queryParams);
            return rd;
        }

        #region 同步

        /// <summary>
        /// 往来单位添加或更新
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public ResultData BTypeAddOrUpdateSync(List<string> objList)
        {
            // Both ResultData entry points share BTypeSync and differ only in the action passed
            // down.
            return BTypeSync(objList, ActionType.addorupdate);
        }

        /// <summary>
        /// 往来单位删除
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public ResultData BTypeDeleteSync(List<string> objList)
        {
            return BTypeSync(objList, ActionType.delete);
        }

        /// <summary>
        /// 往来单位添加或更新
        /// （WMS）
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public PublicResponse BTypeAddOrUpdateMessageSync<T>(List<T> objList)
        {
            // T is only the element type of the id list; it is forwarded unchanged to BTypeSyncApi
            // and DAL.GetBTypeData.
            return BTypeMessageSync<T>(objList, ActionType.addorupdate);
        }

        /// <summary>
        /// 往来单位删除
        /// （WMS）
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public PublicResponse BTypeDeleteMessageSync<T>(List<T> objList)
        {
            return BTypeMessageSync<T>(objList, ActionType.delete);
        }

        /// <summary>
        /// 往来单位同步（WS）
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        ResultData BTypeSync(List<string> objList, ActionType action)
        {
            //错误列表
            List<BTypeErrorErpID> errorList = BTypeSyncApi(objList, action, out string errorMsg);
            // Each error becomes an Error keyed by BTypeCode; the ErpID is dropped in this shape.
            List<SellaTix.Model.Base.BType.Error> errors = errorList.Select(n => new SellaTix.Model.Base.BType.Error { Code = n.BTypeCode, Message = n.Message }).ToList();
            // Success needs both no rejected record and a blank batch-level message; e.g. one
            // rejected code, or an empty objList with its message, gives IsSuccess false.
            return new ResultData { Data = errors, IsSuccess = errorList.Count() > 0 || !string.IsNullOrWhiteSpace(errorMsg) ? false : true };
        }

        /// <summary>
        /// 往来单位同步（WMS）
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        PublicResponse BTypeMessageSync<T>(List<T> objList, ActionType action)
        {
            // The true flag marks this message-style path and is passed on to DAL.GetBTypeData.
            List<BTypeErrorErpID> errorList = BTypeSyncApi(objList, action, out string errorMsg, true);
            // Unlike BTypeSync, the items here are keyed by ErpID instead of code.
            List<BaseResponse> response = errorList.Select(n => new BaseResponse { ErrMsg = n.Message, ID = n.ErpID }).ToList();
            // Code is 0 on full success and -1 otherwise; Message carries the batch-level text,
            // which stays null when none was set.
            return new PublicResponse { ErrorItems = response, Code = errorList.Count() > 0 || !string.IsNullOrWhiteSpace(errorMsg) ? -1 : 0, Message = errorMsg };
        }

        /// <summary>
        /// 同步往来单位
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="action"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        List<BTypeErrorErpID> BTypeSyncApi<T>(List<T> objList, ActionType action, out string errorMsg, bool isErpMsg = false)
        {
            List<BTypeErrorErpID> errorList = new List<BTypeErrorErpID>();
            string tempMsg = null;
            List<BTypeInfo> listBTypeModel = new List<BTypeInfo>();
            // An empty list skips the database and the API entirely, and the non-blank message
            // makes both callers report failure.
            if (objList.Count() <= 0)
            {
                errorMsg = "请选择同步信息";
                return errorList;
            }
            // Loading, posting and local updates all run inside one CreateDbHelper callback;
            // errorList and tempMsg are captured locals, so their contents outlive the lambda.
            CreateDbHelper(db =>
            {
                DataTable dt = DAL.GetBTypeData(objList, isErpMsg);
                foreach (DataRow dr in dt.Rows)
                {
                    string employeeErpId = string.Empty;
                    // Because && binds tighter than ||, the employee ERP id is copied when the
                    // product is none of the six listed, and always for TELAIER; otherwise
                    // Defemperpid stays an empty string.
                    if (DefaultSetting.Product != ERPProduct.IERP && DefaultSetting.Product != ERPProduct.JDYKERP &&
                        DefaultSetting.Product != ERPProduct.JDY &&
                        DefaultSetting.Product != ERPProduct.KDStar &&
                        DefaultSetting.Product != ERPProduct.HDOES &&
                        DefaultSetting.Product != ERPProduct.HKDYC ||
                        DefaultSetting.Product == ERPProduct.TELAIER)
                    {
                        employeeErpId = Convert.ToString(dr["defemperpid"]);
                    }
                    // IsValid maps "false" in any case or "0" to "Y" and every other value, empty
                    // included, to "N"; name, remark and address are cut to 100, 200 and 100
                    // characters.
                    listBTypeModel.Add(new BTypeInfo
                    {
                        BTypeCode = Convert.ToString(dr["btypecode"]),
                        BTypeName = Convert.ToString(dr["btypename"]).SubString(100),//千易WMS客商过长会报错
                        IsValid = (Convert.ToString(dr["isvalid"]).ToLower() == "false" || Convert.ToString(dr["isvalid"]) == "0") ? "Y" : "N",
                        ErpID = Convert.ToString(dr["erpid"]),
                        Remark = Convert.ToString(dr["remark"]).SubString(200),//千易WMS客商备注过长会报错
                        LinkMan = Convert.ToString(dr["Person"]),
                        Tel = Convert.ToString(dr["TelAndAddress"]),
                        Address = Convert.ToString(dr["Area"]).SubString(100),
                        Defemperpid = employeeErpId
                    });
                }

                //分组上传
                var gorup = listBTypeModel.Select((v, i) => new { v, i }).GroupBy(n => n.i / 99).Select(g => g.Select(v => v.v).ToList());
                // Items are grouped by index / 99, so each request holds at most 99; e.g. 250
                // records go out as batches of 99, 99 and 52, sent one after another in order.
                foreach (var list in gorup)
                {
                    //调用API接口往财云推送往来单位信息
                    BTypeSyncEntity request = new BTypeSyncEntity
                    {
                        ActionType = action.ToString(),
                        BTypes = list
                    };
                    // The batch is serialized, posted with the company info, and the reply parsed
                    // into BTypeSyncResponse.
                    BTypeSyncResponse response = HttpHelper.DoPost(request.SerializeJson(), apiName, LoginHelper.GetCompanyInfo(true)).DeserializeJson<BTypeSyncResponse>();

                    // By default the whole batch counts as accepted and is written back.
                    List<BTypeInfo> actionList = list;
                    //往来单位错误信息
                    if (response.Code != 0)
                    {
                        // A failing code with no per-record errors is treated as a whole-batch
                        // failure: the message is kept in tempMsg and the exception stops all
                        // later batches, while earlier batches have already gone to
                        // UpdateBTypeData.
                        if (response.BTypes.Count <= 0)
                        {
                            actionList = new List<BTypeInfo>();
                            tempMsg = response.Message;
                            throw new Exception(response.Message);
                        }

                        //筛选除错误记录外的记录
                        actionList = list.Where(n => response.BTypes.FindAll(v => v.BTypeCode == n.BTypeCode).Count() <= 0).ToList();
                        // Records whose code appears among the returned errors are left out of the
                        // write-back; each error's ErpID is looked up in this batch with First,
                        // which expects every returned code to belong to the batch.
                        errorList.AddRange(response.BTypes.Select(n => new BTypeErrorErpID
                        {
                            BTypeCode = n.BTypeCode,
                            BTypeName = n.BTypeName,
                            Message = n.Message,
                            ErpID = list.First(v => v.BTypeCode == n.BTypeCode).ErpID
                        }));
                    }

                    // A batch in which every record failed writes nothing locally.
                    if (actionList.Count() > 0)
                    {
                        // The enum's integer value (0 delete, 1 add-or-update) tells the DAL which
                        // local update to apply.
                        DAL.UpdateBTypeData(actionList, (int)action);
                    }
                }
            });
            // tempMsg is still null here unless the empty-list or whole-batch branch set it.
            errorMsg = tempMsg;
            return errorList;
        }

        /// <summary>
        /// 获取最大编号区间的往来单位
        /// </summary>
        /// <param name="number">起始编号</param>
        /// <returns></returns>
        public long AutoSync(long number)
        {
            try
            {
                CreateDbHelper(db =>
                {
                    // Each row gives the ERP id in column 0 and its number in column 1; the two
                    // lists stay index-aligned for the lookup below.
                    DataTable dtList = new FenXiaoBTypeSyncDAL().GetMaxNumberList(number, db);
                    if (dtList.Rows.Count > 0)
                    {
                        List<string> erpIdList = new List<string>();
                        List<long> nums = new List<long>();
                        foreach (DataRow dr in dtList.Rows)
                        {
                            erpIdList.Add(dr[0].ToString());
                            nums.Add(dr[1].ToLong());
                        }
                        // The ids are synced as add-or-update; the batch-level message is not used
                        // here.
                        List<BTypeErrorErpID> errorList = BTypeSyncApi(erpIdList, ActionType.addorupdate, out string tempMsg);
                        // The result is the number of the first id, in row order, that is not in
                        // the error list; e.g. rows (A,5),(B,7),(C,9) with only A failing return
                        // 7. If every id failed, number stays as passed in.
                        for (int i = 0; i < erpIdList.Count(); i++)
                        {
                            if (!errorList.Exists(x => x.ErpID == erpIdList[i]))
                            {
                                number = nums[i];
                                return;
                            }
                        }
                    }
                    else
                    {
                        // When no rows come back the method returns 0.
                        number = 0;
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure is logged with its stack trace and rethrown as a new Exception whose
                // text wraps the original message.
                Log.Error(ex.Message + ex.StackTrace);
                throw new Exception(string.Format("同步失败,原因：{0}", ex.Message));
            }
            return number;
        }

        #endregion 同步

        /// <summary>
        /// ToString of a member is sent as the request's ActionType text, and the integer value is
        /// passed to UpdateBTypeData.
        /// </summary>
        private enum ActionType : int
        {
            delete = 0,
            addorupdate = 1
        }

        /// <summary>
        /// Empty body; this overload sets nothing on result.
        /// </summary>
        public override void QueryListData(BTypeSyncModel queryParams, ResultData result)
        {
        }
    }
}
