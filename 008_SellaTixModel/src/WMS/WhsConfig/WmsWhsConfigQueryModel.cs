/*
 * Extends SpQueryParams with a search string, an ERP warehouse id and a status defaulting to 1.
 */
using SellaTix.Model.PageParam;
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS.WhsConfig
{
    [Serializable]
    public class WmsWhsConfigQueryModel : SpQueryParams
    {
        public string SearchStr { get; set; }

        public string WhsErpID { get; set; }
        public int Stt { get; set; } = 1;
    }
}
