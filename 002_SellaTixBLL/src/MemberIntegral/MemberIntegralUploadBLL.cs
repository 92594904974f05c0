/*
 * Moves member points from the local database to a remote points service reached through
 * HttpHelper.DoPost, then marks the matching local rows as synced. AllPointsSync reads the members
 * flagged for sync through MemberUploadBLL and posts each member's total to
 * "ERP.Customer.All.Points.Sync". When a total is accepted, it reloads that member's unsynced
 * point rows and passes them to UpdateIsSync. DoUpload instead posts each unsynced row on its own
 * to "ERP.Customer.Points.Sync" and writes back only the rows that were accepted. Each database
 * step runs inside CreateDbHelper with a DAL from CreateDAL, and a failure is recorded against its
 * card number without stopping the loop.
 */
namespace SellaTix.BLL.MemberIntegral
{
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.MemberIntegral;
using SellaTix.Model;
using SellaTix.Model.Base;
using SellaTix.Model.Base.BType;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;
using Carpa.Logging;
using Carpa.Web.Script;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

    /// <summary>
    /// Registers the class with StructureMap under the name "MemberIntegralUpload" so it can be
    /// resolved by that name.
    /// </summary>
    [Pluggable("MemberIntegralUpload")]
    public  class MemberIntegralUploadBLL : DbReportBLLParent<MemberIntegralUploadBaseDAL, MemberIntegralUploadModel>
    {
    	public MemberIntegralUploadBLL()
		{
		
		}
        /// <summary>
        /// Does nothing, so a caller of this overload gets back the result object unchanged.
        /// </summary>
        public override void QueryListData(MemberIntegralUploadModel queryParams, ResultData result)
        {

        }
        /// <summary>
        /// Supplies the DAL factory that every CreateDbHelper call in this class passes as its
        /// second argument.
        /// </summary>
        protected override MemberIntegralUploadBaseDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<MemberIntegralUploadBaseDAL>();
        }
        public override IPagerDataSource PageDataSource(MemberIntegralUploadModel queryParams)
        {

            // The method group this.QueryListData binds to whichever overload matches the delegate
            // type that GridDbPagerSource expects.
            return new GridDbPagerSource<MemberIntegralUploadModel>(queryParams,
                this.QueryListData);
        }

        /// <summary>
        /// 全部重新上传
        /// </summary>
        /// <returns></returns>
        public ResultData AllPointsSync(int start, int eshopId )
        {
            // The result starts with a failure message in CustomData. IsSuccess and Data are
            // assigned only when the member query returns rows, so with no rows the caller gets
            // this object exactly as it is built here.
            ResultData result = new ResultData() {CustomData = "同步失败！"};
            // All per-member posts and write-backs run inside one CreateDbHelper callback, and db
            // is passed to MemberUploadBLL so the member query uses the same helper.
            CreateDbHelper<MemberIntegralUploadBaseDAL>(
                (db, dal) =>
                {
                    //查询该店铺下课员积分数据
                    DataTable upCustomer = new MemberUploadBLL().QueryListData(new MemberUploadModel()
                    {
                        Start = start,
                        IsSync =1,
                        EShopID = eshopId
                    },db).Data as DataTable;
                    // Rows?.Count > 0 is false when Rows is null, because a null int? compared
                    // with 0 yields false.
                    if (upCustomer != null && upCustomer.Rows?.Count > 0)
                    {
                        // Collects one entry for each card whose total-points post fails; cards
                        // that succeed add nothing.
                        List<SaveVipCardErrorEntity>errorList = new List<SaveVipCardErrorEntity>();
                        foreach (DataRow item in upCustomer.Rows)
                        {
                            // Sends the member's whole balance with MTel as the account id. The
                            // int cast truncates toward zero, so a Points value of 12.7 is sent as
                            // 12.
                            var entity = new CustomerPointsSyncEntity()
                            {
                                AccountID = item["MTel"].ToString(),
                                AccountType = 3,
                                EShopID = eshopId,
                                Points = (int)item["Points"].ToDecimal(),
                                EShopType = EShopType.Youzan,
                                Reason = "【全渠道积分处理】"
                            };
                            var json = StringHelper.SerializeJson(entity);
                            var results = StringHelper.DeserializeJson<CustomerUploadResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "ERP.Customer.All.Points.Sync", LoginHelper.GetCompanyInfo(true)));
                            // A null reply counts as a failure just like any nonzero Code, and
                            // results?.Message keeps the null case from throwing.
                            if (results==null||results.Code != 0)
                            {
                                errorList.Add(new SaveVipCardErrorEntity() { VipCardNo = item["CardNumber"].ToString(), Message = results?.Message });
                            }
                            else
                            {
                                // Once the total is accepted, loads the member's rows with IsSync
                                // 0 by card, phone and shop, with StartTime fixed at 2000-01-01,
                                // so those rows can be marked synced without being posted one by
                                // one.
                                DataTable updt = dal.QueryListData(new MemberIntegralUploadModel() { CardNumber = item["CardNumber"].ToString(), IsSync = 0, EShopID = eshopId, Tel = item["MTel"].ToString(), StartTime = DateTime.Parse("2000-01-01") });
                                List<CustomerPointsIncreaseParam> updatets = new List<CustomerPointsIncreaseParam>();
                                if (updt != null && updt.Rows?.Count > 0)
                                {
                                    foreach (DataRow upitem in updt.Rows)
                                    {
                                        // Rounds acpe with MidpointRounding.AwayFromZero, so 2.5
                                        // becomes 3 and -2.5 becomes -3, where the default
                                        // banker's rounding would give 2 and -2.
                                        CustomerPointsIncreaseParam model = new CustomerPointsIncreaseParam()
                                        {
                                            EShopType = EShopType.Youzan,
                                            AccountID = upitem["HolderTel"].ToString(),
                                            AccountType = 3,
                                            Points = Convert.ToInt32(Math.Round(Convert.ToDouble(upitem["acpe"]), MidpointRounding.AwayFromZero)),
                                        };
                                        model.Reason = Convert.ToString("【全渠道积分处理】" + (upitem["mark"]?.ToString()));
                                        model.TableType = Convert.ToInt32(upitem["TableType"]);
                                        model.ID = Convert.ToInt32(upitem["ID"]);
                                        model.CardNum = Convert.ToString(upitem["CardNo"]);
                                        model.EShopID = Convert.ToInt32(upitem["EShopID"]);
                                        updatets.Add(model);
                                    }
                                    // Write-back happens for each member right after its post
                                    // succeeds, not once at the end of the loop.
                                    dal.UpdateIsSync(updatets);
                                }
                                    
                            }
                        }
						// IsSuccess is true only when no member's post failed; Data carries the
						// list of failed cards in both cases.
						result.IsSuccess =errorList.Count==0;
                        result.Data = errorList;
                    }
                },
                () => { return CreateDAL(); });
            return result;
        }

        /// <summary>
        /// Loads rows through the DAL in its own CreateDbHelper call and fills in missing holder
        /// names in place before returning the table.
        /// </summary>
        public override ResultData QueryListData(MemberIntegralUploadModel queryParams, DbHelper db)
        {
            ResultData re = new ResultData();
            CreateDbHelper<MemberIntegralUploadBaseDAL>(
                (db1, dal) =>
                {
                    DataTable dt = dal.QueryListData(queryParams);
                    var rows = dt.Rows;
                    foreach (DataRow dr in rows)
                    {
                        // A name is generated only when HolderName is empty and HolderTel is not;
                        // a row with both empty keeps its empty name.
                        if (String.IsNullOrEmpty(dr["HolderName"].ToString()))
                        {
                            if (!String.IsNullOrEmpty(dr["HolderTel"].ToString()))
                            {
                                // Takes the last four characters of the phone number, or all of
                                // them when it is shorter: "13800001234" becomes "1234".
                                var tel = dr["HolderTel"].ToString();
                                dr["HolderName"] = "手机尾号" + tel.Substring(Math.Max(0, tel.Length - 4)) + "用户";
                            }
                        }
                    }
                    re.Data = dt;
                },
                () => { return CreateDAL(); });
            return re;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public SaveVipCardErrorEntity InitIntergral(CustomerPointsIncreaseParam request)
        {
            string json = StringHelper.SerializeJson(request);
            // Posts a single row to "ERP.Customer.Points.Sync". A null reply or a nonzero Code
            // returns an error entity carrying the card number, and nothing is written locally.
            var result = StringHelper.DeserializeJson<CustomerPointsSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(request), "ERP.Customer.Points.Sync", LoginHelper.GetCompanyInfo(true)));
            CustomerPointsIncreaseParam sucessModel = new CustomerPointsIncreaseParam();
            if (result != null && result.Code == 0)
            {
                sucessModel = request;
            }
            else
            {
                return new SaveVipCardErrorEntity() { Message = result?.Message, VipCardNo = request.CardNum };
            }
            if (sucessModel != null)
            {
                // After the post is accepted, dal.InitIntergral records the same request locally.
                CreateDbHelper<MemberIntegralUploadBaseDAL>(
                (db, dal) =>
                {
                    dal.InitIntergral(sucessModel);
                },
                () => { return CreateDAL(); });
            }
            // A null return means the post was accepted and the local write ran without throwing.
            return null;
        }

        /// <summary>
        /// 积分上传
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData DoUpload(MemberIntegralUploadModel model)
        {
            //获取未同步积分数据
            ResultData result = new ResultData();
            // The table is filled inside the callback, so the empty check below runs only after
            // the helper has finished.
            DataTable dt = new DataTable();
            CreateDbHelper<MemberIntegralUploadBaseDAL>(
                (db, dal) =>
                {
                    dt = dal.QueryListData(model);
                },
                () => { return CreateDAL(); });
            // Having no unsynced rows raises an exception instead of returning an empty result.
            if (dt == null || dt.Rows.Count <= 0)
            {
                throw new Exception("暂无需要上传的积分");
            }

            //上传数据
            List<CustomerPointsIncreaseParam> listSucessModel = new List<CustomerPointsIncreaseParam>();
            List<Error> listErrModel = new List<Error>();
            foreach (DataRow dr in dt.Rows)
            {
                // The request is built before the phone check so that the card number is available
                // for the error entry.
                CustomerPointsIncreaseParam request = new CustomerPointsIncreaseParam()
                {
                    EShopType = EShopType.Youzan,
                    AccountID = dr["HolderTel"].ToString(),
                    AccountType = 3,
                    Points = Convert.ToInt32(Math.Round(Convert.ToDouble(dr["acpe"]), MidpointRounding.AwayFromZero)),
                    Reason = Convert.ToString("【全渠道积分处理】" + (dr["mark"]?.ToString())),
                    TableType = Convert.ToInt32(dr["TableType"]),
                    ID = Convert.ToInt32(dr["ID"]),
                    CardNum = Convert.ToString(dr["CardNo"]),
                    EShopID = Convert.ToInt32(dr["EShopID"])
                };
                // Rows without HolderTel are reported and skipped without any remote call.
                if (string.IsNullOrEmpty( dr["HolderTel"].ToString()))
                {
                    listErrModel.Add(new Error() { Code = request.CardNum, Message = "电话号码不能为空" });
                    continue;
                }
                var json = StringHelper.SerializeJson(request);
                Log.ErrorFormat("积分上传Json={0}", json);
                var result1 = StringHelper.DeserializeJson<CustomerPointsSyncResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(request), "ERP.Customer.Points.Sync", LoginHelper.GetCompanyInfo(true)));
                Log.ErrorFormat("有赞积分上传回传结果Json={0}", result1.ToJson());
                // Success here requires both Code 0 and IsSuccess on the reply, a stricter test
                // than AllPointsSync and InitIntergral, which check only Code.
                if (result1 != null && result1.Code == 0 && result1.IsSuccess)
                {
                    listSucessModel.Add(request);
                }
                else
                {
                    // Uses the service's message when there is one and otherwise a generic failure
                    // text.
                    listErrModel.Add(new Error() { Code = request.CardNum, Message = result1 != null && !string.IsNullOrEmpty(result1.Message) ? result1.Message : "同步失败" });
                }
            }
            // Accepted rows are written back in one UpdateIsSync call after the loop, so a row is
            // marked synced only when the remote service has accepted it.
            if (listSucessModel.Count > 0)
            {
                result.IsSuccess = true;
                //回写sqL
                CreateDbHelper<MemberIntegralUploadBaseDAL>(
                (db, dal) =>
                {
                    dal.UpdateIsSync(listSucessModel);
                },
                () => { return CreateDAL(); });
            }
            if (listErrModel.Count > 0)
            {
                // Every row lands in exactly one of the two lists, so a single error overrides the
                // true set above. The accepted rows are still written back in that case.
                result.IsSuccess = false;
            }
            // Data holds the errors keyed by card number and is an empty list when every row
            // succeeded.
            result.Data = listErrModel;
            return result;


        }

        /// <summary>
        /// 更新积分信息
        /// </summary>
        /// <param name="model"></param>
        public void UpdateSync(CustomerPointsIncreaseParam model)
        {
            // Passes the model straight to dal.InitUpdateSync, with no remote call.
            CreateDbHelper<MemberIntegralUploadBaseDAL>(
                (db, dal) =>
                {
                    dal.InitUpdateSync(model);
                },
                () => { return CreateDAL(); });
        }
    }
}
