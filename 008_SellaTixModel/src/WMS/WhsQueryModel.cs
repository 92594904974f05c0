/*
 * Warehouse query that adds two integer type filters to TCWhsModel.
 */
using Carpa.Serialization.Xml;
using SellaTix.Model.TCBase;
using System;

namespace SellaTix.Model.WMS
{
    [Serializable]
    public class WhsQueryModel : TCWhsModel
    {
        public int BtypeType { get; set; }
        public int Type { get; set; }
    }
}
