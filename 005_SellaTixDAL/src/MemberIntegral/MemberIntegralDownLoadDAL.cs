/*
 * Implements the member points DAL against VipCards for the "ValviLixNet" plugin. It finds the
 * card linked to a member row and checks that the card is enabled. Each points entry is pushed
 * through the FZAddIntegral procedure, and member ids are mapped to their linked card ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StructureMap;
using SellaTix.Model.MemberIntegral;
using Carpa.Web.Script;
using SellaTix.Model.Entity;
using SellaTix.Utils;
using System.Data.Common;
using System.Data.SqlClient;
using SellaTix.Model.Entity.Customer;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Implementation chosen under the "ValviLixNet" plugin name; it writes points to VipCards
    /// through procedures.
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class MemberIntegralDownLoadDAL : MemberIntegralDownLoadBaseDAL
    {
        public override string GetCards(int memberShipID)
        {
            this.Db.AddParameter("@MemberShipID", memberShipID);
            var sql = "SELECT a.CardID FROM VipCards a INNER JOIN dbo.Plu_MemberShip b ON a.CardID=b.CardID WHERE b.MemberShipID=@MemberShipID ";
            var r = this.Db.ExecuteScalerSQL(sql);
            // Returns the linked CardID as a string, or null when the member has no matching card.
            return r?.ToString();
        }

        bool Check(string cardId)
        {
            // True only when a saved member (IsSave=1) is linked to this card and the card is not
            // deleted and has CardState 1. The conditions on b make the LEFT JOIN behave like an
            // inner join.
            var sql = @"SELECT 1 FROM Plu_MemberShip a LEFT JOIN dbo.VipCards b ON a.CardID=b.CardID
                            WHERE b.CardID=@CardID AND a.IsSave=1 AND b.Deleted=0 AND b.CardState=1 ;";
            this.Db.AddParameter("@CardID", cardId);
            var obj = this.Db.ExecuteScalerSQL(sql);
            if (obj == null)
                return false;
            return obj.ToInt() > 0;
        }

        public override void PointsRecordLog(List<Model.Entity.Customer.CustomerAddLogEntity> list, string userId, string userName)
        {
            if (list == null || !list.Any())
                return;
            // Only the first entry's CardIDs is checked; the whole list is refused when that card
            // fails the check.
            if (!Check(list.FirstOrDefault().CardIDs))
                throw new Exception("保存失败，原因：非启用状态的会员卡不允许保存积分！");
            try
            {
                foreach(var entity in list)
                {
                    var hash = new HashObject();
                    hash.EntityToHashObject<CustomerAddLogEntity>(entity);
                    foreach (var key in hash.Keys)
                    {
                        // IsSuccess and LogID are skipped; every other property becomes a
                        // parameter named after it.
                        if (key == "IsSuccess" || key=="LogID")
                            continue;
                        var value = hash[key];
                        var paramName = "@" + key;
                        Db.AddParameter(paramName, value);
                    }
                    // A return value of 0 means success. Any other value marks the entry as failed
                    // and throws, so later entries are not run, while entries before it have
                    // already been executed.
                    var r = this.Db.ExecuteReturnValueProcedure("FZAddIntegral");
                    entity.IsSuccess = r == 0;
                    if (!entity.IsSuccess)
                        throw new CallaRaException("生成积分调整单失败！");
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public override List<MemberShipModel> GetMembers(IEnumerable<int> memberIds)
        {
            var paramNameList = new List<string>();
            var i = 0;
            foreach(var id in memberIds)
            {
                var valueName = "@MemberShipID" + i.ToString();
                this.Db.AddParameter(valueName, id);
                paramNameList.Add(valueName);
                i++;
            }
            // The CardNumber field of the result carries the card's CardID, not its number.
            // Members with no linked card are not returned.
            var sql = @" SELECT MemberShipID,a.CardID AS CardNumber  FROM VipCards a INNER JOIN dbo.Plu_MemberShip b ON a.CardID=b.CardID WHERE b.MemberShipID IN (" + string.Join(",", paramNameList)+") ";
            var result = ConvertUtils.DataTableToList<MemberShipModel>(this.Db.ExecuteSQL(sql));
            return result;
        }
    }

}
