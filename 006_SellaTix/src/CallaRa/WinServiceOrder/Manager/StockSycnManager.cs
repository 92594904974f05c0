/*
 * Schedules automatic goods stock sync through StockSyncBLL.AutoGoodsStockSync. The job is active
 * when StockSyncWay contains Auto, except in virtual-stock mode with fewer than 10 minutes
 * configured. The period lives in the static periodMinutes: 5 by default, replaced by
 * VirtualStockMinutes in virtual-stock mode. CreateTimer and DealStockSyncTimer both update it
 * before building or changing the timer, and the handler's per-instance isExcute flag skips ticks
 * while a sync is running.
 */
using System;
using System.Linq;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;

namespace CallaRa.WinServiceOrder.Manager
{
    using SellaTix.AutoService.Entity;
    using SellaTix.AutoService.Manager;
    using SellaTix.Model.SysSet;

    public class StockSycnManager
    {
        /// <summary>
        /// Static, so shared by all instances and both static methods; each new timer reads its
        /// current value.
        /// </summary>
        static int periodMinutes = 5;

        private bool isExcute = false;

        internal static ServiceTimer CreateTimer()
        {
            ServiceTimer timer = null;
            // With virtual stock, a VirtualStockMinutes of 8 fails this test and no timer is
            // created, while 15 passes and sets a 15-minute period.
            if (SysConfig.ConfigData.StockSyncWay.Contains(StockSyncWay.Auto) && 
                (SysConfig.ConfigData.StockType != (int)StockType.VirtualStock || SysConfig.ConfigData.VirtualStockMinutes >= 10))
            {
                // This runs before the existing-timer check, so the shared period is updated even
                // when an old timer is returned.
                if (SysConfig.ConfigData.StockType == (int)StockType.VirtualStock)
                {
                    periodMinutes = SysConfig.ConfigData.VirtualStockMinutes;
                }
                ServiceTimer oldTimer = ServiceManager.GetTimer(HandleType.StockSync);
                if (oldTimer != null)
                {
                    return oldTimer;
                }

                timer = new ServiceTimer(HandleType.StockSync, periodMinutes * 60, 0, true);
                timer.EvtHandler += new StockSycnManager().StockSyncHandler;
                ServiceManager.AddTimer(timer);
            }
            return timer;
        }

        private void StockSyncHandler(object sender, TimerEventArgs e)
        {
            if (sender is ServiceTimer)
            {
                ServiceTimer sendTimer = (ServiceTimer)sender;
                // IsRecup ticks do no sync, only a garbage collection when idle.
                if (sendTimer.IsRecup)
                {
                    if (!isExcute)
                    {
                        System.GC.Collect();
                    }
                    return;
                }
            }

            ServiceTimer timer = ServiceManager.GetTimer(HandleType.StockSync);
            // A timer that is no longer registered ends the tick.
            if (timer == null)
            {
                if (!isExcute)
                {
                    System.GC.Collect();
                }
                return;
            }
            else if (isExcute)
            {
                return;
            }

                isExcute = true;
            try
            {
                LogUtils.Info("调用自动同步库存.");
                new SellaTix.BLL.Stocks.StockSyncBLL().AutoGoodsStockSync();
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("调用自动同步库存异常：{0}", ex.Message);
            }

            // Cleared after the catch, so a failed sync does not block later ticks.
            isExcute = false;
        }

        internal static void DealStockSyncTimer()
        {
            HandleType type = HandleType.StockSync;
            // This is the exact inverse of CreateTimer's condition, so the timer is removed
            // whenever CreateTimer would not create one.
            if (!SysConfig.ConfigData.StockSyncWay.Contains(StockSyncWay.Auto) ||
                (SysConfig.ConfigData.StockType == (int)StockType.VirtualStock 
                && SysConfig.ConfigData.VirtualStockMinutes < 10))
            {
                ServiceManager.DeleteTimer(type);
            }
            else
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(type);
                // The shared period is updated first, then used for the existing or the new timer.
                if (SysConfig.ConfigData.StockType == (int)StockType.VirtualStock)
                {
                    periodMinutes = SysConfig.ConfigData.VirtualStockMinutes;
                }
                if (oldTimer != null)
                {
                    // The ServiceTimer's own Change is called with periodMinutes * 60 and 0, e.g.
                    // 900 for 15 minutes.
                    oldTimer.Change(periodMinutes * 60, 0);
                }
                else
                {
                    ServiceTimer timer = new ServiceTimer(type, periodMinutes * 60, 0, true);
                    timer.EvtHandler += new StockSycnManager().StockSyncHandler;
                    ServiceManager.AddTimer(timer);
                }
            }
        }
    }
}
