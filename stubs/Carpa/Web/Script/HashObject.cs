// Stand-in for Carpa's HashObject: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Carpa.Web.Script
{
    /// <summary>
    /// An ordered, case-sensitive string-keyed dictionary. Reading a missing key gives null.
    /// </summary>
    [Serializable]
    public class HashObject : IHashObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<string> keys = new List<string>();

        public object this[string key]
        {
            get
            {
                object value;
                return values.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (!values.ContainsKey(key))
                {
                    keys.Add(key);
                }
                values[key] = value;
            }
        }

        public ICollection<string> Keys
        {
            get { return keys.AsReadOnly(); }
        }

        public ICollection<object> Values
        {
            get { return keys.ConvertAll(k => values[k]).AsReadOnly(); }
        }

        public int Count
        {
            get { return keys.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
            keys.Add(key);
        }

        public void Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            object value;
            return values.TryGetValue(item.Key, out value) && Equals(value, item.Value);
        }

        public bool TryGetValue(string key, out object value)
        {
            return values.TryGetValue(key, out value);
        }

        public bool Remove(string key)
        {
            if (!values.Remove(key))
            {
                return false;
            }
            keys.Remove(key);
            return true;
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            values.Clear();
            keys.Clear();
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        public void CopyTo(IHashObject target)
        {
            foreach (var item in this)
            {
                target[item.Key] = item.Value;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach (string key in keys)
            {
                yield return new KeyValuePair<string, object>(key, values[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public T GetValue<T>(string name)
        {
            return GetValue(name, default(T));
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            object value = this[name];
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value));
            }
            try
            {
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                // A value that does not read as T gives the default, as a missing one does.
                return defaultValue;
            }
        }

        /// <summary>
        /// Puts each public property of entity under its own name.
        /// </summary>
        public void EntityToHashObject<T>(T entity)
        {
            foreach (var p in entity.GetType().GetProperties())
            {
                this[p.Name] = p.GetValue(entity, null);
            }
        }
    }
}
