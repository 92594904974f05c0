/*
 * Lazily created single manager that resolves system-setting logic objects from the StructureMap
 * container. The BusinessType member's name is the named-instance key. The static CreateInstall
 * forwards to the shared instance, and None is rejected with an exception before any lookup.
 */
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using StructureMap;
using System;

namespace SellaTix.BLL
{
    public class SysSetManager
    {
        private static SysSetManager instance = null;
        private static readonly object lockInstall = new object();

        public static SysSetManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check inside the lock keeps two racing threads from both
                    // creating an instance.
                    lock (lockInstall)
                    {
                        if (instance == null)
                        {
                            instance = new SysSetManager();
                        }
                    }
                }
                return instance;
            }
        }

        public virtual ISysSetBLL<QModel> InvokeFactory<QModel>(BusinessType type)
            where QModel : class
        {
            if (type == BusinessType.None)
            {
                throw new Exception("未实现");
            }
            var name = Enum.GetName(typeof(BusinessType), type);
            // Returns what is registered under that name for ISysSetBLL of the requested model
            // type, so such a registration must exist.
            return ObjectFactory.GetNamedInstance<ISysSetBLL<QModel>>(name);
        }

        public static ISysSetBLL<QModel> CreateInstall<QModel>(BusinessType type) where QModel : class
        {
            return Instance.InvokeFactory<QModel>(type);
        }
    }
}
