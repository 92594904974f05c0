/*
 * Manages members downloaded from a WeiXin online shop. It reads member totals and member pages
 * from a remote API through HttpHelper.DoPost, stores each downloaded page through the DAL, and
 * lists the stored rows with a placeholder holder name filled in. It can also turn selected rows
 * into local VIP cards or delete them. Every database step runs inside CreateDbHelper with a DAL
 * made by CreateDAL. SaveMember and DeleteMember work on rows that a download has already stored,
 * found by their MemberShipID values. SaveMember can merge a member into an existing local card
 * found by phone number, and it then pushes point adjustments through MemberIntegralDownLoadBLL
 * and MemberIntegralUploadBLL.
 */
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.MemberIntegral;
using SellaTix.Model;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.Enumeration;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;
using Newtonsoft.Json.Linq;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Carpa.Web.Script;

namespace SellaTix.BLL.MemberIntegral
{
    ///<summary>
    /// 描    述：会员下载业务逻辑类
    ///</summary>
    [Pluggable("MemberDownLoad")]
    public class MemberDownLoadBLL : DbReportBLLParent<MemberDownLoadBaseDAL, MemberDownLoadModel>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public MemberDownLoadBLL()
        { }


        /// <summary>
        /// Every CreateDbHelper call in this class passes this factory, so all database work here
        /// uses a DAL obtained from DataAccessFactory.
        /// </summary>
        protected override MemberDownLoadBaseDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<MemberDownLoadBaseDAL>();
        }
        /// <summary>
        /// 列表查询
        /// </summary>
        /// <param name="queryParams">自定义查询参数</param>
        /// <param name="result">查询结果</param>
        public override void QueryListData(MemberDownLoadModel queryParams, ResultData result)
        {

        }

        /// <summary>
        /// Builds the grid pager by handing the query parameters and the QueryListData method group
        /// to GridDbPagerSource, which then calls back for the rows.
        /// </summary>
        public override IPagerDataSource PageDataSource(MemberDownLoadModel queryParams)
        {
            return new GridDbPagerSource<MemberDownLoadModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// Loads the downloaded-member list with GetBtypeList, then fills in blank holder names
        /// before returning the table. Only Data is set on the returned result.
        /// </summary>
        public override ResultData QueryListData(MemberDownLoadModel queryParams, DbHelper db)
        {
            ResultData result = new ResultData();
            CreateDbHelper<MemberDownLoadBaseDAL>((db1, dal) =>
            {
                var dt = dal.GetBtypeList(queryParams);
                foreach (DataRow item in dt.Rows)
                {
                    // A blank CardHolder is replaced by a fixed prefix, the last four characters
                    // of MTel and a fixed suffix. For example, MTel "13812345678" gives "5678" in
                    // the middle. For a short MTel such as "12", Math.Max(0, -2) is 0, so the
                    // whole "12" is used. Rows whose CardHolder and MTel are both blank stay
                    // blank.
                    if (string.IsNullOrEmpty(item["CardHolder"].ToString()))
                    {
                        if (!string.IsNullOrEmpty(item["MTel"].ToString()))
                        {
                            var mTel = item["MTel"].ToString();
                            item["CardHolder"] =
                                "手机尾号" + mTel.Substring(Math.Max(0, mTel.Length - 4)) + "用户";
                        }
                    }

                }
                result.Data = dt;
            }, () => CreateDAL());
            return result;
        }

        /// <summary>
        /// 删除会员下载信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ResultData DeleteMember(List<string> param)
        {
            // Errors collect the members that could not be deleted. Each remaining member is
            // deleted on its own, with no transaction wrapping the loop.
            var result = new ResultData();
            var errors = new List<SaveVipCardErrorEntity>();
            CreateDbHelper<MemberDownLoadBaseDAL>((db, dal) =>
            {
                try
                {
                    // If GetMembers returns null or no rows, nothing is deleted, and Data and
                    // IsSuccess keep the defaults of a new ResultData.
                    var members = dal.GetMembers(param);
                    if (members != null && members.Any())
                    {
                        foreach (var member in members)
                        {
                            // A member whose CardID passes CheckEixts is kept and reported instead
                            // of deleted. The loop continues, so the other members in the same
                            // call are still deleted.
                            if (dal.CheckEixts(member.CardID))
                            {
                                errors.Add(new SaveVipCardErrorEntity()
                                {
                                    MemberShipID = member.MemberShipID,
                                    Message = "线下进销存会员信息存在,不允许删除！",
                                    VipCardNo = member.CardNumber
                                });
                            }
                            else
                            {
                                dal.Delete(member.MemberShipID);
                            }
                        }
                        result.Data = errors;
                        // Worked example: with three IDs and one blocked card, two rows are
                        // deleted, Data holds one error and IsSuccess is false.
                        result.IsSuccess = errors.Count == 0;
                    }
                }
                catch (Exception ex)
                {
                    // CustomData is set, but the exception that follows means the caller never
                    // receives this result object. Deletes finished before the failure stay in
                    // place.
                    result.CustomData = $"删除失败，原因：{ex.Message}";
                    LogUtils.Error(ex.Message);
                    throw new CallaRaException($"删除失败，原因：{ex.Message}");
                }
            }, () => CreateDAL());


            return result;

        }

        /// <summary>
        /// 获取下载全部会员的数量
        /// </summary>
        /// <param name="eshopId">网店ID</param>
        /// <param name="isMember"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>

        public ResultData GetMemberCount(int eshopId, int isMember, string startTime = null, string endTime = null)
        {
            // Asks for page 1 with one row per page because only the Total field of the response
            // is read.
            var downParam = new CustomerDownloadParam()
            {
                EShopID = eshopId,
                EShopType = EShopType.WeiXin,
                PageNo = 1,
                PageSize = 1,
                CreatedAtStart = startTime,
                CreatedAtEnd = endTime,
                IsMember = isMember
            };
            var json = StringHelper.SerializeJson(downParam);
            // The request body is the serialized parameter object, and downParam.ApiName selects
            // the endpoint. The company info comes from LoginHelper.GetCompanyInfo(true).
            var responseJson = HttpHelper.DoPost(json, downParam.ApiName, LoginHelper.GetCompanyInfo(true));
            var result = StringHelper.DeserializeJson<CustomerListResponse>(responseJson);
            // A nonzero Code means the API rejected the call. Data is set to -1 so the caller can
            // tell a failure apart from a real total of zero.
            if (result.Code != 0)
                return new ResultData { IsSuccess = false, CustomData = result.Message, Data = -1 };

            return new ResultData { IsSuccess = true, CustomData = null, Data = result.Total };
        }

        /// <summary>
        /// 获取下载全部会员的数量
        /// </summary>
        /// <param name="downParam">下载参数</param>
        /// <returns></returns>
        public ResultData GetMemberCount(CustomerDownloadParam downParam)
        {
            // Works the same way as the overload above, but the caller supplies the page settings
            // and filters, so the response may carry more rows than the Total that is read.
            var json = StringHelper.SerializeJson(downParam);
            var responseJson = HttpHelper.DoPost(json, downParam.ApiName, LoginHelper.GetCompanyInfo(true));
            var result = StringHelper.DeserializeJson<CustomerListResponse>(responseJson);
            if (result.Code != 0)
                return new ResultData { IsSuccess = false, CustomData = result.Message, Data = -1 };

            return new ResultData { IsSuccess = true, CustomData = null, Data = result.Total };
        }


        /// <summary>
        /// 会员下载参数
        /// </summary>
        /// <returns></returns>
        public List<EShopCustomerModel> DownloadMember(CustomerDownloadParam downParam)
        {
            // Zero and negative shop IDs are both rejected before any request is sent.
            if (downParam.EShopID <= 0)
            {
                throw new Exception("网店ID不能为空");
            }

            var json = StringHelper.SerializeJson(downParam);
            var responseJson = HttpHelper.DoPost(json, downParam.ApiName, LoginHelper.GetCompanyInfo(true));
            var result = StringHelper.DeserializeJson<CustomerListResponse>(responseJson);
            // Code 0 returns the page, and a null ReturnList becomes an empty list so callers can
            // read Count safely.
            if (result.Code == 0)
            {
                return result.ReturnList ?? new List<EShopCustomerModel>();
            }
            // A nonzero Code with a blank Message is still treated as success and returns whatever
            // list came back. Only a failure with a message throws.
            if (string.IsNullOrWhiteSpace(result.Message))
            {
                return result.ReturnList ?? new List<EShopCustomerModel>();
            }
            throw new Exception(result.Message);
        }

        public ResultData DownloadMember(int eshopId, int pageNo, int pageSize, string startTime, string endTime, int isMember)
        {
            // These checks reject only zero and sit outside the try block, so they throw to the
            // caller. A negative shop ID passes here, fails the <= 0 check inside the other
            // DownloadMember overload, and comes back as a failed ResultData instead of an
            // exception.
            if (eshopId == 0)
            {
                throw new Exception("网店ID不能为空");
            }
            if (pageNo == 0)
            {
                throw new Exception("页码不能为空");
            }
            if (pageSize == 0)
            {
                throw new Exception("每页条数不能为空");
            }

            var result = new ResultData();
            try
            {
                var downParam = new CustomerDownloadParam()
                {
                    EShopID = eshopId,
                    EShopType = EShopType.WeiXin,
                    PageNo = pageNo,
                    PageSize = pageSize,
                    CreatedAtStart = startTime,
                    CreatedAtEnd = endTime,
                    IsMember = isMember
                };
                // Each page that is fetched is stored straight away. An empty page skips the
                // database call.
                var members = this.DownloadMember(downParam);
                var newSaved = 0;
                if (members.Count > 0)
                {
                    newSaved = SaveDownloadedMembers(eshopId, members);
                }
                result.IsSuccess = true;
                result.ErrorCode = 0;
                // Data carries the downloaded page as returned by the API, not a count of the rows
                // that were stored.
                result.Data = members;
                result.CustomData = "下载完成";
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                // Every failure in the try block shares error code -1008, whether it is an API
                // message or an exception raised while saving. The exception text goes to
                // CustomData.
                result.ErrorCode = -1008;
                result.Data = null;
                result.CustomData = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 保存已下载的会员
        /// </summary>
        /// <param name="eShopId"></param>
        /// <param name="members"></param>
        /// <returns></returns>
        public int SaveDownloadedMembers(int eShopId, List<EShopCustomerModel> members)
        {
            var newSaved = 0;
            CreateDbHelper<MemberDownLoadBaseDAL>((db, dal) =>
            {
                // newSaved is a captured local, so the value returned is the count reported by
                // SaveDownload.
                newSaved = dal.SaveDownload(eShopId, members);
            }, () => CreateDAL());
            return newSaved;
        }

        /// <summary>
        /// 获取会员下载列表
        /// </summary>
        /// <param name="eShopId"></param>
        /// <returns></returns>
        public DataTable GetMemberShipList(int eShopId)
        {
            DataTable dt = new DataTable();
            CreateDbHelper<MemberDownLoadBaseDAL>((db, dal) =>
            {
                // The DAL table replaces the empty one created above. Blank holder names are then
                // filled exactly as in QueryListData.
                dt = dal.GetMemberShipList(eShopId);
                foreach (DataRow item in dt.Rows)
                {
                    if (string.IsNullOrEmpty(item["CardHolder"].ToString()))
                    {
                        if (!string.IsNullOrEmpty(item["MTel"].ToString()))
                        {
                            var mTel = item["MTel"].ToString();
                            item["CardHolder"] =
                                "手机尾号" + mTel.Substring(Math.Max(0, mTel.Length - 4)) + "用户";
                        }
                    }

                }
            }, () => CreateDAL());
            return dt;
        }

        /// <summary>
        /// 获取会员下载列表
        /// </summary>
        /// <param name="eShopId"></param>
        /// <returns></returns>
        public DataTable GetMemberShipList(int eShopId, bool isSave)
        {
            DataTable dt = new DataTable();
            CreateDbHelper<MemberDownLoadBaseDAL>((db, dal) =>
            {
                // Same as the overload above, but isSave is passed to the DAL query as an extra
                // condition on which rows are returned.
                dt = dal.GetMemberShipList(eShopId, isSave);
                foreach (DataRow item in dt.Rows)
                {
                    if (string.IsNullOrEmpty(item["CardHolder"].ToString()))
                    {
                        if (!string.IsNullOrEmpty(item["MTel"].ToString()))
                        {
                            var mTel = item["MTel"].ToString();
                            item["CardHolder"] =
                                "手机尾号" + mTel.Substring(Math.Max(0, mTel.Length - 4)) + "用户";
                        }
                    }

                }
            }, () => CreateDAL());
            return dt;
        }

        /// <summary>
        /// 保存会员
        /// </summary>
        /// <param name="param">会员ID集合</param>
        /// <param name="cfgEshop"></param>
        /// <returns></returns>
        public ResultData SaveMember(List<string> param, MemberShipCfgModel cfgEshop)
        {
            // Turns the selected downloaded rows into local VIP cards one member at a time. Each
            // member gets its own transaction. Afterwards the method updates the rows' status and
            // pushes point adjustments for merged cards. Per-member problems are collected in
            // errors rather than thrown.
            var result = new ResultData();
            var errors = new List<SaveVipCardErrorEntity>();
            CreateDbHelper<MemberDownLoadBaseDAL>((db, dal) =>
            {
                try
                {
                    var members = dal.GetMembers(param);
                    var api = new HashObjectList();
                    if (members != null && members.Any())
                    {
                        // The branch is resolved once from cfgEshop.BranchID and used for every
                        // card saved in this call.
                        var branchId = dal.GetBranchId(cfgEshop.BranchID);
                        // For these two product settings, members without a Birthday are reported
                        // and removed before the loop. They are never saved, and ModifyStatus
                        // later treats them as errors.
                        if (DefaultSetting.Product == ERPProduct.三五版_GIJ || DefaultSetting.Product == ERPProduct.供销链)
                        {
                            errors.AddRange(members.Where(m => string.IsNullOrEmpty(m.Birthday)).Select(m => new SaveVipCardErrorEntity()
                            {
                                MemberShipID = m.MemberShipID,
                                Message = "生日不能为空！",
                                VipCardNo = m.CardNumber
                            }));
                            members = members.Where(m => !string.IsNullOrEmpty(m.Birthday)).ToList();
                        }

                        foreach (var member in members)
                        {
                            var gender = String.Empty;
                            // Gender 1 and 2 map to the two named sexes. Any other value,
                            // including 0, maps to the unknown text.
                            switch (member.Gender)
                            {
                                case 1:
                                    gender = "男";
                                    break;
                                case 2: gender = "女";
                                    break;
                                default:
                                    gender = "未知";
                                    break;
                            }
                            // By default the card keeps the downloaded card number and the
                            // downloaded points. The values below change only when the phone
                            // number matches an existing local card.
                            var connectCard = false;
                            var vipCard = member.CardNumber;
                            int? jfnumber = 0;
                            var newVipCard = member.CardNumber;
                            if (!string.IsNullOrEmpty(member.MTel))
                            {
                                
                                // A local card with the same phone number is merged. vipCard
                                // becomes that card's number and jfnumber becomes its points.
                                if (dal.CheckMTelExists(member.MTel))
                                {
                                    connectCard = true;
                                    var dr = dal.GetOldVipCard(member.MTel);

                                    if (dr != null)
                                    {
                                        vipCard = dr["CardNumber"]?.ToString();
                                        // The decimal points are cast to int, which truncates
                                        // toward zero. For example, 12.7 becomes 12.
                                        jfnumber = (int)dr["Points"]?.ToDecimal();
                                        // For these product settings, the merge is cancelled when
                                        // the old card has a jkStypeId that differs from the
                                        // configured branch, and the downloaded card number is
                                        // used instead.
                                        if (DefaultSetting.Product == ERPProduct.化妆品_SIQI || DefaultSetting.Product == ERPProduct.三五版_GIJ || DefaultSetting.Product == ERPProduct.供销链 || DefaultSetting.Product == ERPProduct.化妆品)
                                        {
                                            var cardInfo = dal.GetCard(vipCard);
                                            if (cardInfo != null)
                                            {
                                                if (!string.IsNullOrEmpty(cardInfo["jkStypeId"].ToString()))
                                                {
                                                    if (cfgEshop.BranchID != cardInfo["jkStypeId"].ToString())
                                                    {
                                                        connectCard = false;
                                                        vipCard = newVipCard;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                            // Each member runs in its own transaction, which is committed at the
                            // end of the loop body. A failure rolls back only the current member.
                            // Members committed earlier stay saved.
                            dal.Db.BeginTransaction();
                            // The birthday falls back to a fixed default, is replaced by the
                            // Birthday text when one is present, and is replaced again by
                            // Bbirthday when that is not DateTime.MinValue. So Bbirthday wins when
                            // both are set.
                            var dateTime = "2001-01-01";
                            if (!string.IsNullOrEmpty(member.Birthday))
                            {
                                dateTime = member.Birthday;
                            }

                            if (member.Bbirthday != DateTime.MinValue)
                            {
                                dateTime = member.Bbirthday.ToString("yyyy-MM-dd");
                            }
                            // A merged card keeps the local points, and an unmerged card takes the
                            // downloaded points. The validity dates are fixed, and the issue and
                            // creation dates are today.
                            var saveResult = dal.SaveMember(
                                new SaveVipCardEntity()
                                {
                                    AllIntegral = connectCard ? jfnumber.Value : member.Points,
                                    Sex = gender,
                                    HolderTel = member.MTel,
                                    CardNo = vipCard,
                                    HolderName = member.CardHolder,
                                    Birthday = dateTime,
                                    ValidDate = "2099-01-01",
                                    Comment = member.Remark ?? String.Empty,
                                    SaveMoneyvalidDate = "2099-01-01",
                                    HandOutDate = DateTime.Now.ToString("yyyy-MM-dd"),
                                    MakeDate = DateTime.Now.ToString("yyyy-MM-dd"),
                                    HolderAdd = $"{member.Province}{member.City}{member.District}{member.Address}",
                                    BranchID = branchId,
                                    TypeId = cfgEshop.CardType.ToInt()
                                }, SessionManager.UserID);

                            //错误编码
                            var errorMsg = dal.GetErrorMsg(saveResult);
                            // A nonempty message from GetErrorMsg means the card was not saved.
                            // The member is reported, no card numbers are updated, and the
                            // transaction is still committed.
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                errors.Add(new SaveVipCardErrorEntity()
                                {
                                    MemberShipID = member.MemberShipID,
                                    Message = errorMsg,
                                    VipCardNo = member.CardNumber
                                });
                            }
                            else
                            {

                                //更新卡号
                                if (connectCard)
                                {
                                    // For a merged card, the existing local card is renumbered to
                                    // the downloaded card number, so the local card ends up
                                    // carrying the online number.
                                    dal.UpdateCardNo(vipCard, newVipCard);
                                }

                                // IsSaved is read before UpdateCardID runs, so it reflects whether
                                // this row had been saved in an earlier call. This stops a second
                                // save from queuing the point sync again.
                                var isSaved = dal.IsSaved(member.MemberShipID);

                                dal.UpdateCardID(member.MemberShipID, newVipCard);

                                if (connectCard)
                                {
                                    // The point sync is queued only for merged members that have
                                    // positive online points and were not saved before.
                                    if (member.Points > 0 && !isSaved)
                                    {
                                        api.Add(new HashObject()
                                        {
                                            { "MemberShipID", member.MemberShipID },
                                            { "newVipCard", newVipCard },
                                            { "Points", member.Points.ToString() },
                                            { "pointsValue", jfnumber.Value},
                                            { "CardNumber", member.CardNumber },
                                            { "MTel", member.MTel }
                                        });
                                        
                                    }
                                }
                            }
                            dal.Db.CommitTransaction();
                        }
                    }
                    result.Data = errors;

                    // ModifyStatus receives the selected IDs that have no error, matched by
                    // comparing each ID's ToInt value with MemberShipID, together with the error
                    // list. Upload errors added below come after this call and do not affect the
                    // status.
                    dal.ModifyStatus(
                         param.Where(a => !errors.Exists(b => b.MemberShipID == a.ToInt()))
                        .ToList(), errors);

                    // Each queued merge first logs the online points into the merged card. For
                    // example, with 30 online and 50 offline points, Amount is "30" and Total is
                    // "80". It then uploads the 50 offline points to the online account,
                    // identified by phone number and the original online card number.
                    if (api.Any())
                    {
                        foreach (HashObject api1 in api)
                        {
                            int newMemberShipId = api1.GetValue<int>("MemberShipID", 0);
                            string newMemberShipCard = api1.GetValue<string>("newVipCard", string.Empty);
                            string creatTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            string fnumber = api1.GetValue<string>("Points", string.Empty);
                            int tnumber = api1.GetValue<int>("Points", 0) + api1.GetValue<int>("pointsValue", 0);
                            string memberCardNo = api1.GetValue<string>("CardNumber", string.Empty);
                            string mTel = api1.GetValue<string>("MTel", string.Empty);
                            new MemberIntegralDownLoadBLL().SaveMemberPointsLog(newMemberShipId, newMemberShipCard, new EShopCustomerPointsModel()
                            {
                                Amount = fnumber,
                                CreatedTime = creatTime,
                                Total = tnumber.ToString(),
                                Description = "【全渠道积分处理】合并会员，网店的积分自动写入积分调整单",
                            });
                            var error = new MemberIntegralUploadBLL().InitIntergral(new CustomerPointsIncreaseParam()
                            {
                                Reason = "【全渠道积分处理】合并会员，线下积分自动上传到线上",
                                CardNum = memberCardNo,
                                Points = api1.GetValue<int>("pointsValue", 0),
                                EShopID = cfgEshop.EShopID,
                                EShopType = EShopType.WeiXin,
                                AccountID = mTel,
                                AccountType = (int)Model.MemberIntegral.AccountType.MTel
                            });
                            if (error != null)
                            {
                                // An upload error is added only when no existing error has the
                                // same VipCardNo, so the same card is not reported twice.
                                if (!errors.Any(a => a.VipCardNo == error.VipCardNo))
                                {
                                    errors.Add(error);
                                }
                            }
                        }
                    }
                    // IsSuccess is false if any birthday, save or upload error was collected.
                    result.IsSuccess = errors.Count == 0;

                }
                catch (Exception ex)
                {
                    // Only a transaction still open when the exception occurred is rolled back.
                    // Earlier members' commits and any work done after the loop remain.
                    if (dal.Db.HasBegunTransaction)
                    {
                        dal.Db.RollbackTransaction();
                    }
                    result.CustomData = $"保存失败，原因：{ex.Message}";
                    LogUtils.Error(ex.Message);
                    // The logged message is rethrown as a new exception, so the caller does not
                    // receive the result object from this failed call.
                    throw new CallaRaException($"保存失败，原因：{ex.Message}");
                }

            }, () => CreateDAL());

            return result;

        }

        /// <summary>
        /// 赠送金额
        /// </summary>
        /// <param name="cardNum"></param>
        /// <returns></returns>
        public decimal GiveCent(string cardNum)
        {
            // Returns 0 when GetCardType finds no card type for the number. Otherwise it returns
            // that card type's GiveCent value as a decimal.
            var giveCent = new decimal();
            CreateDbHelper<MemberDownLoadBaseDAL>((db, dal) =>
            {
                var cardType = dal.GetCardType(cardNum);
                if (cardType == null)
                {
                    return;
                }
                giveCent = cardType["GiveCent"].ToDecimal();
            }, () => CreateDAL());
            return giveCent;
        }



    }
}
