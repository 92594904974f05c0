/*
 * Resolves business-logic implementations from the StructureMap container by name. The
 * BusinessType enum member's name is the named-instance key. One shared manager is created lazily.
 * Callers use the static CreateInstall and CreateTCInstall helpers, which forward to that shared
 * instance.
 */
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using StructureMap;
using System;

namespace SellaTix.BLL
{
    public class BusinessManager
    {
        private static BusinessManager instance = null;
        private static readonly object lockInstall = new object();

        private void ReportManager()
        {
        }

        public static BusinessManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists.
                // The inner test stops two threads that both passed the outer test from each
                // creating a manager.
                if (instance == null)
                {
                    lock (lockInstall)
                    {
                        if (instance == null)
                        {
                            instance = new BusinessManager();
                        }
                    }
                }
                return instance;
            }
        }

        public virtual IBusiness<QModel> InvokeFactory<QModel>(BusinessType type)
            where QModel : BaseQueryParams, new()
        {
            // None is rejected with an exception before any container lookup.
            if (type == BusinessType.None)
            {
                throw new Exception("未实现");
            }
            // A member named X is looked up under the key "X", so the container must hold a
            // registration under that exact name for IBusiness of this query model.
            var name = Enum.GetName(typeof(BusinessType), type);
            return ObjectFactory.GetNamedInstance<IBusiness<QModel>>(name);
        }

        public virtual ITCBusiness InvokeTCFactory(BusinessType type)
        {
            if (type == BusinessType.None)
            {
                throw new Exception("未实现");
            }
            // Same name-based lookup as InvokeFactory, but against ITCBusiness registrations.
            var name = Enum.GetName(typeof(BusinessType), type);
            return ObjectFactory.GetNamedInstance<ITCBusiness>(name);
        }

        public static IBusiness<QModel> CreateInstall<QModel>(BusinessType type) where QModel : BaseQueryParams, new()
        {
            return Instance.InvokeFactory<QModel>(type);
        }

        public static ITCBusiness CreateTCInstall(BusinessType type)
        {
            return Instance.InvokeTCFactory(type);
        }
    }
}
