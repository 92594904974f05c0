using System;
using System.Threading;

namespace SellaTix.Utils
{
    /// <summary>
    /// 计时器EventArgs
    /// </summary>
    public sealed class TimerEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 自动轮询
    /// </summary>
    public class AutoTimer
    {
        /// <summary>
        /// 绑定事件
        /// </summary>
        public event EventHandler<TimerEventArgs> EvtHandler;

        /// <summary>
        /// 计时器
        /// </summary>
        public Timer stateTimer = null;

        /// <summary>
        /// 轮询状态
        /// </summary>
        int inExecute = 0;

        /// <summary>
        /// 否弃轮询异步
        /// </summary>
        bool isAllowSync = false;

        /// <summary>
        /// 构造定时器（时间单位：秒）
        /// </summary>
        /// <param name="period">时间间隔</param>
        /// <param name="dueTime">延时启动下一次轮询时间</param>
        /// <param name="isAllowSync">是否允许异步，默认否弃异步</param>
        public AutoTimer(long period, long dueTime = 0, bool isAllowSync = false)
        {
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            TimerCallback timerDelegate = TimerCall;

            // Seconds become milliseconds; a negative due time becomes -1 (Timeout.Infinite), so
            // the timer is created but never fires until Change is called. Example: dueTime 5
            // gives 5000 ms.
            dueTime = dueTime >= 0 ? dueTime * 1000 : Timeout.Infinite;
            // A period of zero or less becomes -1, which makes the timer fire once only. Example:
            // period 30 gives a tick every 30000 ms.
            period = period > 0 ? period * 1000 : Timeout.Infinite;

            this.isAllowSync = isAllowSync;
            // The reference to the Timer is held in a field; if it were dropped, the timer could
            // be garbage collected and stop firing.
            stateTimer = new Timer(timerDelegate, autoEvent, dueTime, period);
        }

        /// <summary>
        /// 计时器
        /// </summary>
        private void TimerCall(object arts)
        {
            // Unless overlap is allowed, the exchange lets only one callback run; a tick that
            // arrives while the handler is still running is skipped, not queued.
            if (isAllowSync || Interlocked.Exchange(ref inExecute, 1) == 0)
            {
                OnDownHandler();
                // If a handler throws, this reset never runs, so inExecute stays 1 and every later
                // tick is skipped.
                Interlocked.Exchange(ref inExecute, 0);
            }
        }

        /// <summary>
        /// 事件触发器
        /// </summary>
        private void OnDownHandler()
        {
            if (EvtHandler != null)
            {
                TimerEventArgs e = new TimerEventArgs();
                EvtHandler(this, e);
            }
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        public void Stop()
        {
            // Both -1 values suspend the timer without disposing it, so Change can start it again.
            stateTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// 重定义时间
        /// （时间单位：秒）
        /// </summary>
        /// <param name="period">时间间隔</param>        
        /// <param name="dueTime">延时启动下一次轮询时间</param>
        public void Change(long period, long dueTime = 0)
        {
            // Same seconds-to-milliseconds rule as the constructor: a negative due time or a
            // non-positive period means no further ticks of that kind.
            dueTime = dueTime >= 0 ? dueTime * 1000 : Timeout.Infinite;
            period = period > 0 ? period * 1000 : Timeout.Infinite;
            stateTimer.Change(dueTime, period);
        }
    }
}
