/*
 * Keeps a 300-second goods synchronization timer registered with ServiceManager while the
 * configured base-sync ways include real-time update or automatic sync. CreateTimer is used at
 * startup and DealGoodsTimer after a configuration change; both wire a fresh GoodsManager's
 * handler to the timer, and DealGoodsTimer removes the timer when both ways are off. Each tick
 * reads a numeric watermark from a data file, passes it to GoodsSyncBLL.AutoSync, and saves the
 * returned value for the next tick.
 */
using SellaTix.AutoService.Entity;
using SellaTix.BLL.Base.Goods;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System;
using System.IO;
using System.Linq;

namespace SellaTix.AutoService.Manager
{
    /// <summary>
    /// 商品同步
    /// </summary>
    public class GoodsManager
    {
        /// <summary>
        /// 是否正在执行
        /// </summary>
        private bool isExecute = false;

        /// <summary>
        /// 商品同步
        /// </summary>
        internal static ServiceTimer CreateTimer()
        {
            ServiceTimer serviceTimer = null;
            // Sync is enabled when the configured BaseSyncWay list contains either value; a null
            // configuration or list makes the test false, so null is returned.
            if (new BaseSyncWay[] { BaseSyncWay.BaseInfoRealTimeUpdate, BaseSyncWay.AutomaticSync }
                .Any(a => SysConfig.ConfigData?.BaseSyncWay?.Any(b => b == a) == true))
            {
                serviceTimer = ServiceManager.GetTimer(HandleType.Goods);
                if (serviceTimer == null)
                {
                    serviceTimer = new ServiceTimer(HandleType.Goods, 300, 0);
                    // Each timer gets its own GoodsManager, so the isExecute flag belongs to that
                    // timer alone.
                    serviceTimer.EvtHandler += new GoodsManager().GoodsHandler;
                    // Registering here means the AddTimer call that ServiceManager.CreateTimer
                    // makes on the returned timer finds it already present and adds nothing.
                    ServiceManager.AddTimer(serviceTimer);
                }
            }
            return serviceTimer;
        }

        /// <summary>
        /// 商品同步处理
        /// </summary>
        private void GoodsHandler(object sender, TimerEventArgs e)
        {
            // DeleteTimer sets IsRecup after taking the timer out of the list; a flagged timer's
            // ticks do no sync and only request a collection when no run is in progress.
            if (sender is ServiceTimer && (sender as ServiceTimer).IsRecup == true)
            {
                if (!isExecute)
                {
                    GC.Collect();
                }
                return;
            }
            ServiceTimer serviceTimer = ServiceManager.GetTimer(HandleType.Goods);
            if (serviceTimer == null)
            {
                if (!isExecute)
                {
                    GC.Collect();
                }
                return;
            }
            // A tick that arrives while a run is still going is dropped, so two runs do not
            // overlap on the same watermark file.
            if (isExecute)
            {
                return;
            }
            isExecute = true;
            try
            {
                DateTime dtStart = DateTime.Now;
                LogUtils.InfoFormat("调用自动同步商品【开始】，开始时间：{0}.", dtStart.ToString("yyyy-MM-dd HH:mm:ss.ffff"));

                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\GoodsIxveRixNumber.bat");

                //最后更新时间
                long xiWaMaxNumber = 0;
                if (File.Exists(path))
                {
                    try
                    {
                        string text = File.ReadAllText(path);
                        if (!string.IsNullOrEmpty(text))
                        {
                            // A missing, empty or unparsable file leaves the watermark at 0,
                            // because TryParse writes 0 on failure, so AutoSync receives 0 on a
                            // first run.
                            long.TryParse(text, out xiWaMaxNumber);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtils.ErrorFormat("自动同步商品，GoodsIxveRixNumber.bat文件读取异常，异常信息：{0}！", ex.ToString());
                    }
                }

                //同步商品
                xiWaMaxNumber = new GoodsSyncBLL().AutoSync(xiWaMaxNumber);

                // Only a positive result is saved: if 12345 is read and AutoSync returns 12400,
                // the file becomes 12400; a return of 0 leaves 12345 for the next tick.
                if (xiWaMaxNumber > 0)
                {
                    try
                    {
                        File.WriteAllText(path, xiWaMaxNumber.ToString());
                    }
                    catch (Exception ex)
                    {
                        LogUtils.ErrorFormat("自动同步商品，GoodsIxveRixNumber.bat文件保存异常，异常信息：{0}！", ex.ToString());
                    }
                }

                DateTime dtEnd = DateTime.Now;
                TimeSpan ts = dtEnd.Subtract(dtStart).Duration();
                LogUtils.InfoFormat("调用自动同步商品【结束】，结束时间：{0}，耗时：{1}:{2}:{3}.{4}",
                    dtEnd.ToString("yyyy-MM-dd HH:mm:ss.ffff"), ts.Hours.ToString("00"), ts.Minutes.ToString("00"),
                    ts.Seconds.ToString("00"), ts.Milliseconds);
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("自动同步商品异常，异常信息：{0}！", ex.ToString());
            }
            // Reached even after a failed sync because the outer catch logs every exception, so
            // later ticks are not blocked.
            isExecute = false;
        }

        /// <summary>
        /// 处理商品同步定时同步
        /// </summary>
        internal static void DealGoodsTimer()
        {
            if (!new BaseSyncWay[] { BaseSyncWay.BaseInfoRealTimeUpdate, BaseSyncWay.AutomaticSync }
                .Any(a => SysConfig.ConfigData?.BaseSyncWay?.Any(b => b == a) == true))
            {
                // DeleteTimer flags the removed timer IsRecup, so its handler stops doing work.
                ServiceManager.DeleteTimer(HandleType.Goods);
            }
            else
            {
                ServiceTimer serviceTimer = ServiceManager.GetTimer(HandleType.Goods);
                if (serviceTimer != null)
                {
                    // An existing timer is restarted with no delay; 300 * 1000 equals the
                    // 300-second constructor period when read as milliseconds.
                    serviceTimer.stateTimer.Change(0, 300 * 1000);
                }
                else
                {
                    serviceTimer = new ServiceTimer(HandleType.Goods, 300, 0);
                    serviceTimer.EvtHandler += new GoodsManager().GoodsHandler;
                    ServiceManager.AddTimer(serviceTimer);
                }
            }
        }
    }
}
