/*
 * Helpers shared by the internal and ERP API paths. A static constructor builds the
 * required-parameter name lists from two enums. The module also checks the common parameters, maps
 * method names to ApiName and builds status responses. Further helpers read the request body and
 * write the response through HttpContext, and validate models recursively against their
 * data-annotation attributes.
 */
using System;
using System.Web;
using Carpa.Web.Script;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Api;
using System.ComponentModel;
using SellaTix.Utils;
using System.Collections.Generic;

namespace SellaTix.InternalApi.Utils
{
    public static class ApiUtils
    {
        private const int maxUseRate = 85;
        private static List<string> ERPRequiredParamList;
        private static List<string> RequiredParamList;


        static ApiUtils()
        {
            ERPRequiredParamList = new List<string>();
            RequiredParamList = new List<string>();
            foreach (ERPRequiredParam name in Enum.GetValues(typeof(ERPRequiredParam)))
            {
                // Lowercased so the names match the lowercase keys that the ERP check looks up.
                ERPRequiredParamList.Add(name.ToString().ToLower());
            }
            //必要系统字段
            foreach (RequiredParam name in Enum.GetValues(typeof(RequiredParam)))
            {
                // Kept as enum names because they are later matched against ApiSysParam property
                // names through reflection.
                RequiredParamList.Add(name.ToString());
            }

        }
        public static void CheckCommParamExists(IHashObject requestParams, FormatType format = FormatType.JSON)
        {

            const string MISSING = "缺少必须的参数:{0}";
            const string EMPTY = "参数【{0}】不能为空";
            const string INVALID = "非法的参数: {0}.";


            if (requestParams == null || requestParams.Count <= 0)
            {
                throw new ApiException(StatusCode.Missing_Required_Arguments, "缺少必须的参数");
            }

            foreach (var param in ERPRequiredParamList)
            {
                if (!requestParams.ContainsKey(param))
                {
                    throw new ApiException(StatusCode.Missing_Required_Arguments, string.Format(MISSING, param));
                }

                string val = requestParams.GetValue<string>(param);
                if (string.IsNullOrWhiteSpace(val))
                {
                    throw new ApiException(StatusCode.Required_Arguments_Empty, string.Format(EMPTY, param));
                }

                // After the presence checks, two parameters get type checks. timestamp must parse
                // as a DateTime, and format must equal the endpoint's format ignoring case; for
                // example, format=json passes when format is JSON.
                switch (param)
                {
                    case "timestamp":
                        DateTime? time = requestParams.GetValue<DateTime?>("timestamp");
                        if (!time.HasValue)
                        {
                            throw new ApiException(StatusCode.Invalid_Arguments, string.Format(INVALID, param));
                        }
                        break;
                    case "format":
                        {
                            string formatStr = format.ToString();
                            if (!val.Equals(formatStr, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new ApiException(StatusCode.Invalid_Arguments, string.Format(INVALID, string.Format("{0},暂只支持{1}格式数据", param, formatStr)));
                            }

                            break;
                        }



                }
            }



        }
        public static void CheckCommParamExists(ApiSysParam requestParams)
        {
            const string MISSING = "缺少必须的参数:{0}";
            const string EMPTY = "参数【{0}】不能为空";
            const string INVALID = "非法的参数: {0}.";


            if (requestParams == null)
            {
                throw new ApiException(StatusCode.Missing_Required_Arguments, "缺少必须的参数");
            }

            Type type = typeof(ApiSysParam);

            foreach (var param in RequiredParamList)
            {
                // Each required name must be a public property of ApiSysParam; a missing property
                // is reported as a missing parameter.
                var property = type.GetProperty(param);
                if (property == null)
                {
                    throw new ApiException(StatusCode.Missing_Required_Arguments, string.Format(MISSING, param));
                }

                // A null property value becomes an empty string and so fails the blank check
                // below.
                var val = property.GetValue(requestParams, null)?.ToString()??string.Empty;

                if (string.IsNullOrWhiteSpace(val))
                {
                    throw new ApiException(StatusCode.Required_Arguments_Empty, string.Format(EMPTY, param));
                }
                if (param == "TimeStamp")
                {
                    try
                    {
                        // Parsing is done only to validate; the value itself is discarded.
                        Convert.ToDateTime(val);
                    }
                    catch
                    {
                        throw new ApiException(StatusCode.Invalid_Arguments, string.Format(INVALID, param));
                    }
                }


            }



        }
        internal static IHashObject ValidateAppKey(string appKey)
        {
            return null;
        }

        internal static ApiName GetApiName(object method)
        {
            ApiName api;
            // Dots become underscores and the match ignores case, so "order.get" maps to a member
            // named order_get. Enum.TryParse also accepts numeric strings, and ApiName.None is
            // always rejected.
            if (!Enum.TryParse(method.ToString().Replace(".", "_"), true, out api) || api == ApiName.None)
            {
                throw new ApiException(StatusCode.Invalid_Arguments, string.Format("不支持的方法：{0}", method));
            }
            return api;
        }


        internal static ApiResponse CreateSuceessInfoResponse(string msg)
        {
            return CreateInfoResponse(StatusCode.Suceessed, msg);
        }
        public static ApiResponse CreateInfoResponse(StatusCode statusCode, string msg)
        {
            return CreateInfoResponse((int)statusCode, msg);
        }
        public static ApiResponse CreateInfoResponse(int statusCode, string msg)
        {
            // Every status response built here is a PublicResponse with the given code and
            // message.
            return new PublicResponse()
            {
                Code = statusCode,
                Message = msg
            };
        }

        public static string ReadInputStream()
        {
            //防止Request被倒带（比如在前面某一处执行了Request.SaveAs），导致InputStream无法获取
            HttpContext.Current.Request.InputStream.Seek(0, System.IO.SeekOrigin.Begin);

            string requestStr = string.Empty;
            // Bodies over 1024 × 1024 = 1,048,576 bytes are rejected before any reading.
            if (HttpContext.Current.Request.InputStream.Length > 1024 * 1024)
            {
                throw new ApiException(StatusCode.Too_Many_Elements, string.Format("流量大于1MB"));
            }
            // The body is decoded as UTF-8.
            using (var reader = new System.IO.StreamReader(HttpContext.Current.Request.InputStream, System.Text.Encoding.UTF8))
            {
                requestStr = reader.ReadToEnd();
            }

            return requestStr;
        }

        /// <summary>
        /// Writes the result as UTF-8 JSON and ends the request. Clear drops any output already
        /// buffered, and Flush sends the bytes. SuppressContent then stops further output, and
        /// CompleteRequest skips the remaining pipeline steps.
        /// </summary>
        public static void Respone(string result)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.ContentType = "application/json;charset=utf-8";
            response.Clear();
            response.BufferOutput = true;
            response.ContentEncoding = System.Text.Encoding.UTF8;
            byte[] outputBytes = System.Text.Encoding.UTF8.GetBytes(result);
            response.BinaryWrite(outputBytes);
            response.Flush();
            response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();//中断请求，要不然会报错：无法在发送 HTTP 标头之后设置
        }
        /// <summary>
        /// Properties that hold a BaseModel, or an IList with BaseModel items, are validated
        /// recursively before the property's own Required, MaxLength and Valid attributes are
        /// checked.
        /// </summary>
        internal static void CheckParam(object t)
        {
            //检查对象中指定的对象列表
            foreach (var pi in t.GetType().GetProperties())
            {
                var value = pi.GetValue(t, null);
                if (value is BaseModel)
                {
                    CheckParam(value);
                }

                if (value is System.Collections.IList)
                {
                    foreach (var item in value as System.Collections.IList)
                    {
                        if (item is BaseModel)
                        {
                            CheckParam(item);
                        }
                    }
                }

                var atts = pi.GetCustomAttributes(true);
                foreach (var att in atts)
                {
                    if (att is RequiredAttribute)
                    {
                        CheckAttribute(t, pi, att as RequiredAttribute);

                    }
                    else if (att is MaxLengthAttribute)
                    {
                        CheckAttribute(t, pi, att as MaxLengthAttribute);
                    }
                    else if (att is ValidAttribute)
                    {
                        CheckValidAttribute(t, pi, att as ValidAttribute);
                    }

                }
            }
        }

        private static void CheckAttribute(object t, System.Reflection.PropertyInfo pi, System.ComponentModel.DataAnnotations.ValidationAttribute attr)
        {
            if (!attr.IsValid(pi.GetValue(t, null)))
            {
                var desc = Attribute.GetCustomAttribute(pi, typeof(DescriptionAttribute)) as DescriptionAttribute;
                // The message names the property by its Description attribute when present,
                // otherwise by the property name.
                throw new ApiException(StatusCode.Invalid_Arguments, attr.FormatErrorMessage((desc != null ? desc.Description : pi.Name)));
            }
        }

        private static void CheckValidAttribute(object t, System.Reflection.PropertyInfo pi, System.ComponentModel.DataAnnotations.ValidationAttribute attr)
        {
            var value = pi.GetValue(t, null);
            if (!attr.IsValid(value))
            {

                var desc = Attribute.GetCustomAttribute(pi, typeof(DescriptionAttribute)) as DescriptionAttribute;
                // The formatted message is passed through string.Format again with the property
                // value, so a placeholder left in it receives that value.
                throw new ApiException(StatusCode.Invalid_Arguments, string.Format(attr.FormatErrorMessage((desc != null ? desc.Description : pi.Name)), value.ToString()));
            }
        }
    }
}
