/*
 * Extension-method shortcuts for turning arbitrary objects into numbers, bools or JSON, and for
 * calling the DataTable, DataRow and string-length helpers of ConvertUtils. The numeric and bool
 * converters parse the value's ToString text. For null or unparseable input they return the type's
 * zero or false instead of throwing.
 */
using Newtonsoft.Json;

namespace SellaTix.Utils
{
    /// <summary>
    /// object类型转换扩展
    /// </summary>
    public static class ConvertExtension
    {
        /// <summary>
        /// 转换int
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int ToInt(this object obj)
        {
            int intRet = 0;

            if (obj == null) return 0;

            // A TryParse failure still writes 0 to intRet, so "12.5" or "abc" gives 0; parsing
            // follows the current culture.
            int.TryParse(obj.ToString(), out intRet);

            return intRet;
        }

        /// <summary>
        /// 转换float
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static float ToFloat(this object obj)
        {
            float floatRet = 0;

            if (obj == null) return 0;

            // Parsing uses the current culture's decimal separator; text that fails to parse gives
            // 0.
            float.TryParse(obj.ToString(), out floatRet);

            return floatRet;
        }

        /// <summary>
        /// 转换decimal
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static decimal ToDecimal(this object obj)
        {
            decimal decimalRet = default(decimal);

            if (obj == null) return 0;

            decimal.TryParse(obj.ToString(), out decimalRet);

            return decimalRet;
        }

        /// <summary>
        /// 转换long
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static long ToLong(this object obj)
        {
            long longRet = 0;

            if (obj == null) return 0;

            long.TryParse(obj.ToString(), out longRet);

            return longRet;
        }

        /// <summary>
        /// 转换bool
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool ToBool(this object obj)
        {
            bool boolRet = false;

            if (obj == null) return false;

            // bool.TryParse accepts only "True" or "False" in any case, so 1 or "1" gives false.
            bool.TryParse(obj.ToString(), out boolRet);

            return boolRet;
        }

        /// <summary>
        /// 转换Json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(this object obj)
        {
            // Null becomes an empty string rather than the JSON text "null".
            if (obj == null) return "";

            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// DataTable转换为指定类型的List对像, as ConvertUtils.DataTableToList.
        /// </summary>
        public static System.Collections.Generic.List<T> DataTableToList<T>(this System.Data.DataTable dt)
        {
            // Returns null, not an empty list, when the table is null or has no rows.
            return ConvertUtils.DataTableToList<T>(dt);
        }

        /// <summary>
        /// DataRow转换为指定类型对像, as ConvertUtils.DataRowToEntiy.
        /// </summary>
        public static T DataRowToEntiy<T>(this System.Data.DataRow dr)
        {
            return ConvertUtils.DataRowToEntiy<T>(dr);
        }

        /// <summary>
        /// 字符串字节长度, as ConvertUtils.GetStringLength.
        /// </summary>
        public static int GetStringLength(this string str)
        {
            // Counts each non-ASCII char as 2 and each ASCII char as 1; null or empty gives 0.
            return ConvertUtils.GetStringLength(str);
        }
    }
}
