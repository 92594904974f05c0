/*
 * Downloads a member's points records from a remote points service, stores them, and books them
 * against the member's card, which also backs a paged grid of stored records. Both public download
 * entry points check and narrow the time window the same way and pick the mobile number or card
 * number as the account key. They then post a search request, retrying while the service answers
 * that requests are too frequent. Downloaded records are saved and then booked with the current
 * session user, and booked log IDs are flagged. Descriptions containing the 【全渠道积分处理】 marker
 * separate records that already went through channel processing from those still to be booked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.BLL.Report;
using SellaTix.BLL;
using SellaTix.DAL.MemberIntegral;
using SellaTix.Model;
using SellaTix.Model.MemberIntegral;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using System.Data;
using StructureMap;
using SellaTix.Utils;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.Response.Customer;
using System.Threading;
using SellaTix.DAL;

namespace SellaTix.BLL.MemberIntegral
{
    /// <summary>
    /// StructureMap's Pluggable attribute registers this class under the given instance name, so it
    /// can be resolved by that key.
    /// </summary>
    [Pluggable("MemberIntegralDownLoad")]
    public class MemberIntegralDownLoadBLL : DbReportBLLParent<MemberIntegralDownLoadBaseDAL, MemberIntegralDownLoadModel>
    {
        public MemberIntegralDownLoadBLL()
        {
        }

        /// <summary>
        /// Each database block below passes CreateDAL as the factory for the data access object it
        /// works with.
        /// </summary>
        protected override MemberIntegralDownLoadBaseDAL CreateDAL()
        {
            return SellaTix.DAL.DataAccessFactory.CreateDAL<MemberIntegralDownLoadBaseDAL>();
        }

        public override void QueryListData(MemberIntegralDownLoadModel queryParams, Model.Model.ResultData result)
        {

        }


        /// <summary>
        /// 列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override IPagerDataSource PageDataSource(MemberIntegralDownLoadModel queryParams)
        {
            // The grid pager holds the query parameters and calls QueryListData back whenever a
            // page of rows is needed.
            return new GridDbPagerSource<MemberIntegralDownLoadModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(MemberIntegralDownLoadModel queryParams, DbHelper db)
        {
            ResultData re = new ResultData();
            // Data is only queried when at least one online shop ID is given; with a null or empty
            // shop list, Data is never set and an empty result goes back.
            CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db1, dal) =>
            {
                if (queryParams.EShopID != null && queryParams.EShopID.Count() > 0)
                {
                    var rs = dal.QueryListData(queryParams);

                    foreach (DataRow m in rs.Rows)
                    {
                        // Only rows with an empty holder name are relabelled, and only when a
                        // mobile number exists; rows with neither keep the empty name.
                        if (string.IsNullOrEmpty(m["CardHolder"].ToString()))
                        {
                            if (!string.IsNullOrEmpty(m["MTel"].ToString()))
                            {
                                // When there is no holder name, a label is built from the last
                                // four characters of the mobile number, or all of them when it is
                                // shorter. For "13800001234" that gives "1234".
                                var tel = m["MTel"].ToString();
                                m["CardHolder"] = "手机尾号" + tel.Substring(Math.Max(0, tel.Length - 4)) + "用户";
                            }
                        }
                    }
                    re.Data = rs;
                }
            }, () =>
            {
                return CreateDAL();
            });

            return re;
        }

        /// <summary>
        /// 会员积分记录
        /// </summary>
        /// <param name="list"></param>
        public void PointsRecordLog(int memberShipId, List<EShopCustomerPointsModel> list)
        {
            // A null list becomes empty, and entries without a positive LogID are dropped because
            // they cannot be flagged afterwards.
            list = (list?.Where(a => a.LogID > 0)?.ToList()) ?? new List<EShopCustomerPointsModel>();
            if (list.Any() && memberShipId > 0)
            {
                CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db, dal) =>
                {
                    // Booking needs the member's card number; when none is found the whole batch
                    // is skipped and nothing is flagged.
                    string cardNumber = dal.GetCards(memberShipId);
                    if (string.IsNullOrEmpty(cardNumber)) return;
                    // Entries whose description lacks the marker are booked with the marker as the
                    // comment. Entries that already carry it are not booked again.
                    List<CustomerAddLogEntity> models = list.Where(a => a.Description.Contains("【全渠道积分处理】") == false).Select(a => new CustomerAddLogEntity()
                    {
                        AddIntegral = a.Amount.ToDecimal(),
                        CardIDs = cardNumber,
                        LogID = a.LogID,
                        UserComment = "【全渠道积分处理】",
                        ETypeID = SessionManager.UserID.ToInt()
                    }).ToList();
                    try
                    {
                        // The data layer is expected to set IsSuccess on each entity, and only
                        // those log IDs are flagged by the next call.
                        dal.PointsRecordLog(models, SessionManager.UserID, SessionManager.UserName);
                        dal.UpdateState(models.Where(a => a.IsSuccess).Select(a => a.LogID)); //兼容老的
                        // Entries already carrying the marker are flagged as done without booking.
                        // When called from the public DownloadPoints, the list was filtered of
                        // such entries, so this receives none.
                        dal.UpdateState(list.Where(a => a.Description.Contains("【全渠道积分处理】")).Select(a => a.LogID));
                    }
                    catch (Exception eee)
                    {
                        // The failure is rethrown as a new exception carrying only the original
                        // message.
                        throw new Exception(eee.Message);
                    }
                }, () =>
                {
                    return CreateDAL();
                });
            }
        }

        /// <summary>
        /// Books the prepared entities in its own database block and then flags the log IDs the
        /// data layer marked successful.
        /// </summary>
        private void AddLog(IEnumerable<int> ids, List<CustomerAddLogEntity> models)
        {
            try
            {
                CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db, dal) =>
                {
                    dal.PointsRecordLog(models, SessionManager.UserID, SessionManager.UserName);
                    dal.UpdateState(models.Where(a => a.IsSuccess).Select(a => a.LogID));
                }, () =>
                {
                    return CreateDAL();
                });
            }
            catch (Exception eee)
            {
                throw new Exception(eee.Message);
            }
        }

        /// <summary>
        /// 会员积分记录
        /// </summary>
        /// <param name="param"></param>
        public void PointsRecordLog(List<CustomerAddLogParam> param)
        {
            CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db, dal) =>
            {
                // A null result from the data layer becomes an empty list, and points without a
                // positive LogID are ignored.
                var points = dal.GetPoints(param) ?? new List<MemberShipPointsLogModel>();
                points = points.Where(a => a.LogID > 0).ToList();
                if (points?.Any() == true)
                {
                    var members = dal.GetMembers(points.Select(a => a.MemberShipID));
                    if (members?.Any() == true)
                    {
                        // Each parameter's amount and card number are looked up by its LogID:
                        // points first, then the member owning that points row. A parameter with
                        // no matching points gets amount "0" and an empty card number.
                        foreach (var item in param)
                        {
                            item.Amount = (points.Where(a => a.LogID == item.LogID).FirstOrDefault()?.Amount ?? 0).ToString();
                            item.CardNumber =
                            members.Where(a => a.MemberShipID == (points.Where(b => b.LogID == item.LogID).FirstOrDefault()?.MemberShipID ?? 0)).FirstOrDefault()?.CardNumber
                            ?? string.Empty;
                        }
                        // Entities are built for every parameter, including unmatched ones, all
                        // tagged with the marker comment and the current session user.
                        var models = param.Select(a => new CustomerAddLogEntity()
                        {
                            AddIntegral = a.Amount.ToDecimal(),
                            CardIDs = a.CardNumber,
                            UserComment = "【全渠道积分处理】",
                            LogID = a.LogID,
                            ETypeID = SessionManager.UserID.ToInt()
                        }).ToList();
                        AddLog(param.Select(a => a.LogID), models);
                    }
                }
            }, () =>
            {
                return CreateDAL();
            });
        }

        /// <summary>
        /// 获取网店列表
        /// </summary>
        /// <returns></returns>
        public IHashObjectList QueryEShopList()
        {
            try
            {
                IHashObjectList dt = null;
                CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db, dal) =>
                {
                    // A null shop list from the data layer becomes an empty one, so callers get a
                    // non-null list on success.
                    dt = dal.QueryEShopList() ?? new HashObjectList();
                }, () =>
                {
                    return CreateDAL();
                });
                return dt;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with a prefix stating that loading shops failed,
                // followed by the original message.
                throw new Exception($"获取网店失败：{ex.Message}");
            }
        }

        /// <summary>
        /// 获取积分总数
        /// </summary>
        /// <param name="eShopId"></param>
        /// <param name="item"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public ResultData GetPointsCount(int eShopId, Item item, string startTime, string endTime)
        {
            int total = 0;
            // The allowed look-back is the number of days in the current month per the UI
            // culture's calendar. In a 30-day month the start may be at most 30 days before now.
            int days = Thread.CurrentThread.CurrentUICulture.Calendar.GetDaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            string message = string.Empty;
            int accountType = (int)AccountType.MTel;
            string accountid = item.MTel;
            if (DateTime.Parse(startTime) < DateTime.Now.AddDays(-days))
            {
                throw new Exception("只能下载最近一个月的积分记录");
            }
            // A start falling on the member's creation day, or before it, is moved to the exact
            // creation time, so no records before the card existed are requested.
            if (DateTime.Parse(startTime).Date == DateTime.Parse(item.MemberCreateTime).Date)
            {
                startTime = item.MemberCreateTime;
            }
            else if (DateTime.Parse(startTime) < DateTime.Parse(item.MemberCreateTime))
            {
                startTime = item.MemberCreateTime; //最近第31天为会员卡创建的情况，起始日期取MemberCreateTime
            }
            // An end date of today is replaced by now minus one minute, as a full timestamp.
            if (DateTime.Parse(endTime).Date == DateTime.Now.Date)
            {
                endTime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // The mobile number wins over the card number. A card number is sent with the UserID
            // account type, and with neither the call fails before any request.
            if (!string.IsNullOrWhiteSpace(item.MTel))
            {
                accountid = item.MTel;
                accountType = (int)AccountType.MTel;
            }
            else if (!string.IsNullOrWhiteSpace(item.CardNumber))
            {
                accountid = item.CardNumber;
                accountType = (int)AccountType.UserID;
            }
            else
            {
                throw new Exception("手机号和会员ID至少填写其中一个");
            }
            // A page size of 1 is used because only the Total field of the response is read here.
            CustomerPointsSearchEntity downParam = new CustomerPointsSearchEntity()
            {
                EShopID = eShopId,
                EShopType = (int)EShopType.FZ,
                AccountType = accountType,
                AccountId = accountid,
                StartDate = DateTime.Parse(startTime).ToString("yyyy-MM-dd HH:mm:ss"),
                EndDate = DateTime.Parse(endTime).ToString("yyyy-MM-dd HH:mm:ss"),
                Page = 1,
                PageSize = 1
            };
            List<EShopCustomerModel> returnList = new List<EShopCustomerModel>() { };
            // The retry depth starts at 1, and the message stays empty unless the service reports
            // an error.
            ThreadDownCount(downParam, ref total, ref message, 1);
            return new ResultData()
            {
                IsSuccess = string.IsNullOrEmpty(message),
                CustomData = message,
                Data = total
            };
        }

        /// <summary>
        /// Posts the search and adds the reported Total to total; on a non-success code the service
        /// message goes into message, which makes the caller report failure.
        /// </summary>
        private void ThreadDownCount(
            CustomerPointsSearchEntity downParam,
            ref int total,
            ref string message, int tryCount)
        {
            var resRes = SellaTix.Utils.StringHelper.DeserializeJson<CustomerPointsSearchResponse>(
                SellaTix.Utils.HttpHelper.DoPost(SellaTix.Utils.StringHelper.SerializeJson(downParam),
                downParam.ApiName,
                LoginHelper.GetCompanyInfo(true)));

            if (resRes.Code == 0)
            {
                total += resRes.Total;
            }
            else
            {
                // Each throttled answer waits one second and retries while tryCount is at most 3.
                // Starting from 1, that gives up to four requests before the error is logged.
                if (resRes?.Message == "请求太频繁" && tryCount <= 3)
                {
                    Thread.Sleep(1000);
                    ThreadDownCount(downParam, ref total,
                ref message, tryCount + 1);
                }
                else
                {
                    // The request parameters and the raw response are both logged before the
                    // message is handed back.
                    Carpa.Logging.Log.Error("获取会员积分条数参数：" + StringHelper.SerializeJson(downParam));
                    Carpa.Logging.Log.Error("获取会员积分条数Json:" + SellaTix.Utils.ConvertExtension.ToJson(resRes));
                    message = resRes.Message;
                }
            }
        }

        /// <summary>
        /// Fetches one page into alldatas, replacing its contents rather than appending, and sets
        /// isStopDown when no further page should be requested.
        /// </summary>
        private void DownloadPoints(
            CustomerPointsSearchEntity downParam,
            ref List<EShopCustomerPointsModel> alldatas,
            ref bool isStopDown, int tryCount)
        {
            var resRes = SellaTix.Utils.StringHelper.DeserializeJson<CustomerPointsSearchResponse>(
                SellaTix.Utils.HttpHelper.DoPost(SellaTix.Utils.StringHelper.SerializeJson(downParam),
                downParam.ApiName,
                LoginHelper.GetCompanyInfo(true)));
            if (resRes.Code == 0)
            {
                alldatas = resRes.ReturnList ?? new List<EShopCustomerPointsModel>();
                // Stopping depends only on whether the total fits in one page. A Total of 35 with
                // a PageSize of 50 stops, while a Total of 120 stays false on any page.
                isStopDown = resRes.Total <= downParam.PageSize;
            }
            else
            {
                // Throttled answers use the same retry rule as the count request: one-second
                // pauses, up to four requests in all.
                if (resRes?.Message == "请求太频繁" && tryCount <= 3)
                {
                    Thread.Sleep(1000);
                    DownloadPoints(downParam, ref alldatas, ref isStopDown, tryCount + 1);
                }
                else if (string.IsNullOrWhiteSpace(resRes.Message))
                {
                    alldatas = resRes?.ReturnList ?? new List<EShopCustomerPointsModel>();
                    isStopDown = true;
                }
                else
                {
                    // A failure with a message aborts the download; the public DownloadPoints
                    // catches it and reports it as the result message.
                    throw new Exception(resRes.Message);
                }
            }
        }

        /// <summary>
        /// 下载积分
        /// </summary>
        /// <param name="eShopId"></param>
        /// <param name="item"></param>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public ResultData DownloadPoints(int eShopId, Item item,
            int pageNo, int pageSize, string startTime, string endTime)
        {
            ResultData re = new ResultData();
            int total = 0;
            int days = Thread.CurrentThread.CurrentUICulture.Calendar.GetDaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            var downPoints = new List<EShopCustomerPointsModel>() { };
            int accountType = (int)AccountType.MTel;
            // The membership ID is used for saving and booking, while the account key sent to the
            // service comes from the mobile or card number below.
            int memberShipId = item.MemberShipID;
            string accountid = item.MTel;

            bool isStopDown = false;
            if (DateTime.Parse(startTime) < DateTime.Now.AddDays(-days))
            {
                throw new Exception("只能下载最近一个月的积分记录");
            }
            if (DateTime.Parse(startTime).Date == DateTime.Parse(item.MemberCreateTime).Date)
            {
                startTime = item.MemberCreateTime;
            }
            else if (DateTime.Parse(startTime) < DateTime.Parse(item.MemberCreateTime))
            {
                startTime = item.MemberCreateTime; //最近第31天为会员卡创建的情况，起始日期取MemberCreateTime
            }
            if (DateTime.Parse(endTime).Date == DateTime.Now.Date)
            {
                endTime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            }

            if (!string.IsNullOrWhiteSpace(item.MTel))
            {
                accountid = item.MTel;
                accountType = (int)AccountType.MTel;
            }
            else if (!string.IsNullOrWhiteSpace(item.CardNumber))
            {
                accountid = item.CardNumber;
                accountType = (int)AccountType.UserID;
            }
            else
            {
                throw new Exception("手机号和会员ID至少填写其中一个");
            }

            CustomerPointsSearchEntity downParam = new CustomerPointsSearchEntity()
            {
                EShopID = eShopId,
                EShopType = (int)EShopType.FZ,
                AccountId = accountid,
                AccountType = accountType,
                Page = pageNo,
                PageSize = pageSize,
                StartDate = DateTime.Parse(startTime).ToString("yyyy-MM-dd HH:mm:ss"),
                EndDate = DateTime.Parse(endTime).ToString("yyyy-MM-dd HH:mm:ss"),
            };
            List<EShopCustomerPointsModel> alldatas;
            try
            {
                alldatas = new List<EShopCustomerPointsModel>() { };
                DownloadPoints(downParam, ref alldatas, ref isStopDown, 1);
                // Records already marked by channel processing are left out of saving, booking and
                // the returned list.
                var returnList = alldatas?.FindAll(x => x.Description.Contains("【全渠道积分处理】") == false);

                int newSaved = 0;
                if (returnList.Count > 0)
                {
                    CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db, dal) =>
                    {
                        // Saving and booking run inside the same data access block, and the
                        // booking opens its own block through PointsRecordLog. The count of newly
                        // saved rows is not used further.
                        newSaved = dal.SaveDownResult(memberShipId, returnList);

                        //会员积分记录
                        PointsRecordLog(memberShipId, returnList);
                    }, () =>
                    {
                        return CreateDAL();
                    });
                }
                // total counts every record on the page, marked ones included, while downPoints
                // holds only the unmarked records.
                total += alldatas.Count;
                downPoints.AddRange(returnList);
                re.IsSuccess = true;
                re.ErrorCode = 0;
                re.CustomData = "下载完成";
            }
            catch (Exception ex)
            {
                // Failures are not rethrown; they come back as a failed result with the exception
                // message.
                re.IsSuccess = false;
                re.ErrorCode = -1008;
                re.Data = null;
                re.CustomData = ex.Message;
            }
            // Data is assigned after the try/catch, so even a failed result carries total,
            // isStopDown and the records collected before the failure.
            re.Data = new { total, isStopDown, downPoints };

            return re;
        }

        /// <summary>
        /// 会员积分记录
        /// </summary>
        /// <param name="data"></param>
        public void SaveMemberPointsLog(int memberShipId, string cardNumber, EShopCustomerPointsModel data)
        {
            // A null record does nothing, and no database block is opened.
            if (data != null)
            {
                CreateDbHelper<MemberIntegralDownLoadBaseDAL>((db, dal) =>
                {
                    List<EShopCustomerPointsModel> list = new List<EShopCustomerPointsModel>()
                    {
                    data
                    };
                    try
                    {
                        dal.SaveDownResult(memberShipId, list);
                        // The single record is saved first and then booked with its own
                        // description as the comment. Unlike the batch path, it is not filtered by
                        // marker, and it is flagged done only when the booking succeeded.
                        list = (list?.Where(a => a.LogID > 0)?.ToList()) ?? new List<EShopCustomerPointsModel>();
                        if (list.Any() && memberShipId > 0)
                        {
                            // The card number is always taken from the membership, so the value
                            // passed in is overwritten. An empty lookup skips booking, but the
                            // record stays saved.
                            cardNumber = dal.GetCards(memberShipId);
                            if (!string.IsNullOrEmpty(cardNumber))
                            {
                                List<CustomerAddLogEntity> models = list.Select(a => new CustomerAddLogEntity()
                                {
                                    AddIntegral = a.Amount.ToDecimal(),
                                    CardIDs = cardNumber,
                                    LogID = a.LogID,
                                    UserComment = a.Description,
                                    ETypeID = SessionManager.UserID.ToInt()
                                }).ToList();
                                dal.PointsRecordLog(models, SessionManager.UserID, SessionManager.UserName);
                                dal.UpdateState(models.Where(a => a.IsSuccess).Select(a => a.LogID));
                                // After booking, the upload side is asked to sync this card. This
                                // happens whether or not any entity was marked successful.
                                new MemberIntegralUploadBLL().UpdateSync(new CustomerPointsIncreaseParam() { CardNum = cardNumber });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message and stack trace are logged before rethrowing with just the
                        // message.
                        LogUtils.Error(ex.Message + ex.StackTrace);
                        throw new Exception(ex.Message);
                    }
                }, () =>
                {
                    return CreateDAL();
                });
            }
        }
    }
}
