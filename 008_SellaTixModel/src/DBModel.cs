/*
 * Gives models a ZTID kept out of XML output, and holds one company's connection details.
 */
using Carpa.Serialization.Xml;
using System;

namespace SellaTix.Model
{
    [Serializable]
    public class DBModel : BaseModel
    {
        [XmlIgnore()]
        public int ZTID { get; set; }
    }

    public class DBConnection
    {
        public string CompanyName { get; set; }
        public string AppKey { get; set; }
        public string ConnectionString { get; set; }
    }
}
