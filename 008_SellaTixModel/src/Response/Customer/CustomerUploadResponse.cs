using System.Collections.Generic;

namespace SellaTix.Model.Response.Customer
{
    /// <summary>
    /// 会员增加信息返回
    /// </summary>
    public class CustomerUploadResponse : ApiResponse
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<CustomerModel> Datas { get; set; }
    }

    /// <summary>
    /// One result per uploaded member. ErrorMsg holds the message for that entry.
    /// </summary>
    public class CustomerModel
    {
        /// <summary>
        /// 会员ID,要记下来
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// 超市会员ID
        /// </summary>
        public int MemberShipID { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string ErrorMsg { get; set; }
    }
}
