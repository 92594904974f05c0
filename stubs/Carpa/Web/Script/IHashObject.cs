// Stand-in for Carpa's IHashObject: only the members this project calls.
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A string-keyed dictionary of values that keeps the order the keys were added in.
    /// </summary>
    public interface IHashObject : IDictionary<string, object>
    {
        /// <summary>The value under name converted to T, or default(T) when absent or null.</summary>
        T GetValue<T>(string name);

        /// <summary>The value under name converted to T, or defaultValue when absent or null.</summary>
        T GetValue<T>(string name, T defaultValue);

        /// <summary>Copies every entry into target, replacing the values of keys it already has.</summary>
        void CopyTo(IHashObject target);
    }
}
