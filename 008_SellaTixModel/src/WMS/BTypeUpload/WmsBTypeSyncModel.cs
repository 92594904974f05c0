/*
 * Business-unit sync model with the WMS account id added.
 */
using SellaTix.Model.Base.BType;
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.BTypeUpload
{
    [Serializable()]
    public class WmsBTypeSyncModel : BTypeSyncModel
    {
        public int WMSAccountID { get; set; }
    }
}
