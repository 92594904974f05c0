/*
 * Sends local account records to the ERP synchronize API and marks the accepted ones locally, for
 * either an add-or-update or a delete. The four public entry points feed AccountSyncApi, which
 * reads rows through the DAL, builds AccountInfo items, posts them in batches of up to 99 and
 * writes back each account the response did not reject. Per-account failures and any batch-level
 * message come back as a ResultData error list (keyed by account code) or as a PublicResponse
 * (keyed by ErpID).
 */
using SellaTix.DAL;
using SellaTix.DAL.Base.Account;
using SellaTix.Model.Base.Account;
using SellaTix.Model.Entity.Account;
using SellaTix.Model.ERPMessage;
using SellaTix.Model.ERPMessage.Base;
using SellaTix.Model.Response.Account;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using StructureMap;
using SellaTix.Model.Model;
using SellaTix.Model;
using SellaTix.BLL.Report;
using SellaTix.Model.Base.BType;

namespace SellaTix.BLL.Base.Account
{
    [Pluggable("AccountSync")]
    [AutoCreateDAL]
    public class AccountSyncBLL : DbReportBLLParent<AccountDAL, AccountSyncModel>
    {
        /// <summary>
        /// The member names are sent as the request's ActionType text via ToString, and their
        /// integer values (delete 0, addorupdate 1) are passed to UpdateAccountData.
        /// </summary>
        private enum ActionType
        {
            delete,
            addorupdate
        }

        private const string apiName = "erp.account.synchronize";

        protected override AccountDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<AccountDAL>();
        }

        public override ResultData QueryListData(AccountSyncModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            // The db argument is not used; the list query runs on a helper created here.
            CreateDbHelper<AccountDAL>((dbHelper, dal) =>
            {
                re.Data = dal.GetAccountList(queryParams);
            }, () => CreateDAL());
            return re;
        }

        public ResultData AccountAddOrUpdateSync(List<String> objList)
        {
            return AccountSync(objList, ActionType.addorupdate);
        }

        public ResultData AccountDeleteSync(List<String> objList)
        {
            return AccountSync(objList, ActionType.delete);
        }

        public PublicResponse AccountAddOrUpdateMessageSync<T>(List<T> objList)
        {
            return AccountMessageSync(objList, ActionType.addorupdate);
        }

        public PublicResponse AccountDeleteMessageSync<T>(List<T> objList)
        {
            return AccountMessageSync(objList, ActionType.delete);
        }

        private ResultData AccountSync(List<string> objList, ActionType action)
        {
            string errorMsg = null;
            var errorList = AccountSyncApi(objList, action, out errorMsg);
            var error = errorList.Select(n => new Error() { Code = n.AccountCode, Message = n.Message }).ToList();
            // Success needs both an empty per-account error list and no batch-level message.
            return new ResultData() { Data = error, IsSuccess = (errorList.Count() <= 0 && string.IsNullOrWhiteSpace(errorMsg)) };
        }

        private PublicResponse AccountMessageSync<T>(List<T> objList, ActionType action)
        {
            string errorMsg = null;
            var errorList = AccountSyncApi(objList, action, out errorMsg, true);
            var error = errorList.Select(n => new BaseResponse() { ID = n.ErpID, ErrMsg = n.Message }).ToList();
            // Code is -1 if any account failed or a batch-level message was set, otherwise 0.
            return new PublicResponse() { ErrorItems = error, Code = (errorList.Count() > 0 || !string.IsNullOrWhiteSpace(errorMsg)) ? -1 : 0, Message = errorMsg };
        }

        private List<AccountErrorErpID> AccountSyncApi<T>(List<T> objList, ActionType action, out string errorMsg, bool isErpMsg = false)
        {
            var errorList = new List<AccountErrorErpID>();
            var listBTypeModel = new List<AccountInfo>();
            string tempMsg = null;
            // An empty input returns at once with a fixed message, so neither the database nor the
            // API is called.
            if (objList.Count() <= 0)
            {
                errorMsg = "请选择同步信息";
                return errorList;
            }
            CreateDbHelper(db =>
            {
                var dt = DAL.GetAccountData(objList, isErpMsg);
                foreach (DataRow dr in dt.Rows)
                {
                    // Other products always send "Y"; only the two products below read validity
                    // from the row.
                    string isvalid = "Y";

                    if (DefaultSetting.Product == Model.Enumeration.ERPProduct.YiDe || DefaultSetting.Product == Model.Enumeration.ERPProduct.EASCloud)
                    {
                        // For example, "False" or "0" gives "N", while "True" or "1" gives "Y".
                        isvalid = Convert.ToString(dr["isvalid"]).ToLower() == "false" || Convert.ToString(dr["isvalid"]) == "0" ? "N" : "Y";
                    }

                    // Remark is passed through StringHelper.SubString with a limit of 200.
                    listBTypeModel.Add(new AccountInfo()
                    {
                        AccountCode = Convert.ToString(dr["AccountCode"]),
                        AccountName = Convert.ToString(dr["AccountName"]),
                        Remark = StringHelper.SubString(Convert.ToString(dr["Remark"]), 200),
                        IsValid = isvalid,
                        ErpID = Convert.ToString(dr["ErpID"])
                    });
                }
                // Items are grouped by index divided by 99, so 250 accounts give batches of 99, 99
                // and 52, posted in order.
                var listPages = listBTypeModel.Select((v, i) => new { i = i / 99, v }).GroupBy(n => n.i).Select(g => g.Select(v => v.v).ToList()).ToList();
                foreach (var list in listPages)
                {
                    var body = new AccountSyncEntity()
                    {
                        ActionType = (action).ToString(),
                        Accounts = list
                    };

                    var result = HttpHelper.DoPost(StringHelper.SerializeJson(body), apiName, LoginHelper.GetCompanyInfo(true));
                    var response = StringHelper.DeserializeJson<AccountSyncResponse>(result);
                    var succlist = list;
                    // A non-zero code with no account entries rejects the whole batch; the message
                    // is kept and the exception ends the loop, so later batches are not posted
                    // while earlier ones stay updated.
                    if (response.Code != 0)
                    {
                        if (response.Accounts.Count <= 0)
                        {
                            succlist = new List<AccountInfo>();
                            tempMsg = response.Message;
                            throw new Exception(response.Message);
                        }
                        else
                        {
                            // The response lists only the failed accounts, so every batch item
                            // whose code is absent from it counts as synced.
                            succlist = list.Where(n => response.Accounts.FindAll(v => v.AccountCode == n.AccountCode).Count() <= 0).ToList();
                            // Each failure takes its ErpID from the batch item with the same code,
                            // which the message-style response reports.
                            errorList.AddRange(response.Accounts.Select(n => new AccountErrorErpID()
                            {
                                AccountCode = n.AccountCode,
                                AccountName = n.AccountName,
                                Message = n.Message,
                                ErpID = list.First(v => v.AccountCode == n.AccountCode).ErpID
                            }));
                        }
                    }
                    if (succlist.Count() > 0)
                    {
                        // Only the accounts accepted in this batch are updated locally, with the
                        // action's integer value.
                        DAL.UpdateAccountData(succlist, (int)action);
                    }
                }
            });
            // errorMsg holds the message from the last rejected batch, or null if no batch was
            // rejected.
            errorMsg = tempMsg;
            return errorList;
        }

        public override void QueryListData(AccountSyncModel queryParams, ResultData result)
        {
        }

    }
}
