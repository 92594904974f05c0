/*
 * A string-to-string dictionary that lowercases keys as they are added. It can be filled from
 * another dictionary, from a NameValueCollection, or from a query string. The NameValueCollection
 * and query-string constructors both convert their input into a lowercased dictionary first, and
 * they throw ApiException when there are no parameters. Add(string, object) turns the value into
 * text and passes it to Add(string, string), which skips empty keys and values before storing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

namespace ApiTest
{
    /// <summary>
    /// Keys added through Add or the conversion helpers are lowercased, so "Sign" and "sign" name
    /// the same entry. Entries from the IDictionary constructor are copied with their keys as
    /// given.
    /// </summary>
    public class ApiDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// 时间格式化字符串
        /// </summary>
        private const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ApiDictionary() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dictionary"></param>
        public ApiDictionary(IDictionary<string, string> dictionary) : base(dictionary) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="collection"></param>
        public ApiDictionary(NameValueCollection collection) : this(ConvertParameters(collection)) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parmstr"></param>
        public ApiDictionary(string parmstr) : this(ConvertStrParameters(parmstr)) { }

        #endregion

        /// <summary>
        /// Turns the value into text and forwards it to Add(string, string), so null, empty-string
        /// and empty-text values are dropped there. DateTime uses DATE_TIME_FORMAT, booleans become
        /// "true" or "false", and any other type uses ToString.
        /// </summary>
        public void Add(string key, object value)
        {

            string str;
            if (value == null)
            {
                str = null;
            }
            else if (value is string)
            {
                str = (string)value;
            }
            else if (value is DateTime?)
            {
                // A boxed DateTime matches the DateTime? test, so .Value always exists here.
                str = (value as DateTime?).Value.ToString(DATE_TIME_FORMAT);
            }
            else if (value is Int32?)
            {
                str = (value as Int32?).Value.ToString();
            }
            else if (value is Int64?)
            {
                str = (value as Int64?).Value.ToString();
            }
            else if (value is Double?)
            {
                str = (value as Double?).Value.ToString();
            }
            else if (value is Boolean?)
            {
                // ToLower turns Boolean's "True" into "true".
                str = (value as Boolean?).Value.ToString().ToLower();
            }
            else
            {
                str = value.ToString();
            }

            // Because str is typed string, this call resolves to the Add(string, string) overload,
            // not to this method.
            this.Add(key.ToLower(), str);
        }

        public new void Add(string key, string value)
        {
            // An empty key or value is ignored without an error. A key that is already present
            // makes base.Add throw ArgumentException.
            if (String.IsNullOrEmpty(key) || String.IsNullOrEmpty(value)) return;
            base.Add(key.ToLower(), value);
        }

        #region Private Method

        private static IDictionary<string, string> ConvertParameters(NameValueCollection param)
        {
            IDictionary<string, string> dictionary = new Dictionary<string, string>();

            // A null or empty collection is rejected with Missing_Required_Arguments.
            if (param == null || param.Count <= 0)
                throw new SellaTix.Model.ApiException(SellaTix.Model.Enumeration.StatusCode.Missing_Required_Arguments, "Missing required arguments");

            if (param.Count > 0)
            {
                foreach (string key in param.AllKeys)
                {
                    //为了加密的顺利进行 Key 兼容大小写
                    if (String.IsNullOrEmpty(key)) continue;
                    // Keys that differ only by case collapse to one key, so "A" and "a" together
                    // make Add throw ArgumentException. For a key sent more than once, param[key]
                    // gives its values joined by commas.
                    dictionary.Add(key.ToLower(), param[key]);
                }
            }

            return dictionary;
        }

        private static IDictionary<string, string> ConvertStrParameters(string paramString)
        {
            IDictionary<string, string> dictionary = new Dictionary<string, string>();

            // The string is parsed as a query string with Encoding.Default. For example, "a=1&B=2"
            // gives a→1 and b→2, and an empty string gives Count 0, which throws below.
            NameValueCollection param = HttpUtility.ParseQueryString(paramString, Encoding.Default);

            if (param == null || param.Count <= 0)
                throw new SellaTix.Model.ApiException(SellaTix.Model.Enumeration.StatusCode.Missing_Required_Arguments, "Missing required arguments");

            if (param.Count > 0)
            {
                foreach (string key in param.AllKeys)
                {
                    //为了加密的顺利进行 Key 兼容大小写
                    if (String.IsNullOrEmpty(key)) continue;
                    dictionary.Add(key.ToLower(), param[key]);
                }
            }

            return dictionary;
        }

        #endregion
    }
}
