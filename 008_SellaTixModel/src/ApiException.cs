/*
 * Carries a numeric error code and its own message next to the standard exception message. The int
 * constructor is the only one that sets the code; the enumeration constructor routes into it.
 */
using SellaTix.Model.Enumeration;
using System;

namespace SellaTix.Model
{
    [Serializable]
    public class ApiException : Exception
    {
        private int errorCode;
        public int ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }

        private string errorMsg;
        public string ErrorMsg
        {
            get { return this.errorMsg; }
        }

        public ApiException()
        {
        }

        public ApiException(string message)
            : base(message)
        {
        }

        public ApiException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Casts the StatusCode value to int and chains to the int constructor, so both paths fill
        /// the same fields.
        /// </summary>
        public ApiException(SellaTix.Model.Enumeration.StatusCode errorCode, string errorMsg)
            : this((int)errorCode, errorMsg)
        {

        }

        /// <summary>
        /// Message and ErrorMsg get the same text here. The other constructors leave ErrorCode at 0
        /// and ErrorMsg null.
        /// </summary>
        public ApiException(int errorCode, string errorMsg) :
            base(errorMsg)
        {
            this.errorCode = errorCode;
            this.errorMsg = errorMsg;
        }
    }
}
