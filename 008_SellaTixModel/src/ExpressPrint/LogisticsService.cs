/*
 * Groups the chosen logistics service options: two ServiceItem lists, for timed delivery and
 * payment type, and one ServiceItem for insurance. Each is created when the object is built, so
 * callers can read or add to them without a null check, unless a setter assigns null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaTix.Model.ExpressPrint
{
    public class LogisticsService
    {

        private List<ServiceItem> timerDelivery = new List<ServiceItem>();
       /// <summary>
       /// 定时配送
       /// </summary>
        public List<ServiceItem> TimerDelivery
        {
            get { return timerDelivery; }
            set { timerDelivery = value; }
        }

        private List<ServiceItem> paymentType = new List<ServiceItem>();
        /// <summary>
        /// 付费服务类型集合：第一个为寄付，第二个不能代收贷款
        /// </summary>
        public List<ServiceItem> PaymentType
        {
            get { return paymentType; }
            set { paymentType = value; }
        }

        /// <summary>
        /// Insure starts as an empty ServiceItem whose code, name and value are all null, rather
        /// than as null itself.
        /// </summary>
        private ServiceItem insure = new ServiceItem();

        /// <summary>
        /// 保价
        /// </summary>
        public ServiceItem Insure
        {
            get { return insure; }
            set { insure = value; }
        }
    }

    /// <summary>
    /// A plain option of three strings. None is given a default, so each stays null until set.
    /// </summary>
    public class ServiceItem
    {
        /// <summary>
        /// 服务编码
        /// </summary>
        public string ServiceCode { get; set; }
        /// <summary>
        /// 服务名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 服务值
        /// </summary>
        public string Value { get; set; }
    }
}
