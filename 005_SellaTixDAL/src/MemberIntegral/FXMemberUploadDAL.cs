/*
 * Serves member upload for the "FenXiao" plugin, reading local cards from nVipCardSign and
 * tracking upload state in Plu_MemberShip. Three lookups classify given card IDs: those no longer
 * present, those flagged lost (Deleted=3) and those flagged stopped (Deleted=2). A fourth check
 * always reports nothing. QueryMemberList builds a filtered and optionally paged member list, in
 * which UpFlag shows whether a card has a Plu_MemberShip row for the shop. UpdateFlag records
 * uploaded members by inserting missing Plu_MemberShip rows and writing the returned account ID
 * back as the card code.
 */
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
    public class FXMemberUploadDAL : MemberUploadBaseDAL
    {
        /// <summary>
        /// Returns the requested IDs that have no row in nVipCardSign. For example, with input {1,
        /// 2, 3} and only 2 found, it returns cards 1 and 3.
        /// </summary>
        public override List<MemberModel> GetDeleteMember(IEnumerable<int> cardIds)
        {
            // Null or empty input returns an empty list before any parameter is added or any query
            // runs.
            if (cardIds == null || cardIds.Any() == false)
            {
                return new List<MemberModel>();
            }

            List<string> paraList = new List<string>();

            int i = 0;
            foreach (int cardId in cardIds)
            {
                string para = "@CardID" + i.ToString();
                Db.AddParameter(para, cardId);
                paraList.Add(para);
                i++;
            }

            var dt = ConvertUtils.DataTableToList<MemberModel>(Db.ExecuteSQL(
                "SELECT VipCardID AS CardID FROM dbo.nVipCardSign WHERE VipCardID IN (" + string.Join(",", paraList) + ") "));

            // When the query finds nothing (an empty or null result), every requested ID is
            // treated as deleted.
            if (!(dt?.Any() ?? false))
            {
                return cardIds.Select(a => new MemberModel() { CardID = a }).ToList();
            }

            // Keeps the input order and duplicates; each ID is compared against every row found,
            // which is linear in the number of matches.
            return cardIds.Where(a => !dt.Any(b => b.CardID == a))
                .Select(a => new MemberModel() { CardID = a }).ToList();
        }

        /// <summary>
        /// Always returns an empty list, so no card is reported as invalid by this implementation.
        /// </summary>
        public override List<MemberModel> GetInvalidMember(IEnumerable<int> cardIds)
        {
            return new List<MemberModel>();
        }

        /// <summary>
        /// Returns the requested cards that still exist but have Deleted=3; IDs absent from the
        /// table are not included.
        /// </summary>
        public override List<MemberModel> GetLoseMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || cardIds.Any() == false)
            {
                return new List<MemberModel>();
            }

            List<string> paraList = new List<string>();

            int i = 0;
            foreach (int cardId in cardIds)
            {
                string para = "@CardID" + i.ToString();
                Db.AddParameter(para, cardId);
                paraList.Add(para);
                i++;
            }

            return ConvertUtils.DataTableToList<MemberModel>(Db.ExecuteSQL(
                "SELECT VipCardID AS CardID FROM dbo.nVipCardSign WHERE VipCardID IN (" + string.Join(",", paraList) + ") AND Deleted=3 "));
        }

        /// <summary>
        /// Same shape as GetLoseMember, but selects cards with Deleted=2.
        /// </summary>
        public override List<MemberModel> GetStopMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || cardIds.Any() == false)
            {
                return new List<MemberModel>();
            }

            List<string> paraList = new List<string>();

            int i = 0;
            foreach (int cardId in cardIds)
            {
                string para = "@CardID" + i.ToString();
                Db.AddParameter(para, cardId);
                paraList.Add(para);
                i++;
            }

            return ConvertUtils.DataTableToList<MemberModel>(Db.ExecuteSQL(
                "SELECT VipCardID AS CardID FROM dbo.nVipCardSign WHERE VipCardID IN (" + string.Join(",", paraList) + ") AND Deleted=2 "));
        }

        /// <summary>
        /// Builds the WHERE clause as text, while every user-supplied value goes through a
        /// parameter.
        /// </summary>
        public override DataTable QueryMemberList(MemberUploadModel model)
        {
            string wheres = string.Empty;

            //会员上传筛选            
            if (model.IsSync != 2)
            {
                if (model.IsSync == 1)
                {
                    wheres += " AND NOT B.MemberShipID IS NULL ";
                }
                else
                {
                    wheres += " AND B.MemberShipID IS NULL ";
                }
            }

            // Search text is wrapped in % on both sides, so "138" matches any card code containing
            // 138.
            if (!string.IsNullOrEmpty(model.CardNumber))
            {
                Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
                wheres += " AND A.VipCardCode LIKE @CardNumber ";
            }

            if (!string.IsNullOrEmpty(model.CardHolder))
            {
                Db.AddParameter("@CardHolder", "%" + model.CardHolder + "%");
                wheres += " AND A.Bname LIKE @CardHolder ";
            }

            if (!string.IsNullOrEmpty(model.MTel))
            {
                Db.AddParameter("@MTel", "%" + model.MTel + "%");
                wheres += " AND A.Btel LIKE @MTel ";
            }

            //卡号
            if (model.CardNos?.Any() ?? false)
            {
                List<string> paralist = new List<string>();
                int i = 0;
                foreach (string cardNo in model.CardNos)
                {
                    string para = "@CardNo" + i.ToString();
                    Db.AddParameter(para, cardNo);
                    paralist.Add(para);
                    i++;
                }
                wheres += " AND A.VipCardCode IN (" + string.Join(",", paralist) + ") ";
            }

            //会员ID
            if (model.MemberShipIDs?.Any() ?? false)
            {
                List<string> paralist = new List<string>();
                int i = 0;
                foreach (int cardNo in model.MemberShipIDs)
                {
                    string para = "@id" + i.ToString();
                    Db.AddParameter(para, cardNo);
                    paralist.Add(para);
                    i++;
                }
                wheres += " AND A.VipCardID IN (" + string.Join(",", paralist) + ") ";
            }
            // {1} goes into the LEFT JOIN condition, not the WHERE. When EShopID is 0 or less,
            // "AND 1=0" means no B row ever joins, so every card shows UpFlag 0 and an empty
            // ErrMsg. {2} hides cards with Deleted other than 0 unless State is greater than 0.
            // Bsex 1 maps to Gender 1, 0 maps to 2, and anything else maps to 0.
            string sql = string.Format(@"SELECT DISTINCT(A.VipCardID) AS MemberShipID, 0 AS Mult, A.VipCardCode AS CardNumber, A.Bname AS ShowName, (CASE A.Bsex WHEN 1 THEN  1 WHEN 0 THEN 2 ELSE 0 END) AS Gender ,
                                          (CASE A.Bsex WHEN 1 THEN '男' WHEN 0 THEN '女' ELSE '未知' END) AS GenderStr,A.Btel AS MTel,A.Comment AS Remark, A.CreateDate AS CreateTime, A.BeginCent+A.totalCent AS Points ,A.BeginCent , A.Bbirthday AS Birthday, A.Baddr AS Address,
                                          (CASE WHEN B.MemberShipID IS NULL  THEN 0 ELSE 1 END) AS UpFlag,ISNULL(B.ErrMsg,'') AS ErrMsg FROM dbo.nVipCardSign A
                                          LEFT JOIN Plu_MemberShip B ON A.VipCardID = B.CardID {1}  WHERE {2} {0}", wheres,
                                            model.EShopID > 0 ? " AND B.EShopID=@EShopID " : " AND 1=0 ",
                                           model.State > 0 ? "1=1" : "A.Deleted = 0");

            //分页
            if (model.Start >= 0)
            {
                // Repeats the same select as a CTE, numbers the rows by CreateTime descending and
                // cross joins the total count, so each returned row carries RowCount. The window
                // keeps ROWID greater than @Start and at most @Start+1, so Start=10 returns row
                // 11.
                sql = string.Format(@"WITH data AS (
                                     SELECT DISTINCT(A.VipCardID) AS MemberShipID, 0 AS Mult, A.VipCardCode AS CardNumber, A.Bname AS ShowName, (CASE A.Bsex WHEN 1 THEN  1 WHEN 0 THEN 2 ELSE 0 END) AS Gender ,
                                     (CASE A.Bsex WHEN 1 THEN '男' WHEN 0 THEN '女' ELSE '未知' END) AS GenderStr,A.Btel AS MTel,A.Comment AS Remark, A.CreateDate AS CreateTime,
                                     A.BeginCent+A.totalCent AS Points ,A.BeginCent , A.Bbirthday AS Birthday, A.Baddr AS Address,
                                     (CASE WHEN B.MemberShipID IS NULL  THEN 0 ELSE 1 END) AS UpFlag,ISNULL(B.ErrMsg,'') AS ErrMsg FROM dbo.nVipCardSign A
                                     LEFT JOIN Plu_MemberShip B ON A.VipCardID = B.CardID {1}  WHERE {2} {0}
                                     ), PagingData AS (
                                     SELECT * FROM (SELECT COUNT(1) AS [RowCount] FROM Data) A
                                     CROSS JOIN(
                                     SELECT	ROW_NUMBER() OVER(ORDER BY data.CreateTime DESC) AS ROWID,
                                     data.* FROM Data) B
                                     WHERE B.ROWID>@Start
                                     AND B.ROWID<=(@Start+1)             
                                     )
                                     SELECT * FROM PagingData", wheres,
                                          model.EShopID > 0 ? " AND B.EShopID=@EShopID " : " AND 1=0 ",
                                         model.State > 0 ? "1=1" : "A.Deleted = 0"); ;
                Db.AddParameter("@Start", model.Start);
            }

            // Added in both branches, even when the SQL text does not reference @EShopID.
            Db.AddParameter("@EShopID", model.EShopID);

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Processes the items one at a time with a separate statement for each; null or empty
        /// input returns without touching the database.
        /// </summary>
        public override void UpdateFlag(List<Model.Response.Customer.CustomerModel> datas, int eShopID)
        {
            if (datas == null || datas.Any() == false)
            {
                return;
            }

            try
            {
                foreach (var item in datas)
                {
                    // Parameters are added again on each pass because every item runs its own
                    // statement.
                    Db.AddParameter("@EShopID", eShopID);
                    Db.AddParameter("@CardID", item.MemberShipID);
                    Db.AddParameter("@AccountID", item.AccountID);
                    Db.AddParameter("@MTel", item.MTel);

                    // The duplicate check goes by phone when MTel is set and by account ID
                    // otherwise. The new row copies name, phone, points (BeginCent+totalCent),
                    // birthday, address, branch and card type from the local card, and maps Bsex 1
                    // to 1, 0 to 2 and other values to -1. The card code update runs whether or
                    // not a row was inserted.
                    string sql = @"
                                   IF NOT EXISTS (SELECT 1 FROM Plu_MemberShip WHERE " + (string.IsNullOrEmpty(item.MTel) ? " CardNumber=@AccountID " : " MTel=@MTel ") + @")
                                   BEGIN
                                       INSERT INTO dbo.Plu_MemberShip
                                               ( EShopID,CardNumber,ShowName,CardHolder,Gender,MTel,CreateTime,Points,Birthday,Province,City,District,Address,BranchID,CardType,IsSave,ErrMsg,CardID)
                                       SELECT  @EShopID,@AccountID,Bname,Bname,(CASE Bsex WHEN 1 THEN 1 WHEN 0 THEN 2 ELSE -1 END),Btel,CONVERT(varchar(20), GETDATE(), 20),(BeginCent+totalCent),
                                       CONVERT(varchar(20), Bbirthday, 20),'','','',Baddr,jkStypeId,VipCardTypeID,1,'',@CardID  FROM dbo.nVipCardSign WHERE VipCardID=@CardID 
                                   END
    
                                   UPDATE dbo.nVipCardSign SET VipCardCode=@AccountID WHERE VipCardID=@CardID; ";

                    Db.ExecuteNonQuerySQL(sql);
                }
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                throw new Exception("保存会员同步状态异常");
            }
        }
    }
}
