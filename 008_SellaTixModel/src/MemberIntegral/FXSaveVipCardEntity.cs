/*
 * Holds a VIP card record to be saved, with defaults preset so a new object is ready for an add:
 * Action starts as "Add", Cardset as 2, Bsex as 1, IsWashTimes as "0", both IsApplyAll flags as 1,
 * and several text fields as empty strings rather than null. Fields without an initializer, such
 * as Bname, Btel and EndDate, stay null.
 */
using System;

namespace SellaTix.Model.MemberIntegral
{
    [Serializable]
    public class FXSaveVipCardEntity
    {
        public int VipCardId { get; set; }

        public string VipCardCode { get; set; }
        public string OperatorID { get; set; } = string.Empty;

        /// <summary>
        /// Left unset, every saved card is sent as "Add".
        /// </summary>
        public string Action { get; set; } = "Add";

        public string Pycode { get; set; } = "";

        public int Cardset { get; set; } = 2;

        public string Bname { get; set; }


        public int Bsex { get; set; } = 1;

        /// <summary>
        /// 创建日期
        /// </summary>
        public string CreateDate { get; set; }

        public string EndDate { get; set; }

        public string EtypeId { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset birthday is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Bbirthday { get; set; }

        public string Bpostcode { get; set; } = string.Empty;

        /// <summary>
        /// 手机号
        /// </summary>
        public string Btel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Baddr { get; set; }

        public string Btrade { get; set; } = string.Empty;

        /// <summary>
        /// 身份证号码
        /// </summary>
        public string BIDcard { get; set; } = string.Empty;

        public int VipStatus { get; set; }

        public string Comment { get; set; }

        public decimal BeginMoney { get; set; }

        public decimal BeginCent { get; set; }
        public string RATypeID { get; set; } = string.Empty;

        public string BTypeID { get; set; } = string.Empty;

        public int IsCz { get; set; }

        public decimal Qccz { get; set; }
        /// <summary>
        /// Kept as the string "0", unlike the int flags around it.
        /// </summary>
        public string IsWashTimes { get; set; } = "0";

        public int CarType { get; set; }


        public decimal CarWashPrice { get; set; }


        public int CanWashTimes00 { get; set; }


        public int CanWashTimes { get; set; }

        public decimal CzyeMoney { get; set; }

        public string JkStypeId { get; set; }

        public int IsApplyAllStype { get; set; } = 1;

        public int IsApplyAllPOS { get; set; } = 1;
    }
}
