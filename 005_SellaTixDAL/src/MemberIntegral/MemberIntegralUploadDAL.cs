/*
 * Lists member point movements for upload and flags them as uploaded afterwards. QueryListData
 * merges rows from three source tables (current detail, history detail and card transactions) into
 * one result, in which TableType (1, 2 or 3) and ID say where each row came from. CreateWhereSql
 * supplies the filters for each part. UpdateIsSync takes those same TableType and ID pairs back
 * and sets upflag=1 in the matching table, while InitUpdateSync flags every earlier record of one
 * card. Parameters are added to the shared Db before the SQL that names them is run.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using SellaTix.Model.MemberIntegral;
using Carpa.Web.Script;
using SellaTix.Utils;

namespace SellaTix.DAL.MemberIntegral
{
    [StructureMap.Pluggable("ValviLixNet")]
    public class MemberIntegralUploadDAL : MemberIntegralUploadBaseDAL
    {
        /// <summary>
        /// 查询积分列表
        /// </summary>
        public override DataTable QueryListData(MemberIntegralUploadModel model)
        {
            // The first CTE unions current (TableType 1) and history (TableType 2) detail, and its
            // UNION drops rows that are identical in every column. The current table's Integral is
            // negated here and the history value is not; temp_jifen then sets acpe to minus that
            // value and adds the transaction table as TableType 3. The final select formats acpe
            // as text with a '+' on positives (5 gives "+5", -3 gives "-3") and sums acpe per card
            // number into cusTotalPrice.
            string sql = @" WITH  VipIntegral as  
 ( SELECt upFlag,[nOrder],[ktypeid],[BatchNo],[ConsumeAdd]
,[IntegralAdd],[AddFlag],[CardID], savetime[Date],[VchCode],[ConsumeTotal],dealtype,[IntegralConsume],[Integral]*(-1) as Integral,[IntegralTotal],[Etypeid],
[SiteId],[IntegralType],[PtypeIntegralType],[BirthdayFlag],[BirthdayNum],[TicketFlag],[IsUsedTicketFlag],[IsUsedBirthdayFlag],[shopid],1 TableType  From VipIntegralDetail {0}  
 union 
 SELECT upFlag,[nOrder],[ktypeid],[BatchNo],[ConsumeAdd],[IntegralAdd],[AddFlag],[CardID], savetime[Date],[VchCode],[ConsumeTotal],dealtype,[IntegralConsume],[Integral],[IntegralTotal],[Etypeid],
[SiteId],[IntegralType],[PtypeIntegralType],[BirthdayFlag],[BirthdayNum],[TicketFlag],[IsUsedTicketFlag],[IsUsedBirthdayFlag],[shopid],2 TableType FROM VipIntegralDetail_his {1}  
), temp_jifen as(

select  '' uid,vd.nOrder rID,'' vchCode,

	  -vd.Integral  acpe, vd.Integral val, vd.[Date] createdTime ,CardID,upFlag,vd.TableType,dealtype From VipIntegral vd WHERE vd.integral<>0
      
      UNION ALL SELECT '' uid, id rID, CAST(vt.vchCode as varchar) vchCode,
-vt.Transact acpe,-vt.Transact val, vt.SetDate createdTime, CardID,upFlag,3 TableType,dealtype FROM VipCardIntegralTransact vt {2}  

) SELECT 0 Mult, UpFlag, rID,vchCode,
case when acpe>0 then '+'+CAST(CONVERT(float, acpe) as varchar(20)) else CAST(CONVERT(float, acpe) as varchar(20)) end acpe,val val,createdTime,b.CardNumber as CardNo
,b.CardHolder as HolderName
,b.MTel as HolderTel
,rID as ID,p.typename as mark,TableType,b.EShopID
,c.AllIntegral IntegralTotal
,SUM(acpe) over(partition by b.CardNumber) as cusTotalPrice
 FROM temp_jifen a  INNER JOIN VipCards c ON a.CardID=c.CardID INNER JOIN Plu_MemberShip b on b.CardID = c.CardID
 JOIN IntegralPayType p ON a.dealtype=p.DealType {3}";

            // Four WHERE fragments fill {0} to {3}: current detail, history detail, transactions,
            // and the final joined select.
            string[] whereStrngs = CreateWhereSql(model);

            return this.Db.ExecuteSQL(string.Format(sql, whereStrngs[0], whereStrngs[1], whereStrngs[2], whereStrngs[3]));
        }

        /// <summary>
        /// 创建查询条件
        /// </summary>
        /// <param name="model">查询参数</param>
        /// <returns></returns>
        private string[] CreateWhereSql(MemberIntegralUploadModel model)
        {
            StringBuilder[] whereSql = new StringBuilder[]
                                    {
                                        new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder()
                                    };

            // A missing start or stop time is sent as an empty string rather than DBNull.
            Db.AddParameter("@StartTime", (object)model.StartTime ?? string.Empty);
            Db.AddParameter("@StopTime", (object)model.StopTime ?? string.Empty);

            // Both time bounds are inclusive, and rows with BatchNo -1 are left out of both detail
            // tables.
            whereSql[0].Append("where savetime>=@StartTime and  savetime<=@StopTime  and BatchNo!=-1 ");
            whereSql[1].Append("where savetime>=@StartTime and  savetime<=@StopTime  and BatchNo!=-1 ");
            // Transactions whose usercomment contains the bracketed marker text are excluded.
            whereSql[2].Append("where SetDate>=@StartTime and SetDate<=@StopTime and usercomment NOT LIKE '%【全渠道积分处理】%' ");
            // Only non-deleted cards, and only records newer than the membership row's CreateTime,
            // reach the result.
            whereSql[3].Append("  where c.Deleted=0 AND a.createdTime > b.CreateTime ");

            if (!string.IsNullOrEmpty(model.CardNumber))        //会员卡号
            {
                // The value is wrapped in % on both sides, so this is a substring match: "123"
                // also matches "A1234".
                Db.AddParameter("@CardNumber", "%" + model.CardNumber + "%");
                whereSql[3].Append(" AND b.CardNumber like  @CardNumber");
            }

            if (!string.IsNullOrEmpty(model.Tel))       //手机号
            {
                Db.AddParameter("@Tel", "%" + model.Tel + "%");
                whereSql[3].Append(" AND b.MTel like  @Tel");
            }

            // EShopID 0 means no shop filter; any other value is written into the SQL as a number.
            if (model.EShopID != 0)             //门店
            {
                whereSql[3].AppendFormat(" AND b.EShopID = {0} ", model.EShopID);
            }

            // IsSync 2 applies no upload filter; 0 or 1 is compared to upflag in all three source
            // tables.
            if (model.IsSync != 2)        //是否已同步 0为查未同步 1为查已同步
            {
                whereSql[0].AppendFormat(" and upflag={0} ", model.IsSync);
                whereSql[1].AppendFormat(" and upflag={0} ", model.IsSync);
                whereSql[2].AppendFormat(" and upflag={0} ", model.IsSync);
            }

            return new string[] { whereSql[0].ToString(), whereSql[1].ToString(), whereSql[2].ToString(), whereSql[3].ToString() };
        }

        /// <summary>
        /// 修改为已上传
        /// </summary>
        public override void UpdateIsSync(List<CustomerPointsIncreaseParam> listsucess)
        {
            // Rows are split by the TableType that QueryListData returned; a row with a value
            // other than 1, 2 or 3 is not updated.
            var list1 = listsucess.Where(c => c.TableType == 1).ToList();
            var list2 = listsucess.Where(c => c.TableType == 2).ToList();
            var list3 = listsucess.Where(c => c.TableType == 3).ToList();

            StringBuilder sql = new StringBuilder();
            if (list1 != null && list1.Count > 0)
            {
                StringBuilder values = new StringBuilder("INSERT INTO @List1 VALUES");
                foreach (var item in list1)
                {
                    values.AppendFormat("({0}),", item.ID);
                }
                // Drops the trailing comma, so IDs 7 and 9 give "INSERT INTO @List1
                // VALUES(7),(9)".
                values = values.Remove(values.Length - 1, 1);

                // Each group declares its own table variable and updates through a join on it; the
                // detail tables match on nOrder, the transaction table on ID.
                sql.AppendFormat(@" DECLARE  @List1 Table(ID BIGINT) {0} update VipIntegralDetail set upflag=1 from VipIntegralDetail detail inner join @List1 list on detail.nOrder=list.ID ", values.ToString());
            }

            if (list2 != null && list2.Count > 0)
            {
                StringBuilder values = new StringBuilder("INSERT INTO @List2 VALUES");
                foreach (var item in list2)
                {
                    values.AppendFormat("({0}),", item.ID);
                }
                values = values.Remove(values.Length - 1, 1);

                sql.AppendFormat(@" DECLARE  @List2 Table(ID BIGINT) {0} update VipIntegralDetail_his set upflag=1 from VipIntegralDetail_his detail inner join @List2 list on detail.nOrder=list.ID ", values.ToString());
            }

            if (list3 != null && list3.Count > 0)
            {
                StringBuilder values = new StringBuilder("INSERT INTO @List3 VALUES");
                foreach (var item in list3)
                {
                    values.AppendFormat("({0}),", item.ID);
                }
                values = values.Remove(values.Length - 1, 1);

                sql.AppendFormat(@" DECLARE  @List3 Table(ID BIGINT) {0} update VipCardIntegralTransact set upflag=1 from VipCardIntegralTransact detail inner join @List3 list on detail.ID=list.ID ", values.ToString());
            }

            // All groups run in a single batch.
            this.Db.ExecuteNonQuerySQL(sql.ToString());
        }

        /// <summary>
        /// 根据会员号查询会员ID
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        private int GetCard(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);

            // TOP 1 picks one card if several non-deleted cards share the number.
            return Db.ExecuteScalerSQL("SELECT TOP 1 CardID FROM dbo.VIPCards WHERE CardNo=@CardNo AND Deleted=0 ").ToInt();
        }

        /// <summary>
        /// 初始化修改nsoap一条
        /// </summary>
        public override void InitUpdateSync(CustomerPointsIncreaseParam model)
        {
            // The card number is looked up to find its card id; when no card is found,
            // nothing is updated.
            int cardID = GetCard(model.CardNum);

            if (cardID == 0)
                return;

            Db.AddParameter("@VipCardID", cardID);
            // One timestamp is used by all three updates, so each table flags the card's records
            // saved strictly before this moment.
            Db.AddParameter("@AddTime", System.DateTime.Now);

            string sql = @" UPDATE VipCardIntegralTransact SET upflag=1 WHERE CardID=@VipCardID AND SetDate < @AddTime
                            UPDATE VipIntegralDetail_his SET upflag=1 WHERE CardID=@VipCardID AND savetime < @AddTime
                            UPDATE VipIntegralDetail SET upflag=1 WHERE CardID=@VipCardID AND savetime < @AddTime ";

            Db.ExecuteNonQuerySQL(sql);
        }
    }
}
