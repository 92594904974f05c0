/*
 * Gathers point changes of "FenXiao" members for upload and records which ones were sent.
 * QueryListData merges manual adjustments from nVipAdjust (TableType 1) with checked bills from
 * BillIndex (TableType 2), and CreateWhereSql supplies its filters and parameters. UpdateIsSync
 * uses the TableType of each record to choose which table's flag to set. InitUpdateSync marks all
 * of one card's earlier records as sent.
 */
using SellaTix.Model.MemberIntegral;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Utils;
using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// 分销会员积分流水
    /// </summary>
    [PluggableAttribute("FenXiao")]
    public class FXMemberIntegralUploadDAL : MemberIntegralUploadBaseDAL
    {
        /// <summary>
        /// 获取列表成功的数据
        /// </summary>
        public override DataTable QueryListData(MemberIntegralUploadModel model)
        {
            // {0} puts the date range into both union branches, and {1} filters on the joined card
            // and membership columns. Bill type 183 subtracts the exchange bill's total, 427
            // negates ChangeCent, and the other types use Jf. Positive values get a leading '+',
            // so 15 becomes '+15'. Zero changes, cards whose Deleted is not 0, cards without a
            // membership, and marks containing 【全渠道积分处理】 are left out.
            string sql = @"SELECT data.TableType,data.ID,data.VipCardID,data.createdTime,data.UpFlag,data.mark,
case when acpe>0 then '+'+CAST(CONVERT(DECIMAL, acpe) as varchar(20)) else CAST(CONVERT(DECIMAL, acpe) as varchar(20)) end acpe,
B.VipCardCode CardNo, B.Bname HolderName, B.Btel HolderTel, C.EShopID
 FROM (SELECT 1 TableType,	
			BillNumberId ID,
			VipNo VipCardID,
			BillDate createdTime,
			IsSend UpFlag,
			SumCost acpe,
			Reason AS mark
		FROM nVipAdjust
WHERE nType = 2 
{0}
		UNION ALL
		SELECT 2 TableType,
			A.BillNumberId ID,
			VipCardID,
			A.BillDate createdTime,
			A.Uploaded UpFlag,
			CASE
				WHEN A.BillType = 183 THEN -1*(SELECT ISNULL(SUM(Total),0) FROM IntegralExchangeBill WHERE BillNumberId = A.BillNumberId)
				WHEN A.BillType = 427 THEN (SELECT -ChangeCent FROM VipCentToMoneyBill WHERE BillNumberId=A.BillNumberId)						
				ELSE A.Jf 
			END AS acpe,
			A.Comment AS mark
		FROM BillIndex A
		WHERE A.BillType IN(45,183,215,46,305,178,179,195,11,167,168,172,12,427)
			AND A.IfCheck = 't'
			AND A.RedWord = 0
			AND A.IfYearBill = 0
{0}
) data
LEFT JOIN nVipCardSign B ON data.VipCardID = B.VipCardID
INNER JOIN Plu_MemberShip C ON B.VipCardID = C.CardID
WHERE	
B.deleted = 0 AND C.MemberShipID IS NOT NULL AND acpe <> '0'
AND data.mark NOT LIKE '%【全渠道积分处理】%' {1} ";

            // CreateWhereSql also adds @BeginTime, @EndTime and the optional LIKE parameters to
            // Db, so it has to run before the query executes.
            string[] whereFilter = CreateWhereSql(model);
            sql = string.Format(sql,whereFilter[0],whereFilter[1]);
            StringHelper.GetNoParameterSql(sql,Db);
            return Db.ExecuteSQL(string.Format(sql,whereFilter[0],whereFilter[1]));
        }

        /// <summary>
        /// 创建查询条件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string[] CreateWhereSql(MemberIntegralUploadModel model)
        {
            StringBuilder whereSql = new StringBuilder();
            // BillDate exists in both nVipAdjust and BillIndex, so the same clause fits each union
            // branch.
            string andWhereSql = " AND BillDate >= @BeginTime AND BillDate <= @EndTime ";
            Db.AddParameter("@BeginTime", model.StartTime);
            Db.AddParameter("@EndTime", model.StopTime);
            if (!string.IsNullOrEmpty(model.CardNumber)) 
            {
                whereSql.Append(" AND B.VipCardCode like @CardNumber ");
                // The card number is wrapped in % signs, so any card code that contains the input
                // matches.
                Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
            }
            if (!string.IsNullOrEmpty(model.Tel)) 
            {
                whereSql.AppendFormat(" AND B.Btel like @Tel ");
                Db.AddParameter("@Tel", "%" + model.Tel + "%");
            }
            // IsSync 2 turns off the UpFlag filter; any other value must equal UpFlag exactly.
            if(2 != model.IsSync)
            {
                whereSql.AppendFormat(" AND UpFlag = {0} ", model.IsSync);
            }
            // An EShopID of 0 means every shop.
            if(model.EShopID != 0)
            {
                whereSql.AppendFormat(" AND EShopID = {0} ", model.EShopID);
            }
            return new string[] { andWhereSql, whereSql.ToString() };
        }


        /// <summary>
        /// 修改上传状态
        /// </summary>
        public override void UpdateIsSync(List<CustomerPointsIncreaseParam> listsucess)
        {
            // Records with TableType 1 set nVipAdjust.IsSend and records with TableType 2 set
            // BillIndex.Uploaded; other TableType values are ignored. Both updates run in one
            // batch.
            List<CustomerPointsIncreaseParam> t1List = listsucess.Where(c => c.TableType == 1).ToList();
            List<CustomerPointsIncreaseParam> t2List = listsucess.Where(c => c.TableType == 2).ToList();
            StringBuilder sql = new StringBuilder();
            if (t1List != null && t1List.Count > 0)
            {
                string t1Ids = string.Join(",", t1List.Select(n => n.ID));
                sql.AppendFormat(" UPDATE nVipAdjust SET IsSend = 1 WHERE BillNumberId IN ({0})", t1Ids);
            }
            if (t2List != null && t2List.Count > 0)
            {
                string t2Ids = string.Join(",", t2List.Select(n => n.ID));
                sql.AppendFormat(" UPDATE BillIndex SET Uploaded = 1 WHERE BillNumberId IN ({0})", t2Ids);
            }
            Db.ExecuteNonQuerySQL(sql.ToString());
        }
        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="cardNo">卡号</param>
        private int GetCard(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);
            // InitUpdateSync treats a result of 0 as "card not found".
            return (Db.ExecuteScalerSQL("SELECT TOP 1 VipCardID FROM dbo.nVipCardSign WHERE VipCardCode=@CardNo AND Deleted IN (0,3) ")).ToInt();
        }

        /// <summary>
        /// 当日流水没有记录的将其改为成功
        /// </summary>
        /// <param name="model"></param>
        public override void InitUpdateSync(CustomerPointsIncreaseParam model)
        {
            int cardId = this.GetCard(model.CardNum);
            // Nothing is updated when the card number has no live card.
            if (cardId == 0) return;
            Db.AddParameter("@VipCardID", cardId);
            Db.AddParameter("@AddTime", System.DateTime.Now);
            // Both statements flag only records dated before the current time. The BillIndex rows
            // are chosen by bill numbers found in this card's nVipAdjust records.
            string strCmdText = " UPDATE dbo.BillIndex SET Uploaded=1 WHERE BillNumberId IN (SELECT BillNumberId FROM nVipAdjust WHERE VipNo=@VipCardID AND BillDate < @AddTime)\r\n                            UPDATE dbo.nVipAdjust SET IsSend=1 WHERE VipNo=@VipCardID AND BillDate < @AddTime ";
            Db.ExecuteNonQuerySQL(strCmdText);
        }
    }
}
