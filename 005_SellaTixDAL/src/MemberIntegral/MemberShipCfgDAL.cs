/*
 * SQL Server implementation registered as "ValviLixNet" for the configuration plugin family. It
 * lists saved configurations with their shop and card-type names and answers the existence checks
 * the base class declares. Each check runs a SELECT 1 and treats a null scalar, meaning no row, as
 * false.
 */
using System.Data;
using SellaTix.Utils;
using Carpa.Web.Script;

namespace SellaTix.DAL.MemberIntegral
{
    [StructureMap.Pluggable("ValviLixNet")]
    public class MemberShipCfgDAL: MemberShipCfgBaseDAL
    {
        public override DataTable GetCfgList(SellaTix.Model.MemberIntegral.MemberShipCfgGridModel queryParams)
        {
            // The LEFT JOINs keep every config row. ShopName is filled only for a non-deleted
            // branch with Sonnum = 0, and CardTypeName only for a card type with IsStop = 1, as in
            // GetCardType.
            string sql = @"select CfgID,EShopID AS EShopID, B.BranchID, UserCode, FullName AS ShopName, C.OrderID AS CardType,C.Name AS CardTypeName  
                            FROM Plu_MemberShipCfg A 
                            LEFT JOIN Branch B ON A.BranchID = B.BranchID AND B.Deleted = 0 AND Sonnum = 0
                            LEFT JOIN VipCardTypes C ON A.CardType = C.OrderID AND C.IsStop = 1 
                            ORDER BY CfgID";

            return this.Db.ExecuteSQL(sql);
        }

        public override bool CheckShop(string shopId)
        {
            string sql = @"SELECT 1 FROM Branch WHERE BranchID=@ShopID AND Deleted = 0";
            Db.AddParameter("@ShopID", shopId);
            object result = Db.ExecuteScalerSQL(sql);
            if (result == null)
            {
                return false;
            }

            return result.ToInt() > 0;
        }

        public override bool CheckCardType(string orderId)
        {
            // Matches any card type with this OrderID, whatever its IsStop value;
            // CheckCardTypeStop adds IsStop = 1.
            string sql = @"SELECT 1 FROM VipCardTypes WHERE OrderID=@OrderID ";
            Db.AddParameter("@OrderID", orderId);
            object result = Db.ExecuteScalerSQL(sql);
            if (result == null)
            {
                return false;
            }

            return result.ToInt() > 0;
        }

        public override bool CheckCardTypeStop(string cardType)
        {
            string sql = @"SELECT 1 FROM VipCardTypes WHERE OrderID=@OrderID AND IsStop = 1 ";
            Db.AddParameter("@OrderID", cardType);
            object result = Db.ExecuteScalerSQL(sql);
            if (result == null)
            {
                return false;
            }

            return result.ToInt() > 0;
        }

        public override bool CheckShopParent(string shopId)
        {
            // Unlike CheckShop, this does not test Deleted, only that the branch has Sonnum = 0.
            string sql = @"SELECT 1 FROM Branch WHERE BranchID=@ShopID AND Sonnum = 0 ";
            Db.AddParameter("@ShopID", shopId);
            object result = Db.ExecuteScalerSQL(sql);
            if (result == null)
            {
                return false;
            }

            return result.ToInt() > 0;
        }

        public override DataTable GetCardType()
        {
            // Lists only card types with IsStop = 1, under the column names GetCfgList uses.
            string sql = @"select OrderID AS CardType,Name AS CardTypeName from VipCardTypes where IsStop = 1 ";

            return this.Db.ExecuteSQL(sql);
        }
    }
}
