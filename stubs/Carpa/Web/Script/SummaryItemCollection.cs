// Stand-in for Carpa's SummaryItemCollection: only the members this project calls.
using System;
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// The totals a grid shows under its rows: a field name with its total, or with null when the
    /// data source is to add the column up.
    /// </summary>
    [Serializable]
    public class SummaryItemCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name)
        {
            Add(name, null);
        }

        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
