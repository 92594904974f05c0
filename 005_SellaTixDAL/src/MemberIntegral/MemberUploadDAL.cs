/*
 * Reads member cards for upload and records which cards have been uploaded. QueryMemberList joins
 * VipCards to Plu_MemberShip for one shop, so a card counts as uploaded when a membership row
 * exists; it can also page down to a single row. UpdateFlag creates that membership row and writes
 * the account ID back as the card number. The four Get*Member methods take card IDs and return
 * those in a given state (deleted, stopped, invalid, lost). ID lists are sent as numbered
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;
using Carpa.Web.Script;
using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registered as the "ValviLixNet" plugin for the member-upload family.
    /// </summary>
    [StructureMap.Pluggable("ValviLixNet")]
    public class MemberUploadDAL : MemberUploadBaseDAL
    {
        /// <summary>
        /// 获取已删除的会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public override List<MemberModel> GetDeleteMember(IEnumerable<int> cardIds)
        {
            // A null or empty list returns an empty list without querying.
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            // Each ID gets its own numbered parameter, so IDs {5, 8} give "IN
            // (@CardID0,@CardID1)"; a repeated ID gets a second parameter, and the card is still
            // returned once.
            List<string> paramName = new List<string>();
            int i = 0;
            foreach (var item in cardIds)
            {
                string parameter = "@CardID" + i.ToString();
                Db.AddParameter(parameter, item);
                paramName.Add(parameter);
                i++;
            }

            // Deleted=1 selects deleted cards; only CardID is read into each MemberModel.
            string sql = "SELECT CardID FROM dbo.VipCards WHERE CardID IN (" + string.Join(",", paramName) +
                                ") AND Deleted=1 ";

            return ConvertUtils.DataTableToList<MemberModel>(this.Db.ExecuteSQL(sql));
        }

        /// <summary>
        /// 读取已停卡的会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public override List<MemberModel> GetStopMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            List<string> paramName = new List<string>();
            int i = 0;
            foreach (var item in cardIds)
            {
                string parameter = "@CardID" + i.ToString();
                Db.AddParameter(parameter, item);

                paramName.Add(parameter);
                i++;
            }

            // Same as GetDeleteMember, except the filter is CardState=0.
            string sql = "SELECT CardID FROM dbo.VipCards WHERE CardID IN (" + string.Join(",", paramName) +
                                ") AND CardState=0 ";

            return ConvertUtils.DataTableToList<MemberModel>(this.Db.ExecuteSQL(sql));
        }

        /// <summary>
        /// 读取失效会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public override List<MemberModel> GetInvalidMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            List<string> paramName = new List<string>();
            int i = 0;
            foreach (var item in cardIds)
            {
                string parameter = "@CardID" + i.ToString();
                Db.AddParameter(parameter, item);

                paramName.Add(parameter);
                i++;
            }

            // Same pattern, filtering on CardState=3.
            string sql = "SELECT CardID FROM dbo.VipCards WHERE CardID IN (" + string.Join(",", paramName) +
                                ") AND CardState=3 ";

            return ConvertUtils.DataTableToList<MemberModel>(this.Db.ExecuteSQL(sql));
        }

        /// <summary>
        /// 读取挂失的会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public override List<MemberModel> GetLoseMember(IEnumerable<int> cardIds)
        {
            if (cardIds == null || !cardIds.Any())
            {
                return new List<MemberModel>();
            }

            List<string> paramName = new List<string>();
            int i = 0;
            foreach (var item in cardIds)
            {
                string parameter = "@CardID" + i.ToString();
                Db.AddParameter(parameter, item);

                paramName.Add(parameter);
                i++;
            }

            // Same pattern, filtering on CardState=2.
            string sql = "SELECT CardID FROM dbo.VipCards WHERE CardID IN (" + string.Join(",", paramName) +
                                ") AND CardState=2 ";

            return ConvertUtils.DataTableToList<MemberModel>(this.Db.ExecuteSQL(sql));
        }


        public override DataTable QueryMemberList(MemberUploadModel model)
        {
            string searchWhere = string.Empty;

            // IsSync 2 applies no filter; 1 keeps cards that have a membership row for the shop,
            // and any other value keeps cards without one.
            if (model.IsSync != 2)
            {
                if (model.IsSync == 1)
                {
                    searchWhere += " AND NOT B.MemberShipID IS NULL ";
                }
                else
                {
                    searchWhere += " AND B.MemberShipID IS NULL ";
                }
            }

            if (!string.IsNullOrEmpty(model.CardNumber))
            {
                // LIKE with % on both sides gives a substring match on card number, holder name or
                // phone.
                Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
                searchWhere += " AND A.CardNo LIKE @CardNumber ";
            }

            if (!string.IsNullOrEmpty(model.CardHolder))
            {
                Db.AddParameter("@CardHolder", "%" + model.CardHolder + "%");
                searchWhere += " AND A.HolderName LIKE @CardHolder ";
            }

            if (!string.IsNullOrEmpty(model.MTel))
            {
                Db.AddParameter("@MTel", "%" + model.MTel + "%");
                searchWhere += " AND A.HolderTel LIKE @MTel ";
            }

            // Restricts the result to the given card IDs, sent as @id0, @id1 and so on.
            if (model.MemberShipIDs?.Any() == true)
            {
                List<string> paramName = new List<string>();
                int i = 0;
                foreach (int item in model.MemberShipIDs)
                {
                    string parameter = "@id" + i.ToString();
                    Db.AddParameter(parameter, item);

                    paramName.Add(parameter);
                    i++;
                }

                searchWhere = searchWhere + " AND A.CardID IN (" + string.Join(",", paramName) + ") ";
            }

            // With EShopID 0 or below, the join adds 1=0, so no membership row ever matches:
            // UpFlag is 0 for every card and IsSync 1 returns nothing. State above 0 also returns
            // deleted cards; otherwise only cards with Deleted = 0 are returned. Sex maps to
            // Gender 1 or 2 for the two stored values and to 0 otherwise.
            string strSql = string.Format(@"SELECT DISTINCT(A.CardID) AS MemberShipID, 0 AS Mult, CardNo AS CardNumber, HolderName AS ShowName, (CASE Sex WHEN '男' THEN  1 WHEN '女' THEN 2 ELSE 0 END) AS Gender , Sex AS GenderStr,
                                         HolderTel AS MTel, MakeDate AS CreateTime, AllIntegral AS Points,Comment AS Remark, A.Birthday, HolderAdd AS Address, (CASE WHEN B.MemberShipID IS NULL  THEN 0 ELSE 1 END) AS UpFlag, 
                                         ISNULL(ErrMsg,'') AS ErrMsg FROM dbo.VipCards A
                                         LEFT JOIN Plu_MemberShip B ON A.CardID = B.CardID " + (model.EShopID > 0 ? " AND B.EShopID=@EShopID " : " AND 1=0 ")
                                  + "  WHERE " + (model.State > 0 ? "1=1" : "A.Deleted = 0") + " {0}", searchWhere);

            // A negative Start returns every matching card unpaged.
            if (model.Start >= 0)
            {
                // The same query, wrapped for paging. Rows are numbered by CreateTime, newest
                // first, and RowCount carries the total match count on each row. Only ROWID in
                // (Start, Start+1] is kept, so one row comes back: Start 0 gives the newest card,
                // Start 4 the fifth.
                strSql = string.Format(@"WITH data AS (
                                       SELECT DISTINCT(A.CardID) AS MemberShipID, 0 AS Mult, CardNo AS CardNumber, HolderName AS ShowName, (CASE Sex WHEN '男' THEN  1 WHEN '女' THEN 2 ELSE 0 END) AS Gender , Sex AS GenderStr,
                                       HolderTel AS MTel, MakeDate AS CreateTime, AllIntegral AS Points,Comment AS Remark, A.Birthday, HolderAdd AS Address, (CASE WHEN B.MemberShipID IS NULL  THEN 0 ELSE 1 END) AS UpFlag, 
                                       ISNULL(ErrMsg,'') AS ErrMsg FROM dbo.VipCards A
                                       LEFT JOIN Plu_MemberShip B ON A.CardID = B.CardID " + (model.EShopID > 0 ? " AND B.EShopID=@EShopID " : " AND 1=0 ")
                                     + "  WHERE " + (model.State > 0 ? "1=1" : "A.Deleted = 0") + " {0}\r\n                                       ), PagingData AS (\r\n                                       SELECT * FROM (SELECT COUNT(1) AS [RowCount] FROM Data) A\r\n                                       CROSS JOIN(\r\n                                       SELECT	ROW_NUMBER() OVER(ORDER BY data.CreateTime DESC) AS ROWID,\r\n                                       data.* FROM Data) B\r\n                                       WHERE B.ROWID>@Start\r\n                                       AND B.ROWID<=(@Start+1)           \r\n                                       )\r\n                                       SELECT * FROM PagingData", searchWhere);

                Db.AddParameter("@Start", model.Start);
            }

            // @EShopID is added in every case, whether or not the join text refers to it.
            Db.AddParameter("@EShopID", model.EShopID);
            return this.Db.ExecuteSQL(strSql);
        }

        /// <summary>
        /// 更新上传状态
        /// </summary>
        /// <param name="datas"></param>
        public override void UpdateFlag(List<CustomerModel> datas, int eShopID)
        {
            // Nothing is saved for a null or empty list.
            if (datas == null || !datas.Any())
            {
                return;
            }

            try
            {
                // Each card runs as its own statement batch, and this method opens no transaction,
                // so cards before a failing one stay saved.
                foreach (var item in datas)
                {
                    Db.AddParameter("@EShopID", eShopID);
                    Db.AddParameter("@CardID", item.MemberShipID);
                    Db.AddParameter("@AccountID", item.AccountID);

                    // A membership row is inserted only if none has CardNumber equal to the
                    // account ID, and it copies holder details from the card; Sex maps to 1, 2 or
                    // -1, and an empty Birthday becomes a fixed default date. The card's CardNo is
                    // then set to the account ID whether or not the insert ran.
                    string sql = @"
                                   IF NOT EXISTS (SELECT 1 FROM Plu_MemberShip WHERE CardNumber=@AccountID)
                                   BEGIN
                                       INSERT INTO dbo.Plu_MemberShip
                                               ( EShopID,CardNumber,ShowName,CardHolder,Gender,MTel,CreateTime,Points,Birthday,Province,City,District,Address,BranchID,CardType,IsSave,ErrMsg,CardID)
                                       SELECT  @EShopID,@AccountID,HolderName,HolderName,(CASE Sex WHEN '男' THEN 1 WHEN '女' THEN 2 ELSE -1 END),HolderTel,
                                               CONVERT(varchar(20),GETDATE(), 20),AllIntegral,(CASE WHEN Birthday IS NULL OR Birthday = '' THEN '2001-01-01' ELSE Birthday END),'','','',HolderAdd,HandOutDept,CardTypeID,1,'',@CardID
                                               FROM dbo.VipCards WHERE CardID=@CardID 
                                   END
    
                                   UPDATE dbo.VipCards SET CardNo=@AccountID WHERE CardID=@CardID; ";
                    this.Db.ExecuteNonQuerySQL(sql);
                }
            }
            catch (Exception ex)
            {
                // The original error is logged with its stack trace; the exception thrown carries
                // only a fixed message.
                LogUtils.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                throw new Exception("保存会员同步状态异常");
            }
        }

    }
}
