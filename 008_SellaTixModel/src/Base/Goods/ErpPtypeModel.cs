/*
 * Serializable goods row with the same fields as AliGoodsModel, several of them lower-case named,
 * and OnlyUID held as a string rather than a Guid.
 */
using System;

namespace SellaTix.Model.Base.Goods
{
    /// <summary>
    /// 货品下载实体
    /// </summary>
    [Serializable]
    public class ErpPtypeModel
    {
        public string PtypeID { get; set; }
        public string pusercode { get; set; }
        public string pfullname { get; set; }
        public string Standard { get; set; }
        public string pcomment { get; set; }
        public string barcode { get; set; }
        public string Unit1 { get; set; }
        public string skus { get; set; }
        public string units { get; set; }
        public string OnlyUID { get; set; }
    }
}
