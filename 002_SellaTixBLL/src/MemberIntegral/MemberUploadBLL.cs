/*
 * Lists a shop's members for a report, counts them, and uploads chosen members to the
 * "erp.customer.upload" service. Upload re-reads the chosen members and runs them through a fixed
 * chain of checks: already uploaded, stopped, missing, deleted, voided, lost, blank mobile, bad
 * mobile. A card number that already has an error is skipped by every later check. The remaining
 * members are sent in batches of size, each built by ConvertToMemberModel, and each batch's
 * returned account IDs are saved through UpdateFlag inside one shared transaction. For three
 * product editions, points are granted to the new accounts only after that transaction commits.
 */
using SellaTix.DAL;
using SellaTix.DAL.MemberIntegral;
using SellaTix.Interface.Member;
using SellaTix.Model;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;
using Carpa.Web.Script;
using StructureMap;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.Enumeration;
using System.Text.RegularExpressions;
using System;
namespace SellaTix.BLL.MemberIntegral
{
    [Pluggable("MemberUpload")]
    public class MemberUploadBLL : Report.DbReportBLLParent<MemberUploadBaseDAL, MemberUploadModel>,IMemberUpload
    {
        /// <summary>
        /// Used by Upload as the batch length, so 120 valid members are sent as batches of 50, 50
        /// and 20.
        /// </summary>
        private static int size = 50;//英文状态下半角逗号分隔的MemberID,超过50个EDI会请求超时
        /// <summary>
        /// Has no body, so a call to it leaves result untouched; the list data comes from the
        /// overload that returns ResultData.
        /// </summary>
        public override void QueryListData(MemberUploadModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(MemberUploadModel queryParams)
        {
            return new GridDbPagerSource<MemberUploadModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// Runs the member query and returns the table itself in Data, after filling in a display
        /// name for rows that have none.
        /// </summary>
        public override ResultData QueryListData(MemberUploadModel queryParams, DbHelper db)
        {
            ResultData rd = new ResultData();
            CreateDbHelper<MemberUploadBaseDAL>((dbHelper, dal) =>
            {
                var dt = dal.QueryMemberList(queryParams);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // A row keeps an empty ShowName when both ShowName and MTel are empty.
                    if (string.IsNullOrEmpty(dr["ShowName"].ToString()))
                    {
                        if (!string.IsNullOrEmpty(dr["MTel"].ToString()))
                        {
                            // The last four characters of MTel are shown, or all of them when it
                            // is shorter. For 13812345678 the result is 5678.
                            var tel = dr["MTel"].ToString();
                            dr["ShowName"] = "手机尾号" + tel.Substring(Math.Max(0, tel.Length - 4)) + "用户";
                        }
                    }
                }
                rd.Data = dt;
            },
                () => DataAccessFactory.CreateDAL<MemberUploadBaseDAL>());
            return rd;
        }

        /// <summary>
        /// Runs the member query with IsSync 1 and Start 0, and takes the total from the RowCount
        /// column of the first row.
        /// </summary>
        public int GetMemberCount(int eshopId)
        {
            var count = 0;
            CreateDbHelper<MemberUploadBaseDAL>((dbHelper, dal) =>
            {
                DataTable dt = dal.QueryMemberList(new MemberUploadModel
                {
                     IsSync = 1, Start = 0, EShopID = eshopId }
                );
                // The count stays 0 when the query returns null, returns no rows, or has no
                // RowCount column.
                if (dt != null && dt?.Rows.Count > 0 && dt.Columns.Contains("RowCount"))
                    count = dt.Rows[0]["RowCount"].ToInt();
            },
                () => DataAccessFactory.CreateDAL<MemberUploadBaseDAL>());
            return count;
        }

        /// <summary>
        /// Builds the upload request for one batch. Birthday uses the Birthday string when it is
        /// set, or else Bbirthday formatted as yyyy-MM-dd.
        /// </summary>
        private CustomerUploadParam ConvertToMemberModel(List<MemberShipModel> list, int eShopID)
        {

            CustomerUploadParam customer = new CustomerUploadParam
            {
                EShopID = eShopID,
                EShopType = EShopType.ShopBusiness,
                Datas = new List<CustomerUploadItem>()
            };

            foreach (MemberShipModel m in list)
            {
                var cus = new CustomerUploadItem
                {
                    MemberShipID = m.MemberShipID,
                    Address = m.Address,
                    Remark = m.Remark,
                    AreaCode = 0,
                    Birthday = string.IsNullOrEmpty(m.Birthday) ? m.Bbirthday.ToString("yyyy-MM-dd") : m.Birthday,
                    Gender = m.Gender.ToString(),
                    Mobile = m.MTel ?? string.Empty,
                    Name = m.ShowName ?? string.Empty
                };
                // Parses the free-text address; only a ReceiverAnalyzeModel result replaces the
                // address and area code.
                var result = new ExpressPrint.ReceiverAnalyzeBLL().AnalyzeReceiver(m.Address, out var custom, true, true, true);
                var address = result.Data as SellaTix.Model.ExpressPrint.ReceiverAnalyzeModel;
                // When parsing yields no model, the item keeps the raw m.Address and an AreaCode
                // of 0.
                if (address != null)
                {
                    // Keeps only the last dash-separated part of AreaName, so "A-B-C" becomes "C".
                    // A null AreaName gives an empty string.
                    cus.Address = address?.AreaName?.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries)?.LastOrDefault() ?? string.Empty;
                    cus.AreaCode = address?.TypeCode.ToLong() ?? 0;
                }
                customer.Datas.Add(cus);
            }
            return customer;
        }

        /// <summary>
        /// 会员数据上传
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="eShopID"></param>
        /// <returns></returns>
        public ResultData Upload(List<MemberShipModel> ids,int eShopID)
        {
            // This failure message is returned unless a later step overwrites CustomData.
            var result = new ResultData() { CustomData = "上传失败,请稍后重试" };
            List<SaveVipCardErrorEntity> errors = new List<SaveVipCardErrorEntity>();
            CreateDbHelper<MemberUploadBaseDAL>((db, dal) =>
            {
                // Re-reads the requested members with IsSync 2 and State 1 and this shop's ID, so
                // the checks below use stored data rather than the caller's objects.
                var dt = dal.QueryMemberList(new MemberUploadModel
                { MemberShipIDs = ids.Select(a=>a.MemberShipID).ToList(), IsSync =2,State=1,EShopID= eShopID });
                // When nothing is found, every requested card is reported as deleted and the call
                // counts as successful without posting anything.
                if (dt == null || dt.Rows.Count == 0)
                {
                    result.Data = ids.Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已被删除" }).ToList();
                    result.IsSuccess = true;
                }
                else
                {
                    var list = ConvertUtils.DataTableToList<MemberShipModel>(dt);
                    // Rows with UpFlag 1 are reported as already existing.
                    errors.AddRange(list.Where(a => a.UpFlag == 1).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已存在" }).ToList());
                    // Each DAL lookup receives only IDs that have no error yet, so the order of
                    // these checks decides which single message a member gets.
                    var stopList = dal.GetStopMember(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber)).Select(a => a.MemberShipID).ToList())??new List<MemberModel>();
                    errors.AddRange(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber)&&stopList.Any(c=>c.CardID==a.MemberShipID)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已被停用" }).ToList());
                    // Requested cards that are absent from the query result are reported as
                    // deleted.
                    errors.AddRange(ids.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber) && !list.Any(b => b.CardNumber == a.CardNumber)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已被删除" }).ToList());

                    var deleteList = dal.GetDeleteMember(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber)).Select(a => a.MemberShipID).ToList())??new List<MemberModel>();
                    errors.AddRange(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber) && deleteList.Any(c => c.CardID == a.MemberShipID)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已被删除" }).ToList());
                    var invaldList = dal.GetInvalidMember(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber)).Select(a => a.MemberShipID).ToList()) ?? new List<MemberModel>();
                    errors.AddRange(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber) && invaldList.Any(c => c.CardID == a.MemberShipID)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已被作废" }).ToList());
                    var loseList = dal.GetLoseMember(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber)).Select(a => a.MemberShipID).ToList()) ?? new List<MemberModel>();
                    errors.AddRange(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber) && loseList.Any(c => c.CardID == a.MemberShipID)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "该会员已被挂失" }).ToList());
                    // Blank mobiles are flagged here, so the regex check below only sees non-empty
                    // strings.
                    errors.AddRange(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber) && string.IsNullOrEmpty(a.MTel)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "手机号不能为空" }).ToList());
                    // Accepts 11 digits that start with 13 to 19. 13812345678 passes; 12812345678
                    // and 1381234567 fail.
                    errors.AddRange(list.Where(a => !errors.Any(b => b.VipCardNo == a.CardNumber) && !new Regex(@"^(13[0-9]|14[0-9]|15[0-9]|16[0-9]|17[0-9]|18[0-9]|19[0-9])\d{8}$").IsMatch(a.MTel)).Select(a => new SaveVipCardErrorEntity() { VipCardNo = a.CardNumber, Message = "手机号格式不正确" }).ToList());

                    // Only members with no error at all go on to be uploaded.
                    list = list.Where(a => !errors.Any(b=>b.VipCardNo==a.CardNumber)).ToList();

                    var innerList = new List<List<MemberShipModel>>();
                    var j = 1;
                    // Page j takes items (j-1)*size onward. With 120 members, j=1..3 yield 50, 50
                    // and 20 items, and j=4 yields none and ends the loop.
                    while (list.Skip((j - 1) * size).Take(size).Count() > 0)
                    {
                        innerList.Add(list.Skip((j - 1) * size).Take(size).ToList());
                        j++;
                    }
                    //上传
                    try
                    {
                        if (innerList.Any())
                        {
                            HashObjectList updateStatusList = new HashObjectList();
                            // One transaction spans the flag updates of all batches. It is opened
                            // only when at least one batch exists.
                            db.BeginTransaction();
                            foreach (var row in innerList)
                            {
                                var uploadParam = this.ConvertToMemberModel(row, eShopID);
                                var param = StringHelper.SerializeJson(uploadParam);
                                // An empty response skips the batch: no errors are added and no
                                // flags are updated for its members.
                                var responseResult = HttpHelper.DoPost(param, "erp.customer.upload", LoginHelper.GetCompanyInfo(true));
                                if (!string.IsNullOrEmpty(responseResult))
                                {
                                    var response = StringHelper.DeserializeJson<CustomerUploadResponse>(responseResult);
                                    // A non-zero code stops all remaining batches, rolls back every
                                    // batch's flag updates and returns the service message. The
                                    // success flag stays unset.
                                    if (response?.Code != 0)
                                    {
                                        if (db.HasBegunTransaction)
                                        {
                                            db.RollbackTransaction();
                                        }
                                        result.CustomData = response?.Message ?? string.Empty;
                                        result.Data = errors;
                                        return;
                                    }

                                    // Response items without an AccountID become errors. The card
                                    // number is looked up by MemberShipID within the current
                                    // batch.
                                    errors.AddRange(response?.Datas.Where(a => string.IsNullOrEmpty(a.AccountID)).Select(a => new SaveVipCardErrorEntity() { MemberShipID = a.MemberShipID, VipCardNo = row.FirstOrDefault(b => a.MemberShipID == b.MemberShipID)?.CardNumber, Message = a.ErrorMsg }).ToList());
                                    var accountlist = response?.Datas.Where(a => !string.IsNullOrEmpty(a.AccountID)).ToList();
                                    //处理修改memberupload状态
                                    dal.UpdateFlag(accountlist, eShopID);

                                    //专版
                                    if (DefaultSetting.Product == ERPProduct.IsZB || DefaultSetting.Product == ERPProduct.Provincial2 || DefaultSetting.Product == ERPProduct.Provincial)
                                        accountlist.ForEach((p) =>
                                        {
                                            // Collects, for each created account, the BeginCent
                                            // value from the original query row and the mobile
                                            // that was sent, for use after commit.
                                            updateStatusList.Add(new HashObject()
                                            {
                                                ["AccountID"] = p.AccountID,
                                                ["Points"] = ConvertUtils.DataRowToHashObject(dt.Select(string.Format("MemberShipID='{0}'", p.MemberShipID))?.FirstOrDefault()).GetValue<decimal>("BeginCent", 0.0M),
                                                ["Mobile"] = uploadParam.Datas.FirstOrDefault(a => a.MemberShipID == p.MemberShipID)?.Mobile
                                            });
                                        });
                                }
                            }
                            // The commit happens before any points are granted, so a later failure
                            // to grant points does not undo the saved flags.
                            db.CommitTransaction();

                            //专版给会员发积分
                            if (updateStatusList.Any())
                            {
                                foreach (IHashObject item in updateStatusList)
                                {
                                    var accountID = item.GetValue<string>("AccountID", string.Empty);
                                    var ipt = item.GetValue<decimal>("Points", 0.0M);
                                    // The amount is GiveCent for the account plus BeginCent. Only
                                    // a positive total is granted, and the int cast truncates it,
                                    // so 12.7 becomes 12.
                                    var v2 = new MemberDownLoadBLL().GiveCent(accountID) + ipt;
                                    if (v2 > 0)
                                    {
                                        // CardNum receives the account ID, while AccountID
                                        // receives the mobile, with AccountType 3.
                                        var error = new MemberIntegralUploadBLL().InitIntergral(new CustomerPointsIncreaseParam()
                                        {
                                            Reason = "【全渠道积分处理】",
                                            CardNum = accountID,
                                            Points = (int)v2,
                                            EShopID = eShopID,
                                            EShopType = EShopType.ShopBusiness,
                                            AccountID = item.GetValue<string>("Mobile", string.Empty),
                                            AccountType = 3
                                        });
                                        // A returned error is added only when its card number is
                                        // not already listed.
                                        if (error != null)
                                        {
                                            if (!errors.Any(a => a.VipCardNo == error.VipCardNo))
                                            {
                                                errors.Add(error);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Success is set even when errors holds per-member failures, and also when
                        // there was no batch to send.
                        result.IsSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // An exception rolls back the transaction if it is still open. The message
                        // goes to CustomData and is logged with the stack trace.
                        if (db.HasBegunTransaction)
                        {
                            db.RollbackTransaction();
                        }
                        result.CustomData = ex.Message;
                        LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                    // The collected per-member errors are returned on both success and exception
                    // paths.
                    result.Data = errors;
                }
            },
            () => DataAccessFactory.CreateDAL<MemberUploadBaseDAL>());
            return result;
        }

    }
}
