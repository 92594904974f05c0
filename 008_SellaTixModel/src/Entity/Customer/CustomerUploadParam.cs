using System.Collections.Generic;

namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// Carries upload items for one shop; if unset, Datas stays null and EShopID stays 0.
    /// </summary>
    public class CustomerUploadParam  : BaseModel
    {
        /// <summary>
        /// 参数
        /// </summary>
        public List<CustomerUploadItem> Datas { get; set; }
        /// <summary>
        /// 平台类型
        /// </summary>
        public EShopType EShopType { get; set; }
        /// <summary>
        /// 商城ID
        /// </summary>
        public int EShopID { get; set; }
    }
}
