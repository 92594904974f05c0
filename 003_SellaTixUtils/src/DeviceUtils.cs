/*
 * Reports machine load and resources through a shared performance counter and WMI queries, and
 * rejects work when CPU or memory use is above 80 percent. The static constructor primes the CPU
 * counter and caches the processor count and total physical memory once. MemoryAvailable and
 * MemoryCssRate query WMI on every read, while CpuLoad samples the one shared counter.
 * CheckServerUsage and CheckMemoryUsage combine these readings and throw when a limit is exceeded.
 * Instance methods list local disks and processes, and EndProcess kills a process by id.
 */
using Carpa.Logging;
using System;
using System.Collections.Generic;
using System.Management;

namespace SellaTix.Utils
{
    public class DeviceUtils
    {
        /// <summary>
        /// Percent limit for both CPU load and memory use. Memory use is held as a fraction, so it
        /// is multiplied by 100 before it is compared.
        /// </summary>
        private const int maxUseRate = 80;

        private static int m_ProcessorCount = 0;

        /// <summary>
        /// Shared by every caller of CpuLoad; each NextValue call measures from the previous call
        /// made anywhere in the process.
        /// </summary>
        private static System.Diagnostics.PerformanceCounter pcCpuLoad;

        private static long m_PhysicalMemory = 0;

        static DeviceUtils()
        {
            try
            {
                pcCpuLoad = new System.Diagnostics.PerformanceCounter("Processor", "% Processor Time", "_Total");
                pcCpuLoad.MachineName = ".";
                // The first NextValue of a processor-time counter returns 0, so it is called once
                // here and later reads return a real rate.
                pcCpuLoad.NextValue();

                //CPU个数
                m_ProcessorCount = Environment.ProcessorCount;
                //获得物理内存
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Win32_ComputerSystem normally has one instance; if several report a value,
                    // the last one is kept. The value is in bytes.
                    if (mo["TotalPhysicalMemory"] != null)
                    {
                        m_PhysicalMemory = long.Parse(mo["TotalPhysicalMemory"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. If the WMI part fails, m_PhysicalMemory stays 0, which
                // makes MemoryCssRate return zero.
                Log.ErrorFormat("设备辅助类发生异常：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 计算机可用内存（以字节为单位）
        /// </summary>
        public static long MemoryAvailable
        {
            get
            {
                long available = 0;

                // Queries WMI on each read; if no instance carries the value, 0 is returned.
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    if (mo["FreePhysicalMemory"] != null)
                    {
                        // FreePhysicalMemory is reported in kilobytes, hence the factor of 1024 to
                        // get bytes.
                        available = 1024 * long.Parse(mo["FreePhysicalMemory"].ToString());
                    }
                }

                return available;
            }
        }

        public static long PhysicalMemory
        {
            get { return m_PhysicalMemory; }
        }

        /// <summary>
        /// 内存占用率
        /// </summary>
        public static decimal MemoryCssRate
        {
            get
            {
                // Guards the division when total memory could not be read.
                if (PhysicalMemory <= 0) return decimal.Zero;

                // Returns the used fraction, from 0 to 1: with 16 GiB total and 4 GiB free, (16 −
                // 4) / 16 = 0.75.
                return (decimal)(PhysicalMemory - MemoryAvailable) / PhysicalMemory;
            }
        }

        /// <summary>
        /// 获取当前cpu使用率
        /// </summary>
        public static float CpuLoad
        {
            get
            {
                // Percent of all processors, from 0 to 100, over the interval since the counter
                // was last read by any caller.
                return pcCpuLoad.NextValue();
            }
        }

        /// <summary>
        /// 获取当前的所有逻辑驱动器
        /// </summary>
        public List<DiskInfo> GetLogicalDrives()
        {
            List<DiskInfo> list = new List<DiskInfo>();

            ManagementClass mc = new ManagementClass("Win32_LogicalDisk");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // DriveType 3 is a local disk in Win32_LogicalDisk, so removable, network and
                // optical drives are skipped.
                if (int.Parse(mo["DriveType"].ToString()) == 3)
                {
                    DiskInfo info = new DiskInfo
                    {
                        Name = mo["Name"].ToString(),
                        Size = long.Parse(mo["Size"].ToString()),
                        FreeSpace = long.Parse(mo["FreeSpace"].ToString())
                    };
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取指定的逻辑驱动器
        /// </summary>
        public List<DiskInfo> GetLogicalDrives(string driverID)
        {
            List<DiskInfo> list = new List<DiskInfo>();

            // Backslashes and single quotes are escaped so the id stays inside the WQL string
            // literal. Since ":" is appended, pass "C" rather than "C:".
            string safeDriverID = (driverID ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            WqlObjectQuery wql = new WqlObjectQuery(string.Format("SELECT * FROM Win32_LogicalDisk WHERE DeviceID = '{0}:'", safeDriverID));
            ManagementObjectSearcher query = new ManagementObjectSearcher(wql);
            ManagementObjectCollection drivers = query.Get();
            foreach (ManagementObject mo in drivers)
            {
                // Same local-disk filter as the unfiltered overload, so a matching drive of
                // another type yields an empty list.
                if (int.Parse(mo["DriveType"].ToString()) == 3)
                {
                    var info = new DiskInfo
                    {
                        Name = mo["Name"].ToString(),
                        Size = long.Parse(mo["Size"].ToString()),
                        FreeSpace = long.Parse(mo["FreeSpace"].ToString())
                    };
                    list.Add(info);
                }
            }

            return list;
        }

        /// <summary>
        /// 获取当前进程
        /// </summary>
        public List<ProcessInfo> GetProcessInfo()
        {
            List<ProcessInfo> list = new List<ProcessInfo>();
            System.Diagnostics.Process[] pArr = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process item in pArr)
            {
                // Reading processor time or MainModule can throw for processes that have exited or
                // that the caller may not inspect. Such processes are left out of the list instead
                // of failing the call.
                try
                {
                    list.Add(new ProcessInfo()
                    {
                        ID = item.Id,
                        ProcessName = item.ProcessName,
                        TotalMilliseconds = item.TotalProcessorTime.TotalMilliseconds,
                        WorkingSet64 = item.WorkingSet64,
                        FileName = item.MainModule.FileName
                    });
                }
                catch { }
            }
            return list;
        }

        /// <summary>
        /// 获取当前指定进程
        /// </summary>
        public List<ProcessInfo> GetProcessInfo(string processName)
        {
            List<ProcessInfo> list = new List<ProcessInfo>();
            // The name is matched without the file extension, so use "notepad" rather than
            // "notepad.exe".
            System.Diagnostics.Process[] pArr = System.Diagnostics.Process.GetProcessesByName(processName);
            foreach (System.Diagnostics.Process item in pArr)
            {
                try
                {
                    list.Add(new ProcessInfo()
                    {
                        ID = item.Id,
                        ProcessName = item.ProcessName,
                        TotalMilliseconds = item.TotalProcessorTime.TotalMilliseconds,
                        WorkingSet64 = item.WorkingSet64,
                        FileName = item.MainModule.FileName
                    });
                }
                catch { }
            }
            return list;
        }

        /// <summary>
        /// 杀死进程
        /// </summary>
        /// <param name="pid"></param>
        public static void EndProcess(int pid)
        {
            // Any error, such as no process with that id or no right to end it, is swallowed, so
            // the caller gets no sign of failure.
            try
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(pid);
                p.Kill();
            }
            catch { }
        }

        /// <summary>
        /// 检查cpu、内存使用率
        /// </summary>
        public static void CheckServerUsage()
        {
            bool isPass = true;
            try
            {
                float cpuRate = DeviceUtils.CpuLoad;
                if (cpuRate == 100)
                {
                    CheckMemoryUsage();
                    return;
                }

                decimal memeryRate = DeviceUtils.MemoryCssRate;
                // Both limits must hold. CPU at 85 fails; CPU at 50 with memory at 0.82 gives 82 >
                // 80 and fails too.
                isPass = (cpuRate <= maxUseRate && memeryRate * 100 <= maxUseRate);
                if (!isPass)
                {
                    // The memory rate is logged as the raw fraction, not as a percent.
                    Log.InfoFormat("服务器使用情况，cpu占用率：{0}，内存占用率：{1}", cpuRate, memeryRate);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("查看服务器使用情况发生异常：{0}", ex.Message);
            }

            // The throw sits outside the try, so the catch above, which only logs, does not
            // swallow it. A reading that itself fails therefore leaves isPass true and lets the
            // call pass.
            if (!isPass)
            {
                throw new Exception("服务器资源任务繁忙，稍后重试！");
            }
        }

        /// <summary>
        /// 检查cpu、内存使用率
        /// </summary>
        public static void CheckMemoryUsage()
        {
            bool isPass = true;
            try
            {
                decimal memeryRate = DeviceUtils.MemoryCssRate;
                // Same 80 percent limit, applied to memory only.
                isPass = (memeryRate * 100 <= maxUseRate);
                if (!isPass)
                {
                    Log.InfoFormat("服务器使用情况，内存占用率：{0}", memeryRate);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("查看服务器使用情况发生异常：{0}", ex.Message);
            }

            // As above, a failed reading is logged and treated as a pass.
            if (!isPass)
            {
                throw new Exception("服务器资源任务繁忙，稍后重试！");
            }
        }

        #region 实体
        /// <summary>
        /// Drive entry from Win32_LogicalDisk; Size and FreeSpace are in bytes.
        /// </summary>
        public class DiskInfo
        {
            public string Name { get; set; }
            public long Size { get; set; }
            public long FreeSpace { get; set; }
        }

        /// <summary>
        /// Process snapshot: TotalMilliseconds is the total processor time used, WorkingSet64 is
        /// the working set in bytes, and FileName is the path of the main module.
        /// </summary>
        public class ProcessInfo
        {
            public int ID { get; set; }

            public string ProcessName { get; set; }

            public double TotalMilliseconds { get; set; }

            public long WorkingSet64 { get; set; }

            public string FileName { get; set; }
        }
        #endregion

        #region Win32Method
        /// <summary>
        /// Win32 values for GetWindow and GetWindowLong; WS_VISIBLE and WS_BORDER are 0x10000000
        /// and 0x00800000.
        /// </summary>
        const int GW_HWNDFIRST = 0;
        const int GW_HWNDNEXT = 2;
        const int GWL_STYLE = (-16);
        const int WS_VISIBLE = 268435456;
        const int WS_BORDER = 8388608;
        #endregion
    }
}
