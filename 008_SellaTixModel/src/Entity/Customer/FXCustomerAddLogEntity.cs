/*
 * Points change log row: bill code and date, employee, card number, up, down and sum amounts as
 * decimals, reason, a send flag and result fields.
 */
using System;


namespace SellaTix.Model.Entity.Customer
{
    /// <summary>
    /// 积分变动记录日志参数实体
    /// </summary>
    [Serializable]
    public class FXCustomerAddLogEntity
    {
        /// <summary>
        /// Every new instance starts with NType 2 unless set.
        /// </summary>
        public int NType { get; set; } = 2;
        public string Checke { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }
        public string BillDate { get; set; }
        public string Employee { get; set; }
        public string CardNo { get; set; }
        public decimal UpMoney { get; set; }
        public decimal DownMoney { get; set; }
        public decimal SumMoney { get; set; }
        public string Reason { get; set; }
        public int IsSend { get; set; }
        public bool IsSuccess { get; set; }
        public int LogID { get; set; }
    }
}
