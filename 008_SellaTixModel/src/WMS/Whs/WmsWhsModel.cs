/*
 * Row mapping an ERP warehouse id to a WMS account, with its own id and an upload flag.
 */
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.Whs
{
    /// <summary>
    /// WMS仓库账套对应关系实体
    /// </summary>
    public class WmsWhsModel
    {
        public int WMSWhsID { get; set; }
        public int WMSAccountID { get; set; }
        public string WhsERPID { get; set; }
        public int UPFlag { get; set; }
    }
}
