/*
 * Implements the member-download DAL against the VipCards table. It checks whether cards and
 * phones exist and looks cards up by number or by phone. Members are saved through the
 * FN_FZSetVipCard procedure, reusing the card already issued to a phone when there is one. Member
 * rows can be relinked to a card by its number, and a card number can be renamed.
 */
using System.Data;
using StructureMap;
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using Carpa.Web.Script;
using System.Data.SqlClient;
using System.Data.Common;
using SellaTix.Model.Response.Customer;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Implementation chosen under the "ValviLixNet" plugin name; it links members to the VipCards
    /// table.
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class MemberDownLoadDAL : MemberDownLoadBaseDAL
    {
        /// 根据参数获取会员展示表数据
        /// 软帐云会员积分模块添加会员下载功能
        /// ID
        public override DataTable GetMemberShipList(int eShopId, bool isSave)
        {

            // For saved rows the extra filter keeps only members whose linked card is not deleted
            // and has CardState 1; because it tests columns of the LEFT JOINed table, members with
            // no matching card drop out as well. Unsaved rows get no card filter.
            string sql = string.Format(@"SELECT a.MemberShipID, a.EShopID, a.CardNumber, a.ShowName, a.CardHolder, a.Gender, a.MTel, a.CreateTime, a.Points, a.BranchID, a.CardType
                            FROM Plu_MemberShip a LEFT JOIN dbo.VipCards b ON a.CardID=b.CardID
                            WHERE a.EShopID=@EShopID AND a.IsSave={0} {1}
                            ORDER BY a.MemberShipID;",(isSave?1:0),(isSave?" AND b.Deleted=0 AND b.CardState=1 ":string.Empty));
            this.Db.AddParameter("@EShopID", eShopId);
            return this.Db.ExecuteSQL(sql);
        }


        public override bool CheckEixts(int cardId)
        {
            // True when a non-deleted card with this CardID exists; no row gives a null scalar and
            // false.
            var sql = " SELECT 1 FROM dbo.VipCards WHERE CardID=@CardID AND Deleted=0 ; ";
            this.Db.AddParameter("@CardID", cardId);
            var obj = this.Db.ExecuteScalerSQL(sql);
            if (obj == null)
                return false;
            return obj.ToInt() > 0;
        }

        public override bool CheckMTelExists(string mTel)
        {
            this.Db.AddParameter("@MTel", mTel);
            // Counts only non-deleted cards in state 1 or 2, the same filter that GetOldVipCard
            // and GetCard use, so the lookups in SaveMember agree with one another.
            var obj = this.Db.ExecuteScalerSQL("SELECT 1 FROM dbo.VipCards WHERE HolderTel=@MTel AND Deleted=0 AND CardState IN (1,2) ");
            if (obj == null)
                return false;
            return obj.ToInt() > 0;
        }

        public override string GetBranchId(string shopId)
        {
            // The shop id is used as the branch id unchanged.
            return shopId;
        }

        public override string GetErrorMsg(int r)
        {
            // Codes -1, -2, -3 and -9 each have a message; 0 and any other code return an empty
            // string.
            switch (r)
            {
                case -1:
                    return "执行失败！";
                case -2:
                    return "有相同名称的记录存在或改录正记在使用不能删除！";
                case -3:
                    return "卡已被其它单据使用！";
                case -9:
                    return "会员卡卡号重复！";
                case 0:
                default:
                    break;
            }
            return string.Empty;
        }

        public override DataRow GetOldVipCard(string mTel)
        {
            this.Db.AddParameter("@MTel", mTel);
            // Returns the card number and total points under the names CardNumber and Points,
            // matching the member table's columns.
            return Db.ExecuteFirstRowSQL("SELECT TOP 1 CardNo AS CardNumber, AllIntegral AS Points FROM dbo.VipCards WHERE HolderTel=@MTel AND Deleted=0 AND CardState IN (1,2) ");
        }

        /// <summary>
        /// Returns the CardID of a non-deleted card with this number, or null when there is none.
        /// </summary>
        int? GetCardID(string cardNo)
        {
            this.Db.AddParameter("@CardNo", cardNo);
            var obj = Db.ExecuteScalerSQL("SELECT TOP 1 CardID FROM dbo.VipCards WHERE CardNo=@CardNo AND Deleted=0 ");
            if (obj == null)
                return null;
            return obj.ToInt();
        }

        public override DataRow GetCard(string cardNo)
        {
            this.Db.AddParameter("@CardNo", cardNo);
            // Returns all card columns plus HandOutDept under the name jkStypeId, which SaveMember
            // compares with the entity's BranchID.
            return Db.ExecuteFirstRowSQL("SELECT TOP 1 *,HandOutDept AS jkStypeId FROM dbo.VipCards WHERE CardNo=@CardNo AND Deleted=0 AND CardState IN (1,2) ");
        }

        /// <summary>
        /// When the holder's phone already has an active card, the chain CheckMTelExists →
        /// GetOldVipCard → GetCard finds it and sets entity.CardId and IsOver=1, so the procedure
        /// works on that card. Every entity property is then passed as a parameter, and the
        /// procedure's return value is returned for GetErrorMsg.
        /// </summary>
        public override int SaveMember(SaveVipCardEntity entity, string userId)
        {
            var hash = new HashObject();
            if (!string.IsNullOrEmpty(entity.HolderTel) && this.CheckMTelExists(entity.HolderTel))
            {
                var oldCard = this.GetOldVipCard(entity.HolderTel);
                if (oldCard != null)
                {
                    var cardNumber = oldCard["CardNumber"]?.ToString();
                    var card = this.GetCard(cardNumber);
                    if (card != null)
                    {
                        var hashCard = ConvertUtils.DataRowToHashObject(card);
                        entity.CardId = card["CardID"].ToInt();
                        entity.IsOver = 1;
                        if (!string.IsNullOrEmpty(card["jkStypeId"].ToString())&&entity.BranchID!=card["jkStypeId"].ToString())
                        {
                            hash = new HashObject();
                        }
                    }
                }
            }
            hash = new HashObject();
            // Each entity property becomes one parameter named "@" plus the property name, so the
            // property names must match the procedure's parameters.
            hash.EntityToHashObject<SaveVipCardEntity>(entity);
            foreach (var key in hash.Keys)
            {
                var value = hash[key];
                var paramName = "@" + key;
                Db.AddParameter(paramName, value);
            }
            return Db.ExecuteReturnValueProcedure("FN_FZSetVipCard");
        }

        public override void UpdateCardID(int memberShipID, string newVipCard)
        {
            Db.AddParameter("@MemberShipID", memberShipID);
            Db.AddParameter("@NewVipCard", newVipCard);
            // Runs only if a non-deleted card has the new number. Any member rows already linked
            // to that card are first unlinked (CardID 0, IsSave 0), and then the given member is
            // linked to it. For example, if card X is on member 4 and this call passes member 9,
            // member 4 is reset and member 9 gets X. With no such card, nothing changes.
            this.Db.ExecuteNonQuerySQL(@" DECLARE @CardID INT;
                                     IF EXISTS (SELECT 1 FROM VipCards WHERE CardNo=@NewVipCard AND Deleted=0) 
                                     BEGIN
                                     SELECT TOP 1 @CardID=CardID FROM VipCards WHERE CardNo=@NewVipCard AND Deleted=0
                                     UPDATE Plu_MemberShip SET CardID=0,IsSave=0 WHERE CardID=@CardID
                                     UPDATE p SET p.CardID = p1.CardID FROM Plu_MemberShip p,VipCards p1  WHERE p.MemberShipID = @MemberShipID AND p1.CardID=@CardID
                                     END ");
        }

        public override void UpdateCardNo(string oldVipCard, string newVipCard)
        {
            Db.AddParameter("@OldVipCard", oldVipCard);
            Db.AddParameter("@NewVipCard", newVipCard);
            // Renames every VipCards row that has the old number, whether or not it is deleted.
            Db.ExecuteNonQuerySQL(@" UPDATE VipCards SET CardNo = @NewVipCard WHERE CardNo = @OldVipCard ");
        }
    }
}
