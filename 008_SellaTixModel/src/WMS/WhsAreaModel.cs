using System;

namespace SellaTix.Model.WMS
{
    /// <summary>
    /// Regional contact and bank details tied to a warehouse.
    /// </summary>
    public class WhsAreaModel
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WhsID { get; set; }
        /// <summary>
        /// 地区ID
        /// </summary>
        public int AreaID { get; set; }
        /// <summary>
        /// 地区名称
        /// </summary>
        public string AreaName { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string TelAndAddress { get; set; }
        /// <summary>
        /// 邮政编号
        /// </summary>
        public string PostCode { get; set; }
        /// <summary>
        /// 银行账号
        /// </summary>
        public string BankAndAcount { get; set; }
        /// <summary>
        /// 开户银行
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// 银行开户名
        /// </summary>
        public string BankName { get; set; }
        /// <summary>
        /// 联系人1
        /// </summary>
        public string LinkMan1 { get; set; }
        /// <summary>
        /// 电话1
        /// </summary>
        public string LinkTel1 { get; set; }
        /// <summary>
        /// 手机号码1
        /// </summary>
        public string LinkMobile1 { get; set; }
        /// <summary>
        /// No meaning is given for Comment or Type.
        /// </summary>
        public string Comment { get; set; }
        public string Type { get; set; }
    }
}
