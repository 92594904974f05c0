namespace SellaTix.Utils
{
    /// <summary>
    /// 日志帮助处理类
    /// </summary>
    public class LogUtils
    {
        /// <summary>
        /// 信息
        /// </summary>
        /// <param name="msg"></param>
        public static void Info(string msg)
        {
            // Thin pass-through so callers depend on this class rather than on Carpa logging
            // directly.
            Carpa.Logging.Log.Info(msg);
        }

        /// <summary>
        /// 信息
        /// </summary>
        /// <param name="format">格式</param>
        /// <param name="param">参数</param>
        public static void InfoFormat(string format, params object[] param)
        {
            Carpa.Logging.Log.InfoFormat(format, param);
        }

        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(string msg)
        {
            Carpa.Logging.Log.Error(msg);
        }

        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="format">格式</param>
        /// <param name="param">参数</param>
        public static void ErrorFormat(string format, params object[] param)
        {
            Carpa.Logging.Log.ErrorFormat(format, param);
        }

    }
}
