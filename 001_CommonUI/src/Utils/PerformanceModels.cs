using System.Collections.Generic;

namespace Common.UI.Utils
{
    /// <summary>
    /// System-wide CPU, memory and per-adapter GPU figures (DeviceMonitor.GetSystemMetrics).
    /// Memory in bytes, usage in percent, CPU frequency in MHz.
    /// </summary>
    public class SystemMetrics
    {
        public string CpuName { get; set; } = string.Empty;
        public double CpuFrequency { get; set; }
        public float CpuUsage { get; set; }
        public long MemoryTotal { get; set; }
        public long MemoryUsed { get; set; }

        /// <summary>
        /// The adapter with the highest usage.
        /// </summary>
        public GpuPerformance CurrentGpuPerformance { get; set; } = new();

        /// <summary>
        /// Every adapter, by name.
        /// </summary>
        public Dictionary<string, GpuPerformance> GpuPerformance { get; set; } = new();
    }

    /// <summary>
    /// One GPU adapter's usage (percent), memory (bytes) and core clocks (MHz).
    /// </summary>
    public class GpuPerformance
    {
        public string Name { get; set; } = string.Empty;
        public float GpuUsage { get; set; }
        public float Gpu3DUsage { get; set; }
        public float GpuDecodeUsage { get; set; }
        public long GpuDedicatedMemoryTotal { get; set; }
        public long GpuDedicatedMemoryUsed { get; set; }
        public long GpuSharedMemoryTotal { get; set; }
        public long GpuSharedMemoryUsed { get; set; }
        public int GpuCoreClockCurrent { get; set; }
        public int GpuCoreClockMax { get; set; }
    }

    /// <summary>
    /// One process's CPU (percent of the machine), memory (bytes) and GPU use; GpuPerformance holds
    /// every raw GPU counter by name.
    /// </summary>
    public class ProcessPerformance
    {
        public float CpuUsage { get; set; }
        public long WorkingSet { get; set; }
        public long PrivateWorkingSet { get; set; }
        public long SharedWorkingSet { get; set; }
        public long CommitSize { get; set; }
        public float GpuUsage { get; set; }
        public float Gpu3DUsage { get; set; }
        public float GpuDecodeUsage { get; set; }
        public long GpuDedicatedMemoryUsed { get; set; }
        public long GpuSharedMemoryUsed { get; set; }
        public Dictionary<string, double> GpuPerformance { get; set; } = new();
    }
}
