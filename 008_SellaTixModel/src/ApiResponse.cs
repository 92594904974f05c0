/*
 * Base for API replies, giving every response a message and a code under lowercase JSON and XML
 * names.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace SellaTix.Model
{
    [Serializable]
    [XmlRoot("response")]
    [EntityClass(LowerCaseKey = true)]
    public abstract class ApiResponse
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("message")]
        public string Message { get; set; }

        /// <summary>
        /// Code starts at -1, so an unset code goes out as -1, not 0. Being a plain int, it is
        /// never null and so is always written.
        /// </summary>
        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("code")]
        public int Code { get; set; } = -1;
    }
}
