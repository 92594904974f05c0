/*
 * Warehouse sync model with the WMS account id added.
 */
using SellaTix.Model.Base.Whs;
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.Whs
{
    [Serializable()]
    public class WmsWhsSyncModel : WhsSyncModel
    {
        public int WMSAccountID { get; set; }
    }
}
