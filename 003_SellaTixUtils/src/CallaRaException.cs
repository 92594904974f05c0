/*
 * Exception that writes its log text to the Carpa error log as it is built, and keeps that text in
 * ErrorMsg apart from Message. Each constructor except the parameterless one logs once. The
 * two-string form lets the shown Message (showMessage plus a full-width '！') differ from the
 * logged text.
 */
using System;

namespace SellaTix.Utils
{
    /// <summary>
    /// 异常处理类
    /// </summary>
    public class CallaRaException : Exception
    {
        /// <summary>
        /// Logs nothing and leaves ErrorMsg null.
        /// </summary>
        public CallaRaException()
        { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="message">消息</param>
        public CallaRaException(string message)
            : base(message)
        {
            // errorMsg has no initializer and is still null here, so it always takes message; the
            // same holds in the other constructors.
            errorMsg = string.IsNullOrWhiteSpace(errorMsg) ? message : errorMsg;
            Carpa.Logging.Log.Error(errorMsg);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="showMessage">弹窗消息</param>
        /// <param name="message">记录日志消息</param>
        public CallaRaException(string showMessage, string message)
            : base(string.Format("{0}！", showMessage))
        {
            errorMsg = string.IsNullOrWhiteSpace(errorMsg) ? message : errorMsg;
            Carpa.Logging.Log.Error(errorMsg);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="innerException">内异常</param>
        public CallaRaException(string message, Exception innerException)
            : base(message, innerException)
        {
            errorMsg = string.IsNullOrWhiteSpace(errorMsg) ? message : errorMsg;
            Carpa.Logging.Log.Error(errorMsg);
        }

        /// <summary>
        /// 错误消息
        /// </summary>
        private string errorMsg;

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMsg { get { return errorMsg; } }
    }
}
