/*
 * Periodically downloads e-shop orders over a time window. Each tick fetches delivered orders and
 * then all after-sale orders, from the last saved end time minus 15 minutes up to now. The
 * window's end is kept in data\Download.dat: GetLastEndTime reads it before the downloads, and
 * SaveEndTime writes it back only after both succeed. CreateTimer and DealOrderDownTimer register
 * the timer from the IsAutoUpdate and SyncMinutes settings, each with a new manager instance whose
 * isExcute flag stops overlapping runs.
 */
using System;
using System.Text;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Entity.Order;
using SellaTix.Utils;
using System.IO;

namespace CallaRa.WinServiceOrder.Manager
{
    using SellaTix.AutoService.Entity;
    using SellaTix.AutoService.Manager;
    using SellaTix.BLL.Order;
    using SellaTix.Model.SysSet;

    public class OrderDownManager
    {
        /// <summary>
        /// Set while a download runs on this instance; ticks that arrive meanwhile return at once.
        /// </summary>
        private bool isExcute = false;

        #region 创建自动同步定时器
        internal static ServiceTimer CreateTimer()
        {
            ServiceTimer timer = null;
            // Both conditions must hold. A SyncMinutes of 0 or less means no timer is created and
            // null is returned.
            if (SysConfig.ConfigData.IsAutoUpdate == 1 && SysConfig.ConfigData.SyncMinutes > 0) //自动下载
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(HandleType.OrderDown);
                if (oldTimer != null)
                {
                    return oldTimer;
                }

                // SyncMinutes is multiplied by 60 for the constructor, so 10 minutes gives 600.
                timer = new ServiceTimer(HandleType.OrderDown, SysConfig.ConfigData.SyncMinutes*60, 0, true);
                timer.EvtHandler += new OrderDownManager().OrderDownHandler;
                ServiceManager.AddTimer(timer);
            }
            return timer;
        }
        #endregion

        #region 定时执行同步事件
        private void OrderDownHandler(object sender, TimerEventArgs e)
        {
            if (sender is ServiceTimer)
            {
                ServiceTimer sendTimer = (ServiceTimer)sender;
                // IsRecup ticks skip the download and only collect garbage when idle.
                if (sendTimer.IsRecup)
                {
                    if (!isExcute)
                    {
                        System.GC.Collect();
                    }
                    return;
                }
            }

            ServiceTimer timer = ServiceManager.GetTimer(HandleType.OrderDown);
            // No registered timer means the job was deleted, so this tick does nothing.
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
            EShopOrderDownloadBLL bll = new EShopOrderDownloadBLL();
            bool downFailed = false;

            // GetLastEndTime sits outside the inner catches, so an exception from it leaves the
            // handler; the finally block still clears the flag.
            DateTime lastEndTime = GetLastEndTime();
            // Starting 15 minutes before the last end makes consecutive windows overlap. With a
            // saved end of 10:00 and a current time of 10:10, the window is 09:45 to 10:10.
            string startTime = StringHelper.FormatDateTime(lastEndTime.AddMinutes(-15));
            // endTime is taken once and used for both requests and for the saved value, so both
            // downloads cover the same window.
            string endTime = StringHelper.FormatDateTime(DateTime.Now);
            LogUtils.InfoFormat("自动下载，开始时间：{0}，结束时间：{1}", startTime, endTime);
            //出库单
            OrderBillNOGetEntity entity = new OrderBillNOGetEntity() {
                EndTime = endTime,
                StartTime = startTime,
                OrderStatus = "delivered"
            };
            // Each download has its own catch, so a failure on delivered orders still lets the
            // after-sale download run.
            try
            {
                bll.AutoDownloadOrder(entity);
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("自动下载发货单失败：{0}，参数：{1}", ex.Message, StringHelper.SerializeJson(entity));
                downFailed = true;
            }
            //售后单
            entity = new OrderBillNOGetEntity() {
                EndTime = endTime,
                StartTime = startTime,
                OrderStatus = "aftsaleall"
            };
            try
            {
                bll.AutoDownloadOrder(entity);
            }
            catch (Exception ex)
            {
                LogUtils.ErrorFormat("自动下载售后单失败：{0}，参数：{1}", ex.Message, StringHelper.SerializeJson(entity));
                downFailed = true;
            }

            // The end time is saved only when both downloads succeed, so a failed window is
            // retried in full.
            if (!downFailed)
            {
                SaveEndTime(endTime);
            }
            }
            finally
            {
                // The flag is always cleared so later ticks can run again.
                isExcute = false;
            }
        }

        /// <summary>
        /// 获取上次结束时间
        /// </summary>
        /// <returns></returns>
        private DateTime GetLastEndTime()
        {
            // Fallback used when the file is missing or its text is not a valid date: SyncMinutes
            // * 5 minutes back from now. For a 10-minute interval that is 50 minutes.
            DateTime lastEndTime = DateTime.Now.AddMinutes(-SysConfig.ConfigData.SyncMinutes * 5);

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\Download.dat");
            if (!File.Exists(file))
            {
                return lastEndTime;
            }
            byte[] data = null;
            using (FileStream stream = new FileStream(file, FileMode.Open))
            {
                data = new byte[stream.Length];
                // The whole file is read as the stored end-time text.
                stream.Read(data, 0, data.Length);
                stream.Close();
            }

            // Decoded with Encoding.Default, the same encoding SaveEndTime writes with.
            string endTime = System.Text.Encoding.Default.GetString(data);
            try
            {
                // A failed conversion is swallowed, and the fallback time is returned.
                lastEndTime = Convert.ToDateTime(endTime);
            }
            catch
            {}
            
            return lastEndTime;
        }

        /// <summary>
        /// 保存结束时间
        /// </summary>
        /// <param name="endTime"></param>
        private void SaveEndTime(string endTime)
        {
            try
            {
                // Same path that GetLastEndTime reads.
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\Download.dat");
                byte[] data = System.Text.Encoding.Default.GetBytes(endTime);
                using (FileStream stream = new FileStream(file, FileMode.OpenOrCreate))
                {
                    // Truncating before writing removes the old text, so a shorter value leaves no
                    // trailing characters behind.
                    stream.SetLength(0L);
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // A write failure is only logged. The next run then reads the previous end time
                // and covers that window again.
                LogUtils.ErrorFormat("保存结束时间{0}报错：{1}", endTime, ex.Message);
            }
        }
        #endregion

        #region 动态处理自动同步
        internal static void DealOrderDownTimer()
        {
            HandleType type = HandleType.OrderDown;
            // Either setting at 0 switches the job off; otherwise the timer is reset or created.
            if (SysConfig.ConfigData.IsAutoUpdate == 0 || SysConfig.ConfigData.SyncMinutes == 0)
            {
                ServiceManager.DeleteTimer(type);
            }
            else
            {
                ServiceTimer oldTimer = ServiceManager.GetTimer(type);
                if (oldTimer != null)
                {
                    // The registered timer is reused with 0 and SyncMinutes in milliseconds, e.g.
                    // 10 * 60 * 1000 = 600000.
                    oldTimer.stateTimer.Change(0, SysConfig.ConfigData.SyncMinutes * 60 * 1000);
                }
                else
                {
                    ServiceTimer timer = new ServiceTimer(type, SysConfig.ConfigData.SyncMinutes * 60, 0, true);
                    timer.EvtHandler += new OrderDownManager().OrderDownHandler;
                    ServiceManager.AddTimer(timer);
                }
            }
        }
        #endregion
    }
}
