/*
 * Reads unsynced or synced points movements for the upload screen and writes back their sync
 * flags. QueryListData merges the T_DealIntegral and IntegralDetail ledgers into one row shape,
 * tagging each row with TableType 1 or 2, and keeps only active cards that already have a
 * Plu_MemberShip link. UpdateIsSync later uses that TableType to send each returned ID back to its
 * source table. InitUpdateSync marks a whole card's earlier history as synced in one step. Filter
 * parameters are added to the shared Db object before the query runs.
 */
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// StructureMap resolves this implementation under the "HHOnline" key; the LorveVia variants
    /// inherit it unchanged.
    /// </summary>
    [PluggableAttribute("HHOnline")]
    public class HHMemberIntegralUploadDAL : MemberIntegralUploadBaseDAL
    {
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        public override DataTable QueryListData(MemberIntegralUploadModel model)
        {
            // The two ledgers use opposite signs: a T_DealIntegral DealIntegral of 30 shows as
            // '-30' and -30 as '+30', while an IntegralDetail Integral of 30 shows as '+30'. A
            // zero IntegralDetail amount becomes '0' and is dropped by the acpe <> '0' filter.
            var sql = @"SELECT A.*, B.CardNo, B.HolderName, B.HolderTel, C.EShopID
FROM (
SELECT 1 TableType, DealID ID, CardID VipCardID, DlyTime createdTime, isFaxed UpFlag, DealWhat mark,
case when DealIntegral > 0 then '-'+CAST(DealIntegral as varchar(20)) else '+'+CAST(ABS(DealIntegral) as varchar(20)) end acpe
FROM T_DealIntegral
UNION ALL
SELECT 2 TableType, DlyID ID, CardID VipCardID, DlyTime createdTime, UpFlag, PlanComment mark,
case when Integral > 0 then '+'+CAST(CONVERT(DECIMAL, Integral) as varchar(20)) else CAST(CONVERT(DECIMAL, Integral) as varchar(20)) end acpe
FROM IntegralDetail
) A
LEFT JOIN VIPCards B ON A.VipCardID = B.CardID
INNER JOIN Plu_MemberShip C ON A.VipCardID = C.CardID
WHERE C.MemberShipID IS NOT NULL
AND A.mark NOT LIKE '%【全渠道积分处理】%'
AND B.CardState = 0 AND acpe <> '0'
 {0}";

            // CreateWhereSql adds its parameters to Db as a side effect, so it must run before
            // ExecuteSQL on the same Db.
            var whereSql = CreateWhereSql(model);
            return Db.ExecuteSQL(string.Format(sql, whereSql));
        }

        /// <summary>
        /// 生成条件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string CreateWhereSql(MemberIntegralUploadModel model)
        {
            var sb = new StringBuilder();
            // createdTime is the union's alias for DlyTime in both tables, and both bounds are
            // inclusive.
            sb.Append(" AND createdTime >= @BeginTime AND createdTime <= @EndTime ");
            Db.AddParameter("@BeginTime", model.StartTime);
            Db.AddParameter("@EndTime", model.StopTime);

            if (!string.IsNullOrEmpty(model.CardNumber))
            {
                sb.Append(" AND B.CardNo like @CardNumber ");
                // Wrapping the value in % makes this a substring match, so "123" matches any card
                // number containing 123.
                Db.AddParameter("@CardNumber", $"%{model.CardNumber}%");
            }

            if (!string.IsNullOrEmpty(model.Tel))
            {
                sb.AppendFormat(" AND B.HolderTel like @Tel ");
                Db.AddParameter("@Tel", $"%{model.Tel}%");
            }

            // IsSync 2 means no filter. Any other value is compared with UpFlag, which for
            // TableType 1 rows is T_DealIntegral.isFaxed.
            if (model.IsSync != 2)
            {
                sb.AppendFormat(" AND UpFlag = {0} ", model.IsSync);
            }

            if (model.EShopID != 0)
            {
                sb.AppendFormat(" AND EShopID = {0} ", model.EShopID);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 回写同步状态
        /// </summary>
        /// <param name="listsucess"></param>
        public override void UpdateIsSync(List<CustomerPointsIncreaseParam> listsucess)
        {
            // TableType comes from QueryListData's union and decides which ledger each ID belongs
            // to. Rows with any other value are ignored.
            var inPointsList = listsucess.Where(c => c.TableType == 1).ToList();//积分计算的积分流水信息
            var inPointsDetailList = listsucess.Where(c => c.TableType == 2).ToList();//常规积分流水信息
            var sb = new StringBuilder();

            if (inPointsList != null && inPointsList.Count > 0)
            {
                // Builds a comma list of IDs, for example 4,9,12, which becomes DealID IN
                // (4,9,12).
                var dealIds = string.Join(",", inPointsList.Select(n => n.ID));
                sb.AppendFormat(" UPDATE T_DealIntegral SET isFaxed = 1 WHERE DealID IN ({0})", dealIds);
            }

            if (inPointsDetailList != null && inPointsDetailList.Count > 0)
            {
                var dlyIds = string.Join(",", inPointsDetailList.Select(n => n.ID));
                sb.AppendFormat(" UPDATE IntegralDetail SET UpFlag = 1 WHERE DlyID IN ({0})", dlyIds);
            }

            // Both UPDATE statements, when present, run as one batch.
            Db.ExecuteNonQuerySQL(sb.ToString());
        }

        private int GetCard(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);
            return
                Db.ExecuteScalerSQL("SELECT TOP 1 CardID FROM dbo.VIPCards WHERE CardNo=@CardNo AND CardState=0 ")
                    .ToInt();
        }

        public override void InitUpdateSync(CustomerPointsIncreaseParam model)
        {
            // Resolves the card number to an active card (CardState 0). A result of 0 leaves both
            // ledgers untouched.
            var cardId = GetCard(model.CardNum);
            if (cardId == 0)
            {
                return;
            }

            Db.AddParameter("@VipCardID", cardId);
            Db.AddParameter("@AddTime", System.DateTime.Now);

            // Flags every row in both ledgers for this card with DlyTime before the current
            // moment, so QueryListData with IsSync 0 no longer returns that earlier history.
            var sql = string.Format(
                @"UPDATE dbo.IntegralDetail SET UpFlag=1 WHERE CardID=@VipCardID AND DlyTime < @AddTime 
UPDATE dbo.T_DealIntegral SET isFaxed=1 WHERE CardID=@VipCardID AND DlyTime < @AddTime ");
            Db.ExecuteNonQuerySQL(sql);
        }
    }
}
