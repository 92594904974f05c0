/*
 * Synchronises BType records every five minutes when the base sync setting includes OrderDown or
 * Timing. Each run reads a saved number from data\BTypeXiWaNumber.bat and passes it to
 * BTypeSyncBLL.AutoSync. The number returned is stored so the next run continues from it, and the
 * run's start, end and duration are logged. CreateTimer registers the timer at start-up and
 * DealBTypeTimer deletes, resets or creates it, each with a new instance whose isExecute flag
 * skips overlapping ticks.
 */
using SellaTix.AutoService.Entity;
using SellaTix.Utils;
using System;
using System.Linq;

namespace SellaTix.AutoService.Manager
{
    using SellaTix.BLL.Base.BType;
    using SellaTix.BLL.SysSet;
    using SellaTix.Model.SysSet;
    using System.IO;

    public class BTypeManager
    {
        /// <summary>
        /// Set during a run on this instance; ticks that arrive meanwhile return.
        /// </summary>
        private bool isExecute = false;

        internal static ServiceTimer CreateTimer()
        {
            ServiceTimer timer = null;
            // True when BaseSyncWay holds OrderDown or Timing. A null ConfigData or BaseSyncWay
            // yields false through ?. and ?? false, so no timer is created.
            if (new BaseSyncWay[] { BaseSyncWay.OrderDown, BaseSyncWay.Timing }
                .Any(a => SysConfig.ConfigData?.BaseSyncWay?.Any(b => b == a) ?? false))
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(HandleType.BType);
                if (oldTimer != null)
                {
                    return oldTimer;
                }

                // Fixed five-minute period, passed as 5 * 60 = 300.
                timer = new ServiceTimer(HandleType.BType, 5 * 60, 0, true);
                timer.EvtHandler += new BTypeManager().BTypeHandler;
                ServiceManager.AddTimer(timer);
            }
            return timer;
        }

        private void BTypeHandler(object sender, TimerEventArgs e)
        {
            if (sender is ServiceTimer)
            {
                ServiceTimer sendTimer = sender as ServiceTimer;
                // IsRecup ticks skip the sync and only collect garbage when idle.
                if (sendTimer.IsRecup)
                {
                    if (!isExecute)
                    {
                        System.GC.Collect();
                    }
                    return;
                }
            }

            ServiceTimer timer = ServiceManager.GetTimer(HandleType.BType);
            // A timer that is no longer registered means the job was turned off.
            if (timer == null)
            {
                if (!isExecute)
                {
                    System.GC.Collect();
                }
                return;
            }
            else if (isExecute)
            {
                return;
            }

            isExecute = true;
            try
            {
                DateTime startTime = DateTime.Now;
                LogUtils.InfoFormat("调用自动同步往来单位【开始】，开始时间：{0}.", startTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"));

                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\BTypeXiWaNumber.bat");
                // AutoSync receives this 0 when the file is missing, empty, unreadable or does not
                // hold a number.
                long xiWaNum = 0;
                if (File.Exists(filePath))
                {
                    try
                    {
                        string xiWaNumStr = File.ReadAllText(filePath);
                        if (!string.IsNullOrEmpty(xiWaNumStr))
                        {
                            // The return value is ignored. On failure TryParse sets xiWaNum to 0.
                            long.TryParse(xiWaNumStr, out xiWaNum);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtils.ErrorFormat("自动同步往来单位，BTypeXiWaNumber.bat文件读取异常，异常信息：{0}！", ex.ToString());
                    }
                }

                // AutoSync returns the number the next run resumes from.
                xiWaNum = new BTypeSyncBLL().AutoSync(xiWaNum);

                // Only a positive result is saved. A 0 or negative return leaves the file's
                // previous value for the next run.
                if (xiWaNum > 0)
                {
                    try
                    {
                        File.WriteAllText(filePath, xiWaNum.ToString());
                    }
                    catch (Exception ex)
                    {
                        LogUtils.ErrorFormat("自动同步往来单位，BTypeXiWaNumber.bat文件保存异常，异常信息：{0}！", ex.ToString());
                    }
                }

                var endTime = DateTime.Now;
                // Duration() keeps the span non-negative even if the clock moves backwards.
                var duration = endTime.Subtract(startTime).Duration();
                // Hours, minutes and seconds are two digits, but milliseconds are not padded, so 1
                // minute 5.007 seconds is logged as 00:01:05.7.
                LogUtils.InfoFormat("调用自动同步往来单位【结束】，结束时间：{0}，耗时：{1}:{2}:{3}.{4}", endTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), duration.Hours.ToString("00"), duration.Minutes.ToString("00"), duration.Seconds.ToString("00"), duration.Milliseconds);
            }
            catch (Exception ex)
            {
                // Catches failures from AutoSync and the logging. File read and write errors are
                // handled by the inner catches.
                LogUtils.ErrorFormat("自动同步往来单位异常，异常信息：{0}！", ex.ToString());
            }
            // Cleared after the catch, so a failed run does not block the next tick.
            isExecute = false;
        }

        internal static void DealBTypeTimer()
        {
            // The same test as in CreateTimer, negated. Without OrderDown or Timing, or with null
            // settings, the timer is deleted.
            if (!new BaseSyncWay[] { BaseSyncWay.OrderDown, BaseSyncWay.Timing }
                .Any(a => SysConfig.ConfigData?.BaseSyncWay?.Any(b => b == a) ?? false))
            {
                ServiceManager.DeleteTimer(HandleType.BType);
            }
            else
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(HandleType.BType);
                if (oldTimer != null)
                {
                    // The existing timer gets 0 and the period in milliseconds, 5 * 60 * 1000 =
                    // 300000.
                    oldTimer.stateTimer.Change(0, 5 * 60 * 1000);
                }
                else
                {
                    ServiceTimer timer = new ServiceTimer(HandleType.BType, 5 * 60, 0, true);
                    timer.EvtHandler += new BTypeManager().BTypeHandler;
                    ServiceManager.AddTimer(timer);
                }
            }
        }
    }
}
