// Stand-in for Carpa's IHashObjectList: only the members this project calls.
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A list of IHashObject rows.
    /// </summary>
    public interface IHashObjectList : IList<IHashObject>
    {
        /// <summary>The first row whose value under name equals value, or null.</summary>
        IHashObject Find(string name, object value);
    }
}
