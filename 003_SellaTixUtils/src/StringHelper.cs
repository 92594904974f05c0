/*
 * Static string helpers used across the application. They cover character substitution, JSON and
 * XML serialization, random Base64 tokens, URL and HTML decoding, pinyin initials, width-aware
 * truncation and masking. They also cover date formatting, Unix and DMTF time conversion, Base64
 * and URL encoding, checks that ID lists are numeric, and building a readable SQL string for logs.
 * Only two shared statics exist: a JSON serializer and a Random, which is used under a lock. Most
 * methods return null or whitespace input unchanged. Validation failures throw CallaRaException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using Carpa.Web.Ajax;
using System.IO;
using System.Data.SqlClient;
using Carpa.Web.Script;
using Carpa.Logging;

namespace SellaTix.Utils
{
    /// <summary>
    /// 字串工具类
    /// </summary>
    public static class StringHelper
    {
        #region 字串处理和安全
        /// <summary>
        /// 过滤特殊字符 因为除了%'"\之外的特殊字符并不影响SQL语句的正确性 因此采用替换替换的方法
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string FilterSpecial(string str)
        {
            // Null or whitespace input is returned unchanged.
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            // Each Replace works on the output of the one before it. For example, "it's 1.5"
            // becomes "it＇s 15", with the apostrophe made full-width and the period removed.
            str = str.Replace("'", "＇");
            str = str.Replace("\"", "“");
            str = str.Replace(@"\", @"＼");
            str = str.Replace("<", "＜");
            str = str.Replace(">", "＞");
            str = str.Replace("%", "％");
            str = str.Replace("''", "＇＇");
            str = str.Replace("\"\"", @"＼＂＼＂");
            str = str.Replace(",", "，");
            // Periods are deleted, not replaced, so a decimal such as "3.5" comes out as "35".
            str = str.Replace(".", string.Empty);
            str = str.Replace(">=", "＞＝");
            str = str.Replace("=<", "＝＜");
            return str;
        }
        /// <summary>
        /// A single serializer instance backs both DeserializeJson and SerializeJson for every
        /// caller.
        /// </summary>
        private static JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();

        /// <summary>
        /// 反序列化Json
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public static T DeserializeJson<T>(this string str)
        {
            // An extension method, so it can be called as json.DeserializeJson<T>().
            return serializer.Deserialize<T>(str);
        }

        /// <summary>
        /// 序列化Json
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeJson(this object obj)
        {
            return serializer.Serialize(obj);
        }

        /// <summary>
        /// 反序列化Xml
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public static T DeserializeXml<T>(string str)
        {
            var xs = new XmlSerializer(typeof(T));
            // The input is trimmed so that whitespace before the root element does not stop
            // parsing. A null str throws NullReferenceException.
            using (var sr = new StringReader(str.Trim()))
            {
                return (T)xs.Deserialize(sr);
            }
        }

        /// <summary>
        /// 序列化Xml
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dstEncode"></param>
        /// <returns></returns>
        public static string SerializeXml(this object obj, string dstEncode = "utf-8")
        {
            // 去掉默认命名空间xmlns:xsd和xmlns:xsi
            XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
            // No indentation is used, so the XML comes back on a single line.
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Indent = false;
            // 去掉声明<?xml version="1.0" encoding="utf-8"?>
            setting.OmitXmlDeclaration = true;
            // 设置目标编码
            setting.Encoding = Encoding.GetEncoding(dstEncode);
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriter xmlWriter = XmlWriter.Create(stream, setting);
                // 声明序列化对象
                XmlSerializer xmlser = new XmlSerializer(obj.GetType());
                // 序列化对象
                xmlser.Serialize(xmlWriter, obj, xmlns);
                // Flush moves buffered output into the stream before it is rewound and read.
                // Without it, ReadToEnd could return partial XML.
                xmlWriter.Flush();
                // 没加这句 SaveFileDialog 只能输出部分 XML
                stream.Seek(0, SeekOrigin.Begin);
                // StreamReader detects the encoding from any BOM and otherwise reads with the
                // target encoding.
                using (StreamReader sr = new StreamReader(stream, setting.Encoding))
                {
                    return sr.ReadToEnd();
                }
            }
        }
        #endregion

        #region 生成令牌
        /// <summary>
        /// A single shared Random is used by every caller; calls lock it because System.Random
        /// is not thread-safe.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// 生成无加密作用的随机数
        /// </summary>
        /// <returns></returns>
        public static string GetNonCryptoRandomDataAsBase64(int binaryLength)
        {
            // Returns binaryLength random bytes as Base64, which is 4 characters per 3 bytes
            // rounded up. For example, 16 bytes gives a 24-character string.
            Byte[] buf = new Byte[binaryLength];
            lock (random)
            {
                random.NextBytes(buf);
            }
            return System.Convert.ToBase64String(buf);
        }
        #endregion

        #region 处理字串格式
        /// <summary>
        /// 获取解码后的字串
        /// 先Html解码再Http解码
        /// </summary>
        /// <param name="decodeContent"></param>
        /// <returns></returns>
        public static string HtmlDecode(string decodeContent)
        {
            // Null or whitespace input is returned as is.
            if (string.IsNullOrWhiteSpace(decodeContent))
            {
                return decodeContent;
            }

            // URL decoding runs first and HTML decoding second, so "%26amp%3B" becomes "&amp;" and
            // then "&".
            return HttpUtility.HtmlDecode(HttpUtility.UrlDecode(decodeContent));
        }

        /// <summary>
        /// 只进行Html解码
        /// </summary>
        /// <param name="decodeContent"></param>
        /// <returns></returns>
        public static string HtmlDecodeOnly(string decodeContent)
        {
            // Unlike HtmlDecode, percent sequences are left alone here. Null or whitespace input
            // is returned unchanged.
            if (string.IsNullOrWhiteSpace(decodeContent))
            {
                return decodeContent;
            }

            return HttpUtility.HtmlDecode(decodeContent);
        }
        #endregion

        #region 获取对字串进行加工之后的数据
        /// <summary>
        /// 获取拼音
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static string GetPY(string strText)
        {
            // Each character is passed to GetSpell on its own, so single-byte characters pass
            // through and Chinese characters become an initial letter. The whole result is then
            // lowercased. A null strText throws.
            int len = strText.Length;
            string myStr = string.Empty;
            for (int i = 0; i < len; i++)
            {
                myStr += GetSpell(strText.Substring(i, 1));
            }
            return myStr.ToLower();
        }

        /// <summary>
        /// 对字串进行Trim
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetString(string str)
        {
            // Null or whitespace gives an empty string; any other input is trimmed.
            return string.IsNullOrWhiteSpace(str) ? string.Empty : str.Trim();
        }

        /// <summary>
        /// 根据需要截取头尾的信息
        /// </summary>
        /// <param name="toSub"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string SubString(this string toSub, int length)
        {
            // length is a width budget in which characters above 127 count 2 and all others count
            // 1. If the string has at most length/2 characters, it fits even if every character is
            // wide, so it is returned whole. For example, "ab中文" with length 5 counts a=1, b=2 and
            // 中=4, then 文 would reach 6, so the result is "ab中".
            if (string.IsNullOrEmpty(toSub))
            {
                return string.Empty;
            }

            if (toSub.Length <= length / 2)
            {
                return toSub;
            }

            var chars = toSub.ToCharArray();
            int last = 0;
            System.Text.StringBuilder result = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                // 如果是自负，循环一位
                if (chars[i] > 127)
                {
                    last += 2;
                }
                else
                {
                    last++;
                }
                // 如果循环的字符数超过了需要截取的长度，那么会不再进行增加
                if (last > length)
                {
                    break;
                }
                // 如果循环的字符数少于需要截取的长度，那么进行追加
                result.Append(chars[i]);
            }

            return result.ToString();
        }

        /// <summary>
        /// 把字串转换成数字
        /// </summary>
        /// <param name="str"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static decimal ConvertToDecimal(string str, decimal defaultValue = 0)
        {
            decimal result = default(decimal);
            // Parsing uses decimal.TryParse with the current culture. Null, whitespace or
            // unparsable text such as "abc" gives defaultValue.
            return !string.IsNullOrWhiteSpace(str) && decimal.TryParse(str, out result)
                ? result
                : defaultValue;
        }

        /// <summary>
        /// 混淆字串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="startLength"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static string ConfuseString(string str, int startLength = 1, int interval = 3)
        {
            // The input is returned unmasked when it is null or whitespace, has one character, or
            // has startLength out of range, and also when interval is 0 or less.
            if (string.IsNullOrWhiteSpace(str) || str.Length == 1 || startLength < 0 || interval <= 0 || startLength >= str.Length)
            {
                return str;
            }
            try
            {
                // The first startLength characters are kept as they are. After that, each block of
                // interval characters has its first character replaced by '*'. For example,
                // "abcdefgh" with the defaults gives "a" then "*cd", "*fg" and "*", so the result
                // is "a*cd*fg*".
                StringBuilder resultSB = new StringBuilder(str.Substring(0, startLength));
                int length = str.Length;
                for (int startIndex = startLength; startIndex < length; startIndex += interval)
                {
                    // The last block may be shorter than interval. A one-character block becomes a
                    // lone "*".
                    string tempStr = startIndex + interval <= length ? str.Substring(startIndex, interval) : str.Substring(startIndex);
                    resultSB.AppendFormat("*{0}", tempStr.Length == 1 ? string.Empty : tempStr.Substring(1));
                }
                return resultSB.ToString();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("混淆字串发生异常:{0}", ex.Message);
                // If masking fails, the error is logged and a bare "*" is returned, so the
                // original text is never returned.
                return "*";
            }
        }
        #endregion

        #region 日期格式字串
        /// <summary>
        /// 自定义的格式化日期
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string FormatDateTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 比较时间相等
        /// </summary>
        /// <param name="time"></param>
        /// <param name="time2"></param>
        /// <returns></returns>
        public static bool CompareDateTime(DateTime time, DateTime time2)
        {
            // The two times count as equal when they match to the millisecond. Ticks below one
            // millisecond and the DateTimeKind are ignored.
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff").Equals(time2.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        /// <summary>
        /// 自定义的格式化日期
        /// yyyy-MM-dd HH:mm:ss.fff
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string FormatDateTimeMS(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// 自定义格式化日期yyyy-MM-dd
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string FormatDate(DateTime time)
        {
            return time.ToString("yyyy-MM-dd");
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 获取拼音的首字母大写
        /// </summary>
        /// <param name="cnChar"></param>
        /// <returns></returns>
        private static string GetSpell(string cnChar)
        {
            // A character that encodes to a single byte in Encoding.Default, such as ASCII, is
            // returned as it is.
            byte[] arrCN = Encoding.Default.GetBytes(cnChar);
            if (arrCN.Length <= 1)
            {
                return cnChar;
            }
            int iCN = arrCN[0];
            int iCN2 = arrCN[1];
            // The first two bytes are combined big-endian into one number, which is looked up in
            // the table below.
            int area = (iCN << 8) + iCN2;
            // The table holds 26 ascending lower bounds, and letter i covers the range from
            // myValue[i] up to but not including the next entry. When two neighbouring entries are
            // equal, that range is empty, so the letter is never returned. For example, indexes 8
            // and 9 are both 48119.
            int[] myValue = new int[]{
            45217,45253,45761,46318,46826,47010,47297,47614,48119,48119,49062,49324,49896,50371,
            50614,50622,50906,51387,51446,52218,52698,52698,52698,52980,53689,54481};

            for (int i = 0; i < 26; i++)
            {
                // The last letter's range ends at 55290 because there is no next table entry.
                int areaValue = 55290;
                if (i != 25) areaValue = myValue[i + 1];
                if (myValue[i] <= area && area < areaValue)
                {
                    // 65 + i gives the ASCII capitals 'A' to 'Z'.
                    return Encoding.Default.GetString(new byte[] { (byte)(65 + i) });
                }
            }
            // A double-byte code outside every range gives "*".
            return "*";
        }
        #endregion

        #region 时间戳和时间之间的转换
        /// <summary>
        /// 将Unix时间戳转换为DateTime类型时间
        /// </summary>
        /// <param name="d">double 型数字</param>
        /// <param name="intervalType">时间单位类型:1-秒,2-毫秒</param>
        /// <returns>DateTime</returns>
        public static DateTime ConvertIntDateTime(long d, int intervalType = 1)
        {
            // The Unix epoch is converted to local time, so the result is a local time.
            // intervalType 2 adds milliseconds, and any other value adds seconds. For example, d =
            // 90 with the default unit gives 1.5 minutes after the local epoch.
            DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            DateTime result = DateTime.MinValue;
            switch (intervalType)
            {
                case 2:
                    result = time.AddMilliseconds(d);
                    break;
                default:
                    result = time.AddSeconds(d);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 将DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time">时间</param>
        /// <param name="intervalType">时间单位类型:1-秒,2-毫秒</param>
        /// <returns>double</returns>
        public static double ConvertDateTimeInt(DateTime time, int intervalType = 1)
        {
            double intResult = 0;
            // This is the inverse of ConvertIntDateTime and measures against the same local epoch.
            // The result keeps fractions: a time 1.5 seconds after the epoch gives 1.5, or 1500
            // with intervalType 2.
            DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            var span = (time - startTime);
            switch (intervalType)
            {
                case 2:
                    intResult = span.TotalMilliseconds;
                    break;
                default:
                    intResult = span.TotalSeconds;
                    break;
            }
            return intResult;
        }
        #endregion

        #region 编码
        /// <summary>
        /// 采用默认编码转换成base64进行传输
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ConvertToBase64(string str, Encoding encode = null)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }

            if (encode == null)
            {
                // The default is UTF-8. For example, "ab" encodes to "YWI=".
                encode = Encoding.UTF8;
            }
            byte[] unCoveredBytes = encode.GetBytes(str);
            return Convert.ToBase64String(unCoveredBytes);
        }

        /// <summary>
        /// 解密base64
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string DecodeBase64(string str, Encoding encode = null)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            if (encode == null)
            {
                encode = Encoding.UTF8;
            }
            // Text that is not valid Base64 makes FromBase64String throw FormatException, which is
            // not caught here.
            byte[] uncoveredBytes = Convert.FromBase64String(str);
            str = encode.GetString(uncoveredBytes);
            return str;
        }

        /// <summary>
        /// Url编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UrlEncode(string str, Encoding encode = null)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            if (encode == null)
            {
                // Unlike the Base64 helpers, the default here is Encoding.Default rather than
                // UTF-8.
                encode = Encoding.Default;
            }
            return HttpUtility.UrlEncode(str, encode);
        }
        #endregion

        #region 计算
        /// <summary>
        /// 保留位数
        /// </summary>
        /// <param name="numer"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static decimal Round(decimal numer, int decimals)
        {
            // Midpoints round away from zero. For example, 2.345 to 2 places gives 2.35, where the
            // default rounding would give 2.34.
            return Math.Round(numer, decimals, MidpointRounding.AwayFromZero);
        }
        #endregion

        /// <summary>
        /// 获取时间字串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static DateTime? GetDMTFTime(string str)
        {
            DateTime? result = null;
            if (string.IsNullOrWhiteSpace(str))
            {
                return result;
            }

            try
            {
                // Parses a DMTF (CIM) datetime string. Any parse failure is swallowed and null is
                // returned.
                result = ManagementDateTimeConverter.ToDateTime(str);
            }
            catch { }
            return result;
        }

        /// <summary>
        /// 获取时间的字串化
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetStringByDMTFTime(DateTime? time)
        {
            string result = string.Empty;
            if (!time.HasValue)
            {
                return result;
            }

            try
            {
                // Any colon in the formatted text, such as the one in the time-zone offset, is
                // removed. A formatting failure leaves the empty string.
                result = time.Value.ToString("yyyyMMddHHmmssfffzzzz").Replace(":", string.Empty);
            }
            catch { }
            return result;
        }
        /// <summary>
        /// 常规基础检测，防止注入
        /// 传入的字串所有都应该是int型的，用此方式检测并转换
        /// 此检测只是简单检测，针对性抛错（CallaRaException）
        /// </summary>
        /// <param name="strList"></param>
        public static void CheckIntStr(List<string> strList)
        {
            // A null or empty list passes. Each item must parse as a long, and long.TryParse
            // accepts surrounding whitespace, so " 12" passes. One bad item throws, and the whole
            // list is put into the message.
            if (strList == null || strList.Count == 0) return;
            foreach (var str in strList)
            {
                long intStr;
                if (!long.TryParse(str, out intStr))
                {
                    throw new CallaRaException("信息不合法", string.Format("INT型List信息不合法：{0}", StringHelper.SerializeJson(strList)));
                }
            }
        }

        /// <summary>
        /// 常规基础检测，防止注入
        /// 传入的字串所有都应该是int型的，用此方式检测
        /// 此方法过滤字串，主要检测是否为安全数据传入
        /// </summary>
        /// <param name="idStr"></param>
        public static void CheckIDStr(string idStr)
        {
            if (string.IsNullOrWhiteSpace(idStr)) return;
            // Each comma-separated part must parse as a long. For example, "1,2,3" passes, while
            // "1,,2" or "1,2," throws because of the empty part.
            var idArray = idStr.Split(',');
            foreach (var str in idArray)
            {
                long intStr;
                if (!long.TryParse(str, out intStr))
                {
                    throw new CallaRaException("信息不合法", string.Format("ID串信息不合法：{0}", idStr));
                }
            }
        }

        /// <summary>
        ///  根据参数化Sql生成非参数化Sql串，用于记录日志
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static string GetNoParameterSql(string sql, DbHelper db)
        {
            // For each parameter of db.Command, its name is used as a regex pattern and every
            // match is replaced by the value. Strings and DateTime values are wrapped in single
            // quotes. For example, "where id=@id and name=@n" with @id=5 and @n="x" becomes "where
            // id=5 and name='x'".
            string result = string.Empty;
            //生成参数
            foreach (DbParameter dp in db.Command.Parameters)
            {
                if (dp.Value is string || (dp.DbType == DbType.DateTime))
                {
                    result = Regex.Replace(sql, dp.ParameterName, "'" + dp.Value.ToString() + "'");
                }
                else
                {
                    result = Regex.Replace(sql, dp.ParameterName, dp.Value.ToString());
                }
                // The next parameter is applied to the already-substituted text, so all the
                // replacements build up in turn.
                sql = result;
            }
            return result;
        }
    }
}
