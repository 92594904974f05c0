/*
 * Supplies the database connection string for the business layer. On first use it reads
 * bin\DBConfig.bat under the application base directory and flips the high bit of every byte. It
 * then decodes the result with the system default encoding and caches it in a static field for the
 * rest of the process.
 */
using SellaTix.Utils;
using System.IO;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using System.Collections.Generic;
using System;
using System.Text;
using System.Data;
using StructureMap;
using SellaTix.Model.Model;

namespace SellaTix.BLL
{
    public class DBManager
    {
        private static string connectString;

        public static string ConnectString
        {
            get
            {
                // A missing file throws before anything is cached, so the next access tries the
                // file again.
                if (connectString == null)
                {
                    var url = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"bin\DBConfig.bat");
                    if (!File.Exists(url))
                    {
                        throw new CallaRaException("未配置业务同步中心需要访问的数据库");
                    }

                    List<DBConnection> dbs = new List<DBConnection>();
                    byte[] buffer = null;
                    // FileShare.ReadWrite allows the read while another process has the file open
                    // for writing.
                    using (FileStream fStream = new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        buffer = new byte[fStream.Length];
                        fStream.Read(buffer, 0, buffer.Length);
                        fStream.Close();
                    }

                    for (int i = 0; i < buffer.Length; i++)
                    {
                        var cy = buffer[i];
                        // XOR with 128 toggles only the top bit of each byte. Applying it twice
                        // restores the byte, which is why encry uses the same loop.
                        buffer[i] = (byte)(cy ^ 128);
                    }
                    connectString = Encoding.Default.GetString(buffer);

                    // An empty file decodes to an empty string, which is rejected here.
                    if (string.IsNullOrEmpty(connectString))
                    {
                        throw new CallaRaException("未配置业务同步中心需要访问的数据库");
                    }
                }
                return connectString;
            }
        }
        /// <summary>
        /// Applies the same bit flip to a string, giving text in the form ConnectString reads back.
        /// </summary>
        private string encry(string str)
        {
            byte[] buffer = Encoding.Default.GetBytes(str);
            for (int i = 0; i < buffer.Length; i++)
            {
                var cy = buffer[i];
                buffer[i] = (byte)(cy ^ 128);
            }
            return Encoding.Default.GetString(buffer);
        }
    }
}
