/*
 * Runs AutoServiceBLL.AutoDeliveryBill on a timer whose period comes from OrderInvSyncMinutes.
 * CreateTimer registers it at start-up when IsAutoUpdateOrderInv is 1 and the minutes are
 * positive. DealOrderInvTimer deletes, resets or creates it after the settings change. Each
 * registration attaches a new instance's handler, and that instance's isExcute flag skips ticks
 * while a run is in progress.
 */
using SellaTix.AutoService.Entity;
using SellaTix.AutoService.Manager;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System;

namespace CallaRa.WinServiceOrder.Manager
{
    public class OrderInvManager
    {
        private bool isExcute = false;

        internal static ServiceTimer CreateTimer()
        {
            ServiceTimer timer = null;
            if (SysConfig.ConfigData.IsAutoUpdateOrderInv == 1 && SysConfig.ConfigData.OrderInvSyncMinutes > 0) //自动结存
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(HandleType.OrderInv);
                if (oldTimer != null)
                {
                    // Returning the registered timer keeps a single timer under
                    // HandleType.OrderInv.
                    return oldTimer;
                }

                // The period is passed as minutes times 60, so 30 minutes gives 1800.
                timer = new ServiceTimer(HandleType.OrderInv, SysConfig.ConfigData.OrderInvSyncMinutes * 60, 0, true);
                timer.EvtHandler += new OrderInvManager().OrderInvHandler;
                ServiceManager.AddTimer(timer);
            }
            return timer;
        }

        private void OrderInvHandler(object sender, TimerEventArgs e)
        {
            if (sender is ServiceTimer)
            {
                ServiceTimer sendTimer = (ServiceTimer)sender;
                // IsRecup ticks run nothing; they collect garbage only when idle.
                if (sendTimer.IsRecup)
                {
                    if (!isExcute)
                    {
                        System.GC.Collect();
                    }
                    return;
                }
            }

            ServiceTimer timer = ServiceManager.GetTimer(HandleType.OrderInv);
            // A timer removed from ServiceManager ends the tick without doing any work.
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
                AutoServiceBLL bll = new AutoServiceBLL();
                bll.AutoDeliveryBill();
            }
            catch
            {
                // The log message is fixed and carries no exception details. The flag is cleared
                // below, so later ticks still run.
                LogUtils.Error("自动结存失败");
            }

            isExcute = false;
        }

        internal static void DealOrderInvTimer()
        {
            HandleType type = HandleType.OrderInv;
            // Either setting at 0 removes the timer.
            if (SysConfig.ConfigData.IsAutoUpdateOrderInv == 0 || SysConfig.ConfigData.OrderInvSyncMinutes == 0)
            {
                ServiceManager.DeleteTimer(type);
            }
            else
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(type);
                if (oldTimer != null)
                {
                    // The existing timer gets 0 and the period in milliseconds, e.g. 30 * 60 *
                    // 1000 = 1800000.
                    oldTimer.stateTimer.Change(0, SysConfig.ConfigData.OrderInvSyncMinutes * 60 * 1000);
                }
                else
                {
                    ServiceTimer timer = new ServiceTimer(type, SysConfig.ConfigData.OrderInvSyncMinutes * 60, 0, true);
                    timer.EvtHandler += new OrderInvManager().OrderInvHandler;
                    ServiceManager.AddTimer(timer);
                }
            }
        }
    }
}
