/*
 * Identifies a shop for a member card list by ID, type ID and EShopType.
 */
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// 会员信息实体
    /// </summary>
    public class ScrmCardListEntity
    {
        public int EShopID { get; set; }
        public int EShopTypeID { get; set; }
        public EShopType EShopType { get; set; }

    }
}
