using System.Timers;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;

namespace SellaTix.AutoService.Entity
{
    /// <summary>
    /// 定时器自定实体
    /// </summary>
    public class ServiceTimer:AutoTimer
    {
        /// <summary>
        /// 定时器自定实体初始化
        /// </summary>
        /// <param name="handleType">处理类型</param>
        /// <param name="period">间隔时间(单位：秒)</param>
        /// <param name="dueTime">首次加载需等待时间(单位：秒)</param>
        /// <param name="isAllowSync">是否允许自动同步</param>
        public ServiceTimer(HandleType handleType, long period, long dueTime = 0, bool isAllowSync = true)
            :base(period, dueTime, isAllowSync)
        {
            // Fixed at construction; GetTimer, AddTimer and DeleteTimer all key on this value.
            HandleType = handleType;
        }

        /// <summary>
        /// 处理类型
        /// </summary>
        public HandleType HandleType { get; private set; }
        
        /// <summary>
        /// 是否回收资源
        /// </summary>
        public bool IsRecup { get; set; }
    }
}
