/*
 * Creates an instance of T by reflection, but only when the given type carries this attribute,
 * either directly or through inheritance, since GetCustomAttributes is called with inherit set to
 * true.
 */
using System;
using System.Reflection;

namespace SellaTix.BLL
{
    /// <summary>
    /// 特性：用于自动创建DAL
    /// </summary>
    public class AutoCreateDALAttribute : Attribute
    {
        public AutoCreateDALAttribute()
        {
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tp"></param>
        /// <returns></returns>
        public static T CreateInstall<T>(Type tp)
        {
            //获取自定义特性
            object[] matts = tp.GetCustomAttributes(typeof(AutoCreateDALAttribute), true);
            if (matts == null)
            {
                return default(T);
            }
            else
            {
                // With no attribute on tp, the caller gets null for a reference type T, or T's
                // zero value otherwise.
                if (matts.Length == 0)
                {
                    return default(T);
                }
                // The new object is of type T, not tp, and T needs a public parameterless
                // constructor or Activator throws.
                return Activator.CreateInstance<T>();
            }
        }
    }
}
