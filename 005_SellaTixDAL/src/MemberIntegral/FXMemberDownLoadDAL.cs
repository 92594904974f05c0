/*
 * Reads and writes member-card data for the "FenXiao" plugin through the shared Db helper, mostly
 * against nVipCardSign, nVipCardSet and the employee tables, and treats rows with Deleted 0 or 3
 * as live cards. SaveMember drives the main flow. It gets the card type's validity with
 * GetCardType(int, DateTime), uses CheckMTelExists, GetOldVipCard and GetCard to look for an
 * existing card with the same phone, and picks the operator with IsAdmin and GetEmpID. It then
 * passes every property of an FXSaveVipCardEntity to the QP_nInsertVipCardSign procedure. Its
 * result, or its own -10 and -11 codes, can be turned into text by GetErrorMsg. Each method adds
 * its parameters to Db just before running the query that uses them.
 */
using Carpa.Web.Script;
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// 分销会员信息下载
    /// </summary>
    [PluggableAttribute("FenXiao")]
    public class FXMemberDownLoadDAL : MemberDownLoadBaseDAL
    {
        /// <summary>
        /// 是否存在此卡
        /// </summary>
        /// <param name="cardId">卡ID</param>
        /// <returns></returns>
        public override bool CheckEixts(int cardId)
        {
            // Both Deleted 0 and Deleted 3 count as an existing card, so a card in either state
            // makes this return true.
            const string strCmdText = " SELECT 1 FROM dbo.nVipCardSign WHERE VipCardID=@CardID AND Deleted IN (0,3) ; ";
            Db.AddParameter("@CardID", cardId);
            object result = Db.ExecuteScalerSQL(strCmdText);
            // When no row matches, the scalar query gives null, which is reported as "not
            // existing".
            if (null == result)
                return false;
            return result.ToInt() > 0;
        }

        /// <summary>
        /// 根据门店ID 获取 机构ID
        /// </summary>
        /// <param name="shopId"></param>
        public override string GetBranchId(string shopId)
        {
            Db.AddParameter("@ShopId", shopId);
            // The query selects TypeId by TypeId, so it returns the same shopId string when that
            // SType row exists and null otherwise, because of the ?. operator.
            return Db.ExecuteScalerSQL("SELECT TypeId FROM dbo.SType WHERE TypeId=@ShopId ")?.ToString();
        }

        /// <summary>
        /// 根据卡号获取卡类型
        /// </summary>
        /// <param name="cardNum"></param>
        public override DataRow GetCardType(string cardNum)
        {
            // GetCardTypeID returns null for an unknown card number, and then no row is
            // returned.
            int? cardTypeId = GetCardTypeID(cardNum);
            if (!cardTypeId.HasValue) return null;
            Db.AddParameter("@CardTypeId", cardTypeId.Value);
            // Only GiveCent is read, and TOP 1 picks a single card-set row if several non-deleted
            // rows share the type ID.
            string strCmdText = "SELECT TOP 1 GiveCent FROM nVipCardSet WHERE deleted<>'1' AND VipCardTypeID=@CardTypeId";
            return Db.ExecuteFirstRowSQL(strCmdText);
        }

        /// <summary>
        /// 获取卡Id
        /// </summary>
        /// <param name="cardNo">卡号</param>
        private int? GetCardTypeID(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);
            // TOP 1 returns just one type ID when several live rows carry the same card code; no
            // match gives null, which the caller turns into a null DataRow.
            object result = Db.ExecuteScalerSQL("SELECT TOP 1 VipCardTypeID FROM dbo.nVipCardSign WHERE VipCardCode=@CardNo AND Deleted IN (0,3) ");
            if (result == null) return null;
            return result.ToInt();
        }

        /// <summary>
        /// 根据卡类型ID获取卡类型
        /// </summary>
        /// <param name="cardTypeId"></param>
        private DataRow GetCardType(int cardTypeId, DateTime now)
        {
            Db.AddParameter("@CardTypeId", cardTypeId);
            Db.AddParameter("@StartDate", now);
            // DATEADD shifts the start date by ValidDate years, so a type with ValidDate 2 yields
            // an end date two years after @StartDate; SaveMember reads both ValidDate and GiveCent
            // from this row.
            string strCmdText = "SELECT DATEADD(YEAR,ValidDate,@StartDate) AS ValidDate, GiveCent FROM nVipCardSet WHERE deleted<>'1' AND VipCardTypeID=@CardTypeId";
            return Db.ExecuteFirstRowSQL(strCmdText);
        }

        /// <summary>
        /// 根据卡号获取卡信息
        /// </summary>
        /// <param name="cardNo"></param>
        public override DataRow GetCard(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);
            // Returns the whole card row, because SaveMember reads VipCardID and jkStypeId and
            // copies many other columns from it into the saved model.
            return Db.ExecuteFirstRowSQL("SELECT TOP 1 * FROM dbo.nVipCardSign WHERE VipCardCode=@CardNo AND Deleted IN (0,3) ");
        }

        /// <summary>
        /// 获取一条营业员
        /// </summary>
        /// <returns></returns>
        private string GetEmpID()
        {
            // Picks any one non-deleted employee who has a login and whose leveal is not 1;
            // SaveMember uses it as the operator when the caller is an admin.
            string strCmdText = "SELECT TOP 1 e.typeId FROM dbo.employee e INNER JOIN dbo.loginuser AS lgu ON e.typeId = lgu.etypeid WHERE e.deleted = 0 AND e.leveal<>1 ";
            return Db.ExecuteScalerSQL(strCmdText)?.ToString();
        }

        /// <summary>
        /// 判断是否是管理员
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private bool IsAdmin(string userId)
        {
            // Here leveal=1 marks an admin, the opposite of the filter in GetEmpID; an unknown or
            // deleted user gives null and so false.
            string strCmdText = @"SELECT TOP 1 1 FROM dbo.employee e INNER JOIN dbo.loginuser AS lgu ON e.typeId = lgu.etypeid WHERE e.deleted = 0 AND e.leveal=1 AND e.typeId=@UserID ";
            Db.AddParameter("@UserID", userId);
            object result = Db.ExecuteScalerSQL(strCmdText);
            if (null == result) return false;
            return result.ToInt() > 0;
        }

        /// <summary>
        /// 保存会员信息
        /// </summary>
        /// <param name="entity">会员信息</param>
        /// <returns></returns>
        public override int SaveMember(SaveVipCardEntity entity,string userId)
        {
            // A single timestamp feeds both the ValidDate calculation and CreateDate, so the start
            // and end dates come from the same instant.
            DateTime now = DateTime.Now;
            DataRow drCardType = GetCardType(entity.TypeId, now);
            // A card type that is missing or deleted ends the save with -10, which GetErrorMsg
            // shows as "member type not found".
            if (null == drCardType) return -10;
            // ValidDate goes through its string form before conversion; a DBNull value would make
            // Convert.ToDateTime fail here.
            DateTime endDate = Convert.ToDateTime(drCardType["ValidDate"].ToString());
            bool isModify = false;
            IHashObject drOldCard = new HashObject();
            //如果手机号不为空
            if (!string.IsNullOrEmpty(entity.HolderTel))
            {
                // A live card with the same phone switches the save from "Add" to "Modify"; an
                // empty phone always leads to "Add".
                isModify = CheckMTelExists(entity.HolderTel);//判断手机号是否存在
                if (isModify)//根据手机号找卡 在更新内容
                {
                    // The phone lookup only provides the card code; the full row is then fetched
                    // again by code through GetCard.
                    DataRow drVipCard = GetOldVipCard(entity.HolderTel);
                    if (null != drVipCard)
                    {
                        string cardNo = drVipCard["CardNumber"]?.ToString();
                        DataRow drCard = GetCard(cardNo);

                        if (null != drCard)
                        {
                            drOldCard = ConvertUtils.DataRowToHashObject(drCard);
                            // The found card's ID replaces entity.CardId, so the procedure
                            // receives the existing card's VipCardID.
                            entity.CardId = drCard["VipCardID"].ToInt();
                            //如果v+绑定门店,检测会员门店不一致问题如将会员信息移动到其他机构问题
                            if (!string.IsNullOrEmpty(drCard["jkStypeId"].ToString()) && entity.BranchID != drCard["jkStypeId"].ToString())
                            {
                                isModify = false;
                                drOldCard = new HashObject();
                            }
                        }
                    }
                }
            }
            string opUser = userId;
            // An admin caller is replaced by the employee from GetEmpID for both EtypeId and
            // OperatorID; if none is found the save stops with -11.
            if (IsAdmin(userId))
            {
                opUser = GetEmpID();
                if (string.IsNullOrEmpty(opUser)) return -11;
            }
            // In the Modify case most fields copy the existing card's columns; otherwise each
            // GetValue falls back to the default given, for example isApplyAllStype 1 and
            // IsWashTimes "0". Bsex maps "男" to 1, "女" to 0 and anything else to 3.
            FXSaveVipCardEntity model = new FXSaveVipCardEntity
            {
                Action = !isModify ? "Add" : "Modify",
                VipCardId = entity.CardId,
                Baddr = entity.HolderAdd,
                Bbirthday = Convert.ToDateTime(entity.Birthday),
                Cardset = entity.TypeId,
                BeginCent = entity.AllIntegral,
                BeginMoney = drOldCard.GetValue("BeginMoney",0), //赠送储值金额
                IsCz = drOldCard.GetValue("IsCz", 0),  //是否充值新规
                Qccz = drOldCard.GetValue("qCczMoney", 0), //期初充值
                IsApplyAllStype = drOldCard.GetValue("isApplyAllStype", 1), //适用所有门店
                IsWashTimes = drOldCard.GetValue("IsWashTimes", "0"), //允许免费洗车
                IsApplyAllPOS = drOldCard.GetValue("isApplyAllPOS", 0), //允许从总部或门店pos机消费
                CanWashTimes = drOldCard.GetValue("CanWashTimes", 0), //免费洗车次数
                VipStatus = 0,                 //会员状态 （0：正常  8：会员账户冻结  9：挂失） 
                BIDcard = drOldCard.GetValue("BIDcard", string.Empty),// 身份证号码
                Bpostcode = drOldCard.GetValue("Bpostcode", string.Empty), //邮政编码
                Btrade = drOldCard.GetValue("Btrade", string.Empty),//客户行业
                CanWashTimes00 = drOldCard.GetValue("CanWashTimes00", 0), //首保免费保洗有效期
                CarType = drOldCard.GetValue("CarType", 0),  //车辆类型 POS消费与车辆类型关联并计算折扣 0：普通车 1：新能源车 （默认为0）
                CarWashPrice = drOldCard.GetValue("CarWashPrice", 0),        //每次洗车收费
                CzyeMoney = drOldCard.GetValue("cZyeMoney", 0),     //充值余额金额
                Pycode = drOldCard.GetValue("Pycode", string.Empty),           //拼音码
                RATypeID = drOldCard.GetValue("RATypeID", string.Empty),      //绑定报表打印模板（不用处理，给默认值就好）
                Bname = entity.HolderName,
                Bsex = (entity.Sex == "男" ? 1 : (entity.Sex == "女" ? 0 : 3)),
                Btel = entity.HolderTel,
                Comment = entity.Comment,
                CreateDate = now.ToString("yyyy-MM-dd"),
                EndDate = endDate.ToString("yyyy-MM-dd"),
                EtypeId = opUser,
                JkStypeId = entity.BranchID,
                OperatorID = opUser,
                BTypeID = drOldCard.GetValue("BTypeID", string.Empty),
                VipCardCode = entity.CardNo,
            };
            // Each model property becomes a stored-procedure parameter named "@" plus the property
            // name, so property names must match the procedure's parameter names exactly.
            IHashObject dynamicEntity = new HashObject();
            ConvertUtils.EntityToHashObject<FXSaveVipCardEntity>(dynamicEntity, model);
            // The cast needs the HashObject to be a Dictionary<string, object> at runtime;
            // otherwise it throws an InvalidCastException.
            foreach (string key in ((Dictionary<string, object>)dynamicEntity).Keys)
            {
                object objValue = dynamicEntity[key];
                string paramName = "@" + key;
                Db.AddParameter(paramName, objValue);
            }
            // The procedure's return value goes straight back to the caller; GetErrorMsg turns the
            // codes 1, -1, -2, -4 and -9 into messages.
            return Db.ExecuteReturnValueProcedure("QP_nInsertVipCardSign");
        }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public override string GetErrorMsg(int r)
        {
            // Covers both the procedure's codes and the -10 and -11 set in SaveMember; any other
            // value, including 0, gives an empty string.
            switch (r)
            {
                case 1:
                    return "没有权限！";
                case -1:
                    return "该卡号的Vip卡已存在,请确定后重试！";
                case -2:
                    return "录入数据失败,请确定后重试！";
                case -4:
                    return "最终积分不能为负数,请确定后重试！";
                case -9:
                    return "会员卡卡号重复！";
                case -10:
                    return "未找到会员类型！";
                case -11:
                    return "未找到操作员！";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 根据手机号查询会员信息
        /// </summary>
        /// <param name="mTel">手机号</param>
        public override DataRow GetOldVipCard(string mTel)
        {
            Db.AddParameter("@MTel", mTel);
            // Points is BeginCent under another name; SaveMember reads only CardNumber from this
            // row.
            return Db.ExecuteFirstRowSQL("SELECT TOP 1 VipCardCode AS CardNumber,(BeginCent) AS Points FROM dbo.nVipCardSign WHERE Btel=@MTel AND Deleted IN (0,3) ");
        }

        /// <summary>
        /// 判断手机号是否存在
        /// </summary>
        /// <param name="mTel">手机号</param>
        public override bool CheckMTelExists(string mTel)
        {
            Db.AddParameter("@MTel", mTel);
            // Same existence test as CheckEixts, but matched on the phone column instead of the
            // card ID.
            object strr = Db.ExecuteScalerSQL("SELECT 1 FROM dbo.nVipCardSign WHERE Btel=@MTel AND Deleted IN (0,3) ");
            if (null == strr) return false;
            return strr.ToInt() > 0;
        }


        /// <summary>
        /// 用于跨门店给线上会员绑卡，更新卡号
        /// </summary>
        /// <param name="oldVipCard"></param>
        /// <param name="newVipCard"></param>
        public override void UpdateCardNo(string oldVipCard, string newVipCard)
        {
            // Every row carrying the old code is renamed, whatever its Deleted value.
            string strCmdText = " UPDATE nVipCardSign SET VipCardCode = @NewVipCard WHERE VipCardCode = @OldVipCard ";
            Db.AddParameter("@OldVipCard", oldVipCard);
            Db.AddParameter("@NewVipCard", newVipCard);
            Db.ExecuteNonQuerySQL(strCmdText);
        }

        ///<summary>
        ///用于跨门店给线上会员绑卡，更新会员CardID
        ///</summary>
        ///<param name="memberShipID"></param>
        ///<param name="newVipCard"></param>
        public override void UpdateCardID(int memberShipID, string newVipCard)
        {
            // The batch does nothing unless a live card with the new code exists. If one does, it
            // takes that card's ID, then sets CardID and IsSave to 0 on every membership already
            // linked to it, and only then points the given membership at the card. The card is
            // therefore unlinked from its earlier memberships before it is attached.
            StringBuilder strCmdText = new StringBuilder();
            strCmdText.Append(" DECLARE @CardID INT;\r\n");
            strCmdText.Append("                                     IF EXISTS (SELECT 1 FROM nVipCardSign WHERE VipCardCode=@NewVipCard AND Deleted IN (0,3)) \r\n");
            strCmdText.Append("                                     BEGIN\r\n");
            strCmdText.Append("                                     SELECT TOP 1 @CardID=VipCardID FROM nVipCardSign WHERE VipCardCode=@NewVipCard AND Deleted IN (0,3)\r\n");
            strCmdText.Append("                                     UPDATE Plu_MemberShip SET CardID=0,IsSave=0 WHERE CardID=@CardID\r\n");
            strCmdText.Append("                                     UPDATE p SET p.CardID = p1.VipCardID FROM Plu_MemberShip p,nVipCardSign p1  WHERE p.MemberShipID = @MemberShipID AND p1.VipCardID=@CardID\r\n");
            strCmdText.Append("                                     END ");
            Db.AddParameter("@MemberShipID", memberShipID);
            Db.AddParameter("@NewVipCard", newVipCard);
            Db.ExecuteNonQuerySQL(strCmdText.ToString());
        }
    }
}
