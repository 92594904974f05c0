/*
 * Plain goods row with string identity and text fields, SKU and unit data each carried as one
 * string, and OnlyUID typed as a Guid.
 */
using System;

namespace SellaTix.Model.Base.Goods
{
    /// <summary>
    /// 货品下载实体
    /// </summary>
    public class AliGoodsModel
    {
        public string PTypeID { get; set; }
        public string PUserCode { get; set; }
        public string PFullname { get; set; }
        public string Standard { get; set; }
        public string PComment { get; set; }
        public string Barcode { get; set; }
        public string Unit1 { get; set; }
        public string Skus { get; set; }
        public string Units { get; set; }
        public Guid OnlyUID { get; set; }
    }
}
