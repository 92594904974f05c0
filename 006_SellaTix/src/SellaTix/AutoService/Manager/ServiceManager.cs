/*
 * Keeps a static list of ServiceTimer objects and controls when they are created and removed.
 * Start runs CreateTimer on a new thread, which adds the Public timer and then the timer from each
 * feature manager. Goods and BType timers exist only for the ZKERP product. After a configuration
 * change, DealTimer calls each manager's Deal method to add, restart or remove its timer.
 * DeleteTimer flags a removed timer IsRecup so its handler stops.
 */
using CallaRa.WinServiceOrder.Manager;
using SellaTix.AutoService.Entity;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SellaTix.AutoService.Manager
{
    /// <summary>
    /// 自动服务管理
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// 定时器集合
        /// </summary>
        private static List<ServiceTimer> listTimer = new List<ServiceTimer>();

        /// <summary>
        /// 最后清理时间
        /// </summary>
        private static DateTime? lastClearTime = null;

        /// <summary>
        /// 自动服务管理
        /// </summary>
        public static void Start()
        {
            // Creation runs on a separate thread, so Start returns before any timer is registered.
            Thread thread = new Thread(CreateTimer);
            thread.Start();
        }

        /// <summary>
        /// 通过类型查询定时器
        /// </summary>
        internal static ServiceTimer GetTimer(HandleType type)
        {
            if (listTimer == null || listTimer.Count == 0)
            {
                return null;
            }
            return listTimer.Find((ServiceTimer c) => c.HandleType == type);
        }

        /// <summary>
        /// 定时器处理时间变更调用处理一次，理论上监控同步配置变更时不开服务能同步过来，
        /// 配置修改时调用DealTimer，方法中要判断类型是否配置同步了
        /// </summary>
        public static void DealTimer()
        {
            //单据下载
            OrderDownManager.DealOrderDownTimer();

            //库存同步
            StockSycnManager.DealStockSyncTimer();

            //单据回写
            OrderInvManager.DealOrderInvTimer();

            //客户地址同步
            CustomAddressManager.DealCustomAddressTimer();

            // Goods and BType timers are handled only for ZKERP, as in CreateTimer; for other
            // products nothing here touches them.
            if (DefaultSetting.Product == ERPProduct.ZKERP)
            {
                //商品同步
                GoodsManager.DealGoodsTimer();

                //往来单位（客户，供应商）
                BTypeManager.DealBTypeTimer();
            }
        }

        /// <summary>
        /// 通过服务类型删除定时器
        /// </summary>
        internal static void DeleteTimer(HandleType type)
        {
            if (listTimer == null || listTimer.Count == 0)
            {
                return;
            }
            ServiceTimer serviceTimer = GetTimer(type);
            if (serviceTimer != null)
            {
                // The timer leaves the list before it is flagged, so GetTimer stops returning it
                // and a later DealTimer can register a new one; setting the local variable to null
                // does not change the timer object.
                listTimer.Remove(serviceTimer);
                serviceTimer.IsRecup = true;
                serviceTimer = null;
            }
        }

        /// <summary>
        /// 添加定时器
        /// </summary>
        internal static void AddTimer(ServiceTimer timer)
        {
            if (timer == null)
            {
                return;
            }
            if (listTimer == null)
            {
                listTimer = new List<ServiceTimer>();
            }
            // A timer whose HandleType is already present is dropped silently, so managers that
            // register their own timer can still pass it here.
            if (GetTimer(timer.HandleType) == null)
            {
                listTimer.Add(timer);
            }
        }

        /// <summary>
        /// 创建所有定时器
        /// </summary>
        private static void CreateTimer()
        {
            #region 必备功能定时器
            
            CreatePublicTimer();

            #endregion

            #region 可配置功能定时器

            //订单下载
            AddTimer(OrderDownManager.CreateTimer());

            //库存同步
            AddTimer(StockSycnManager.CreateTimer());

            //单据回写
            AddTimer(OrderInvManager.CreateTimer());

            //客户地址同步
            AddTimer(CustomAddressManager.CreateTimer());

            if (DefaultSetting.Product == ERPProduct.ZKERP)
            {
                //往来单位同步
                AddTimer(BTypeManager.CreateTimer());

                //商品同步
                AddTimer(GoodsManager.CreateTimer());
            }

            #endregion
        }

        /// <summary>
        /// 创建必备功能定时器
        /// </summary>
        private static void CreatePublicTimer()
        {
            // The period is 1 * 60 * 60 = 3600 seconds, the first wait is 60 seconds, and
            // isAllowSync is false; the timer is added without the AddTimer duplicate check.
            ServiceTimer serviceTimer = new ServiceTimer(HandleType.Public, 1 * 60 * 60, 60, false);
            serviceTimer.EvtHandler += PublicTimerHandler;
            listTimer.Add(serviceTimer);
        }

        /// <summary>
        /// 必备功能定时器处理
        /// </summary>
        private static void PublicTimerHandler(object sender, TimerEventArgs e)
        {
            DateTime currentDt = DateTime.Now;
            // Both sides are dates, so the difference is below one whole day only on the same
            // date; after a run earlier today, every later tick returns here.
            if (lastClearTime.HasValue &&
                Math.Floor((currentDt.Date - lastClearTime.Value.Date).TotalDays) < 1)
            {
                return;
            }
            //13点执行，每天13点内第一次服务访问才执行一次
            if (Math.Floor((currentDt - currentDt.Date).TotalHours) != 13)
            {
                return;
            }
            //自动更新业务发票
            if (SysConfig.ConfigData.IsAutoUpdateOrderInv == (int)BoolType.Valid)
            {
                AutoServiceBLL logic = new AutoServiceBLL();
                logic.AutoDeliveryBill();
            }
            // The time is recorded even when the invoice update is off, so the day counts as
            // handled either way.
            lastClearTime = currentDt;
        }
    }
}
