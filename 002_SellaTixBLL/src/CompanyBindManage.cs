/*
 * Resolves ICompanyBindBLL implementations from the StructureMap container by name, using the
 * CompanyBindType member's name as the instance key. A lazily created singleton does the lookup
 * through the virtual InvokeFactory, and the static CreateInstall forwards to it.
 */
using StructureMap;


namespace SellaTix.BLL
{

    /// <summary>
    /// 工厂接口实现管理
    /// </summary>
    public class CompanyBindManage
    {
        /// <summary>
        /// Created on first access to Instance and then reused for every later call.
        /// </summary>
        private static CompanyBindManage instance = null;

        private static readonly object lockInstall = new object();

        /// <summary>
        /// 获取单例
        /// </summary>
        public static CompanyBindManage Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockInstall)
                    {
                        // This second check inside the lock stops two threads that both saw null
                        // from each creating an instance.
                        if (instance == null)
                        {
                            instance = new CompanyBindManage();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        ///  根据类型来反射构建相应的实例
        /// </summary>
        public virtual Interface.ICompanyBindBLL<QModel> InvokeFactory<QModel>(Model.Enumeration.CompanyBindType type) where QModel : class
        {
            // None is rejected with an exception before any container lookup.
            if (type == Model.Enumeration.CompanyBindType.None)
            {
                throw new System.Exception("未实现");
            }

            // The enum value becomes its member name, which is the key for the named instance; a
            // value not defined in the enum gives null.
            string _type = System.Enum.GetName(typeof(Model.Enumeration.CompanyBindType), type);
            return ObjectFactory.GetNamedInstance<Interface.ICompanyBindBLL<QModel>>(_type);
        }




        /// <summary>
        /// 工厂方法
        /// 根据类型
        /// 返回共同接口
        /// </summary>
        public static Interface.ICompanyBindBLL<QModel> CreateInstall<QModel>(Model.Enumeration.CompanyBindType type) where QModel : class
        {
            // This always runs on the base-class singleton, which is created on first use.
            return Instance.InvokeFactory<QModel>(type);
        }
    }
}
