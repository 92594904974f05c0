namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// Ties one store and branch to a card type. CfgID identifies the row, and EShopID and BranchID
    /// are kept side by side as the store number and the branch code.
    /// </summary>
    public class MemberShipCfgModel
    {
        /// <summary>
        /// 配置编号
        /// </summary>
        public int CfgID { get; set; }


        /// <summary>
        /// 门店编号
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public string BranchID { get; set; }

        /// <summary>
        /// 卡类
        /// </summary>
        public string CardType { get; set; }

    }
}
