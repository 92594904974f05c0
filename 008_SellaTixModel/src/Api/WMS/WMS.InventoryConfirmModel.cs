
namespace SellaTix.Model.Api.WMS
{
    /// <summary>
    /// 金蝶入库单确认实体
    /// </summary>
    public class InventoryConfirmModel : ApiSysParam
    {
        /// <summary>
        /// 入库单实体对象
        /// </summary>
        public InventoryOrder Data { get; set; }
    }
}
