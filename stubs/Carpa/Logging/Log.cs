// Stand-in for Carpa's Log: only the members this project calls.
using System;
using System.IO;

namespace Carpa.Logging
{
    /// <summary>
    /// Writes each line to the console and to Log/yyyy-MM-dd.log under the application's base folder.
    /// </summary>
    public static class Log
    {
        private static readonly object fileLock = new object();

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            Write("INFO", string.Format(format, args));
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(string message, Exception exception)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            Write("ERROR", string.Format(format, args));
        }

        private static void Write(string level, string message)
        {
            DateTime now = DateTime.Now;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", now, level, message);
            Console.WriteLine(line);
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine);
            }
        }
    }
}
