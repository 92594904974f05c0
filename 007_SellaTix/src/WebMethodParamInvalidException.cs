/*
 * Exception for an invalid web method parameter. It adds no members, only the four usual exception
 * constructors that pass their arguments to `Exception`.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SellaTix
{
    /// <summary>
    /// WebMethod参数验证异常类
    /// </summary>
    public class WebMethodParamInvalidException : Exception 
    {
        public WebMethodParamInvalidException() : base() { }
        public WebMethodParamInvalidException(string message) : base(message) { }
        public WebMethodParamInvalidException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// This constructor rebuilds the exception from `SerializationInfo` when it is
        /// deserialized.
        /// </summary>
        protected WebMethodParamInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
