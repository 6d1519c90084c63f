/*
 * Samples machine-wide and per-process performance and caches values that are slow or stable to
 * obtain. GetSystemMetrics refreshes a lazily created system monitor and copies its CPU, memory
 * and per-adapter GPU figures into a new SystemMetrics. It picks the busiest adapter as the
 * current one and overlays NVIDIA clock speeds when DeviceUtils reports an NVIDIA card. GetRam and
 * GetVRams query the hardware once and keep the answer in static fields. GetProcessesPerformances
 * keeps one performance monitor per process across calls and disposes the monitors of processes
 * that leave the requested list; failures are logged and whatever was built so far is returned.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Common.Extensions;
using Common.Helpers;
using Common.UI.Helpers;
using Serilog;

namespace Common.UI.Utils
{
    public static class DeviceMonitor
    {
        /// <summary>
        /// Keyed by the Process object, so a new Process instance for an already tracked Id is
        /// re-keyed in GetProcessesPerformances instead of getting a second monitor.
        /// </summary>
        static Dictionary<Process, ProcessPerformanceMonitor> _performanceCounterCacheMap = new();
        
        static ComprehensiveSystemMonitor _comprehensiveSystemMonitor;
        static NVIDIAGPUMonitor _nvidiaGPUMonitor;
        static long _ram = 0;
        static List<string> _vRam = null;
        static SystemMetrics _systemMetrics;
        
        /// <summary>
        /// Each call builds a new result, and the two try blocks are independent: if reading NVIDIA
        /// clocks fails, the list stays empty and the general figures are still filled, just
        /// without clock speeds.
        /// </summary>
        public static SystemMetrics GetSystemMetrics()
        {
            var rst = new SystemMetrics();
            List<NVIDIAGPUInfo> nvidiaGPUInfos = new();
            try
            {
                if (DeviceUtils.HasNvidiaGpu())
                {
                    if (_nvidiaGPUMonitor == null)
                    {
                        _nvidiaGPUMonitor = new NVIDIAGPUMonitor();
                    }
                    nvidiaGPUInfos = NVIDIAGPUMonitor.GetGPUClockInfo();
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "GetSystemMetrics NVIDIAGPUInfo");
            }
            
            try
            {
                if (_comprehensiveSystemMonitor == null)
                {
                    _comprehensiveSystemMonitor = new ComprehensiveSystemMonitor();
                }
                _comprehensiveSystemMonitor.UpdatePerformanceData();
                var systemInfo = _comprehensiveSystemMonitor.CurrentSystemInfo;
                rst.CpuName = systemInfo.Cpu.Name;
                rst.CpuFrequency = systemInfo.Cpu.CurrentClockSpeed;
                rst.CpuUsage = (float)systemInfo.Cpu.Utilization;
                rst.MemoryTotal = systemInfo.Memory.TotalPhysicalMemory;
                rst.MemoryUsed = systemInfo.Memory.UsedPhysicalMemory;
                foreach (var systemInfoGpuDevice in systemInfo.GpuDevices)
                {
                    var model = new GpuPerformance
                    {
                        Name = systemInfoGpuDevice.Name,
                        GpuDedicatedMemoryTotal = systemInfoGpuDevice.DedicatedVideoMemory,
                        GpuSharedMemoryTotal = systemInfoGpuDevice.SharedSystemMemory,
                        GpuUsage = (float)systemInfoGpuDevice.CurrentUtilization,
                        Gpu3DUsage = (float)systemInfoGpuDevice.Current3DUtilization,
                        GpuDecodeUsage = (float)systemInfoGpuDevice.CurrentVideoDecodeUtilization,
                        GpuDedicatedMemoryUsed = systemInfoGpuDevice.CurrentDedicatedMemoryUsage,
                        GpuSharedMemoryUsed = systemInfoGpuDevice.CurrentSharedMemoryUsage
                    };
                    // The strict comparison keeps the first of equally busy adapters; with usages
                    // 10, 35 and 35 the second adapter becomes current.
                    if (model.GpuUsage > rst.CurrentGpuPerformance.GpuUsage)
                    {
                        rst.CurrentGpuPerformance = model;
                    }
                    // Two adapters with the same name share one entry, the later one replacing
                    // the earlier.
                    rst.GpuPerformance[model.Name] = model;
                }

                if (nvidiaGPUInfos.Count > 0)
                {
                    foreach (var nvidiaGPUInfo in nvidiaGPUInfos)
                    {
                        // Names are compared case-insensitively, and an NVIDIA entry also fills
                        // the clocks while none are set yet. So one NVIDIA entry whose name
                        // differs from the current adapter still supplies its clocks, while a
                        // later entry with a matching name overwrites them.
                        if (rst.CurrentGpuPerformance.Name.ToLower() == nvidiaGPUInfo.Name.ToLower() || rst.CurrentGpuPerformance.GpuCoreClockCurrent == 0)
                        {
                            rst.CurrentGpuPerformance.GpuCoreClockCurrent = nvidiaGPUInfo.CoreClockCurrent;
                            rst.CurrentGpuPerformance.GpuCoreClockMax = nvidiaGPUInfo.CoreClockMax;
                        }
                    }
                }

                // Stored only when every step succeeded; after an exception the partly filled
                // result is still returned, but this field keeps the previous one.
                _systemMetrics = rst;
            }
            catch (System.Exception e)
            {
                Log.Error(e, "GetSystemMetrics");
            }
            
            return rst;
        }
        
        /// <summary>
        /// The summed capacity in bytes is cached once it is non-zero; a failed query or a zero sum
        /// leaves the field at 0, so the next call queries again.
        /// </summary>
        public static long GetRam()
        {
            if (_ram == 0)
            {
                try
                {
                    using var c = new System.Management.ManagementObjectSearcher("Select * From Win32_PhysicalMemory");
                    long total = 0;
                    // A module whose Capacity is null counts as 0.
                    foreach (var obj in c.Get())
                    {
                        // The capacities of all memory modules are summed; with two 8 GB modules
                        // this gives 16 GB.
                        total +=
                            System.Convert.ToInt64(((System.Management.ManagementObject)obj)["Capacity"] ?? 0);
                    }
                    _ram = total;
                }
                catch (System.Exception e)
                {
                    Log.Error(e, "Error checking RAM");
                }
            }

            return _ram;
        }

        /// <summary>
        /// Returns one "description-bytes" string per adapter; a card with 8 GiB gives its trimmed
        /// description followed by "-8589934592". The list is cached after success, and if DXGI
        /// throws, null is returned and the next call retries.
        /// </summary>
        public static List<string> GetVRams()
        {
            if (_vRam == null)
            {
                List<string> gpus = new();
                try
                {
                    var factory = new SharpDX.DXGI.Factory1();
                    var count = factory.GetAdapterCount1();
                    for (var i = 0; i < count; i++)
                    {
                        using var adapter = factory.GetAdapter1(i);
                        var description = adapter.Description1;
                        // Adapters with less than 64 MiB (67,108,864 bytes) of dedicated memory
                        // are skipped.
                        if (description.DedicatedVideoMemory < 64 * 1024 * 1024)
                        {
                            continue;
                        }
                        var item = $"{description.Description.Trim()}-{description.DedicatedVideoMemory}";
                        // Two adapters with the same trimmed description and memory size are
                        // listed once.
                        if (gpus.Contains(item))
                        {
                            continue;
                        }
                        gpus.Add(item);
                    }
                    _vRam = gpus;
                }
                catch (System.Exception e)
                {
                    Log.Error(e, "Error checking VRam");
                }
            }
            
            return _vRam;
        }
        
        /// <summary>
        /// If one process throws, the processes handled before it are returned and the rest are
        /// missing.
        /// </summary>
        public static Dictionary<Process, ProcessPerformance> GetProcessesPerformances(List<Process> processes)
        {
            Dictionary<Process, ProcessPerformance> rst = new();
            try
            {
                // Finds a cached monitor whose process fails IsValid or whose Id is absent from
                // the requested list. The loop disposes and removes such entries one at a time,
                // searching again after each removal because the dictionary cannot change during
                // enumeration. The default pair returned when none are left has a null value,
                // which ends the loop.
                var deprecated = _performanceCounterCacheMap.FirstOrDefault(c => !c.Key.IsValid() || processes.FirstOrDefault(p => p.Id == c.Key.Id) == null);
                while (deprecated.Value != null)
                {
                    deprecated.Value?.Dispose();
                    _performanceCounterCacheMap.Remove(deprecated.Key);
                    deprecated = _performanceCounterCacheMap.FirstOrDefault(c => !c.Key.IsValid() || processes.FirstOrDefault(p => p.Id == c.Key.Id) == null);
                }

                foreach (var process in processes)
                {
                    ProcessPerformanceMonitor? cache = null;
                    if (_performanceCounterCacheMap.ContainsKey(process))
                    {
                        cache = _performanceCounterCacheMap[process];
                    }
                    else
                    {
                        // A different Process object with the same Id takes over the existing
                        // monitor instead of creating a second one; the new key is added before
                        // the old one is removed.
                        var item = _performanceCounterCacheMap.FirstOrDefault(c => c.Key.IsValid() && c.Key.Id == process.Id);
                        cache = item.Value;
                        if (cache != null)
                        {
                            _performanceCounterCacheMap.Add(process, cache);
                            _performanceCounterCacheMap.Remove(item.Key);
                        }
                        else
                        {
                            cache = new ProcessPerformanceMonitor(process);
                            _performanceCounterCacheMap.Add(process, cache);
                        }
                    }
                    rst.Add(process, cache.GetPerformance());
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error GetProcessesPerformances");
            }

            return rst;
        }
    }
}
