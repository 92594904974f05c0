/*
 * Writes member points adjustments for the "FenXiao" plugin and reads the card codes linked to
 * member records by joining nVipCardSign to Plu_MemberShip on the card ID. PointsRecordLog first
 * resolves one handling employee for the whole batch. It then takes a fresh bill code and date for
 * each entry and passes the entry's fields as parameters to the Gp_DealAdjust procedure.
 * Processing stops with a CallaRaException at the first entry whose procedure result is negative.
 */
using Carpa.Web.Script;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.MemberIntegral
{
    [PluggableAttribute("FenXiao")]
    public class FXMemberIntegralDownLoadDAL : MemberIntegralDownLoadBaseDAL
    {
      
        /// <summary>
        /// Returns the card code of the card linked to the member, or null when no joined row
        /// exists.
        /// </summary>
        public override string GetCards(int memberShipID)
        {
            Db.AddParameter("@MemberShipID", memberShipID);
            string sql = @"SELECT VipCardCode FROM nVipCardSign a INNER JOIN dbo.Plu_MemberShip b ON a.VipCardID=b.CardID WHERE b.MemberShipID=@MemberShipID ";
            return Db.ExecuteScalerSQL(sql)?.ToString();
        }

        public override List<MemberShipModel> GetMembers(IEnumerable<int> memberIds)
        {
            // Each ID gets its own numbered parameter, so IDs {7, 9} produce "IN
            // (@MemberShipID0,@MemberShipID1)" and no value is placed into the SQL text.
            List<string> paraList = new List<string>();

            int i = 0;
            foreach (int MemberShipID in memberIds)
            {
                string para = "@MemberShipID" + i.ToString();
                Db.AddParameter(para, MemberShipID);
                paraList.Add(para);
                i++;
            }
            string sql = @" SELECT MemberShipID,a.VipCardCode AS CardNumber  FROM nVipCardSign a INNER JOIN dbo.Plu_MemberShip b ON a.VipCardID=b.CardID WHERE b.MemberShipID IN (" + string.Join(",", paraList) + ") ";
            return ConvertUtils.DataTableToList<MemberShipModel>(Db.ExecuteSQL(sql));
        }

        /// <summary>
        /// Fetches a bill code and bill date row for an adjustment bill; the userName argument is
        /// not used in the query.
        /// </summary>
        private DataRow GetBillInfo(string userName)
        {
            string sql = @"exec Web_GetVipAdjustData @cname='超级用户',@nid='0',@ntype=2";
            return Db.ExecuteSingleRowSQL(sql);
        }

        /// <summary>
        /// Picks the first employee who has a login, is not deleted and whose leveal is not 1;
        /// returns null when none qualifies.
        /// </summary>
        private string GetEmpID()
        {
            string sql = @"SELECT TOP 1 e.typeId FROM dbo.employee e INNER JOIN dbo.loginuser AS lgu ON e.typeId = lgu.etypeid WHERE e.deleted = 0 AND e.leveal<>1  ";
            return Db.ExecuteScalerSQL(sql)?.ToString();
        }

        public override void PointsRecordLog(List<CustomerAddLogEntity> list, string userId, string userName)
        {
            try
            {
                string emp = GetEmpID();

                // The employee is resolved once, before the loop, so a missing one fails the whole
                // batch before any adjustment is written.
                if (string.IsNullOrEmpty(emp))
                {
                    throw new CallaRaException("生成积分调整单失败，原因：未找到经手人！");
                }

                foreach (CustomerAddLogEntity entity in list)
                {
                    // Called once per entry, so each adjustment bill gets its own code and date,
                    // and the row is fetched before this entry's parameters are added.
                    var r = GetBillInfo(userName);

                    // The signed amount is split into its two sides: AddIntegral 50 gives SumMoney
                    // 50, UpMoney 50 and DownMoney 0, while -30 gives SumMoney -30, UpMoney 0 and
                    // DownMoney -30.
                    FXCustomerAddLogEntity logEntity = new FXCustomerAddLogEntity()
                    {
                        BillCode = r["billcode"].ToString(),
                        BillDate = r["billdate"].ToString(),
                        CardNo = entity.CardIDs,
                        Checke = userId,
                        Employee = emp,
                        Reason = entity.UserComment,
                        SumMoney = entity.AddIntegral,
                        UpMoney = entity.AddIntegral > 0 ? entity.AddIntegral : 0,
                        DownMoney = entity.AddIntegral > 0 ? 0 : entity.AddIntegral
                    };

                    HashObject ht = new HashObject();
                    ConvertUtils.EntityToHashObject(ht, logEntity);

                    foreach (string key in ht.Keys)
                    {
                        // IsSuccess and LogID are entity fields rather than procedure inputs, so
                        // they are not sent as parameters.
                        if (key != "IsSuccess" && key != "LogID")
                        {
                            Db.AddParameter("@" + key, ht[key]);
                        }
                    }

                    int result = Db.ExecuteReturnValueProcedure("Gp_DealAdjust");
                    // A negative return value marks the entry as failed and stops the loop;
                    // entries handled earlier keep their IsSuccess value.
                    entity.IsSuccess = result >= 0;

                    if (!entity.IsSuccess)
                    {
                        throw new CallaRaException("生成积分调整单失败！");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
