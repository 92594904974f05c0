using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Response.Customer
{
    /// <summary>
    /// One page of customers. Total comes from the reply and is not tied to the size of ReturnList.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CustomerListResponse : ApiResponse
    {
        #region Properties

        /// <summary>
        /// total
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Null until assigned. It has no empty default, unlike the lists on the sync responses.
        /// </summary>
        public List<EShopCustomerModel> ReturnList { get; set; }

        #endregion
    }

    /// <summary>
    /// One customer record. Birthday and CreateDate stay as strings and need parsing before date
    /// use. Points is a whole number, and FansId is a long.
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class EShopCustomerModel
    {
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 完整名字
        /// </summary>
        public string ShowName { get; set; }

        /// <summary>
        /// 名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 1 男 0 女
        /// </summary>
        public int Gender { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// yyyy-MM-dd 生日
        /// </summary>
        public string Birthday { get; set; }

        /// <summary>
        /// 申请开卡时间
        /// </summary>
        public string CreateDate { get; set; }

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
        public string County { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public int Points { get; set; }

        /// <summary>
        /// 顾客ID
        /// </summary>
        /// <value>The fans identifier.</value>
        public long FansId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否会员
        /// </summary>
        public Boolean IsMember { get; set; }
    }
}
