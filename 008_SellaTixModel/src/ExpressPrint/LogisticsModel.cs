using System;
using System.Xml.Serialization;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// The attribute sits above the doc comment but still applies to the class.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 物流公司
    /// </summary>
    public class LogisticsModel
    {
        /// <summary>
        /// 物流编号
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 物流名称
        /// </summary>
        public string BTypeName { get; set; }

        /// <summary>
        /// 物流编号首码
        /// </summary>
        public string LogistBillStartCode { get; set; }
        /// <summary>
        /// 物流编号
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 缩写
        /// </summary>
        public string Spell { get; set; }

        /// <summary>
        /// 简称
        /// </summary>
        public string BTypeAbbName { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// A new courier gets type 4 unless it is set otherwise. The meaning of the number is not
        /// defined here.
        /// </summary>
        private int btypeTypeID = 4;

        /// <summary>
        /// 物流类型
        /// </summary>
        public int BtypeTypeID
        {
            // Returns 4 until it is set.
            get { return btypeTypeID; }
            set { btypeTypeID = value; }
        }

        /// <summary>
        /// 物流网点
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// New records start with status 1.
        /// </summary>
        private int stt = 1;

        /// <summary>
        /// 物流状态
        /// </summary>
        public int Stt
        {
            // Returns 1 until it is set.
            get { return stt; }
            set { stt = value; }
        }

        /// <summary>
        /// Nullable, but it starts at 0 rather than null, so "unset" reads as 0 until null is
        /// assigned on purpose.
        /// </summary>
        private long? partnerID = 0;

        /// <summary>
        /// 子订单类型
        /// </summary>
        public long? PartnerID
        {
            // Can be null only after an explicit assignment.
            get { return partnerID; }
            set { partnerID = value; }
        }

        /// <summary>
        /// 是否系统
        /// </summary>
        public bool IsSys { get; set; }

    }
}
