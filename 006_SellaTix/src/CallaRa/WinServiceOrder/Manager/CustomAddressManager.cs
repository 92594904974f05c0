/*
 * Runs a background job every five minutes that loads the customer IDs marked for automatic update
 * and has BTypeSetAreaBLL analyse their address info. CreateTimer registers the timer at start-up.
 * DealCustomAddressTimer deletes, resets or creates it after the IsAutoUpdateCustomer setting
 * changes. Both attach the handler of a new manager instance, so each isExcute flag belongs to
 * that one timer.
 */
using SellaTix.AutoService.Entity;
using SellaTix.AutoService.Manager;
using SellaTix.BLL.SysSet;
using SellaTix.BLL.Wms.BTypeUpload;
using SellaTix.Utils;
using System;
using System.Linq;

namespace CallaRa.WinServiceOrder.Manager
{
    public class CustomAddressManager
    {

        /// <summary>
        /// Key under which ServiceManager stores this job's timer. CreateTimer and the handler look
        /// the timer up by this value, while DealCustomAddressTimer uses HandleType.CustomAddress
        /// directly.
        /// </summary>
        private static HandleType handleType = HandleType.CustomAddress;

        private bool isExcute = false;

        /// <summary>
        /// The period is fixed. It is passed as 5 * 60 = 300 to the ServiceTimer constructor and as
        /// 5 * 60 * 1000 = 300000 to stateTimer.Change.
        /// </summary>
        const int customAddressMinutes = 5;

        internal static ServiceTimer CreateTimer()
        {
            ServiceTimer timer = null;
            if (SysConfig.ConfigData.IsAutoUpdateCustomer == 1) //自动更新店铺客户档案
            {
                // An already registered timer is returned unchanged, so calling CreateTimer again
                // does not add a second one.
                ServiceTimer oldTimer = ServiceManager.GetTimer(handleType);
                if (oldTimer != null)
                {
                    return oldTimer;
                }

                timer = new ServiceTimer(handleType, customAddressMinutes * 60, 0, true);
                timer.EvtHandler += new CustomAddressManager().CustomAddressSyncHandler;
                ServiceManager.AddTimer(timer);
            }
            return timer;
        }

        //客户地址同步定时事件
        private void CustomAddressSyncHandler(object sender, TimerEventArgs e)
        {
            if (sender is ServiceTimer)
            {
                ServiceTimer sendTimer = (ServiceTimer)sender;
                // IsRecup ticks do no sync; they only force a garbage collection when no run is in
                // progress.
                if (sendTimer.IsRecup)
                {
                    if (!isExcute)
                    {
                        System.GC.Collect();
                    }
                    return;
                }
            }

            ServiceTimer timer = ServiceManager.GetTimer(handleType);
            // A timer missing from ServiceManager, for example after DeleteTimer, means the job is
            // off, so the tick ends.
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
                LogUtils.Info("自动解析客户地址开始");
                BTypeSetAreaBLL bll = new BTypeSetAreaBLL();
                var onlineBtypeIds = bll.GetBtypeAutoUpdateIds();
                // A null result is logged as an empty list.
                LogUtils.Info("自动解析客户地址BtypeIDs:" + string.Join(",", onlineBtypeIds ?? new string[0]));
                if (onlineBtypeIds != null && onlineBtypeIds.Any())
                {
                    bll.AnalysisCustomInfo(onlineBtypeIds.ToList(), "Custom");
                }
            }
            catch (Exception ex)
            {
                LogUtils.Error("自动解析客户地址失败" + ex.ToString());
            }

            // The flag is cleared after the catch, so a failed run does not block the next tick.
            isExcute = false;
        }

        internal static void DealCustomAddressTimer()
        {
            HandleType type = HandleType.CustomAddress;
            // A setting of 0 removes the timer; any other value keeps or creates one.
            if (SysConfig.ConfigData.IsAutoUpdateCustomer == 0)
            {
                ServiceManager.DeleteTimer(type);
            }
            else
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(type);
                if (oldTimer != null)
                {
                    // The registered timer is reused, with 0 and the five-minute period in
                    // milliseconds passed to stateTimer.Change.
                    oldTimer.stateTimer.Change(0, customAddressMinutes * 60 * 1000);
                }
                else
                {
                    ServiceTimer timer = new ServiceTimer(type, customAddressMinutes * 60, 0, true);
                    timer.EvtHandler += new CustomAddressManager().CustomAddressSyncHandler;
                    ServiceManager.AddTimer(timer);
                }
            }
        }
    }
}
