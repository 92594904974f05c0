/*
 * Writes members into the VIPCards store for the "HHOnline" plugin. It counts only cards with
 * CardState 0 or 2 as existing. SaveMember is the main path: it looks for an existing card by
 * phone and turns the request into either an add ("A") or a modify ("M"). It then chooses one of
 * two parameter layouts based on the versionno value in sysdata and calls P_HH_VipCardInsertInfo.
 * After a non-negative result it sets Sex directly. The remaining methods are the existence checks
 * and lookups that SaveMember uses, a mapping of negative codes to messages, and updates that
 * re-link or renumber cards.
 */
using Carpa.Web.Script;
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Data;

namespace SellaTix.DAL.MemberIntegral
{
    [PluggableAttribute("HHOnline")]
    public class HHMemberDownLoadDAL : MemberDownLoadBaseDAL
    {
        /// <summary>
        /// True only when the scalar is non-null and above 0, so a missing card or one in another
        /// state gives false.
        /// </summary>
        public override bool CheckEixts(int cardId)
        {
            string sql = @" SELECT 1 FROM dbo.VIPCards WHERE CardID=@CardID AND CardState IN (0,2) ; ";
            Db.AddParameter("@CardID",cardId);

            var r=Db.ExecuteScalerSQL(sql);
            if (r == null)
                return false;

            return r.ToInt()>0;
        }

        public override bool CheckMTelExists(string mTel)
        {
            Db.AddParameter("@MTel", mTel);
            var r = Db.ExecuteScalerSQL("SELECT 1 FROM dbo.VIPCards WHERE HolderTel=@MTel AND CardState IN (0,2) ");
            if (r == null)
                return false;

            return r.ToInt() > 0;
        }

        /// <summary>
        /// The shop ID is used unchanged as the branch ID.
        /// </summary>
        public override string GetBranchId(string shopId)
        {          
            return shopId;
        }

        /// <summary>
        /// Returns the initial points of an active (CardState 0) card as GiveCent; a card in state
        /// 2 is not found here.
        /// </summary>
        public override DataRow GetCardType(string cardNum)
        {
            Db.AddParameter("@cardNo", cardNum);
            string sql = @"SELECT TOP 1 IniIntegralQty AS GiveCent FROM VIPCards WHERE CardNo=@CardNo AND CardState=0";

            return Db.ExecuteFirstRowSQL(sql);            
        }

        /// <summary>
        /// Maps known negative result codes to user messages. -3, -6 and -7 share one message, and
        /// any other code, including 0 and positives, returns an empty string.
        /// </summary>
        public override string GetErrorMsg(int r)
        {
            switch (r)
            {                
                case -1:
                    return "该卡号的Vip卡已存在,请确定后重试！";
                case -2:
                    return "会员类型不存在！";
                case -7:
                case -6:
                case -3:
                    return "录入数据失败,请确定后重试！";
                case -8:
                    return "该卡是储值卡，不能把卡类型修改成非储值卡的卡类型！";
                case -9:
                    return "适用门店不存在或已被删除！";
                case -10:
                    return "往来单位不存在或已被删除！";
                case -15:
                    return "介绍人被删除！";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Points are the current points minus the used points, taken from the first matching
        /// active card.
        /// </summary>
        public override DataRow GetOldVipCard(string mTel)
        {
            Db.AddParameter("@MTel", mTel);

            return Db.ExecuteFirstRowSQL("SELECT TOP 1 CardNo AS CardNumber,(NowIntegralQty-UsedIntegral) AS Points FROM dbo.VIPCards WHERE HolderTel=@MTel AND CardState IN (0,2) ");
        }

        public override DataRow GetCard(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);

            // Aliases SaveMenID as jkStypeId, which SaveMember compares with the requested branch.
            return Db.ExecuteFirstRowSQL("SELECT TOP 1 *,SaveMenID AS jkStypeId FROM dbo.VIPCards WHERE CardNo=@CardNo AND CardState IN (0,2) ");

        }

        public override int SaveMember(SaveVipCardEntity entity,string userId)
        {
            bool mTelExists = false;
            DateTime now = DateTime.Now;
            IHashObject oldCard = new HashObject();

            // Without a phone, the save is always an add with empty defaults for the fields copied
            // from an old card.
            if (!string.IsNullOrEmpty(entity.HolderTel))
            {
                mTelExists = CheckMTelExists(entity.HolderTel);

                if (mTelExists)
                {
                    var c = GetOldVipCard(entity.HolderTel);
                                    
                    if (c != null)
                    {
                        string cardNo = c["CardNumber"]?.ToString();
                        var d = GetCard(cardNo);
                        if(d != null)
                        {
                            // The old card's values fill the fields the request does not carry,
                            // such as IniTotal, IniSave, CardState and HolderID, and its CardID is
                            // taken over.
                            oldCard = ConvertUtils.DataRowToHashObject(d);
                            entity.CardId = d["CardID"].ToInt();
                            // A card bound to a different branch is not modified. The save becomes
                            // an add and the copied values are dropped, but entity.CardId keeps
                            // the value just read.
                            if (!string.IsNullOrEmpty(d["jkStypeId"].ToString()) && entity.BranchID != d["jkStypeId"].ToString())
                            {
                                mTelExists = false;
                                oldCard = new HashObject();
                            }
                        }                        
                    }
                }
            }          

            HashObject hs = new HashObject();
            // Only an exact match on the versionno value selects the newer entity, which adds
            // Gender (男 → 1, 女 → 2, else 0); otherwise the older layout without Gender is used.
            if (Db.ExecuteScalerSQL("SELECT SubValue FROM dbo.sysdata WHERE SubName='versionno'").Equals("GRASP2HH1291013"))//新版
            {
                HHSaveVipCardNewEntity ent = new HHSaveVipCardNewEntity()
                {
                    EditType = mTelExists ? "M" : "A",
                    CardID = entity.CardId,
                    HolderAdd = entity.HolderAdd,
                    HolderBirth = entity.Birthday,
                    CardTypeID = entity.TypeId,
                    Gender = entity.Sex == "男" ? 1 : entity.Sex == "女" ? 2 : 0,
                    IniIntegralQty = entity.AllIntegral,
                    IniTotal = oldCard.GetValue<int>("IniTotal", 0),
                    IniSave = oldCard.GetValue<int>("IniSave", 0),
                    CardState = oldCard.GetValue<int>("CardState", 0),
                    SponorCarNo = oldCard.GetValue<string>("SponorCardNo", string.Empty),
                    SzSavePass = oldCard.GetValue<string>("SumSave", string.Empty),
                    HolderName = entity.HolderName,
                    HolderTel = entity.HolderTel,
                    HolderID = oldCard.GetValue<string>("HolderID", string.Empty),
                    Comment = entity.Comment ?? string.Empty,
                    HandOutDate = now.ToString("yyyy-MM-dd"),
                    ValidDate = now.AddYears(1).ToString("yyyy-MM-dd"),
                    SaveMenID = int.Parse(entity.BranchID),
                    BTypeID = oldCard.GetValue<string>("BtypeID", string.Empty),
                    CardNo = entity.CardNo
                };
                ConvertUtils.EntityToHashObject(hs, ent);
            }
            else
            {
                HHSaveVipCardEntity ent = new HHSaveVipCardEntity()
                {
                    EditType = mTelExists ? "M" : "A",
                    CardID = entity.CardId,
                    HolderAdd = entity.HolderAdd,
                    HolderBirth = entity.Birthday,
                    CardTypeID = entity.TypeId,
                    IniIntegralQty = entity.AllIntegral,                    
                    IniTotal = oldCard.GetValue<int>("IniTotal", 0),
                    IniSave = oldCard.GetValue<int>("IniSave", 0),
                    CardState = oldCard.GetValue<int>("CardState", 0),
                    SponorCarNo = oldCard.GetValue<string>("SponorCardNo", string.Empty),
                    SzSavePass = oldCard.GetValue<string>("SumSave", string.Empty),
                    HolderName = entity.HolderName,
                    HolderTel = entity.HolderTel,                    
                    HolderID = oldCard.GetValue<string>("HolderID", string.Empty),
                    Comment = entity.Comment ?? string.Empty,
                    HandOutDate = now.ToString("yyyy-MM-dd"),
                    ValidDate = now.AddYears(1).ToString("yyyy-MM-dd"),
                    SaveMenID = int.Parse(entity.BranchID),                    
                    BTypeID = oldCard.GetValue<string>("BtypeID", string.Empty),
                    CardNo = entity.CardNo
                };

                ConvertUtils.EntityToHashObject(hs, ent);
            }
            // Every property of the chosen entity becomes a parameter named after it, so the
            // property names must match the procedure's parameter names.
            foreach (string key in hs.Keys)
            {
                object value = hs[key];
                string para = "@" + key;
                Db.AddParameter(para, value);
            }

            IHashObject output = new HashObject();
            int r = Db.ExecuteOutputParameterProcedureAndReturnValue("P_HH_VipCardInsertInfo", out output);
            // Sex is written only after a non-negative result, with 男 → 1 and every other value →
            // 0, and the row is located by the card number that was sent.
            if (r >= 0)
            {
                Db.AddParameter("@Sex", entity.Sex == "男" ? 1 : entity.Sex == "女" ? 0 : 0);
                Db.AddParameter("@CardNo", hs.GetValue("CardNo", string.Empty));
                Db.ExecuteNonQuerySQL("UPDATE VIPCards SET Sex = @Sex WHERE CardNo = @CardNo ");
            }
            return r;
        }

        /// <summary>
        /// When the new card number matches an active card, that card is first detached from every
        /// member row (CardID 0, IsSave 0) and then attached to the given member. Without a match,
        /// nothing changes.
        /// </summary>
        public override void UpdateCardID(int memberShipID,string newVipCard)
        {
            Db.AddParameter("@MemberShipID", memberShipID);
            Db.AddParameter("@NewVipCard", newVipCard);

            Db.ExecuteNonQuerySQL(@" DECLARE @CardID INT;
                                     IF EXISTS (SELECT 1 FROM VIPCards WHERE CardNo=@NewVipCard AND CardState IN (0,2)) 
                                     BEGIN
                                     SELECT TOP 1 @CardID=CardID FROM VIPCards WHERE CardNo=@NewVipCard AND CardState IN (0,2)
                                     UPDATE Plu_MemberShip SET CardID=0,IsSave=0 WHERE CardID=@CardID
                                     UPDATE p SET p.CardID = p1.CardID FROM Plu_MemberShip p,VIPCards p1  WHERE p.MemberShipID = @MemberShipID AND p1.CardID=@CardID
                                     END ");
        }

        /// <summary>
        /// Renames the card number on every VIPCards row that has the old number, whatever its
        /// state.
        /// </summary>
        public override void UpdateCardNo(string oldVipCard,string newVipCard)
        {
            Db.AddParameter("@OldVipCard", oldVipCard);
            Db.AddParameter("@NewVipCard", newVipCard);

            Db.ExecuteNonQuerySQL(@" UPDATE VIPCards SET CardNo = @NewVipCard WHERE CardNo = @OldVipCard ");
        }
    }
}
