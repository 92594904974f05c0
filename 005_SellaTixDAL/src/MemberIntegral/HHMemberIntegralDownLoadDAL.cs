/*
 * Handles points for the "HHOnline" plugin against VIPCards, where the member's card is found
 * through Plu_MemberShip's CardID. PointsRecordLog looks up each entry's card by number, builds a
 * detail record with the points negated and a timestamp, and calls P_HH_VIPIntegral_Detail. It
 * throws a CallaRaException at the first missing card or negative result. GetCards and GetMembers
 * read the card number linked to each member record.
 */
using Carpa.Web.Script;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.MemberIntegral
{
    [PluggableAttribute("HHOnline")]
    public class HHMemberIntegralDownLoadDAL : MemberIntegralDownLoadBaseDAL
    {
        /// <summary>
        /// Returns null when the member has no linked card.
        /// </summary>
        public override string GetCards(int memberShipID)
        {
            Db.AddParameter("@MemberShipID", memberShipID);
            string sql = @"SELECT a.CardNo FROM VIPCards a INNER JOIN dbo.Plu_MemberShip b ON a.CardID=b.CardID WHERE b.MemberShipID=@MemberShipID ";
            return Db.ExecuteScalerSQL(sql)?.ToString();
        }

        public override List<MemberShipModel> GetMembers(IEnumerable<int> memberIds)
        {
            // One numbered parameter per ID, so {7, 9} becomes "IN
            // (@MemberShipID0,@MemberShipID1)".
            List<string> paraList = new List<string>();

            int i = 0;
            foreach (int MemberShipID in memberIds)
            {
                string para = "@MemberShipID" + i.ToString();
                Db.AddParameter(para, MemberShipID);
                paraList.Add(para);
                i++;
            }
            string sql = @" SELECT MemberShipID,a.CardNo AS CardNumber  FROM VIPCards a INNER JOIN dbo.Plu_MemberShip b ON a.CardID=b.CardID WHERE b.MemberShipID IN (" + string.Join(",", paraList) + ") ";
            return ConvertUtils.DataTableToList<MemberShipModel>(Db.ExecuteSQL(sql));
        }      

        /// <summary>
        /// Unlike the lookups in HHMemberDownLoadDAL, this has no CardState filter, so any card
        /// with the number matches.
        /// </summary>
        private DataRow GetCard(string cardNo)
        {
            Db.AddParameter("@CardNo", cardNo);
            return Db.ExecuteFirstRowSQL("SELECT TOP 1 CardID FROM dbo.VIPCards WHERE CardNo=@CardNo ");
        }

        public override void PointsRecordLog(List<CustomerAddLogEntity> list, string userId, string userName)
        {
            try
            {                
                foreach (CustomerAddLogEntity entity in list)
                {
                    var c = GetCard(entity.CardIDs);
                    int CardID = 0;
                    // A card number with no match stops the whole batch, including entries that
                    // come after it.
                    if (c != null)
                    {
                        CardID = c["CardID"].ToInt();
                    }
                    else
                    {
                        throw new CallaRaException("未找到会员卡！");
                    }

                    // The amount is cast to int and negated, so AddIntegral 20 gives DealIntegral
                    // -20 and -5 gives 5.
                    HHCustomerAddLogEntity logEntity = new HHCustomerAddLogEntity()
                    {                        
                        DealIntegral = 0-(int)entity.AddIntegral,
                        CardID = CardID,
                        InputNO = userId,
                        DealDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        DealWhat = entity.UserComment
                    };

                    HashObject ht = new HashObject();
                    ConvertUtils.EntityToHashObject(ht, logEntity);

                    foreach (string key in ht.Keys)
                    {
                        // IsSuccess and LogID are entity fields rather than procedure inputs, so
                        // they are left out of the parameters.
                        if (key != "IsSuccess" && key != "LogID")
                        {
                            Db.AddParameter("@" + key, ht[key]);
                        }
                    }

                    int result = Db.ExecuteReturnValueProcedure("P_HH_VIPIntegral_Detail");
                    // A negative result stops the loop; entries processed before it were already
                    // submitted.
                    entity.IsSuccess = result >= 0;

                    if (!entity.IsSuccess)
                    {
                        throw new CallaRaException("生成积分调整单失败！");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
