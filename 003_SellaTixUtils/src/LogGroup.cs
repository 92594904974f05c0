using System;
using System.Threading.Tasks;

namespace SellaTix.Utils
{
    /// <summary>
    /// 日志分组工具类
    /// </summary>
    public class LogGroup
    {
        /// <summary>
        /// 日志分组工具类
        /// </summary>
        public LogGroup() : this(Guid.NewGuid().ToString())
        {
        }

        /// <summary>
        /// 日志分组工具类
        /// </summary>
        /// <param name="groupId"></param>
        public LogGroup(object groupId)
        {
            // A null id falls back to a fresh GUID so every entry of a group always carries some
            // id.
            GroupId = groupId ?? Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 获取日志分组Id
        /// </summary>
        public object GroupId { get; }

        /// <summary>
        /// 获取消息
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private string GetMessage(string format, params object[] args)
        {
            // string.Format throws on braces in format that do not match args, so raw text with
            // "{" must be passed as an argument, not as the format.
            string content = string.Format(format, args);
            return string.Format("日志分组：{0}，{1}", GroupId, content);
        }

        /// <summary>
        /// 信息
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        private void InfoImpl(string format, params object[] args)
        {
            // Every entry is prefixed with the group id so entries from one operation can be found
            // together.
            Carpa.Logging.Log.Info(GetMessage(format, args));
        }

        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        private void ErrorImpl(string format, params object[] args)
        {
            Carpa.Logging.Log.Error(GetMessage(format, args));
        }

        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        private void ErrorImpl(Exception exception, string format, params object[] args)
        {
            Carpa.Logging.Log.Error(GetMessage(format, args), exception);
        }

        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="format">格式化字符模板</param>
        /// <param name="args">格式化参数</param>
        /// <returns></returns>
        public LogGroup Info(string format, params object[] args)
        {
            InfoImpl(format, args);
            return this;
        }

        /// <summary>
        /// 记录信息(异步方式)
        /// </summary>
        /// <param name="format">格式化字符模板</param>
        /// <param name="args">格式化参数</param>
        public LogGroup InfoAsync(string format, params object[] args)
        {
            // Fire-and-forget: the task is not awaited and any exception it raises is unobserved,
            // and entries may appear out of order relative to synchronous calls.
            Task.Factory.StartNew(() => InfoImpl(format, args));
            return this;
        }

        /// <summary>
        /// 接口日志追踪
        /// </summary>
        /// <param name="method">接口名</param>
        /// <param name="param">入参</param>
        /// <param name="result">出参</param>
        /// <returns></returns>
        public LogGroup TraceApi(string method, string param, string result)
        {
            InfoImpl("接口名：{0}，入参：{1}，出参：{2}", method, param, result);
            return this;
        }

        /// <summary>
        /// 接口日志追踪(异步方式)
        /// </summary>
        /// <param name="method">接口名</param>
        /// <param name="param">入参</param>
        /// <param name="result">出参</param>
        /// <returns></returns>
        public LogGroup TraceApiAsync(string method, string param, string result)
        {
            // Arguments are captured by the lambda, so the values logged are those held when the
            // task runs.
            Task.Factory.StartNew(() => InfoImpl("接口名：{0}，入参：{1}，出参：{2}", method, param, result));
            return this;
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="format">格式化字符模板</param>
        /// <param name="args">格式化参数</param>        
        public LogGroup Error(string format, params object[] args)
        {
            ErrorImpl(format, args);
            return this;
        }

        /// <summary>
        /// 记录错误(异步方式)
        /// </summary>
        /// <param name="format">格式化字符模板</param>
        /// <param name="args">格式化参数</param>        
        public LogGroup ErrorAsync(string format, params object[] args)
        {
            Task.Factory.StartNew(() => ErrorImpl(format, args));
            return this;
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="exception">错误日志</param>
        /// <param name="format">格式化字符模板</param>
        /// <param name="args">格式化参数</param>  
        public LogGroup Error(Exception exception, string format, params object[] args)
        {
            ErrorImpl(exception, format, args);
            return this;
        }

        /// <summary>
        /// 记录错误(异步方式)
        /// </summary>
        /// <param name="exception">错误日志</param>
        /// <param name="format">格式化字符模板</param>
        /// <param name="args">格式化参数</param>  
        public LogGroup ErrorAsync(Exception exception, string format, params object[] args)
        {
            // The exception is logged through the same group prefix as the other entries.
            Task.Factory.StartNew(() => ErrorImpl(exception, format, args));
            return this;
        }

    }
}
