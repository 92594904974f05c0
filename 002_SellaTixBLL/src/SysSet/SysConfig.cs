/*
 * Keeps the system parameters in a process-wide local cache. GetData, also exposed as ConfigData,
 * returns the cached SysSetGridModel; on a miss it loads the settings through
 * SysSetBLL.QueryListData, copies them onto a new model and stores it. The cache instance is
 * created once under lockObject and kept in configDataList under key 0. ClearConfigData stores
 * null so the next read reloads, and the GetConfigValue overloads bypass the cache and forward to
 * a new SysSetBLL.
 */
using System;
using System.Collections.Generic;
using D9.Cache;
using SellaTix.Model.SysSet;
using Carpa.Web.Script;
using SellaTix.Utils;
using Carpa.Logging;

namespace SellaTix.BLL.SysSet
{
    /// <summary>
    /// 运行时设置与参数BLL
    /// </summary>
    public class SysConfig
    {
        #region  字段    ================================================
        /// <summary>
        /// 同步锁
        /// </summary>
        private static readonly object lockObject;
        /// <summary>
        /// Maps a key to its cache holder; GetCacheHelper uses only key 0.
        /// </summary>
        private static IDictionary<int, ConfigObjectItem> configDataList;


        /// <summary>
        /// Value type, so TryGetValue hands back a copy; the cache reference inside it is the
        /// object all callers share.
        /// </summary>
        private struct ConfigObjectItem
        {
            public IDataCache cache;
            public DateTime ExpTime;

        }
        #endregion 字段    ===========================================


        #region   构造    =======================================
        /// <summary>
        /// 构造    
        /// </summary>
        static SysConfig()
        {
            // lockObject must exist before CreateProfileList runs, because that method locks on
            // it.
            lockObject = new object();
            CreateProfileList();
        }
        /// <summary>
        /// 创建数据缓存列表
        /// </summary>
        private static void CreateProfileList()
        {
            if (configDataList == null)
            {
                lock (lockObject)
                {
                    if (configDataList == null)
                    {
                        configDataList = new Dictionary<int, ConfigObjectItem>();
                    }
                }
            }
        }
        #endregion 构造    ======================================

        #region   操作缓存    ===================================
        /// <summary>
        /// 访问数据库获取数据
        /// </summary>
        /// <returns></returns>
        private static SysSetGridModel GetDbData()
        {
            SysSetGridModel model = new SysSetGridModel();
            IHashObject config = new SysSetBLL().QueryListData();
            if (config == null)
            {
                throw new CallaRaException("读取缓存错误，重新登录！", string.Format("缓存失效，重新获取数据库缓存"));
            }
            ConvertUtils.ConvertProperties(config, model);
            return model;
        }
        #endregion 操作缓存    ================================

        #region   方法    =======================================
        /// <summary>
        /// 获取配置缓存
        /// </summary>
        /// <returns></returns>
        private static IDataCache GetCacheHelper()
        {
            ConfigObjectItem temp;
            // Double-checked lookup: the first TryGetValue avoids locking once the entry exists,
            // and the second, under the lock, stops two threads from both adding key 0, which
            // Dictionary.Add would reject with an exception.
            if (!configDataList.TryGetValue(0, out temp))
            {
                lock (lockObject)
                {
                    if (!configDataList.TryGetValue(0, out temp))
                    {
                        temp = new ConfigObjectItem();
                        temp.cache = CacheManager.CreateCache(CacheType.LocalCache, "0", "sys", "config");
                        temp.ExpTime = DateTime.Now.AddMilliseconds(300);
                        configDataList.Add(0, temp);
                    }
                }
            }
            return temp.cache;
        }


        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public static SysSetGridModel GetData()
        {
            SysSetGridModel result = GetCacheHelper().GetData<SysSetGridModel>();

            // On a miss, the database copy is stored and then read back through the cache, so
            // callers receive the cached object; GetDbData throws if the settings query returns
            // null.
            if (result == null)
            {
                GetCacheHelper().SetData(GetDbData());
                result = GetCacheHelper().GetData<SysSetGridModel>();

            }
            return result;
        }
        #endregion 方法    ===================================
        /// <summary>
        /// 配置参数数据信息
        /// </summary>
        public static SysSetGridModel ConfigData
        {
            get
            {
                return GetData();
            }
        }

        /// <summary>
        /// 清除配置
        /// </summary>
        public static void ClearConfigData()
        {
            // Storing null makes the next GetData see a miss and reload from the database.
            GetCacheHelper().SetData(null);
        }

        /// <summary>
        /// 获取配置参数值
        /// </summary>
        /// <returns></returns>
        public static int GetConfigValue(string key)
        {
            // Not cached: each call builds a SysSetBLL and returns its result directly.
            SysSetBLL bll = new SysSetBLL();
            return bll.GetConfigValue(key);
        }

        public static IHashObject GetConfigValue(string[] keys)
        {
            SysSetBLL bll = new SysSetBLL();
            return bll.GetConfigValue(keys);
        }
    }
}
