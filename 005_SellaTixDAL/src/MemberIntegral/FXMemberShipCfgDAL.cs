/*
 * Provides the data reads behind the "FenXiao" member-card points rule settings: the rule list,
 * checks that a shop or a card type exists, and the list of card types.
 */
using SellaTix.Model.MemberIntegral;
using System.Data;
using SellaTix.Utils;
using StructureMap;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// 分销会员卡积分规则
    /// </summary>
    [PluggableAttribute("FenXiao")]
    public class FXMemberShipCfgDAL : MemberShipCfgBaseDAL
    {
        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="queryParams"></param>
        public override DataTable GetCfgList(MemberShipCfgGridModel queryParams)
        {
            // The LEFT JOINs keep every rule. A rule whose branch is not an stype row with
            // soncount 0 and Deleted 0, or whose card type is deleted, still appears but with null
            // names.
            string strCmdText = @"select CfgID, EShopID, B.TypeID AS BranchID, B.FullName AS ShopName, C.VipCardTypeID AS CardType, C.TypeName AS CardTypeName  
                            FROM Plu_MemberShipCfg A 
                            LEFT JOIN stype B ON A.BranchID = B.TypeID AND B.soncount = 0 AND B.Deleted = 0
                            LEFT JOIN nVipCardSet C ON A.CardType = C.VipCardTypeID AND C.deleted<>'1' 
                            ORDER BY CfgID";
            return Db.ExecuteSQL(strCmdText);
        }

        /// <summary>
        /// 检测门店是否存在
        /// </summary>
        /// <param name="shopId">门店ID</param>
        public override bool CheckShop(string shopId)
        {
            string strCmdText = @"SELECT 1 FROM stype B WHERE TypeId=@ShopID AND B.soncount = 0 AND B.Deleted = 0";
            Db.AddParameter("@ShopID", shopId);
            // Returns true only when a matching row exists, that is, a non-deleted stype whose
            // soncount is 0.
            return (Db.ExecuteScalerSQL(strCmdText)).ToInt() > 0;
        }

        /// <summary>
        /// 检测卡类ID是否存在
        /// </summary>
        /// <param name="orderId">卡类ID</param>
        public override bool CheckCardType(string orderId)
        {
            string strCmdText = "SELECT 1 FROM nVipCardSet WHERE VipCardTypeID=@OrderID AND deleted<>'1' ";
            Db.AddParameter("@OrderID", orderId);
            return (Db.ExecuteScalerSQL(strCmdText)).ToInt() > 0;
        }

        /// <summary>
        /// 获取卡类型
        /// </summary>
        public override DataTable GetCardType()
        {
            // Deleted card sets are left out and the result is sorted by type name.
            string strCmdText = "select VipCardTypeID AS CardType,TypeName AS CardTypeName from nVipCardSet where deleted<>'1' ORDER BY TypeName ";
            return Db.ExecuteSQL(strCmdText);
        }
    }
}
