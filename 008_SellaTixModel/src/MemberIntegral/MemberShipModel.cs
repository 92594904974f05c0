using System;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员信息
    /// </summary>
    public class MemberShipModel
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        public int MemberShipID { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public int EShopID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 持卡人昵称
        /// </summary>
        public string ShowName { get; set; }

        /// <summary>
        /// 持卡人
        /// </summary>
        public string CardHolder { get; set; }

        /// <summary>
        /// 持卡人性别
        /// </summary>
        public int Gender { get; set; }


        /// <summary>
        /// 手机号
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public int Points { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public string Birthday { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime Bbirthday { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public string BranchID { get; set; }

        /// <summary>
        /// 卡类
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// 是否保存
        /// </summary>
        public bool IsSave { get; set; }

        /// <summary>
        /// Message text that travels with the member record alongside IsSave. Nothing here sets it,
        /// so it stays null until a caller fills it.
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 上传标识
        /// </summary>
        public int UpFlag { get; set; }

        /// <summary>
        /// 卡ID
        /// </summary>
        public int CardID { get; set; }

        /// <summary>
        /// Free-text note. It has no default, so it stays null until a caller fills it.
        /// </summary>
        public string Remark { get; set; }

    }
}
