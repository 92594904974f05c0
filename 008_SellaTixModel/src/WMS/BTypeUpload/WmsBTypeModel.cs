/*
 * Row mapping an ERP business unit to a WMS account, with its own id and an upload flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.BTypeUpload
{
    /// <summary>
    /// WMS往来单位账套对应关系实体
    /// </summary>
    [Serializable()]
    public class WmsBTypeModel
    {
        public int WMSBTypeID { get; set; }
        public int WMSAccountID { get; set; }
        public string BTypeERPID { get; set; }
        public int UPFlag { get; set; }
    }
}
