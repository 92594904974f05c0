/*
 * Converts between loosely typed data shapes (DataTable rows, HashObject bags,
 * NameValueCollections and dictionary rows) and typed entities. It mostly reflects over public
 * properties or fields and matches them to keys or columns by name. The row and hash fillers share
 * one conversion ladder: an exact type match or an int into a bool goes through
 * Convert.ChangeType, a DateTime into a string is formatted, enums are built from numeric values,
 * and anything else goes to ConvertType. ConvertType calls the target type's static TryParse, and
 * the filler falls back to Convert.ChangeType only when no TryParse exists. Failures are caught
 * per member, so one bad value leaves only that member unchanged. The class also measures and cuts
 * strings by display width and builds nested menu trees from flat rows.
 */
using Carpa.Web.Script;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace SellaTix.Utils
{
    /// <summary>
    /// 数据类型转换工具类
    /// </summary>
    public class ConvertUtils
    {
        /// <summary>
        /// 用途：为了截取字符串的长度
        /// 用JS无法处利简体与繁体的问题，故要搞用转码4字节的Unicode来判断
        /// </summary>
        /// <param name="s"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string CutSubstring(string s, int length)
        {
            // Encoding.Unicode is UTF-16 little-endian, so each char is two bytes with the low
            // byte first. A char whose high byte is 0 (ASCII and Latin-1) counts 1 toward length,
            // and any other char counts 2, so length acts as a display-width budget; a length of 0
            // or less returns an empty string.
            byte[] bytes = Encoding.Unicode.GetBytes(s);
            int j = 0;
            int i = 0;
            // The loop stops as soon as j reaches length, leaving i just past the last byte that
            // raised j.
            for (; i < bytes.GetLength(0) && j < length; i++)
            {
                //偶数位置，如0、2、4等，为UCS2编码中两个字节的第一个字节  
                if (i % 2 == 0)
                {
                    j++;
                }
                else
                {
                    //奇数位置，如1、3、5等，为UCS2编码中两个字节的第二个字节  
                    //UCS2编码的字节：前面的字节为0是英文,因在Unicode中英文，数字是两个字节的它们要加上25 
                    if (bytes[i] > 0)    //中文 
                    {
                        j++;
                    }
                }
            }

            // An odd i means the budget ran out on the first byte of a char, and that char's high
            // byte at i is not yet counted. A wide char there would overflow, so i steps back to
            // drop it; a narrow one fits, so i steps forward to keep it whole. E.g. "中A" with
            // length 1 stops at i 1, bytes[1] is 0x4E, i becomes 0 and the result is empty; "AB"
            // with length 1 ends with i 2 and returns "A".
            if (i % 2 == 1)
            {
                if (bytes[i] > 0)
                {
                    i = i - 1; //按照UCS2编码来说：
                }
                //两个字符一个是0的话就说明这第二个字符是西文字符它站了一个字节，如果这里不考虑它会产生半个汉字也就是半个Unicode编码的问题。
                else
                {
                    i = i + 1;
                }
            }

            return Encoding.Unicode.GetString(bytes, 0, i);
        }

        /// <summary>
        /// 获取字符串长度
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static int GetStringLength(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            else
            {
                int strLen = 0;
                // ASCIIEncoding replaces each non-ASCII char with '?' (byte 63), so those bytes
                // get an extra 1 and count 2 in all; a literal '?' in the input also counts 2.
                // E.g. "ab中" encodes to 97 98 63 and gives 1 + 1 + 2 = 4.
                ASCIIEncoding unenc = new ASCIIEncoding();
                byte[] buffer = unenc.GetBytes(str);
                for (int i = 0; i <= buffer.Length - 1; i++)
                {
                    if (buffer[i] == 63)
                    {
                        strLen++;
                    }
                    strLen++;
                }

                return strLen;
            }
        }

        /// <summary>
        /// 将Image转换为Base64编码的字符串
        /// </summary>  
        public string GetBase64FromBitmap(System.Drawing.Bitmap bmp)
        {
            // This is an instance method, so unlike the static helpers it needs a ConvertUtils
            // object. The image is always re-encoded as JPEG before the Base64 step, whatever its
            // source format.
            MemoryStream memory = new MemoryStream();
            bmp.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] bytes = new byte[memory.Length];
            // Position must go back to 0 after Save, or Read would start at the end and fill
            // nothing.
            memory.Position = 0;
            memory.Read(bytes, 0, (int)memory.Length);
            memory.Close();
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// 列出所有属性
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <returns></returns>
        public static List<string> GetAllFields<T>() where T : class
        {
            List<string> result = new List<string>();
            // Type.GetProperties returns public properties, both instance and static, so the names
            // are of properties and not fields.
            PropertyInfo[] props = typeof(T).GetProperties();

            foreach (PropertyInfo p in props)
            {
                result.Add(p.Name);
            }
            return result;
        }

        /// <summary>
        /// int类型转换
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static int ToInt(object i)
        {
            if (i == null)
            {
                return 0;
            }
            string str = i.ToString();
            int result = 0;
            // On failure TryParse leaves result at 0, so null, "abc" and "3.5" all give 0.
            int.TryParse(str, out result);
            return result;
        }

        /// <summary>
        /// datetiem类型转换
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(object i)
        {
            if (i == null)
            {
                return DateTime.MinValue;
            }
            string str = i.ToString();
            DateTime result = DateTime.MinValue;
            // Unparseable text leaves result at DateTime.MinValue, the same value returned for
            // null, so callers cannot tell the two apart; parsing uses the current culture.
            DateTime.TryParse(str, out result);
            return result;
        }

        /// <summary>
        /// 深拷贝，从已有对象拷贝出新对象
        /// </summary>
        /// <typeparam name="T">源列表对象类型</typeparam>
        /// <param name="list">源列表对象</param>
        /// <returns>拷贝的对象</returns>
        public static List<T> DeepCopy<T>(List<T> list) where T : class
        {
            List<T> newlist = new List<T>();
            // An empty list short-circuits to a new empty list. Otherwise the copy is a JSON round
            // trip, so only what Json.NET serializes and can read back into T survives, and the
            // new elements are separate objects.
            if (list.Count > 0)
            {
                var str = JsonConvert.SerializeObject(list);
                newlist = JsonConvert.DeserializeObject<List<T>>(str);
            }

            return newlist;
        }

        /// <summary>
        /// DataTable转换为HashList
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static HashObjectList DataTableToHashObjectList(DataTable dt)
        {
            // Null and empty tables both give an empty list, never null.
            if (dt == null || dt.Rows.Count == 0)
            {
                return new HashObjectList();
            }
            HashObjectList list = new HashObjectList();
            foreach (DataRow dr in dt.Rows)
            {
                HashObject obj = new HashObject();
                foreach (DataColumn dc in dt.Columns)
                {
                    // DBNull cells are stored as DBNull.Value, not converted to null.
                    object val = dr[dc];
                    obj.Add(dc.ColumnName, val);
                }
                list.Add(obj);
            }
            return list;
        }

        /// <summary>
        /// DataTable转换为指定类型的List对像
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> DataTableToList<T>(DataTable dt)
        {
            // Null or empty tables give null rather than an empty list; DataTableToListDefault
            // wraps this for callers that need a list.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            List<T> list = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                T model = DataRowToEntiy<T>(dr);
                // A property that cannot be converted keeps its default, so every row is kept.
                if (model != null)
                {
                    list.Add(model);
                }
            }
            return list;
        }

        /// <summary>
        /// DataTable转换为指定类型的List对像
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> DataTableToListDefault<T>(DataTable dt)
        {
            var listRet = DataTableToList<T>(dt);
            return listRet == null ? new List<T>() : listRet;
        }

        /// <summary>
        /// DataRow转换为Hashobject对像
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static HashObject DataRowToHashObject(DataRow dr)
        {
            HashObject objRet = new HashObject();
            if (dr != null)
            {
                foreach (DataColumn dc in dr.Table.Columns)
                {
                    // A null row gives an empty HashObject; each column is set through the
                    // indexer, and DBNull cells are kept as DBNull.Value.
                    objRet[dc.ColumnName] = dr[dc];
                }
            }

            return objRet;
        }

        /// <summary>
        /// DataRow转换为指定类型对像
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static T DataRowToEntiy<T>(DataRow dr)
        {
            // A null row gives default(T), which is null for classes. T needs a public
            // parameterless constructor. Only public properties whose name matches a column and
            // whose cell is not DBNull are set; the others keep what the constructor gave them.
            if (dr == null)
            {
                return default(T);
            }
            T model = Activator.CreateInstance<T>();
            foreach (PropertyInfo p in model.GetType().GetProperties())
            {
                try
                {
                    string propertyname = p.Name;
                    if (dr.Table.Columns.IndexOf(propertyname) < 0 || dr[propertyname] == DBNull.Value)
                    {
                        continue;
                    }
                    object propertyVal = dr[propertyname];
                    Type entityType = propertyVal.GetType();
                    Type propertyType = p.PropertyType;
                    // A cell of the same type, or an int cell for a bool property, goes through
                    // Convert.ChangeType; an int 1 becomes true and 0 becomes false.
                    if (entityType == propertyType || (propertyVal is int && propertyType.Name.Equals("boolean", StringComparison.OrdinalIgnoreCase)))
                    {
                        p.SetValue(model, Convert.ChangeType(propertyVal, propertyType), null);
                    }
                    else if (entityType.Name.Equals("DateTime", StringComparison.OrdinalIgnoreCase)
                        && propertyType.Name.Equals("string", StringComparison.OrdinalIgnoreCase))
                    {
                        // A DateTime cell read into a string property keeps the time to the
                        // second, unlike ConvertProperties and CopyFormModel, which keep only the
                        // date.
                        p.SetValue(model, Convert.ToDateTime(propertyVal).ToString("yyyy-MM-dd HH:mm:ss"), null);
                    }
                    else if (propertyType.IsEnum && (propertyVal is int || propertyVal is byte))
                    {
                        // Enums are built here only from int or byte cells; any other cell type
                        // for an enum property falls through to the later branches.
                        p.SetValue(model, Enum.ToObject(propertyType, propertyVal), null);
                    }
                    else if (propertyVal is DataTable)
                    {
                        // A DataTable cell fills a list property by recursing through
                        // DataTableToList(Type, DataTable); an empty nested table leaves the
                        // property null.
                        p.SetValue(model, DataTableToList(propertyType, propertyVal as DataTable), null);
                    }
                    else
                    {
                        bool success = false;
                        // ConvertType parses the cell's text with the property type's TryParse.
                        // E.g. a decimal 12.50 for an int property gives "12.50", int.TryParse
                        // fails, and the property keeps its current 0; a 5 for an int? property
                        // parses as int and is stored. Convert.ChangeType is used only when no
                        // TryParse was found.
                        object obj = ConvertType(propertyVal, p, model, out success);
                        p.SetValue(model, success ? obj : Convert.ChangeType(propertyVal, propertyType), null);
                    }
                }
                catch
                {
                    // A property that cannot be converted keeps its default; the rest still fill.
                    continue;
                }
            }
            return model;
        }

        /// <summary>
        /// DataTable转换为指定类型的List对像
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static object DataTableToList(Type listType, DataTable dt)
        {
            // listType must be a constructible generic list such as List<Child>, and its first
            // generic argument is the row type. Null or empty tables give null, not an empty list.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            var list = Activator.CreateInstance(listType) as System.Collections.IList;
            var type = listType.GetGenericArguments()[0];
            foreach (DataRow dr in dt.Rows)
            {
                // The non-generic DataRowToEntiy applies the same per-property conversion as the
                // generic one.
                var model = DataRowToEntiy(type, dr);
                if (model != null)
                {
                    list.Add(model);
                }
            }
            return list;
        }

        /// <summary>
        /// DataTable转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ListToDataTable<T>(IEnumerable<T> list)
        {
            // Column names and types come from T's public properties in reflection order.
            // DataColumn rejects Nullable<> types, so a T with an int? or DateTime? property
            // throws here.
            PropertyInfo[] Properties = typeof(T).GetProperties();
            DataTable result = new DataTable();
            result.Columns.AddRange(Properties.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());

            if (list.Any())
            {
                foreach (T item in list)
                {
                    var temp = new List<object>(Properties.Count());
                    foreach (PropertyInfo p in Properties)
                    {
                        temp.Add(p.GetValue(item, null));
                    }

                    // The table has no primary key, so LoadDataRow always appends a new row;
                    // passing true accepts changes, leaving each row Unchanged rather than Added.
                    result.LoadDataRow(temp.ToArray(), true);
                }
            }

            return result;
        }

        /// <summary>
        /// DataRow转换为指定类型对像
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static object DataRowToEntiy(Type type, DataRow dr)
        {
            // Unlike the generic overload, the instance is created before the null check, so a
            // null row gives a new empty object rather than null. The type needs a public
            // parameterless constructor.
            object model = Activator.CreateInstance(type);
            if (dr == null)
            {
                return model;
            }
            foreach (PropertyInfo p in model.GetType().GetProperties())
            {
                try
                {
                    string propertyname = p.Name;
                    if (dr.Table.Columns.IndexOf(propertyname) < 0 || dr[propertyname] == DBNull.Value)
                    {
                        continue;
                    }
                    object propertyVal = dr[propertyname];
                    Type entityType = propertyVal.GetType();
                    Type propertyType = p.PropertyType;
                    if (entityType == propertyType || (propertyVal is int && propertyType.Name.Equals("boolean", StringComparison.OrdinalIgnoreCase)))
                    {
                        p.SetValue(model, Convert.ChangeType(propertyVal, propertyType), null);
                    }
                    else if (entityType.Name.Equals("DateTime", StringComparison.OrdinalIgnoreCase)
                        && propertyType.Name.Equals("string", StringComparison.OrdinalIgnoreCase))
                    {
                        p.SetValue(model, Convert.ToDateTime(propertyVal).ToString("yyyy-MM-dd HH:mm:ss"), null);
                    }
                    else if (propertyType.IsEnum && (propertyVal is int || propertyVal is byte))
                    {
                        p.SetValue(model, Enum.ToObject(propertyType, propertyVal), null);
                    }
                    else if (propertyVal is DataTable)
                    {
                        p.SetValue(model, DataTableToList(propertyType, propertyVal as DataTable), null);
                    }
                    else
                    {
                        bool success = false;
                        object obj = ConvertType(propertyVal, p, model, out success);
                        p.SetValue(model, success ? obj : Convert.ChangeType(propertyVal, propertyType), null);
                    }
                }
                catch
                {
                }
            }
            return model;
        }

        /// <summary>
        /// 实体类转换为HashObject类
        /// </summary>
        /// <typeparam name="T">实体类类型</typeparam>
        /// <param name="data">目标数据对象</param>
        /// <param name="obj">数据来源对象</param>
        public static void EntityToHashObject<T>(IHashObject data, T obj)
        {
            if (obj == null)
            {
                data = new HashObject();
                return;
            }
            if (data == null) data = new HashObject();

            // Properties come from obj's runtime type, so a derived object adds its own properties
            // even when T is a base type.
            Type type = obj.GetType();
            foreach (PropertyInfo p in type.GetProperties())
            {
                data[p.Name] = p.GetValue(obj, null);
            }
        }

        /// <summary>
        /// 实体类转换为HashObjectList类
        /// </summary>
        /// <typeparam name="T">实体类类型</typeparam>
        /// <param name="obj">数据来源集合对象</param>
        public static IHashObjectList ListToHashObjectList<T>(IEnumerable<T> obj)
        {
            // A null source gives an empty list, not null. Each item becomes a new HashObject
            // keyed by the public property names of that item's runtime type.
            IHashObjectList list = new HashObjectList();
            if (obj == null)
            {
                return list;
            }
            foreach (T item in obj)
            {
                HashObject data = new HashObject();

                Type type = item.GetType();
                foreach (PropertyInfo p in type.GetProperties())
                {
                    data[p.Name] = p.GetValue(item, null);
                }

                list.Add(data);
            }

            return list;
        }

        /// <summary>
        /// 字段属性值转换,数据赋值操作
        /// </summary>
        /// <typeparam name="T">目标实体类类型</typeparam>
        /// <param name="data">数据来源对象</param>
        /// <param name="obj">目标数据对象</param>
        public static void ConvertFields<T>(IHashObject data, T obj)
        {
            if (data == null)
            {
                return;
            }

            // Only public fields of obj's runtime type are filled, each from the key that matches
            // its name exactly or in all lowercase. Null and DBNull values are skipped, leaving
            // the field as it was.
            Type type = obj.GetType();
            foreach (FieldInfo p in type.GetFields())
            {
                string keyLower = p.Name.ToLower();

                if (!data.ContainsKey(keyLower) && !data.ContainsKey(p.Name))
                {
                    continue;
                }
                try
                {
                    if (string.IsNullOrEmpty(GetHashKey(data, p)))
                    {
                        continue;
                    }

                    // GetHashKey prefers the exact name, so a field Name with both "Name" and
                    // "name" keys reads "Name".
                    object val = data[GetHashKey(data, p)];

                    if (val == null || val.GetType() == typeof(DBNull))
                    {
                        continue;
                    }

                    Type srcType = val.GetType();
                    Type targetType = p.FieldType;
                    if (srcType == targetType || (val is int && p.FieldType.Name.ToLower() == "boolean"))
                    {
                        p.SetValue(obj, Convert.ChangeType(val, targetType));
                    }
                    else
                    {
                        //日期类型特殊处理。
                        if (srcType == typeof(DateTime) && targetType == typeof(string))
                        {
                            // Dates copied into string fields keep only the day part, in
                            // yyyy-MM-dd form.
                            p.SetValue(obj, Convert.ToDateTime(val).ToString("yyyy-MM-dd"));
                        }
                        //枚举类型,例如: Model.Consts.DeleteOperationModel
                        else if (targetType.IsEnum)
                        {
                            // Any value reaches Enum.ToObject here; an integral value maps to the
                            // enum member, while a string throws and the catch leaves the field
                            // unchanged.
                            p.SetValue(obj, Enum.ToObject(targetType, val));
                        }
                        else
                        {
                            bool success = false;
                            object v = ConvertType(val, p, obj, out success);
                            p.SetValue(obj, success ? v : Convert.ChangeType(val, targetType));
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// 属性值转换,数据赋值操作
        /// </summary>
        /// <typeparam name="T">目标实体类类型</typeparam>
        /// <param name="data">数据来源对象</param>
        /// <param name="obj">目标数据对象</param>
        public static void ConvertProperties<T>(IHashObject data, T obj)
        {
            if (data == null)
            {
                return;
            }

            // Mirrors ConvertFields for public properties, so the same key lookup, skip rules and
            // conversions apply. E.g. data {"age": "30"} fills an int Age with 30 via
            // int.TryParse, while "abc" leaves Age at its current value.
            Type type = obj.GetType();
            foreach (PropertyInfo p in type.GetProperties())
            {
                string keyLower = p.Name.ToLower();

                if (!data.ContainsKey(keyLower) && !data.ContainsKey(p.Name))
                {
                    continue;
                }
                try
                {
                    string key = GetHashKey(data, p);
                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }

                    object val = data[key];

                    if (val == null || val.GetType() == typeof(DBNull))
                    {
                        continue;
                    }

                    Type srcType = val.GetType();
                    Type targetType = p.PropertyType;
                    if (srcType == targetType || (val is int && p.PropertyType.Name.ToLower() == "boolean"))
                    {
                        p.SetValue(obj, Convert.ChangeType(val, targetType), null);
                    }
                    else
                    {
                        //日期类型特殊处理。
                        if (srcType == typeof(DateTime) && targetType == typeof(string))
                        {
                            p.SetValue(obj, Convert.ToDateTime(val).ToString("yyyy-MM-dd"), null);
                        }
                        //枚举类型,例如: Model.Consts.DeleteOperationModel
                        else if (targetType.IsEnum)
                        {
                            p.SetValue(obj, Enum.ToObject(targetType, val), null);
                        }
                        else
                        {
                            bool success = false;
                            object v = ConvertType(val, p, obj, out success);
                            // Properties without a setter throw in SetValue and are skipped by the
                            // catch.
                            p.SetValue(obj, success ? v : Convert.ChangeType(val, targetType), null);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// 将对象转换为HashObject对象
        /// </summary>
        /// <param name="param">对象来源</param>
        /// <returns></returns>
        public static IHashObject ConvertNameValueCollection(NameValueCollection param)
        {
            // Null or empty input gives an empty HashObject. Entries with a null or empty key are
            // skipped. A key with several values gets them joined by commas, as
            // NameValueCollection's indexer returns them, so a=1&a=2 gives "1,2".
            IHashObject data = new HashObject();

            if (param != null && param.Count > 0)
            {
                foreach (string keyName in param.AllKeys)
                {
                    if (!string.IsNullOrEmpty(keyName))
                    {
                        data.Add(keyName, param[keyName]);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// 将hash中的值转换到字段类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val"></param>
        /// <param name="fieldInfo"></param>
        /// <returns></returns>
        private static object ConvertType<T>(object val, FieldInfo fieldInfo, T obj, out bool parseSuccess)
        {
            // parseSuccess starts true and turns false only when the target type has no
            // TryParse(string, out T), which tells the caller to fall back to Convert.ChangeType.
            // A parse that fails still reports success but returns the member's current value, so
            // the caller's assignment changes nothing.
            parseSuccess = true;
            Type propertyType = fieldInfo.FieldType;
            if (val == null)
            {
                return null;
            }

            if (propertyType.IsGenericType)
            {
                // A generic target such as int? is reduced to its first type argument, so int's
                // TryParse does the parsing.
                propertyType = propertyType.GetGenericArguments()[0];
            }
            if (propertyType.Name.ToLower() == "string")
            {
                return val.ToString();
            }

            // Looks for a public static TryParse that takes a string and a by-ref of the target
            // type; a type without one makes this return null.
            var p = propertyType.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, Type.DefaultBinder, new Type[] { typeof(string), propertyType.MakeByRefType() }, new ParameterModifier[] { new ParameterModifier(2) });
            if (p == null)
            {
                parseSuccess = false;
                return null;
            }
            // The second array slot is the out argument, and Invoke writes the parsed value back
            // into objArray[1]. A bool target gets "1" and "0" turned into "true" and "false"
            // first. Any bool source becomes "1" or "0", so true into an int gives 1.
            object[] objArray = new object[] { propertyType == typeof(bool) ? ConvertValueToBoolString(val) : ConvertValueToString(val), Activator.CreateInstance(propertyType) };
            bool flag = (bool)p.Invoke(null, objArray);
            if (!flag) return fieldInfo.GetValue(obj);
            return objArray[1];
        }

        /// <summary>
        /// 将hash中的值转换到字段类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val"></param>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        private static object ConvertType<T>(object val, PropertyInfo propertyInfo, T obj, out bool parseSuccess)
        {
            // Follows the same steps as the FieldInfo overload, reading the current value through
            // the property getter when parsing fails.
            parseSuccess = true;
            Type propertyType = propertyInfo.PropertyType;
            if (val == null)
            {
                return null;
            }
            if (propertyType.IsGenericType)
            {
                propertyType = propertyType.GetGenericArguments()[0];
            }
            if (propertyType.Name.ToLower() == "string")
            {
                return val.ToString();
            }
            var p = propertyType.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, Type.DefaultBinder, new Type[] { typeof(string), propertyType.MakeByRefType() }, new ParameterModifier[] { new ParameterModifier(2) });
            if (p == null)
            {
                parseSuccess = false;
                return null;
            }
            object[] objArray = new object[] { propertyType == typeof(bool) ? ConvertValueToBoolString(val) : ConvertValueToString(val), Activator.CreateInstance(propertyType) };
            bool flag = (bool)p.Invoke(null, objArray);

            if (!flag) return propertyInfo.GetValue(obj, null);
            return objArray[1];
        }

        /// <summary>
        /// 将值转换为string类型
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static string ConvertValueToString(object val)
        {
            if (val is bool)
            {
                // A bool becomes "1" or "0" before parsing, so true gives 1 for a numeric target;
                // a bool target maps "1" and "0" back to true and false.
                return val.ToString().ToLower() == "true" ? "1" : "0";
            }
            // Other values use their own ToString, so numbers and dates come out in the current
            // culture's format before parsing.
            return val.ToString();
        }

        /// <summary>
        /// 将值转换为bool可解析的string类型
        /// </summary>
        private static string ConvertValueToBoolString(object val)
        {
            // Only exactly "1" and "0" are mapped; other text goes to bool.TryParse unchanged, so
            // "True" parses and "yes" fails. E.g. an int 1 gives "1" and then "true".
            string str = ConvertValueToString(val);
            return str == "1" ? "true" : str == "0" ? "false" : str;
        }

        /// <summary>
        /// 获取hash中的字段名
        /// </summary>
        /// <param name="data">存放数据的hashobject对象</param>
        /// <param name="fieldinfo">获得字段的字段数组</param>
        /// <returns></returns>
        private static string GetHashKey(IHashObject data, MemberInfo fieldinfo)
        {
            // Tries the member name as written, then its all-lowercase form; an empty string means
            // neither ContainsKey call matched.
            if (data.ContainsKey(fieldinfo.Name))
            {
                return fieldinfo.Name;
            }

            string key = fieldinfo.Name.ToLower();
            if (data.ContainsKey(key))
            {
                return key;
            }
            return string.Empty;
        }

        /// <summary>
        /// 复制属性到目标对象
        /// </summary>
        /// <typeparam name="F"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="fObj">来源对象实例</param>
        /// <param name="tObj">目标对象实例</param>
        public static void CopyFormModel<F, T>(F fObj, T tObj)
        {
            // Properties come from the declared types F and T, not the runtime types, and are
            // matched by exact public name. Each property is copied on its own, so a failed
            // conversion or a null tObj only skips that property.
            var fType = typeof(F);
            var tType = typeof(T);
            if (fObj == null)
            {
                return;
            }
            //组装属性赋值
            foreach (PropertyInfo item in fType.GetProperties())
            {
                string propertyName = item.Name;
                //获取目标对象属性信息
                PropertyInfo targetProperty = tType.GetProperty(propertyName);

                if (targetProperty == null)
                {
                    continue;
                }

                try
                {
                    object val = item.GetValue(fObj, null);//源属性值
                    Type targetType = targetProperty.PropertyType;
                    Type fPropertyType = item.PropertyType;
                    //日期类型特殊处理。
                    if (fPropertyType == typeof(DateTime) && targetType == typeof(string))
                    {
                        //日期格式为yyyy-MM-dd
                        targetProperty.SetValue(tObj, Convert.ToDateTime(val).ToString("yyyy-MM-dd"), null);
                    }
                    else if (fPropertyType == typeof(DateTime?))
                    {
                        // A DateTime? source gives "" for null into a string and is copied
                        // unchanged into DateTime?. It sets a DateTime target only when it has a
                        // value, and any other target type is left alone.
                        if (targetType == typeof(string))
                        {
                            targetProperty.SetValue(tObj, (val == null ? string.Empty : Convert.ToDateTime(val).ToString("yyyy-MM-dd")), null);
                        }
                        else if (targetType == typeof(DateTime) && val != null)
                        {
                            targetProperty.SetValue(tObj, Convert.ToDateTime(val), null);
                        }
                        else if (targetType == typeof(DateTime?))
                        {
                            targetProperty.SetValue(tObj, val, null);
                        }
                    }
                    else if (targetType.IsEnum)
                    {
                        // Enum.ToObject needs an integral or enum value; a string or null source
                        // throws, and the target keeps its value.
                        targetProperty.SetValue(tObj, Enum.ToObject(targetType, val), null);
                    }
                    else
                    {
                        // Nullable targets are converted to their underlying type, and a null
                        // source gives null there. E.g. "12" into int? becomes 12 and an int 5
                        // into long becomes 5L. A null into a plain int makes Convert.ChangeType
                        // throw, so that target is left unchanged.
                        targetProperty.SetValue(tObj, (val == null && Nullable.GetUnderlyingType(targetType) != null) ? null : Convert.ChangeType(val, Nullable.GetUnderlyingType(targetType) ?? targetType), null);
                    }
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// 通过反射获取属性值
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <param name="entity">对象实例</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public static object GetPropertyValue(Type type, object entity, string propertyName)
        {
            // Type.GetProperty finds only public properties with this exact name; a missing
            // property and a null value both return null.
            PropertyInfo p = type.GetProperty(propertyName);
            if (p != null)
            {
                return p.GetValue(entity, null);
            }
            return null;
        }

        /// <summary>
        /// 通过反射设置属性值
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <param name="entity">对象实例</param>
        /// <param name="value">赋值内容</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public static void SetPropertyValue(Type type, object entity, object value, string propertyName)
        {
            // A missing public property is ignored silently; a value of the wrong type makes
            // SetValue throw.
            PropertyInfo p = type.GetProperty(propertyName);
            if (p != null)
            {
                p.SetValue(entity, value, null);
            }
        }

        /// <summary>
        /// 通过反射设置字段值
        /// </summary>
        /// <param name="type"></param>
        /// <param name="entity"></param>
        /// <param name="value"></param>
        /// <param name="fieldName"></param>
        public static void SetFieldValue(Type type, object entity, object value, string fieldName)
        {
            // Only non-public instance fields are searched, so a public field with this name is
            // not found and nothing is set.
            FieldInfo p = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (p != null)
            {
                p.SetValue(entity, value);
            }
        }

        /// <summary>
        /// 通过反射调用执行方法
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <param name="entity">对象实例</param>
        /// <param name="param">方法参数</param>
        /// <param name="methodName">方法名</param>
        /// <returns></returns>
        public static void ExcuteMethod(Type type, object entity, object param, string methodName)
        {
            // The method is found by name alone and invoked with exactly one argument; its return
            // value is discarded, and a missing method is ignored.
            MethodInfo p = type.GetMethod(methodName);
            if (p != null)
            {
                p.Invoke(entity, new object[] { param });
            }
        }

        /// <summary>
        /// 生成树结构的数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetMenuList(List<Dictionary<string, object>> dt, string keyName = "MenuID", string parentKeyName = "ParentID"
            , string childrenFieldName = "Children", string parentKeyVal = "0", Action<Dictionary<string, object>> callback = null)
        {
            // Every row must hold parentKeyName. Rows are grouped by the string form of that
            // value, so an int 1 and the text "1" land in the same group. Each row is copied into
            // a new dictionary, so the Children and SonNum keys added later never touch the
            // caller's rows.
            Dictionary<string, List<Dictionary<string, object>>> key2child = new Dictionary<string, List<Dictionary<string, object>>>();
            foreach (Dictionary<string, object> data in dt)
            {
                string key = data[parentKeyName]?.ToString();
                if (!key2child.ContainsKey(key))
                {
                    key2child[key] = new List<Dictionary<string, object>>();
                }
                Dictionary<string, object> cpdata = new Dictionary<string, object>();
                foreach (string key1 in data.Keys)
                {
                    cpdata[key1] = data[key1];
                }
                key2child[key].Add(cpdata);
            }

            // A synthetic root whose key is parentKeyVal gathers the top-level rows, and its
            // Children list is what the method returns. E.g. rows {MenuID 1, ParentID 0, totalsons
            // 1} and {MenuID 2, ParentID 1, totalsons 0} give [row 1], with row 2 in its Children.
            Dictionary<string, object> pnode = new Dictionary<string, object>()
            {
                [keyName] = parentKeyVal
            };
            CreateMenuNode(pnode, key2child, keyName, childrenFieldName, callback);

            //赋值顶节点
            return pnode.GetValue<List<Dictionary<string, object>>>(childrenFieldName);
        }

        /// <summary>
        /// 生成菜单树的节点,递归
        /// </summary>
        /// <param name="pnode">父节点</param>
        /// <param name="dic">数据字典</param>
        public static void CreateMenuNode(Dictionary<string, object> pnode, Dictionary<string, List<Dictionary<string, object>>> dic, string keyName
            , string childrenFieldName = "menu", Action<Dictionary<string, object>> callback = null)
        {
            string key = pnode[keyName]?.ToString();
            // Rows that no other row names as parent return here without a Children or SonNum key.
            if (!dic.ContainsKey(key))
            {
                return;
            }

            List<Dictionary<string, object>> childs = dic[key];

            //设置子节点
            var childrenlst = new List<Dictionary<string, object>>();
            // Children are built depth-first before the filter, so a child's own kept children are
            // known when it is tested.
            foreach (Dictionary<string, object> c in childs)
            {
                //处理子节点的子节点
                CreateMenuNode(c, dic, keyName, childrenFieldName, callback);

                // A child stays when its totalsons reads as 0 or it kept at least one child of its
                // own. A node with totalsons 3 whose children were all dropped is itself dropped,
                // and that can cascade upward.
                if (c.GetValue<int>("totalsons") == 0 || c.GetValue<List<Dictionary<string, object>>>(childrenFieldName, new List<Dictionary<string, object>>()).Count > 0)
                {
                    childrenlst.Add(c);
                }
                // The callback sees each child after its subtree is built, including children the
                // filter dropped.
                callback?.Invoke(c);
            }
            pnode.GetValue<List<Dictionary<string, object>>>(childrenFieldName, new List<Dictionary<string, object>>());
            pnode[childrenFieldName] = childrenlst;
            pnode.GetValue<int>("SonNum", 0);
            // Children is always replaced with the kept list, and SonNum counts only kept
            // children, not the original rows.
            pnode["SonNum"] = childrenlst.Count;
        }
    }
}
