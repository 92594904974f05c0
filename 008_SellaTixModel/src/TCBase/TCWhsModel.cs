/*
 * Adds two boolean switches, ShowUpload and IsWMSWhs, to the shared search strings.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCWhsModel : TCBaseQueryModel
    {
        public bool ShowUpload { get; set; }
        public bool IsWMSWhs { get; set; }
    }
}
