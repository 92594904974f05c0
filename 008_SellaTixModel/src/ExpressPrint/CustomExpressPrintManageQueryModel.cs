using SellaTix.Model.PageParam;
using System;


namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// 自定义查询条件
    /// </summary>
    [Serializable]
    public class CustomExpressPrintManageQueryModel : SpQueryParams
    {
        /// <summary>
        /// 是否打印   2 全部
        /// </summary>
        public int IsPrint { get; set; } = 2;
     
        /// <summary>
        /// 下单日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 下单日期
        /// </summary>
        public DateTime? EndDate { get; set; }


        /// <summary>
        /// 发货店铺
        /// </summary>
        public int[] WMSAccountID { get; set; }


        /// <summary>
        /// 仓库
        /// </summary>

        public string WhsID { get; set; }

        /// <summary>
        /// 批量仓库ID
        /// </summary>
        public string WhsErpIDList { get; set; }

        /// <summary>
        /// 单据类型 
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 查询单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 是否下推
        /// </summary> 
        public int IsWMSOutStock { get; set; }
        /// <summary>
        /// 是否同步
        /// </summary>
        public int IsSyncWMS { get; set; }

        /// <summary>
        /// 推送状态
        /// </summary>
        public int IsPost {get;set;}

        /// <summary>
        /// Carried as a string, unlike the int BTypeID on the template models, so the text form
        /// must be converted wherever it is compared with an int id.
        /// </summary>
        public string BTypeID { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary { get; set; }


        /// <summary>
        /// 收货地址
        /// </summary>
        public string QueryAddress { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver { get; set; }

         

        /// <summary>
        /// 物流编码
        /// </summary>
        public string LogistBillCode { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string LogistBTypeName { get; set; }


        /// <summary>
        /// 物流类型
        /// </summary>
        public string LogistBTypeID { get; set; }

        /// <summary>
        /// 打印箱数
        /// </summary>
        public string PackageCount { get; set; }
    }
}
