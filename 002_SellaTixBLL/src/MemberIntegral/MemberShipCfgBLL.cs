/*
 * Handles membership configuration records together with the shop and card-type lookups they rely
 * on. GetCardList and GetEShop post to the remote service through HttpHelper.DoPost. When the post
 * throws, they log the exception and return the Data or EShops of an empty response instead of
 * throwing. The remaining methods each run one DAL call inside CreateDbHelper and pass the result
 * out through a captured local. Delete and Save turn any DAL exception into a CallaRaException
 * that carries a retry message for the user.
 */
namespace SellaTix.BLL.MemberIntegral
{
    using SellaTix.BLL.Report;
    using SellaTix.DAL;
    using SellaTix.DAL.MemberIntegral;
    using SellaTix.Model;
    using SellaTix.Model.Base;
    using SellaTix.Model.Entity.Customer;
    using SellaTix.Model.Entity.EShop;
    using SellaTix.Model.MemberIntegral;
    using SellaTix.Model.Model;
    using SellaTix.Model.Response.Customer;
    using SellaTix.Model.Response.EShop;
    using SellaTix.Utils;
    using Carpa.Web.Script;
    using Newtonsoft.Json.Linq;
    using StructureMap;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Registers the class with StructureMap under the name "MemberShipCfg".
    /// </summary>
    [Pluggable("MemberShipCfg")]
    public class MemberShipCfgBLL : DbReportBLLParent<MemberShipCfgBaseDAL, MemberShipCfgGridModel>
    {
        /// <summary>
        /// 获取有赞会员卡类型
        /// </summary>
        /// <param name="eshopId">店铺ID</param>
        /// <param name="eShopType">店铺类型</param>
        /// <returns></returns>
        public IList<ScrmCardResult> GetCardList(int eshopId, EShopType eShopType)
        {
            var entity = new ScrmCardListEntity();
            entity.EShopType = eShopType;
            entity.EShopID = eshopId;
            // If the post or the parse throws, the error is logged and result keeps this empty
            // response, so the caller gets its Data rather than an exception. A null
            // deserialization returns null through the ?. operator.
            var result = new ScrmCardListResponse();
            try
            {
                result = StringHelper.DeserializeJson<ScrmCardListResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "erp.scrmcard.get", LoginHelper.GetCompanyInfo(true)));
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
            }
            return result?.Data;
        }

        protected override MemberShipCfgBaseDAL CreateDAL()
        {
            return DataAccessFactory.CreateDAL<MemberShipCfgBaseDAL>();
        }

        /// <summary>
        /// Left empty, so callers of this overload get their result object back unchanged.
        /// </summary>
        public override void QueryListData(MemberShipCfgGridModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(MemberShipCfgGridModel queryParams)
        {
            return new GridDbPagerSource<MemberShipCfgGridModel>(queryParams,
                this.QueryListData);
        }

        /// <summary>
        /// Fetches the config list with GetCfgList inside its own helper scope and returns it in
        /// Data.
        /// </summary>
        public override ResultData QueryListData(MemberShipCfgGridModel queryParams, DbHelper db)
        {
            ResultData result = new ResultData();
            CreateDbHelper<MemberShipCfgBaseDAL>(
             (db1, dal) =>
             {
                 result.Data = dal.GetCfgList(queryParams);
             },
             () => { return CreateDAL(); });

            return result;
        }

        public DataTable GetEShopList()
        {
            // A failed or null shop lookup becomes an empty list, so FindAll never runs on null.
            List<EShopInfo> eshoplist = GetEShop() ?? new List<EShopInfo>();
            // Keeps only the shops whose EShopType string equals the literal in the filter, then
            // converts them into a DataTable.
            return ConvertUtils.ListToDataTable(eshoplist.FindAll(c => c.EShopType == "有赞"));
        }

        public MemberShipCfgModel GetConfig(int eShopId)
        {
            // The captured local lets the callback hand the DAL result back, and the method
            // returns whatever GetConfig produced.
            MemberShipCfgModel config = null;
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                config = dal.GetConfig(eShopId);
            },
            () => { return CreateDAL(); });
            return config;
        }

        public bool CheckShop(string shopId)
        {
            // Starts false, and the callback overwrites it with the DAL's answer; the other Check
            // methods follow the same pattern.
            bool success = false;
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                success = dal.CheckShop(shopId);
            },
            () => { return CreateDAL(); });
            return success;
        }

        public bool CheckCardType(string orderId)
        {
            bool success = false;
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                success = dal.CheckCardType(orderId);
            },
            () => { return CreateDAL(); });
            return success;
        }

        private List<EShopInfo> GetEShop()
        {
            var entity = new EShopGetEntity();
            entity.Page = 1;
            // Only the first page of at most 499 shops is requested, so GetEShopList never sees
            // shops beyond that page.
            entity.PageSize = 499;

            var result = new EShopGetResponse();
            try
            {
                result = StringHelper.DeserializeJson<EShopGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "erp.eshop.get", LoginHelper.GetCompanyInfo(true)));
            }
            catch (Exception ex)
            {
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
            }
            // On a caught exception this returns the EShops of the empty response created above.
            return result?.EShops;
        }

        public bool CheckCardTypeStop(string cardType)
        {
            bool success = false;
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                success = dal.CheckCardTypeStop(cardType);
            },
            () => { return CreateDAL(); });
            return success;
        }

        public bool CheckShopParent(string cardType)
        {
            bool success = false;
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                success = dal.CheckShopParent(cardType);
            },
            () => { return CreateDAL(); });
            return success;
        }

        public DataTable GetCardType()
        {
            DataTable dt = null;
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                dt = dal.GetCardType();
            },
            () => { return CreateDAL(); });
            return dt;
        }

        /// <summary>
        /// 删除配置
        /// </summary>
        /// <param name="cfgID"></param>
        public void Delete(int cfgID)
        {
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                try
                {
                    dal.Delete(cfgID);
                }
                catch (Exception ex)
                {
                    // The original exception is logged with its stack trace and then replaced, so
                    // callers see only the retry message.
                    LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    throw new CallaRaException("删除失败，请稍后重试！");
                }
            },
            () => { return CreateDAL(); });
        }

        public ResultData Save(MemberListModel Model)
        {
            ResultData result = new ResultData();
            this.CreateDbHelper<MemberShipCfgBaseDAL>(
            (db, dal) =>
            {
                try
                {
                    // A false return from the DAL means the save failed without an exception and
                    // sets a message; exceptions are rethrown as CallaRaException.
                    result.IsSuccess = dal.SaveCfg(Model);
                    if (!result.IsSuccess)
                    {
                        result.CustomData = "配置保存失败";
                    }
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    // As in Delete, the DAL exception is logged and replaced by a CallaRaException
                    // carrying a save-failed message.
                    throw new CallaRaException("保存失败，请稍后重试！");
                }
            },
            () => { return CreateDAL(); });
            return result;
        }

        /// <summary>
        /// 是否有a8的配置
        /// </summary>
        /// <returns></returns>
        public bool HasA8()
        {
            bool success = false;
            CreateDbHelper<MemberShipCfgBaseDAL>(
                (db, dal) =>
                {
                    // Returns the DAL's answer unchanged; this method adds no logic of its own.
                    success = dal.HasA8();
                },
                () => { return CreateDAL(); });
            return success;
        }

    }
}
