/*
 * Shop identity pair, ID and name, on BaseModel.
 */
namespace SellaTix.Model.Entity.Order
{
    public class EShopEntity: BaseModel
    {
        public int EShopID { get; set; }
        public string EShopName { get; set; }
    }
}
