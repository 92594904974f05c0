namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 保存会员信息
    /// </summary>
    public class SaveVipCardEntity
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        public int CardId { set; get; }

        /// <summary>
        /// 持卡人姓名
        /// </summary>
        public string HolderName { set; get; }

        /// <summary>
        /// 持卡人电话
        /// </summary>
        public string HolderTel { set; get; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 办卡日期
        /// </summary>
        public string HandOutDate { get; set; }

        /// <summary>
        /// 邮件
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public string Birthday { set; get; } = string.Empty;

        /// <summary>
        /// 地址
        /// </summary>
        public string HolderAdd { get; set; }


        /// <summary>
        /// 累计消费
        /// </summary>
        public decimal AllConsume { get; set; }

        /// <summary>
        /// 累计积分
        /// </summary>
        public int AllIntegral { get; set; }

        /// <summary>
        /// 累计积分金额
        /// </summary>
        public decimal LJXFJFJE { get; set; }


        /// <summary>
        /// 状态是否注销
        /// </summary>
        public int IsOver { get; set; }


        /// <summary>
        /// 卡类型
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// 身份证
        /// </summary>
        public string HolderID { set; get; } = string.Empty;

        /// <summary>
        /// 职业
        /// </summary>
        public string Holderwork { set; get; } = string.Empty;

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { set; get; } = string.Empty;

        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { set; get; } = string.Empty;

        /// <summary>
        /// 门店
        /// </summary>
        public string BranchID { set; get; } = string.Empty;

        /// <summary>
        /// 状态
        /// </summary>
        public  int State { set; get; } = 1;

        /// <summary>
        /// 失效时间
        /// </summary>
        public string ValidDate { set; get; } = string.Empty;

        /// <summary>
        /// 积分失效时间
        /// </summary>
        public string IntegralvalidDate { set; get; } = string.Empty;


        /// <summary>
        /// 充值卡失效时间
        /// </summary>
        public string SaveMoneyvalidDate { set; get; } = string.Empty;

        /// <summary>
        /// 持卡人拼音
        /// </summary>
        public string HolderPY { set; get; } = string.Empty;

        /// <summary>
        /// 发卡日期
        /// </summary>
        public string MakeDate { set; get; }
    }
    /// <summary>
    /// 保存会员信息错误消息
    /// </summary>
    public class SaveVipCardErrorEntity
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        public int MemberShipID { set; get; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string VipCardNo { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { set; get; }
    }
}
