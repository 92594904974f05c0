/*
 * Holds a display text in _text and its data record in CustomNodeData: IDs, parent ID, level,
 * path, child count and flags. No logic is involved.
 */
using Carpa.Web.Script;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
namespace SellaTix.Model.ExpressPrint
{
    public class CustomNode
    {
        public string _text { get; set; }
        public CustomNodeData _data { get; set; }
    }

    public class CustomNodeData
    {
        public Int64 TypeID { get; set; }
        public string TypeCode { get; set; }
        public int Lvl { get; set; }
        public Int64 ParID { get; set; }
        public string TypeName { get; set; }
        public string Path { get; set; }
        public Int32 Sonnum { get; set; }
        public Boolean Stt { get; set; }
        public Boolean Haschild { get; set; }
        public Int32 checkState { get; set; }
        public Int32 LimitTag { get; set; }
        /// <summary>
        /// Param is typed only as the Carpa IHashObject interface, so this class fixes none of its
        /// keys or values.
        /// </summary>
        public Carpa.Web.Script.IHashObject Param { get; set; }
    }
}
