/*
 * Loads local VIP cards for member upload and records which cards have been pushed to the online
 * store. QueryMemberList left-joins VIPCards to Plu_MemberShip, so the existence of a link row
 * drives the UpFlag column and the IsSync filter. UpdateFlag then creates those link rows and
 * rewrites the local card number. The GetDeleteMember, GetLoseMember and GetStopMember methods
 * classify a caller's card IDs by whether the card still exists or by its CardState (2 and 1).
 * Each IN list is built from numbered parameters @CardID0, @CardID1 and so on.
 */
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registered under "HHOnline"; LorveViaMemberUploadDAL reuses it under "LorveVia".
    /// </summary>
    [PluggableAttribute("HHOnline")]
    public class HHMemberUploadDAL : MemberUploadBaseDAL
    {
        /// <summary>
        /// 被删除的会员
        /// </summary>
        /// <returns></returns>
        public override List<MemberModel> GetDeleteMember(IEnumerable<int> cardIds)
        {
            // An empty or null input returns an empty list without touching the database.
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            var ids = new List<string>();
            var i = 0;
            // Each ID gets its own parameter. For three IDs the list becomes
            // @CardID0,@CardID1,@CardID2, so the values never enter the SQL text.
            foreach (var cardId in cardIds)
            {
                var key = "@CardID" + i;
                Db.AddParameter(key, cardId);
                ids.Add(key);
                i++;
            }


            // This query returns the IDs that still exist. The deleted ones are whatever is
            // missing from this result.
            var jsonList = ConvertUtils.DataTableToList<MemberModel>(Db.ExecuteSQL("SELECT CardID FROM dbo.VIPCards WHERE CardID IN (" + string.Join(",", ids) + ") "));

            if (jsonList == null || !jsonList.Any())
            {
                // If none of the IDs were found, every input ID counts as deleted.
                return cardIds.Select(a => new MemberModel() { CardID = a }).ToList();
            }

            // Example: for inputs {5,7,9}, where rows exist for 5 and 9, the result is one
            // MemberModel with CardID 7. The order of the input is kept.
            return cardIds.Where(a => !(jsonList.Any(b => b.CardID == a))).Select(a => new MemberModel() { CardID = a }).ToList();
        }

        /// <summary>
        /// 无效的会员
        /// </summary>
        /// <returns></returns>
        public override List<MemberModel> GetInvalidMember(IEnumerable<int> cardIds)
        {
            return new List<MemberModel>();
        }

        /// <summary>
        /// 挂失的会员
        /// </summary>
        /// <returns></returns>
        public override List<MemberModel> GetLoseMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            var ids = new List<string>();
            var i = 0;
            foreach (var cardId in cardIds)
            {
                var key = "@CardID" + i;
                Db.AddParameter(key, cardId);
                ids.Add(key);
                i++;
            }

            // Unlike GetDeleteMember, this returns the matching rows themselves, which are cards
            // whose CardState is 2.
            return ConvertUtils.DataTableToList<MemberModel>(Db.ExecuteSQL("SELECT CardID FROM dbo.VIPCards WHERE CardID IN (" + string.Join(",", ids) + ") AND CardState=2 "));
        }

        /// <summary>
        /// 冻结的会员
        /// </summary>
        /// <returns></returns>
        public override List<MemberModel> GetStopMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            var ids = new List<string>();
            var i = 0;
            foreach (var cardId in cardIds)
            {
                var key = "@CardID" + i;
                Db.AddParameter(key, cardId);
                ids.Add(key);
                i++;
            }

            // Returns the cards among the inputs whose CardState is 1.
            return ConvertUtils.DataTableToList<MemberModel>(Db.ExecuteSQL("SELECT CardID FROM dbo.VIPCards WHERE CardID IN (" + string.Join(",", ids) + ") AND CardState=1 "));
        }

        /// <summary>
        /// 获取会员数据
        /// </summary>
        /// <returns></returns>
        public override DataTable QueryMemberList(MemberUploadModel model)
        {
            string whereSql = string.Empty;
            // IsSync 2 applies no filter. IsSync 1 keeps cards that have a Plu_MemberShip row, and
            // any other value keeps cards that do not.
            if (model.IsSync != 2)
            {
                if (model.IsSync == 1)
                {
                    whereSql = whereSql + " AND NOT B.MemberShipID IS NULL ";
                }
                else
                {
                    whereSql = whereSql + " AND B.MemberShipID IS NULL ";
                }
            }

            if (!string.IsNullOrEmpty(model.CardNumber))
            {
                Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
                whereSql = whereSql + " AND A.CardNo LIKE @CardNumber ";
            }

            if (!string.IsNullOrEmpty(model.CardHolder))
            {
                Db.AddParameter("@CardHolder", "%" + model.CardHolder + "%");
                whereSql = whereSql + " AND A.HolderName LIKE @CardHolder ";
            }

            if (!string.IsNullOrEmpty(model.MTel))
            {
                Db.AddParameter("@MTel", "%" + model.MTel + "%");
                whereSql = whereSql + " AND A.HolderTel LIKE @MTel ";
            }

            // This restricts results to the given card IDs, despite the MemberShipIDs name, using
            // the parameters @id0, @id1 and so on.
            if (model.MemberShipIDs?.Any() == true)
            {
                var ids = new List<string>();
                var i = 0;
                foreach (var cardId in model.MemberShipIDs)
                {
                    var key = "@id" + i;
                    Db.AddParameter(key, cardId);
                    ids.Add(key);
                    i++;
                }
                whereSql = whereSql + " AND A.CardID IN (" + string.Join(",", ids) + ") ";
            }

            // Sex 1 maps to Gender 1 and 0 maps to 2, with anything else giving 0. When EShopID is
            // 0 or less, AND 1=0 stops the left join from matching, so every row gets UpFlag 0 and
            // an IsSync of 1 returns nothing. A State above 0 includes cards in every state.
            var sql = $@"SELECT DISTINCT(A.CardID) AS MemberShipID, 0 AS Mult, A.CardNo AS CardNumber, A.HolderName AS ShowName, (CASE A.Sex WHEN 1 THEN  1 WHEN 0 THEN 2 ELSE 0 END) AS Gender ,
                                          (CASE A.Sex WHEN 1 THEN '男' WHEN 0 THEN '女' ELSE '未知' END) AS GenderStr,A.HolderTel AS MTel,Comment AS Remark, A.HandOutDate AS CreateTime, (A.NowIntegralQty-A.UsedIntegral) AS Points, A.HolderBirthday AS Birthday, A.HolderAdd AS Address,
                                          (CASE WHEN B.MemberShipID IS NULL  THEN 0 ELSE 1 END) AS UpFlag,ISNULL(B.ErrMsg,'') AS ErrMsg FROM dbo.VIPCards A
                                          LEFT JOIN Plu_MemberShip B ON A.CardID = B.CardID {(model.EShopID > 0 ? " AND B.EShopID=@EShopID " : " AND 1=0 ")}  WHERE { (model.State > 0 ? "1=1" : "A.CardState = 0") } {whereSql}";

            // A non-negative Start switches to the paged form. Rows are numbered by CreateTime
            // from newest to oldest, and each row carries a RowCount column with the total number
            // of filtered rows.
            if (model.Start >= 0)
            {
                sql = $@"WITH data AS (
                SELECT DISTINCT(A.CardID) AS MemberShipID, 0 AS Mult, A.CardNo AS CardNumber, A.HolderName AS ShowName, (CASE A.Sex WHEN 1 THEN  1 WHEN 0 THEN 2 ELSE 0 END) AS Gender ,
                    (CASE A.Sex WHEN 1 THEN '男' WHEN 0 THEN '女' ELSE '未知' END) AS GenderStr,A.HolderTel AS MTel,Comment AS Remark, A.HandOutDate AS CreateTime, 
                    (A.NowIntegralQty-A.UsedIntegral) AS Points, A.HolderBirthday AS Birthday, A.HolderAdd AS Address,
                    (CASE WHEN B.MemberShipID IS NULL  THEN 0 ELSE 1 END) AS UpFlag,ISNULL(B.ErrMsg,'') AS ErrMsg FROM dbo.VIPCards A
                    LEFT JOIN Plu_MemberShip B ON A.CardID = B.CardID {(model.EShopID > 0 ? " AND B.EShopID = @EShopID " : " AND 1 = 0 ")}  WHERE { (model.State > 0 ? "1 = 1" : "A.CardState = 0") } {whereSql}
                    ), PagingData AS (
                    SELECT * FROM (SELECT COUNT(1) AS [RowCount] FROM Data) A
                    CROSS JOIN(
                    SELECT	ROW_NUMBER() OVER(ORDER BY data.CreateTime DESC) AS ROWID,
                    data.* FROM Data) B
                    WHERE B.ROWID>@Start
                    AND B.ROWID<=(@Start+1)             
                )
                SELECT * FROM PagingData";
                Db.AddParameter("@Start", model.Start);
            }
            // @EShopID is added even when the join text does not refer to it.
            Db.AddParameter("@EShopID", model.EShopID);
            return Db.ExecuteSQL(sql);
        }

        public override void UpdateFlag(List<CustomerModel> datas, int eShopID)
        {
            // Null or empty input returns before any parameters are added.
            if (datas == null || !datas.Any())
            {
                return;
            }

            try
            {
                foreach (CustomerModel data in datas)
                {
                    Db.AddParameter("@EShopID", eShopID);
                    Db.AddParameter("@CardID", data.MemberShipID);
                    Db.AddParameter("@AccountID", data.AccountID);
                    Db.AddParameter("@MTel", data.MTel);
                    // The existence check uses MTel when the customer has one and otherwise checks
                    // CardNumber against AccountID. The new link row copies name, phone, points
                    // and branch from the VIPCards row, and maps any Sex other than 1 or 0 to -1
                    // (QueryMemberList uses 0). The CardNo update runs whether or not a row was
                    // inserted.
                    string sql = $@"
                                   IF NOT EXISTS (SELECT 1 FROM Plu_MemberShip WHERE { (string.IsNullOrEmpty(data.MTel) ? " CardNumber=@AccountID " : " MTel=@MTel ")})
                                   BEGIN
                                       INSERT INTO dbo.Plu_MemberShip
                                               ( EShopID,CardNumber,ShowName,CardHolder,Gender,MTel,CreateTime,Points,Birthday,Province,City,District,Address,BranchID,CardType,IsSave,ErrMsg,CardID)
                                       SELECT  @EShopID,@AccountID,HolderName,HolderName,(CASE Sex WHEN 1 THEN 1 WHEN 0 THEN 2 ELSE -1 END),HolderTel,CONVERT(varchar(20), GETDATE(), 20),(NowIntegralQty-UsedIntegral),
                                       CONVERT(varchar(20), HolderBirthday, 20),'','','',HolderAdd,SaveMenID,CardTypeID,1,'',@CardID  FROM dbo.VIPCards WHERE CardID=@CardID 
                                   END
    
                                   UPDATE dbo.VIPCards SET CardNo=@AccountID WHERE CardID=@CardID; ";

                    Db.ExecuteNonQuerySQL(sql);
                }
            }
            catch (Exception ex)
            {
                // The original error and stack trace go only to the log. Callers see a generic
                // exception message.
                LogUtils.Error($"{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                throw new Exception("保存会员同步状态异常");
            }
        }
    }
}
