using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 会员下载：列表查询，也作为Plu_MemberShip的插入/更新实体（属性名即列名，IsMTel只用于查询）
    /// </summary>
    [Serializable]
    public class MemberDownLoadModel : DbQueryParams
    {
        /// <summary>
        /// 网店ID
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
        /// 性别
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
        /// 备注
        /// </summary>
        public string Remark { get; set; }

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
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 是否会员，-1 全部
        /// </summary>
        public int IsMember { get; set; } = -1;

        /// <summary>
        /// 1 有手机号 0 无手机号 -1 全部
        /// </summary>
        public int IsMTel { get; set; } = -1;
    }
}
