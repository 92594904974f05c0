/*
 * Reads the membership configuration grid and validates shops and card types against the meninfo
 * and VIPCardTypes tables. Shop ID "0" is treated as the head store, both when labelling rows in
 * GetCfgList and when CheckShop accepts it without querying.
 */
using SellaTix.Model.MemberIntegral;
using SellaTix.Utils;
using System.Data;
using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Registered under "HHOnline"; LorveViaMemberShipCfgDAL reuses it under "LorveVia".
    /// </summary>
    [PluggableAttribute("HHOnline")]
    public class HHMemberShipCfgDAL : MemberShipCfgBaseDAL
    {
        /// <summary>
        /// 获取配置信息列表
        /// </summary>
        public override DataTable GetCfgList(MemberShipCfgGridModel queryParams)
        {
            // A BranchID of '0' is labelled 总店 instead of being looked up. Deleted shops do not
            // join, so their rows get a null ShopName.
            string sql = @"select CfgID, EShopID, A.BranchID,CASE WHEN  A.BranchID = '0'
                        THEN '总店'
                        ELSE B.MenName
                        END AS ShopName, C.CardTypeID AS CardType, C.CardTypeName   
                            FROM Plu_MemberShipCfg A 
                            LEFT JOIN meninfo B ON A.BranchID = B.MenID AND B.Deleted = 0
                            LEFT JOIN VIPCardTypes C ON A.CardType = C.CardTypeID  
                            ORDER BY CfgID";
            return Db.ExecuteSQL(sql);
        }

        public override bool CheckShop(string shopId)
        {
            // "0" is accepted without a query because it is the head store, which has no meninfo
            // row.
            if (shopId == "0")
            {
                return true;
            }
            var sql = @"SELECT 1 FROM meninfo B WHERE MenID=@ShopID AND B.Deleted = 0";
            Db.AddParameter("@ShopID", shopId);
            var count = Db.ExecuteScalerSQL(sql).ToInt();
            return count > 0;
        }

        public override bool CheckCardType(string orderId)
        {
            // The orderId argument is matched against CardTypeID. Any returned row makes ToInt
            // give 1, so the check passes.
            var sql = @"SELECT 1 FROM VIPCardTypes WHERE CardTypeID=@OrderID ";
            Db.AddParameter("@OrderID", orderId);
            var count = Db.ExecuteScalerSQL(sql).ToInt();
            return count > 0;
        }

        public override DataTable GetCardType()
        {
            var sql = @"select CardTypeID AS CardType, CardTypeName from VIPCardTypes ORDER BY CardTypeName ";
            return Db.ExecuteSQL(sql);
        }
    }
}
