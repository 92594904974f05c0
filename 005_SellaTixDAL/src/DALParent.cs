using Carpa.Web.Script;
using SellaTix.Interface;
using System;

namespace SellaTix.DAL
{
    /// <summary>
    /// DAL开放父类
    /// </summary>
    [Serializable]
    public abstract class DALParent : IDataAccessDAL
    {
        /// <summary>
        /// 数据库操作类
        /// </summary>
        public DbHelper Db
        {
            get
            {
                // Instances built with the parameterless or connection-string constructor have no
                // helper. Any DBUtils call on them throws here until Db is assigned.
                if (db == null)
                {
                    throw new NotImplementedException("未实现DbHelper");
                }
                return db;
            }
            set { db = value; }
        }

        /// <summary>
        /// 数据库操作类
        /// </summary>
        private DbHelper db;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DALParent(){}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbHelper">数据库操作类</param>
        public DALParent(DbHelper dbHelper):this()
        {
            db = dbHelper;
        }


        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        protected string ConnString { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public DALParent(string connectionString)
        {
            // This constructor only stores the string and leaves db null, so Db still throws
            // unless it is set afterwards.
            ConnString = connectionString;
        }
    }
}
