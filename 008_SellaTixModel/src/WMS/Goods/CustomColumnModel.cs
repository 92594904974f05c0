/*
 * Maps a JSON object holding one custom column's settings, read from the key costom15, into typed
 * fields. Each JsonProperty repeats its property name, so written keys keep exactly this casing.
 */
using Newtonsoft.Json;
using System;

namespace SellaTix.Model.WMS.Goods
{
    public class Costom
    {
        [JsonProperty("EditKind")]
        public int EditKind { get; set; }

        [JsonProperty("MaxByteLength")]
        public int MaxByteLength { get; set; }

        [JsonProperty("DisplayField")]
        public string DisplayField { get; set; }

        [JsonProperty("DecimalScale")]
        public int DecimalScale { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET leaves whatever JSON value appears as a primitive or a JSON
        /// token.
        /// </summary>
        [JsonProperty("TypeName")]
        public Object TypeName { get; set; }

        [JsonProperty("BaseInfoTypeName")]
        public Object BaseInfoTypeName { get; set; }

        [JsonProperty("AllowDelete")]
        public bool AllowDelete { get; set; }

        [JsonProperty("AllowModify")]
        public bool AllowModify { get; set; }

        [JsonProperty("AllowModifyLabel")]
        public bool AllowModifyLabel { get; set; }

        [JsonProperty("Required")]
        public bool Required { get; set; }

        [JsonProperty("LabelTextColor")]
        public string LabelTextColor { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }

        [JsonProperty("IsVisible")]
        public bool IsVisible { get; set; }

        [JsonProperty("DataField")]
        public string DataField { get; set; }
    }

    public class CustomColumnModel
    {
        /// <summary>
        /// Only the costom15 key is mapped; Json.NET ignores other keys by default.
        /// </summary>
        [JsonProperty("costom15")]
        public Costom Costom15 { get; set; }
    }
}
