/*
 * Extends the response base with an untyped set of error items, left null unless set.
 */
using Carpa.Web.Ajax;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SellaTix.Model
{
    public class PublicResponse : ApiResponse
    {
        public IEnumerable<Object> ErrorItems { get; set; }
    }
}
