/*
 * Adds a typed read to string-keyed dictionaries that falls back to a default value and stores it.
 */
using System;
using System.Collections.Generic;

namespace SellaTix.Utils
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// 获取value
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> dictionary, string name, Object defaultValue = null)
        {
            if (dictionary.ContainsKey(name))
            {
                return (T)dictionary[name];
            }

            T res = default(T);
            if (defaultValue != null)
            {
                res = (T)defaultValue;
                // A non-null default is stored under the name, so later reads return it. A null
                // default returns default(T) and stores nothing.
                dictionary.Add(name, res);
            }

            return res;
        }
    }
}
