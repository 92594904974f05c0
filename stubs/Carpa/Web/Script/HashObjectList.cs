// Stand-in for Carpa's HashObjectList: only the members this project calls.
using System;
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A list of IHashObject rows.
    /// </summary>
    [Serializable]
    public class HashObjectList : List<IHashObject>, IHashObjectList
    {
        public IHashObject Find(string name, object value)
        {
            return Find(item => Equals(item[name], value));
        }
    }
}
