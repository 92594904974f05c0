using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// WMS仓库返回
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSWhsGetResponse : ApiResponse
    {
        /// <summary>
        /// 仓库列表
        /// </summary>
        public List<WMSWarehouseGetInfo> WMSWhsList
        {
            get { return _whslist; }
            // The setter accepts null and replaces the whole list, so readers should not assume
            // WMSWhsList is non-null after assignment.
            set { _whslist = value; }
        }
        /// <summary>
        /// Starts as an empty list, so a freshly built reply can be filled with WMSWhsList.Add
        /// without a null check, and it serializes as an empty list.
        /// </summary>
        private List<WMSWarehouseGetInfo> _whslist = new List<WMSWarehouseGetInfo>();

    }

    /// <summary>
    /// WMS仓库返回实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WMSWarehouseGetInfo
    {
        /// <summary>
        /// WMS仓库ID
        /// </summary>
        public int WMSWhsID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID { get; set; }

        /// <summary>
        /// 仓库ERPID
        /// </summary>
        public string WhsErpID { get; set; }

        /// <summary>
        /// WMS仓库编码
        /// </summary>
        public string WMSWhsCode { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WhsCode { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WhsName { get; set; }

        /// <summary>
        /// WMS系统内部帐套ⅠD
        /// 用于支持多帐套
        /// </summary>
        public int WMSAccountID { get; set; }

        /// <summary>
        /// WMS系统内部货主ⅠD
        /// 用于支持多货主
        /// </summary>
        public int WMSVendorID { get; set; }

        /// <summary>
        /// WMS系统内部货主名称
        /// </summary>
        public string WMSVendorName { get; set; }

        /// <summary>
        /// 付款方账号
        /// </summary>
        public string PaymentAccount { get; set; }

        /// <summary>
        /// 启用标志 停用0 启用1
        /// </summary>
        public int Stt { get; set; }
    }
}
