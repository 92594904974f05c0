/*
 * Business-unit query that adds a type, a parent id and an analysis flag to TCBTypeModel.
 * IsAnalysis starts at -1, not 0.
 */
using SellaTix.Model.TCBase;
using System;

namespace SellaTix.Model.WMS.BTypeUpload
{
    [Serializable]
    public class BTypeQueryModel : TCBTypeModel
    {
        public int BtypeType { get; set; }
        public int Type { get; set; }
        public string ParID { get; set; }
        public int IsAnalysis { get; set; } = -1;
    }
}
