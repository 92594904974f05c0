using System;



namespace SellaTix.Model.Login
{
    /// <summary>
    /// 登录参数
    /// </summary>
    public class LoginModel
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserCode{ get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 跳转
        /// </summary>
        public string Redirect { get; set; }

    }

    /// <summary>
    /// ERP登录参数
    /// </summary>
    [Serializable]
    public class ERPLoginParam
    {
        /// <summary>
        /// Timestamp is kept as text here, while Stamp below holds a nullable DateTime. Both exist
        /// side by side and neither is filled from the other in this class.
        /// </summary>
        public String Timestamp { get; set; }
        /// <summary>
        /// Application key sent with the ERP login.
        /// </summary>
        public String App_Key { get; set; }
        /// <summary>
        /// Value passed through as "V". Its meaning is not set here.
        /// </summary>
        public String V { get; set; }
        /// <summary>
        /// Signature that travels with the login parameters. This class only carries it and does
        /// not compute it.
        /// </summary>
        public String Sign { get; set; }
        /// <summary>
        /// Code value carried with the login. It has no default and stays null until set.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Nullable, so a missing stamp is null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? Stamp { get; set; }
    }
}
