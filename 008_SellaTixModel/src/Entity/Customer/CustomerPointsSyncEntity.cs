/*
 * Request for the erp.customer.points.sync call, which adjusts one account's points on one shop
 * and records a reason.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System;

namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// 客户积分调整
    /// </summary>
    [Serializable]
    public class CustomerPointsSyncEntity : BaseModel
    {
        /// <summary>
        /// Fixed and get-only, and JsonIgnore keeps it out of the JSON body.
        /// </summary>
        [JsonIgnore]
        public string ApiName { get; } = "erp.customer.points.sync";

        public int EShopID { get; set; }
        public EShopType EShopType { get; set; }

        /// <summary>
        /// 账户标识。EShopType为ADMALL平台，表示会员的手机号；Eshotype为FX平台，等于卡号。
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// 账户类型0 会员卡 1 手机号
        /// </summary>
        public int AccountType { get; set; }
        /// <summary>
        /// Adjustment amount as a whole number.
        /// </summary>
        public int Points { get; set; }
        /// <summary>
        /// 说明调整积分原因
        /// </summary>
        public string Reason { get; set; }
    }
}
