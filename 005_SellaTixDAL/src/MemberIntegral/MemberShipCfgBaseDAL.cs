/*
 * Base class for data access to the member shop configuration. It saves the whole configuration
 * set in one transaction, reads one shop's row, deletes a row and checks whether the A8ZTInfo
 * table exists. The list query and the shop and card-type checks are left to the class
 * StructureMap plugs in.
 */
using System;
using System.Data;
using SellaTix.Model.MemberIntegral;
using Carpa.Web.Script;
using SellaTix.Utils;

namespace SellaTix.DAL.MemberIntegral
{
    [StructureMap.PluginFamily()]
    public abstract class MemberShipCfgBaseDAL : DALParent
    {
        public MemberShipCfgBaseDAL()
        {

        }

        public MemberShipCfgBaseDAL(string connectionString)
            : base(connectionString)
        {
            this.Db = new DbHelper(connectionString);
        }

        /// <summary>
        /// Returns true on commit and false for a null model or any failure; exceptions are logged,
        /// not rethrown.
        /// </summary>
        public bool SaveCfg(MemberListModel model)
        {
            if (model == null)
            {
                return false;
            }
            try
            {
                // The delete and the insert share one transaction, so a failure in either leaves
                // the table as it was.
                Db.BeginTransaction();
                DBUtils.Delete<MemberShipCfgModel>(this, "Plu_MemberShipCfg", new MemberShipCfgModel());
                // With an empty list only the delete runs.
                if (model?.MemberShipCfgData?.Count > 0)
                {
                    DBUtils.InsertList<MemberShipCfgModel>(this, "Plu_MemberShipCfg", model.MemberShipCfgData, new string[] { "CfgID" });
                }
                Db.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                // BeginTransaction itself may have failed, so a rollback is attempted only when a
                // transaction is open.
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the first config row for the shop, converted to a MemberShipCfgModel.
        /// </summary>
        public MemberShipCfgModel GetConfig(int eShopId)
        {
            string sql = @" SELECT TOP 1 * FROM  Plu_MemberShipCfg WHERE EShopID = @EShopID ";

            Db.AddParameter("@EShopID", eShopId);
            return ConvertUtils.DataRowToEntiy<MemberShipCfgModel>(Db.ExecuteFirstRowSQL(sql));
        }

        public void Delete(int cfgID)
        {
            string sql = @" delete Plu_MemberShipCfg where CfgID = @CfgID ";

            Db.AddParameter("@CfgID", cfgID);
            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        public abstract DataTable GetCfgList(MemberShipCfgGridModel queryParams);
        /// <summary>
        /// 门店是否存在
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckShop(string shopId);
        /// <summary>
        /// 卡类型是否存在
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckCardType(string orderId);

        /// <summary>
        /// 判断是否有A8表
        /// </summary>
        /// <returns></returns>
        public bool HasA8()
        {
            string sql = "SELECT 1 FROM sys.objects WHERE name='A8ZTInfo'";
            // The query returns 1 when an object with that name exists and no row otherwise.
            return Db.ExecuteScalerSQL(sql).ToInt() > 0;
        }

        public abstract DataTable GetCardType();


        /// <summary>
        /// By default every card type and shop passes; MemberShipCfgDAL overrides both with real
        /// lookups.
        /// </summary>
        public virtual bool CheckCardTypeStop(string cardType)
        {
            return true;
        }

        public virtual bool CheckShopParent(string cardType)
        {
            return true;
        }
    }
}
