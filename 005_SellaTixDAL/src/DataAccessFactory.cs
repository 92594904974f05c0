/*
 * Resolves data-access objects for the configured ERP product through StructureMap. CreateDAL
 * reads DefaultSetting.Product and passes it to the single factory instance, which is built
 * lazily. CreateDALInstance then looks up the registration named after that enum value. A product
 * of None raises an exception. A failed lookup is logged and turned into a default value, so for
 * interface types callers get null rather than an exception.
 */
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using StructureMap;
using System;

namespace SellaTix.DAL
{
    /// <summary>
    /// 数据层工厂类
    /// </summary>
    public class DataAccessFactory
    {
        #region 构造

        /// <summary>
        /// 隐藏构造方法
        /// </summary>
        private DataAccessFactory() { }

        #endregion


        #region 单例

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        static DataAccessFactory instance = null;
        static readonly object lockInstall = new object();
        private static DataAccessFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check inside the lock stops two threads that both passed the
                    // first check from each creating an instance.
                    lock (lockInstall)
                    {
                        if (instance == null)
                        {
                            instance = new DataAccessFactory();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

    
        #region 创建DAL层

        /// <summary>
        /// 创建DAL层对象
        /// </summary>
        /// <typeparam name="T">创建的DAL对象类型 一般是继承自IDataAccessDAL的接口</typeparam>
        /// <param name="product">ERP产品类型</param>
        /// <returns></returns>
        private T CreateDALInstance<T>(ERPProduct product) where T : IDataAccessDAL
        {
            if (product == ERPProduct.None) throw new Exception("未实现的ERP产品");
            try
            {
                // The registration key is the enum member's name, so each implementation must be
                // registered in the container under exactly that name.
                return ObjectFactory.GetNamedInstance<T>(product.ToString());
            }
            catch (Exception ex)
            {
                // The full exception text is logged and the error is not rethrown.
                LogUtils.Error(ex.ToString());
                return default(T);
            }
        }

        /// <summary>
        /// 创建DAL层对象
        /// </summary>
        /// <typeparam name="T">创建的DAL对象类型 一般是继承自IDataAccessDAL的接口</typeparam>
        /// <returns></returns>
        public static T CreateDAL<T>() where T : IDataAccessDAL
        {
            //获取默认配置的ERP产品类型
            return Instance.CreateDALInstance<T>(DefaultSetting.Product);
        }
        #endregion
    }
}
