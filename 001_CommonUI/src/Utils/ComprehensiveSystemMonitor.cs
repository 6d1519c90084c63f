/*
 * Collects a one-time hardware inventory of the processor, memory modules and graphics adapters
 * through WMI and DXGI, then refreshes live utilization figures from PDH queries and performance
 * counters each time UpdatePerformanceData is called. Construction runs the inventory and opens
 * two PDH queries. Handles from the first query live in _gpuCounterHandles and feed the
 * per-adapter engine and memory figures; handles from the second live in _gpuMemoryCounterHandles
 * and feed the CPU utilization and clock figures. Adapters are tied to counter paths by a LUID
 * string, built the same way from the DXGI description and from the path text. All results land in
 * one shared SystemInfo object, which UpdatePerformanceData rewrites while holding _syncLock, the
 * same lock the CurrentSystemInfo getter takes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Common.Extensions;
using Serilog;
using SharpDX.DXGI;

namespace Common.UI.Utils;

/// <summary>
/// Comprehensive system monitoring class that provides detailed CPU, GPU, and memory information,
/// including real-time performance metrics.
/// </summary>
public class ComprehensiveSystemMonitor : IDisposable
{
    /// <summary>
    /// Current system information snapshot including all hardware details and performance metrics.
    /// </summary>
    public SystemInfo CurrentSystemInfo
    {
        get
        {
            // Takes _syncLock, so a read waits until any running UpdatePerformanceData finishes,
            // including its 500 ms sleep. The object returned is the live instance that later
            // updates keep writing into, so members read after the lock is released may already
            // hold newer values.
            lock (_syncLock)
            {
                return _currentSystemInfo;
            }
        }
    }

    /// <summary>
    /// Indicates whether the monitor is currently running and collecting performance data.
    /// </summary>
    public bool IsMonitoring => _isMonitoring;
    /// <summary>
    /// Created once and kept for the monitor's lifetime. GetCpuInfo replaces its Cpu member with a
    /// new object, while Memory and GpuDevices are filled in place.
    /// </summary>
    private SystemInfo _currentSystemInfo = new();

    // SharpDX factory for GPU enumeration
    private SharpDX.DXGI.Factory1? _dxgiFactory;

    // PDH counters for CPU utilization and clock speed
    private PdhCounter? _pdhHandler;
    /// <summary>
    /// _pdhHandler and this field are chosen by GetCpu3DCounters from the handles in
    /// _gpuMemoryCounterHandles. Either one stays null when no path matches, and in that case the
    /// matching CPU figure is simply not refreshed.
    /// </summary>
    private PdhCounter? _pdhFrequencyHandler;

    // PDH counters for GPU performance monitoring
    private readonly Dictionary<string, List<PdhCounter>> _gpuEngineCounters = new();
    /// <summary>
    /// The dedicated and shared maps are keyed by LUID string + Strings.KeySeparator + counter
    /// path, so CalculateNvMemoryUsage can pick one adapter's entries with a StartsWith test; the
    /// engine map above is keyed by the LUID alone. None of the three maps is cleared when GPU
    /// state is rebuilt; GetCounter overwrites entries under the same key.
    /// </summary>
    private readonly Dictionary<string, PdhCounter> _gpuMemoryDedicatedCounters = new();
    private readonly Dictionary<string, PdhCounter> _gpuMemorySharedCounters = new();

    // Performance counters for memory metrics
    private PerformanceCounter? _availableMemoryCounter;
    private PerformanceCounter? _committedMemoryCounter;
    private System.Threading.Timer? _monitorTimer;
    /// <summary>
    /// Set by Dispose so that a second call returns at once without closing handles twice.
    /// </summary>
    private bool _isDisposed;
    private bool _isMonitoring;

    #region Private Fields

    // Synchronization lock
    private readonly object _syncLock = new();

    // PDH query handles
    private IntPtr _gpu3DQueryHandle = IntPtr.Zero;
    /// <summary>
    /// Together with _gpu3DQueryHandle, holds an open PDH query handle. IntPtr.Zero means no query
    /// is open, and the cleanup, read and Dispose paths all test for it before closing or
    /// collecting.
    /// </summary>
    private IntPtr _gpuMemoryQueryHandle = IntPtr.Zero;

    // PDH counter handles
    private Dictionary<string, IntPtr> _gpuCounterHandles = new();
    /// <summary>
    /// This map and _gpuCounterHandles link each full counter path to the handle PdhAddCounter
    /// returned in the memory query and the 3D query respectively. The path strings also serve as
    /// the keys of the value dictionaries read back on each update.
    /// </summary>
    private Dictionary<string, IntPtr> _gpuMemoryCounterHandles = new();

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes the system monitor and begins collecting system performance data.
    /// </summary>
    public ComprehensiveSystemMonitor()
    {
        // All WMI, DXGI and PDH setup runs synchronously here. Failures are caught inside, logged
        // and written to Status, so construction does not throw for them.
        InitializeMonitor();
    }

    /// <summary>
    /// Initializes the monitoring system and loads hardware information.
    /// </summary>
    private void InitializeMonitor()
    {
        // The order matters. InitializePerformanceCounters sets a flag on the CpuInfo that
        // GetCpuInfo has just put in place. Within each GPU step, the PDH query must be filled
        // before the code that reads its handle dictionary runs. Both Cleanup calls first close
        // any old query and then build a new one.
        try
        {
            // Get CPU information first
            GetCpuInfo();

            // Then memory information
            GetMemoryInfo();

            // Start performance counters
            InitializePerformanceCounters();

            // Finally initialize PDH counters and GPU monitoring
            CleanupGpuMemoryResources();
            // Does not depend on the memory query set up just before. It opens the 3D query, fills
            // _gpuCounterHandles, then creates the DXGI factory and matches adapters against those
            // paths.
            CleanupGpuResources();

            // Most inner steps catch and log their own errors, so this success status can be set
            // even when some data is missing.
            _currentSystemInfo.Status = Strings.SystemMonitoringInitialized;
            _currentSystemInfo.LastUpdated = DateTime.Now;
        }
        catch (Exception ex)
        {
            // Appends the exception message to the failure prefix.
            _currentSystemInfo.Status = Strings.InitializationFailed + ex.Message;
            Log.Error(ex, Strings.SystemMonitorInitializationFailed);
        }
    }

    /// <summary>
    /// Tears down and rebuilds all adapter state: closes the 3D query, forgets its handles,
    /// disposes the DXGI factory and empties GpuDevices, then reopens the query and re-enumerates
    /// adapters. UpdatePerformanceData calls this on every refresh. The fresh query's first
    /// collection and the later one in GetGpu3DEngineUtilization form the sample pair that PDH rate
    /// counters need.
    /// </summary>
    private void CleanupGpuResources()
    {
        if (_gpu3DQueryHandle != IntPtr.Zero)
        {
            PdhHelper.PdhCloseQuery(_gpu3DQueryHandle);
            _gpu3DQueryHandle = IntPtr.Zero;
        }

        // Handles are dropped without removing them one by one, because closing the query above
        // also releases the counters attached to it.
        _gpuCounterHandles?.Clear();
        _dxgiFactory?.Dispose();
        // Emptied before InitializeGpuMonitoring so that GpuDeviceInfo.Index, taken from the list
        // count, restarts at 0.
        _currentSystemInfo.GpuDevices.Clear();
        // Has to run first, because InitializeGpuMonitoring groups the paths this leaves in
        // _gpuCounterHandles.
        InitializeGpu3DMonitoring();
        InitializeGpuMonitoring();
    }

    /// <summary>
    /// Closes any open memory query, drops its handles, builds a new query, then picks the CPU
    /// counters from the new handles. Only InitializeMonitor calls it, so this query stays open
    /// across updates and each GetGpuMemoryUsage collection is compared with the previous one.
    /// </summary>
    private void CleanupGpuMemoryResources()
    {
        if (_gpuMemoryQueryHandle != IntPtr.Zero)
        {
            PdhHelper.PdhCloseQuery(_gpuMemoryQueryHandle);
            _gpuMemoryQueryHandle = IntPtr.Zero;
        }

        _gpuMemoryCounterHandles?.Clear();
        InitializeGpuMemoryMonitoring();
        // Reads _gpuMemoryCounterHandles, so it must follow InitializeGpuMemoryMonitoring.
        GetCpu3DCounters();
    }

    #endregion

    #region Hardware Information Collection

    /// <summary>
    /// Retrieves CPU information using WMI queries.
    /// </summary>
    private void GetCpuInfo()
    {
        // Builds a new CpuInfo from the first object returned by the WMI query in
        // Strings.Win32ProcessorQuery and replaces the previous one. On an exception, the default
        // CpuInfo created with SystemInfo stays in place.
        try
        {
            using var searcher = new ManagementObjectSearcher(Strings.Win32ProcessorQuery);
            foreach (ManagementObject obj in searcher.Get())
            {
                _currentSystemInfo.Cpu = new CpuInfo
                {
                    Name = obj[Strings.Name]?.ToString()?.Trim() ?? Strings.UnknownDevice,
                    Manufacturer = obj[Strings.Manufacturer]?.ToString() ?? Strings.UnknownDevice,
                    Architecture = GetCpuArchitecture(obj[Strings.Architecture]),
                    CoreCount = Convert.ToInt32(obj[Strings.NumberOfCores] ?? 0),
                    LogicalProcessorCount = Convert.ToInt32(obj[Strings.NumberOfLogicalProcessors] ?? 0),
                    MaxClockSpeed = Convert.ToDouble(obj[Strings.MaxClockSpeed] ?? 0),
                    CurrentClockSpeed = Convert.ToDouble(obj[Strings.CurrentClockSpeed] ?? 0),
                    ProcessorId = obj[Strings.ProcessorId]?.ToString() ?? Strings.Empty,
                    L2CacheSize = Convert.ToInt32(obj[Strings.L2CacheSize] ?? 0),
                    L3CacheSize = Convert.ToInt32(obj[Strings.L3CacheSize] ?? 0),
                    SocketDesignation = obj[Strings.SocketDesignation]?.ToString() ?? Strings.Empty
                };
                // When there is more than one processor object, only the first is described; core
                // and thread counts are not summed across sockets.
                break; // Only process first CPU
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.CpuInfoRetrievalFailed);
        }
    }

    /// <summary>
    /// Determines CPU architecture from architecture code.
    /// </summary>
    private string GetCpuArchitecture(object? archCode)
    {
        // A null code returns the unknown-device text without reaching Convert.ToInt32.
        if (archCode == null)
        {
            return Strings.UnknownDevice;
        }

        // For example, 9 gives Strings.X64 and 12 gives Strings.ArmArchitecture64, while 4, 7, 8,
        // 10 and 11 have no arm and fall to the default.
        return Convert.ToInt32(archCode) switch
        {
            0 => Strings.X86,
            1 => Strings.MIPS,
            2 => Strings.Alpha,
            3 => Strings.PowerPC,
            5 => Strings.ArmArch,
            6 => Strings.Itanium,
            9 => Strings.X64,
            12 => Strings.ArmArchitecture64,
            _ => Strings.UnknownDevice
        };
    }

    /// <summary>
    /// Retrieves system memory information.
    /// </summary>
    private void GetMemoryInfo()
    {
        // Reads total installed memory from the first result of one WMI query, then adds one
        // MemoryModuleInfo for each result of a second query. Modules are appended, not replaced;
        // only InitializeMonitor calls this, so the list is filled once.
        try
        {
            // Get physical memory info
            using var searcher =
                new ManagementObjectSearcher(Strings.Select__from_Win32_ComputerSystem);
            foreach (ManagementObject obj in searcher.Get())
            {
                // A missing value leaves TotalPhysicalMemory at 0. The utilization division in
                // UpdatePerformanceData then yields a non-finite value.
                _currentSystemInfo.Memory.TotalPhysicalMemory = Convert.ToInt64(obj[Strings.TotalPhysicalMemory] ?? 0);
                break;
            }

            // Get memory module details
            using var memSearcher = new ManagementObjectSearcher(Strings.Select__from_Win32_PhysicalMemory);
            foreach (ManagementObject obj in memSearcher.Get())
            {
                var module = new MemoryModuleInfo
                {
                    DeviceLocator = obj[Strings.DeviceLocator]?.ToString() ?? Strings.Empty,
                    Capacity = Convert.ToInt64(obj[Strings.Capacity] ?? 0),
                    Speed = Convert.ToInt32(obj[Strings.Speed] ?? 0),
                    Manufacturer = obj[Strings.Manufacturer]?.ToString()?.Trim() ?? Strings.Empty,
                    PartNumber = obj[Strings.PartNumber]?.ToString()?.Trim() ?? Strings.Empty,
                    FormFactor = GetMemoryFormFactor(obj[Strings.FormFactor]),
                    DataWidth = Convert.ToInt32(obj[Strings.DataWidth] ?? 0)
                };
                // Modules keep the order WMI returned them in, and the first one decides the
                // overall speed below.
                _currentSystemInfo.Memory.MemoryModules.Add(module);
            }

            // Set overall memory speed to the speed of the first module
            if (_currentSystemInfo.Memory.MemoryModules.Any())
            {
                // Mixed modules are not reconciled. The first module's speed becomes MemorySpeed
                // and drives the type guess, so a first module at 2666 gives DDR4 even if a later
                // one runs faster.
                _currentSystemInfo.Memory.MemorySpeed = _currentSystemInfo.Memory.MemoryModules.First().Speed;
                _currentSystemInfo.Memory.MemoryType = GetMemoryType(_currentSystemInfo.Memory.MemoryModules.First().Speed);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.MemoryInfoRetrievalFailed);
        }
    }

    /// <summary>
    /// Determines memory form factor from form factor code.
    /// </summary>
    private string GetMemoryFormFactor(object? formFactor)
    {
        // Only codes 8, 12 and 13 have names here. Every other code, and null, gives the
        // unknown-device text.
        if (formFactor == null)
        {
            return Strings.UnknownDevice;
        }

        return Convert.ToInt32(formFactor) switch
        {
            8 => Strings.RowOfChips,
            12 => Strings.SODIMM,
            13 => Strings.RIMM,
            _ => Strings.UnknownDevice
        };
    }

    /// <summary>
    /// Estimates memory type based on speed.
    /// </summary>
    private string GetMemoryType(int speed)
    {
        // Guesses the generation from speed alone: 1066 or less is DDR3, 1067 to 3200 is DDR4 (the
        // two DDR4 arms cover 1067–2133 and 2134–3200), and anything higher is DDR5. A speed of 0
        // from a missing WMI value lands in the first arm and reads as DDR3.
        return speed switch
        {
            <= 1066 => Strings.DDR3,
            <= 2133 => Strings.DDR4,
            <= 3200 => Strings.DDR4,
            _ => Strings.DDR5
        };
    }

    /// <summary>
    /// Creates the DXGI factory, groups the counter paths already in _gpuCounterHandles by adapter
    /// LUID, and passes the groups to GetGpu3DAdapters, which adds one GpuDeviceInfo per matching
    /// adapter. An exception leaves GpuDevices with whatever was added before it.
    /// </summary>
    private void InitializeGpuMonitoring()
    {
        try
        {
            _dxgiFactory = new SharpDX.DXGI.Factory1();

            var gpu3DInstances = GetGpuAdapterInstances();

            GetGpu3DAdapters(gpu3DInstances);
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.GpuMonitoringInitFailed);
        }
    }

    /// <summary>
    /// Sorts each path in _gpuCounterHandles into an engine list or a memory list under the LUID
    /// string parsed from it. A path whose lowercase form contains Strings.GpuEngineKey goes to
    /// engines; otherwise, one containing Strings.Memory goes to memory. Paths with neither, or
    /// with no parsable LUID, are dropped.
    /// </summary>
    private Dictionary<string, Gpu3DInstances> GetGpuAdapterInstances()
    {
        var adapterGroups = new Dictionary<string, Gpu3DInstances>();

        try
        {
            // Group counter paths by adapter LUID
            foreach (var counter in _gpuCounterHandles)
            {
                if (counter.Key.ToLower().Contains(Strings.GpuEngineKey))
                {
                    var luid = ExtractLuidString(counter.Key);
                    if (!string.IsNullOrEmpty(luid))
                    {
                        if (!adapterGroups.ContainsKey(luid))
                        {
                            // The group is created the first time a LUID is seen, so both lists
                            // for one adapter collect in a single object.
                            adapterGroups[luid] = new Gpu3DInstances { AdapterLuid = luid };
                        }

                        adapterGroups[luid].EngineInstances.Add(counter.Key);
                    }
                }
                else if (counter.Key.ToLower().Contains(Strings.Memory))
                {
                    var luid = ExtractLuidString(counter.Key);
                    if (!string.IsNullOrEmpty(luid))
                    {
                        if (!adapterGroups.ContainsKey(luid))
                        {
                            adapterGroups[luid] = new Gpu3DInstances { AdapterLuid = luid };
                        }

                        adapterGroups[luid].MemoryInstances.Add(counter.Key);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.GpuInstanceGroupingFailed);
        }

        // On an exception, the groups built so far are still returned.
        return adapterGroups;
    }

    /// <summary>
    /// Opens a PDH query into _gpu3DQueryHandle and adds one counter for each path returned by
    /// GetGpuMemoryCounters, recording each handle in _gpuCounterHandles. It ends with one
    /// collection so that the next PdhCollectQueryData has an earlier sample to compare with.
    /// </summary>
    private void InitializeGpu3DMonitoring()
    {
        try
        {
            // Create a new query
            var status = PdhHelper.PdhOpenQuery(null, IntPtr.Zero, out _gpu3DQueryHandle);
            // On failure, returns without adding counters. _gpuCounterHandles stays empty,
            // GetGpuAdapterInstances finds no paths, and no GPU is listed.
            if (status != PdhHelper.PDH_CSTATUS_VALID_DATA)
            {
                Log.Error(Strings.FailedToOpenPdh3DQuery + status.ToString(Strings.NumberFormat));
                return;
            }

            // Get all GPU counter paths
            var counterInstances = GetGpuMemoryCounters();

            // With no paths, the query stays open but empty. GetGpu3DEngineUtilization then
            // returns an empty result because the handle dictionary is empty.
            if (counterInstances.Count == 0)
            {
                Log.Error(Strings.NoGpuEngineCountersFound);
                return;
            }

            // Add counters
            foreach (var instance in counterInstances)
            {
                status = PdhHelper.PdhAddCounter(_gpu3DQueryHandle, instance, IntPtr.Zero,
                    out var counterHandle);
                if (status == PdhHelper.PDH_CSTATUS_VALID_DATA)
                {
                    var counterKey = instance;
                    // Empty paths are skipped, and a repeated path keeps the handle from its first
                    // successful add.
                    if (counterKey != Strings.Empty && !_gpuCounterHandles.ContainsKey(counterKey))
                    {
                        _gpuCounterHandles.Add(counterKey, counterHandle);
                    }
                }
                else
                {
                    Log.Error(Strings.FailedToAdd3DCounter + instance + Strings.Status +
                              status.ToString(Strings.NumberFormat));
                }
            }

            // Collect initial data
            PdhHelper.PdhCollectQueryData(_gpu3DQueryHandle);
        }
        catch (Exception ex)
        {
            Log.Error(Strings.ErrorInitializingGpuMonitoring + ex.Message);
        }
    }

    /// <summary>
    /// Builds the second PDH query from the paths GetGpu3DInstances expands and stores the handles
    /// in _gpuMemoryCounterHandles. Those handles feed GetCpu3DCounters and GetGpuMemoryUsage. The
    /// closing collection supplies the first sample for rate counters.
    /// </summary>
    private void InitializeGpuMemoryMonitoring()
    {
        try
        {
            // Create a new query
            var status = PdhHelper.PdhOpenQuery(null, IntPtr.Zero, out _gpuMemoryQueryHandle);
            if (status != PdhHelper.PDH_CSTATUS_VALID_DATA)
            {
                Log.Error(Strings.FailedToOpenPdh3DQuery + status.ToString(Strings.NumberFormat));
                return;
            }

            // Get all counter paths
            var memoryInstances = GetGpu3DInstances();

            // With no matching paths, the query stays open with no counters, and GetCpu3DCounters
            // then finds nothing to pick.
            if (memoryInstances.Count == 0)
            {
                Log.Error(Strings.NoGpuMemoryCountersFound);
                return;
            }

            // Add counters
            foreach (var instance in memoryInstances)
            {
                status = PdhHelper.PdhAddCounter(_gpuMemoryQueryHandle, instance, IntPtr.Zero,
                    out var counterHandle);
                if (status == PdhHelper.PDH_CSTATUS_VALID_DATA)
                {
                    var counterKey = instance;
                    if (counterKey != Strings.Empty && !_gpuMemoryCounterHandles.ContainsKey(counterKey))
                    {
                        _gpuMemoryCounterHandles.Add(counterKey, counterHandle);
                    }
                }
                else
                {
                    Log.Error(Strings.FailedToAdd3DCounter + instance + Strings.Status +
                              status.ToString(Strings.NumberFormat));
                }
            }

            // Collect initial data
            PdhHelper.PdhCollectQueryData(_gpuMemoryQueryHandle);
        }
        catch (Exception ex)
        {
            Log.Error(Strings.ErrorInitializingGpuMonitoring + ex.Message);
        }
    }

    /// <summary>
    /// Expands the wildcard path in Strings.GpuEngine3D into concrete counter paths using the PDH
    /// two-call pattern. The first call passes no buffer so that only the needed length comes back;
    /// the second fills a buffer of that size. The result holds the distinct, non-empty paths in
    /// order of appearance. A pattern that cannot be expanded is skipped, and an exception returns
    /// what was gathered so far.
    /// </summary>
    private List<string> GetGpu3DInstances()
    {
        var instances = new List<string>();

        try
        {
            var patterns = new[] { Strings.GpuEngine3D };

            foreach (var pattern in patterns)
            {
                uint pathListLength = 0;
                var result = PdhHelper.PdhExpandCounterPath(pattern, null, ref pathListLength);

                // Any other status, or a zero length, skips the pattern without logging.
                if (result != PdhHelper.PDH_MORE_DATA || pathListLength <= 0)
                {
                    continue;
                }

                // The length from the first call counts characters, terminators included, so the
                // char buffer matches what the second call writes.
                var pathListBuffer = new char[pathListLength];
                result = PdhHelper.PdhExpandCounterPath(pattern, pathListBuffer, ref pathListLength);

                if (result != PdhHelper.PDH_CSTATUS_VALID_DATA)
                {
                    Log.Error(Strings.FailedToExpandPatternAnd + pattern + Strings.Status +
                              result.ToString(Strings.NumberFormat));
                    continue;
                }

                // Parse the null-separated string list
                var i = 0;
                // The buffer holds paths each ended by a null character, with an extra null
                // closing the list. For "ab\0cd\0\0", the loop reads "ab", steps past its null,
                // reads "cd", steps to index 6, sees the second null and stops.
                while (i < pathListBuffer.Length)
                {
                    var currentPath = Strings.Empty;
                    while (i < pathListBuffer.Length && pathListBuffer[i] != '\0')
                    {
                        currentPath += pathListBuffer[i++];
                    }

                    // Steps over the terminator that ended the inner loop.
                    i++;

                    // Keeps each path once even if the list repeats it.
                    if (!string.IsNullOrEmpty(currentPath) && !instances.Contains(currentPath))
                    {
                        instances.Add(currentPath);
                    }

                    // Two nulls in a row mark the end of the list, so the loop stops before
                    // reading any trailing buffer space.
                    if (i < pathListBuffer.Length && pathListBuffer[i] == '\0')
                    {
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(Strings.Error3DInstancesAnd + ex.Message);
        }

        return instances;
    }

    /// <summary>
    /// Works the same way as GetGpu3DInstances, but over the two patterns Strings.GpuProcessMemory
    /// and Strings.GpuAdapterMemory. Paths from both go into one list, with duplicates removed
    /// across patterns. InitializeGpu3DMonitoring adds every returned path to the 3D query.
    /// </summary>
    private List<string> GetGpuMemoryCounters()
    {
        var instances = new List<string>();

        try
        {
            var patterns = new[] { Strings.GpuProcessMemory, Strings.GpuAdapterMemory };

            foreach (var pattern in patterns)
            {
                uint pathListLength = 0;
                var result = PdhHelper.PdhExpandCounterPath(pattern, null, ref pathListLength);

                if (result != PdhHelper.PDH_MORE_DATA || pathListLength <= 0)
                {
                    continue;
                }

                var pathListBuffer = new char[pathListLength];
                result = PdhHelper.PdhExpandCounterPath(pattern, pathListBuffer, ref pathListLength);

                if (result != PdhHelper.PDH_CSTATUS_VALID_DATA)
                {
                    Log.Error(Strings.FailedToExpandPatternAnd + pattern + Strings.Status +
                              result.ToString(Strings.NumberFormat));
                    continue;
                }

                // Parse the null-separated string list
                var i = 0;
                // Splits the null-separated list exactly as GetGpu3DInstances does, stopping at
                // the double null.
                while (i < pathListBuffer.Length)
                {
                    var currentPath = Strings.Empty;
                    while (i < pathListBuffer.Length && pathListBuffer[i] != '\0')
                    {
                        currentPath += pathListBuffer[i++];
                    }

                    i++;

                    if (!string.IsNullOrEmpty(currentPath) && !instances.Contains(currentPath))
                    {
                        instances.Add(currentPath);
                    }

                    if (i < pathListBuffer.Length && pathListBuffer[i] == '\0')
                    {
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(Strings.ErrorGettingGpuMemoryCounters + ex.Message);
        }

        return instances;
    }

    /// <summary>
    /// Walks every DXGI adapter, skips those with less than 64 MiB of dedicated video memory, and
    /// records a GpuDeviceInfo only when the adapter's LUID string has a counter group. GetCounter
    /// then wires up the counters for each recorded device.
    /// </summary>
    private void GetGpu3DAdapters(Dictionary<string, Gpu3DInstances> adapterGroups)
    {
        try
        {
            // _dxgiFactory is non-null here because InitializeGpuMonitoring assigns it just before
            // the call. An exception partway through leaves the earlier adapters in GpuDevices.
            var adapterCount = _dxgiFactory!.GetAdapterCount1();

            for (var i = 0; i < adapterCount; i++)
            {
                // The adapter is disposed at the end of each iteration; the values needed are
                // copied out of its description first.
                using var adapter = _dxgiFactory.GetAdapter1(i);
                var desc = adapter.Description1;

                // 64 * 1024 * 1024 is 67,108,864 bytes. An adapter reporting less dedicated
                // memory, including 0, is left out of GpuDevices entirely.
                if ((long)desc.DedicatedVideoMemory < 64L * 1024 * 1024)
                {
                    continue;
                }

                // Generate LUID string for this adapter
                var adapterLuid = desc.Luid;
                // Splits the 64-bit LUID into a signed high half and an unsigned low half,
                // matching the string ExtractLuidString builds from counter paths. For a LUID of
                // 0x0000000100000002, the halves are 1 and 2.
                var luidString = GenerateLuidString((int)(adapterLuid >> 32), (uint)(adapterLuid & 0xFFFFFFFF));

                // Find matching instances
                if (adapterGroups.TryGetValue(luidString, out var instances))
                {
                    // Index counts only the adapters kept so far, so it runs 0, 1, 2 over matched
                    // adapters and can differ from the DXGI position i.
                    var gpuDeviceInfo = new GpuDeviceInfo
                    {
                        Index = _currentSystemInfo.GpuDevices.Count,
                        Name = desc.Description.Trim(),
                        DedicatedVideoMemory = (long)desc.DedicatedVideoMemory,
                        DedicatedSystemMemory = (long)desc.DedicatedSystemMemory,
                        SharedSystemMemory = (long)desc.SharedSystemMemory,
                        VendorId = desc.VendorId,
                        DeviceId = desc.DeviceId,
                        LuidString = luidString,
                        VendorName = GetVendorName(desc.VendorId),
                        HasEngineCounters = instances.EngineInstances.Any(),
                        HasMemoryCounters = instances.MemoryInstances.Any(),
                        EngineInstances = instances.EngineInstances,
                        MemoryInstances = instances.MemoryInstances
                    };

                    // Added before GetCounter, so the device stays listed even if GetCounter
                    // throws. Such a throw ends the adapter loop through the outer catch.
                    _currentSystemInfo.GpuDevices.Add(gpuDeviceInfo);
                    GetCounter(gpuDeviceInfo);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.Failed3DAdaptersFetch);
        }
    }

    /// <summary>
    /// Turns the adapter's path lists into PdhCounter entries. Engine paths containing
    /// Strings.TypeKey become the adapter's engine counter list and seed EngineUtilizations with 0
    /// per engine type. Memory paths containing Strings.Memory plus Strings.Dedicated or
    /// Strings.Shared go into the dedicated or shared map. The _gpuCounterHandles lookups cannot
    /// miss, because every path in these lists was taken from that dictionary's keys.
    /// </summary>
    private void GetCounter(GpuDeviceInfo adapter)
    {
        // Set up engine counters for this adapter
        if (adapter.HasEngineCounters)
        {
            var counters = new List<PdhCounter>();
            foreach (var instancePath in adapter.EngineInstances)
            {
                if (instancePath.ToLower().Contains(Strings.TypeKey))
                {
                    var counter = new PdhCounter
                    {
                        CounterName = instancePath,
                        CounterHandle = _gpuCounterHandles[instancePath]
                    };
                    counters.Add(counter);

                    var engType = ExtractEngTypeUsingString(instancePath);
                    if (!string.IsNullOrEmpty(engType))
                    {
                        adapter.EngineUtilizations[engType] =
                            0.0;
                    }
                }
            }

            // Replaces any earlier list for this LUID, so a rebuild does not stack duplicate
            // counters.
            _gpuEngineCounters[adapter.LuidString] = counters;
        }

        // Set up memory counters for this adapter
        if (adapter.HasMemoryCounters)
        {
            foreach (var instancePath in adapter.MemoryInstances)
            {
                // The dedicated and shared tests are separate ifs, so a path containing both words
                // ends up in both maps.
                if (instancePath.ToLower().Contains(Strings.Memory) &&
                    instancePath.ToLower().Contains(Strings.Dedicated))
                {
                    // Dedicated memory counter
                    var counter = new PdhCounter
                    {
                        CounterName = instancePath,
                        CounterHandle = _gpuCounterHandles[instancePath]
                    };

                    // The LUID prefix lets CalculateNvMemoryUsage select this adapter's entries
                    // with StartsWith.
                    var key = adapter.LuidString + Strings.KeySeparator + instancePath;
                    _gpuMemoryDedicatedCounters[key] = counter;
                }

                if (instancePath.ToLower().Contains(Strings.Memory) &&
                    instancePath.ToLower().Contains(Strings.Shared))
                {
                    // Shared memory counter
                    var counter = new PdhCounter
                    {
                        CounterName = instancePath,
                        CounterHandle = _gpuCounterHandles[instancePath]
                    };

                    var key = adapter.LuidString + Strings.KeySeparator + instancePath;
                    _gpuMemorySharedCounters[key] = counter;
                }
            }
        }
    }

    /// <summary>
    /// Pulls the two LUID parts from a counter path with Strings.LuidPattern and rebuilds them as
    /// prefix + group 1 + separator + group 2. This must produce the same text as
    /// GenerateLuidString for the same adapter, or GetGpu3DAdapters finds no group for it. A path
    /// that does not match yields an empty string, which callers skip.
    /// </summary>
    private string ExtractLuidString(string counterPath)
    {
        var match = Regex.Match(counterPath, Strings.LuidPattern);
        if (!match.Success)
        {
            return Strings.Empty;
        }

        return Strings.LuidPrefix + match.Groups[1].Value + Strings.LuidSeparator + match.Groups[2].Value;
    }

    /// <summary>
    /// Returns the text between the end of the Strings.TYPE marker and the next ')' or backslash,
    /// whichever comes first. If the marker ends at index 10, ')' is at 14 and a backslash is at
    /// 20, the result is the four characters at 10 to 13. With no ')' but a backslash at 20, it is
    /// characters 10 to 19. With no marker, or no terminator after it, the result is empty, which
    /// callers treat as no engine type.
    /// </summary>
    public static string ExtractEngTypeUsingString(string counterPath)
    {
        var startIndex = counterPath.IndexOf(Strings.TYPE);
        if (startIndex < 0)
        {
            return string.Empty;
        }

        startIndex += Strings.TYPE.Length;

        var endIndex = counterPath.IndexOf(')', startIndex);
        var backslashIndex = counterPath.IndexOf('\\', startIndex);

        // A backslash wins only when it comes before the ')' or when there is no ')'. The test
        // backslashIndex > 0 also rules out the not-found value -1.
        if (endIndex < 0 || (backslashIndex > 0 && backslashIndex < endIndex))
        {
            endIndex = backslashIndex;
        }

        if (endIndex < 0)
        {
            return string.Empty;
        }

        return counterPath.Substring(startIndex, endIndex - startIndex);
    }

    /// <summary>
    /// Formats the two halves with the same prefix, separator and number format used on the
    /// counter-path side, so the strings compare equal for the same adapter.
    /// </summary>
    private string GenerateLuidString(int high, uint low)
    {
        return Strings.LuidPrefix + high.ToString(Strings.NumberFormat) + Strings.LuidSeparator +
               low.ToString(Strings.NumberFormat);
    }

    /// <summary>
    /// Names the three vendor IDs listed. Any other ID becomes the unknown-vendor text, then the ID
    /// in Strings.VendorIdFormat, then a closing parenthesis.
    /// </summary>
    private string GetVendorName(int vendorId)
    {
        return vendorId switch
        {
            0x10DE => Strings.NVIDIA,
            0x1002 => Strings.AMD,
            0x8086 => Strings.Intel,
            _ => Strings.UnknownVendor + vendorId.ToString(Strings.VendorIdFormat) + Strings.RightParenthesis
        };
    }

    private PerformanceCounter? CreatePerformanceCounter(string categoryName, string counterName, string instanceName)
    {
        try
        {
            return new PerformanceCounter(categoryName, counterName, instanceName);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Initializes performance counters for real-time monitoring.
    /// </summary>
    private void InitializePerformanceCounters()
    {
        // Creates the available-MB and committed-bytes counters in the Strings.Memory category. If
        // creating the available-memory counter throws, it stays null and UpdatePerformanceData
        // skips the physical memory refresh.
        try
        {
            // Memory counters
            _availableMemoryCounter =
                new PerformanceCounter(Strings.Memory, Strings.AvailableMBytes);

            _committedMemoryCounter =
                new PerformanceCounter(Strings.Memory, Strings.CommittedBytes);

            // Sets the flag on the CpuInfo that GetCpuInfo just installed. If GetCpuInfo ran
            // afterwards, it would replace that object and lose the flag.
            _currentSystemInfo.Cpu.HasPerformanceCounters = true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.PerformanceCountersInitializationWarning);
        }
    }

    /// <summary>
    /// Scans the memory query's handles for the _Total instance of two counters, one matched by
    /// Strings.UtilityPrivilegedTime and one by Strings.UtilityClockSpeed, and wraps each in a
    /// PdhCounter. If several paths match, the last one in dictionary order wins.
    /// HasPerformanceCounters is set afterwards whether or not anything matched.
    /// </summary>
    private void GetCpu3DCounters()
    {
        try
        {
            foreach (var (key, value) in _gpuMemoryCounterHandles)
            {
                if (key.ToLower().Contains(Strings.UtilityPrivilegedTime) &&
                    key.ToLower().Contains(Strings._Total))
                {
                    _pdhHandler = new PdhCounter
                    {
                        CounterName = key,
                        CounterHandle = value
                    };
                }

                if (key.ToLower().Contains(Strings.UtilityClockSpeed) && key.ToLower().Contains(Strings._Total))
                {
                    _pdhFrequencyHandler = new PdhCounter
                    {
                        CounterName = key,
                        CounterHandle = value
                    };
                }
            }

            _currentSystemInfo.Cpu.HasPerformanceCounters = true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.Performance3DCountersWarning);
        }
    }

    #endregion

    /// <summary>
    /// Performs manual update of performance data.
    /// </summary>
    public void UpdatePerformanceData()
    {
        // Refreshes everything in one locked pass: rebuilds GPU state, waits 500 ms, then reads
        // memory, CPU and GPU figures. Holding _syncLock across the sleep makes CurrentSystemInfo
        // readers wait at least that long. GpuDevices is emptied and refilled with new
        // GpuDeviceInfo objects each time, so references to earlier devices stop changing.
        try
        {
            lock (_syncLock)
            {
                CleanupGpuResources();

                // This pause separates the first collection made when the 3D query is rebuilt from
                // the one in GetGpu3DEngineUtilization, giving rate counters a 500 ms interval to
                // measure.
                Thread.Sleep(500);

                // Update memory information
                if (_availableMemoryCounter != null)
                {
                    // NextValue is cast to long before scaling, so any fraction of a megabyte is
                    // dropped: 4096.7 MB becomes 4096 * 1024 * 1024 = 4,294,967,296 bytes.
                    _currentSystemInfo.Memory.AvailablePhysicalMemory =
                        (long)_availableMemoryCounter.NextValue() * 1024 * 1024; // Convert MB to bytes
                    _currentSystemInfo.Memory.UsedPhysicalMemory = _currentSystemInfo.Memory.TotalPhysicalMemory -
                                                                   _currentSystemInfo.Memory.AvailablePhysicalMemory;
                    // With 16 GiB total and 4 GiB available, used is 12 GiB and utilization is 75.
                    // If TotalPhysicalMemory is 0, the double division gives a non-finite value
                    // instead of throwing.
                    _currentSystemInfo.Memory.MemoryUtilization =
                        (double)_currentSystemInfo.Memory.UsedPhysicalMemory /
                        _currentSystemInfo.Memory.TotalPhysicalMemory * 100;
                }

                // Update CPU and GPU performance data
                UpdateCpuPerformanceCounters();
                // CPU figures come from the memory query and GPU figures from the 3D query, so
                // these two calls collect different queries and do not depend on each other's
                // order.
                UpdateGpuPerformanceCounters();

                // Stamped only when the whole pass completes. An exception skips it and leaves
                // partly updated values.
                _currentSystemInfo.LastUpdated = DateTime.Now;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.PerformanceDataUpdateFailed);
        }
    }

    /// <summary>
    /// Collects the 3D query once and returns every counter in _gpuCounterHandles as a double keyed
    /// by its path. Counters whose value cannot be formatted are logged and left out, so callers
    /// using GetValueOrDefault see 0 for them. An unopened query, an empty handle map or a failed
    /// collection returns an empty dictionary.
    /// </summary>
    private Dictionary<string, double> GetGpu3DEngineUtilization()
    {
        var utilization = new Dictionary<string, double>();

        try
        {
            if (_gpu3DQueryHandle == IntPtr.Zero || (_gpuCounterHandles?.Count ?? 0) == 0)
            {
                return utilization;
            }

            var status = PdhHelper.PdhCollectQueryData(_gpu3DQueryHandle);
            if (status != PdhHelper.PDH_CSTATUS_VALID_DATA)
            {
                {
                    Log.Error(Strings.FailedToCollectQueryData + status.ToString(Strings.NumberFormat));
                    return utilization;
                }
            }

            uint counterType = 0;

            // Get values for each engine counter
            foreach (var kvp in _gpuCounterHandles)
            {
                status = PdhHelper.PdhGetFormattedCounterValue(kvp.Value,
                    PdhHelper.PDH_FMT_DOUBLE,
                    ref counterType,
                    out var counterValue);

                // New-data status is accepted along with valid data. Any other status drops that
                // counter for this pass.
                if (status == PdhHelper.PDH_CSTATUS_VALID_DATA ||
                    status == PdhHelper.PDH_CSTATUS_NEW_DATA)
                {
                    {
                        utilization[kvp.Key] = counterValue.DoubleValue;
                    }
                }
                else
                {
                    Log.Error(Strings.FailedToGetCounterValue + kvp.Key + Strings.CounterStatus +
                              status.ToString(Strings.NumberFormat));
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(Strings.ErrorGettingGpuEngineUtilization + ex.Message);
        }

        return utilization;
    }

    /// <summary>
    /// Does the same read as GetGpu3DEngineUtilization, but on the memory query and
    /// _gpuMemoryCounterHandles. That query is not rebuilt per update, so each collection is
    /// measured against the previous update's collection.
    /// </summary>
    private Dictionary<string, double> GetGpuMemoryUsage()
    {
        var memoryUsage = new Dictionary<string, double>();

        try
        {
            if (_gpuMemoryQueryHandle == IntPtr.Zero || (_gpuMemoryCounterHandles?.Count ?? 0) == 0)
            {
                return memoryUsage;
            }

            var status = PdhHelper.PdhCollectQueryData(_gpuMemoryQueryHandle);
            if (status != PdhHelper.PDH_CSTATUS_VALID_DATA)
            {
                {
                    Log.Error(Strings.FailedToCollectQueryData + status.ToString(Strings.NumberFormat));
                    return memoryUsage;
                }
            }

            uint counterType = 0;

            // Get values for each counter
            foreach (var kvp in _gpuMemoryCounterHandles)
            {
                status = PdhHelper.PdhGetFormattedCounterValue(kvp.Value,
                    PdhHelper.PDH_FMT_DOUBLE,
                    ref counterType,
                    out var counterValue);

                if (status == PdhHelper.PDH_CSTATUS_VALID_DATA ||
                    status == PdhHelper.PDH_CSTATUS_NEW_DATA)
                {
                    {
                        memoryUsage[kvp.Key] = counterValue.DoubleValue;
                    }
                }
                else
                {
                    Log.Error(Strings.FailedToGetCounterValue + kvp.Key + Strings.CounterStatus +
                              status.ToString(Strings.NumberFormat));
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(Strings.ErrorGettingGpuMemoryUsage + ex.Message);
        }

        return memoryUsage;
    }

    /// <summary>
    /// Reads the memory query and copies the values of the two chosen CPU counters by path name.
    /// When a handler is null or its value was not read, the previous figure is kept.
    /// </summary>
    private void UpdateCpuPerformanceCounters()
    {
        var counterValues = GetGpuMemoryUsage();

        // Update utilization from the CPU utility counter
        if (_pdhHandler != null && counterValues.ContainsKey(_pdhHandler.CounterName))
        {
            // Capped at 100 but not floored.
            _currentSystemInfo.Cpu.Utilization = Math.Min(counterValues[_pdhHandler.CounterName], 100);
        }

        // Update clock speed from the CPU frequency counter
        if (_pdhFrequencyHandler != null && counterValues.ContainsKey(_pdhFrequencyHandler.CounterName))
        {
            // Taken as reported, with no cap; it overwrites the WMI clock speed read at startup.
            _currentSystemInfo.Cpu.CurrentClockSpeed = counterValues[_pdhFrequencyHandler.CounterName];
        }
    }

    /// <summary>
    /// Updates GPU performance metrics.
    /// </summary>
    private void UpdateGpuPerformanceCounters()
    {
        // Reads the 3D query once and applies the values to each listed GPU. Engine counters are
        // summed per engine type, the busiest type becomes CurrentUtilization, and types matching
        // graphics or video keywords set the 3D and video figures. Memory totals for every GPU,
        // with or without engine counters, come from the same read through CalculateNvMemoryUsage.
        Dictionary<string, double> engineUtilization = GetGpu3DEngineUtilization();

        foreach (var gpu in _currentSystemInfo.GpuDevices)
        {
            if (_gpuEngineCounters.TryGetValue(gpu.LuidString, out var counters))
            {
                var maxUtilization = 0.0;

                // Clearing drops the zero seeds from GetCounter. A type whose counters all failed
                // to read comes back as 0 through GetValueOrDefault below.
                gpu.EngineUtilizations.Clear();

                foreach (var engineCounter in counters)
                {
                    var counterValue =
                        engineUtilization.GetValueOrDefault(engineCounter.CounterName, 0);

                    var counterPath = engineCounter.CounterName;

                    var engType = ExtractEngTypeUsingString(counterPath);

                    if (!string.IsNullOrEmpty(engType))
                    {
                        // Several engine instances can share one type, and their values are added:
                        // instances of one type at 30 and 45 give 75 for that type.
                        if (gpu.EngineUtilizations.ContainsKey(engType))
                        {
                            gpu.EngineUtilizations[engType] += counterValue;
                        }
                        else
                        {
                            gpu.EngineUtilizations[engType] = counterValue;
                        }
                    }
                }

                // With types at 75 and 20, CurrentUtilization becomes 75. A type summing to 130 is
                // capped to 100 here, while its EngineUtilizations entry keeps 130.
                foreach (var pair in gpu.EngineUtilizations)
                {
                    maxUtilization = Math.Max(maxUtilization, pair.Value);

                    if (pair.Key.ToLower().Contains(Strings.KeyGraphic))
                    {
                        // Each update creates new GpuDeviceInfo objects, so this starts at 0 and
                        // ends as the highest matching type value, capped at 100.
                        gpu.Current3DUtilization = Math.Max(pair.Value, gpu.Current3DUtilization);
                        gpu.Current3DUtilization = Math.Min(gpu.Current3DUtilization, 100);
                    }
                    else if (pair.Key.ToLower().Contains(Strings.Video) || pair.Key.ToLower().Contains(Strings.Encode) ||
                             pair.Key.ToLower().Contains(Strings.Decode))
                    {
                        // Video, encode and decode types all feed this one figure, which ends as
                        // the highest of them, capped at 100.
                        gpu.CurrentVideoDecodeUtilization =
                            Math.Max(gpu.CurrentVideoDecodeUtilization, pair.Value);
                        gpu.CurrentVideoDecodeUtilization = Math.Min(gpu.CurrentVideoDecodeUtilization, 100);
                    }
                }

                gpu.CurrentUtilization = Math.Min(maxUtilization, 100);
            }

            CalculateNvMemoryUsage(gpu, engineUtilization);
        }
    }

    /// <summary>
    /// Sums this GPU's dedicated and shared counter values from the given dictionary, which
    /// UpdateGpuPerformanceCounters passes from its 3D query read. The names match because they
    /// come from _gpuCounterHandles. Each value is truncated to long before adding. Percentages use
    /// the adapter's DXGI sizes, so 2 GiB used of 8 GiB dedicated gives 25.
    /// </summary>
    private void CalculateNvMemoryUsage(GpuDeviceInfo gpu, Dictionary<string, double> counterValues)
    {
        var totalDedicatedUsage = 0L;
        var totalSharedUsage = 0L;

        // Sum up memory usage for this specific adapter
        foreach (var kvp in _gpuMemoryDedicatedCounters)
        {
            // StartsWith on the LUID picks this adapter's entries out of maps shared by all
            // adapters.
            if (kvp.Key.StartsWith(gpu.LuidString))
            {
                var usage = counterValues.GetValueOrDefault(kvp.Value.CounterName, 0);
                totalDedicatedUsage += (long)usage;
            }
        }

        foreach (var kvp in _gpuMemorySharedCounters)
        {
            if (kvp.Key.StartsWith(gpu.LuidString))
            {
                var usage = counterValues.GetValueOrDefault(kvp.Value.CounterName, 0);
                totalSharedUsage += (long)usage;
            }
        }

        gpu.CurrentDedicatedMemoryUsage = totalDedicatedUsage;
        gpu.CurrentSharedMemoryUsage = totalSharedUsage;

        // Calculate utilization percentages
        if (gpu.DedicatedVideoMemory > 0)
        {
            // The size check above means an adapter reporting zero keeps 0 instead of dividing by
            // zero. The percentage is not capped at 100.
            gpu.DedicatedMemoryUtilization = (double)totalDedicatedUsage / gpu.DedicatedVideoMemory * 100;
        }

        if (gpu.SharedSystemMemory > 0)
        {
            gpu.SharedMemoryUtilization = (double)totalSharedUsage / gpu.SharedSystemMemory * 100;
        }
    }

    /// <summary>
    /// Closes both PDH queries, which releases their counters, and disposes the memory performance
    /// counters and the DXGI factory. _isDisposed makes later calls return at once.
    /// </summary>
    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        if (_gpu3DQueryHandle != IntPtr.Zero)
        {
            PdhHelper.PdhCloseQuery(_gpu3DQueryHandle);
            _gpu3DQueryHandle = IntPtr.Zero;
        }

        if (_gpuMemoryQueryHandle != IntPtr.Zero)
        {
            PdhHelper.PdhCloseQuery(_gpuMemoryQueryHandle);
            _gpuMemoryQueryHandle = IntPtr.Zero;
        }

        _availableMemoryCounter?.Dispose();
        _committedMemoryCounter?.Dispose();
        _dxgiFactory?.Dispose();

        _isDisposed = true;
    }

    /// <summary>
    /// Contains comprehensive system information including CPU, GPU, and memory details.
    /// </summary>
    public class SystemInfo
    {
        /// <summary>
        /// The monitor keeps one instance and mutates it in place, except Cpu, which GetCpuInfo
        /// replaces whole.
        /// </summary>
        private DateTime _lastUpdated;
        private CpuInfo _cpu = new();
        private MemoryInfo _memory = new();
        /// <summary>
        /// Refilled with new GpuDeviceInfo objects on every UpdatePerformanceData, so references to
        /// earlier items stop receiving updates.
        /// </summary>
        private List<GpuDeviceInfo> _gpuDevices = new();
        /// <summary>
        /// Holds the initialization outcome text; updates do not change it.
        /// </summary>
        private string _status = Strings.Empty;

        /// <summary>
        /// CPU hardware and performance information.
        /// </summary>
        public CpuInfo Cpu
        {
            get => _cpu;
            set => _cpu = value;
        }

        /// <summary>
        /// System memory information including RAM modules and performance metrics.
        /// </summary>
        public MemoryInfo Memory
        {
            get => _memory;
            set => _memory = value;
        }

        /// <summary>
        /// Information about all detected GPU devices in the system.
        /// </summary>
        public List<GpuDeviceInfo> GpuDevices
        {
            get => _gpuDevices;
            set => _gpuDevices = value;
        }

        /// <summary>
        /// Timestamp of the last system information update.
        /// </summary>
        public DateTime LastUpdated
        {
            get => _lastUpdated;
            set => _lastUpdated = value;
        }

        /// <summary>
        /// Current status message indicating monitoring state or any issues.
        /// </summary>
        public string Status
        {
            get => _status;
            set => _status = value;
        }
    }

    /// <summary>
    /// Contains detailed CPU hardware information and real-time performance metrics.
    /// </summary>
    public class CpuInfo
    {
        private int _coreCount;
        private int _logicalProcessorCount;
        private double _maxClockSpeed;
        /// <summary>
        /// Starts from WMI and is overwritten by the PDH frequency counter on each update when one
        /// was found.
        /// </summary>
        private double _currentClockSpeed;
        private double _utilization;
        private double _temperature;
        private int _l2CacheSize;
        private int _l3CacheSize;
        /// <summary>
        /// Set to true by both InitializePerformanceCounters and GetCpu3DCounters, the latter
        /// whether or not any counter matched.
        /// </summary>
        private bool _hasPerformanceCounters;
        private string _name = Strings.Empty;
        private string _manufacturer = Strings.Empty;
        private string _architecture = Strings.Empty;
        private string _processorId = Strings.Empty;
        private string _socketDesignation = Strings.Empty;

        /// <summary>
        /// CPU model name as reported by the system.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// CPU manufacturer (Intel, AMD, etc.).
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;
            set => _manufacturer = value;
        }

        /// <summary>
        /// CPU architecture (x86, x64, ARM, etc.).
        /// </summary>
        public string Architecture
        {
            get => _architecture;
            set => _architecture = value;
        }

        /// <summary>
        /// Number of physical CPU cores.
        /// </summary>
        public int CoreCount
        {
            get => _coreCount;
            set => _coreCount = value;
        }

        /// <summary>
        /// Number of logical processors (threads).
        /// </summary>
        public int LogicalProcessorCount
        {
            get => _logicalProcessorCount;
            set => _logicalProcessorCount = value;
        }

        /// <summary>
        /// Maximum clock speed in MHz.
        /// </summary>
        public double MaxClockSpeed
        {
            get => _maxClockSpeed;
            set => _maxClockSpeed = value;
        }

        /// <summary>
        /// Current clock speed in MHz.
        /// </summary>
        public double CurrentClockSpeed
        {
            get => _currentClockSpeed;
            set => _currentClockSpeed = value;
        }

        /// <summary>
        /// Current CPU utilization percentage (0-100).
        /// </summary>
        public double Utilization
        {
            get => _utilization;
            set => _utilization = value;
        }

        /// <summary>
        /// CPU temperature in Celsius (0 if not available).
        /// </summary>
        public double Temperature
        {
            get => _temperature;
            set => _temperature = value;
        }

        /// <summary>
        /// Processor ID string.
        /// </summary>
        public string ProcessorId
        {
            get => _processorId;
            set => _processorId = value;
        }

        /// <summary>
        /// L2 cache size in KB.
        /// </summary>
        public int L2CacheSize
        {
            get => _l2CacheSize;
            set => _l2CacheSize = value;
        }

        /// <summary>
        /// L3 cache size in KB.
        /// </summary>
        public int L3CacheSize
        {
            get => _l3CacheSize;
            set => _l3CacheSize = value;
        }

        /// <summary>
        /// CPU socket designation.
        /// </summary>
        public string SocketDesignation
        {
            get => _socketDesignation;
            set => _socketDesignation = value;
        }

        /// <summary>
        /// Indicates whether performance counters are available for real-time monitoring.
        /// </summary>
        public bool HasPerformanceCounters
        {
            get => _hasPerformanceCounters;
            set => _hasPerformanceCounters = value;
        }
    }

    /// <summary>
    /// Contains comprehensive system memory information including RAM modules and utilization.
    /// </summary>
    public class MemoryInfo
    {
        /// <summary>
        /// Set once from WMI. Available, used and utilization figures are rewritten from it and the
        /// available-MB counter on each update.
        /// </summary>
        private long _totalPhysicalMemory;
        private long _availablePhysicalMemory;
        private long _usedPhysicalMemory;
        private double _memoryUtilization;
        private long _totalVirtualMemory;
        private long _availableVirtualMemory;
        private long _committedMemory;
        private long _pageFileSize;
        private int _memorySpeed;
        private string _memoryType = Strings.Empty;
        /// <summary>
        /// Filled by GetMemoryInfo in WMI order; the first module decides MemorySpeed and
        /// MemoryType.
        /// </summary>
        private List<MemoryModuleInfo> _memoryModules = new();

        /// <summary>
        /// Total installed physical memory in bytes.
        /// </summary>
        public long TotalPhysicalMemory
        {
            get => _totalPhysicalMemory;
            set => _totalPhysicalMemory = value;
        }

        /// <summary>
        /// Available physical memory in bytes.
        /// </summary>
        public long AvailablePhysicalMemory
        {
            get => _availablePhysicalMemory;
            set => _availablePhysicalMemory = value;
        }

        /// <summary>
        /// Used physical memory in bytes.
        /// </summary>
        public long UsedPhysicalMemory
        {
            get => _usedPhysicalMemory;
            set => _usedPhysicalMemory = value;
        }

        /// <summary>
        /// Current memory utilization percentage (0-100).
        /// </summary>
        public double MemoryUtilization
        {
            get => _memoryUtilization;
            set => _memoryUtilization = value;
        }

        /// <summary>
        /// Total virtual memory in bytes.
        /// </summary>
        public long TotalVirtualMemory
        {
            get => _totalVirtualMemory;
            set => _totalVirtualMemory = value;
        }

        /// <summary>
        /// Available virtual memory in bytes.
        /// </summary>
        public long AvailableVirtualMemory
        {
            get => _availableVirtualMemory;
            set => _availableVirtualMemory = value;
        }

        /// <summary>
        /// Currently committed memory in bytes.
        /// </summary>
        public long CommittedMemory
        {
            get => _committedMemory;
            set => _committedMemory = value;
        }

        /// <summary>
        /// Page file size in bytes.
        /// </summary>
        public long PageFileSize
        {
            get => _pageFileSize;
            set => _pageFileSize = value;
        }

        /// <summary>
        /// Memory speed in MHz.
        /// </summary>
        public int MemorySpeed
        {
            get => _memorySpeed;
            set => _memorySpeed = value;
        }

        /// <summary>
        /// Memory type (DDR3, DDR4, DDR5, etc.).
        /// </summary>
        public string MemoryType
        {
            get => _memoryType;
            set => _memoryType = value;
        }

        /// <summary>
        /// List of individual memory modules installed in the system.
        /// </summary>
        public List<MemoryModuleInfo> MemoryModules
        {
            get => _memoryModules;
            set => _memoryModules = value;
        }
    }

    /// <summary>
    /// Contains information about individual memory modules/sticks.
    /// </summary>
    public class MemoryModuleInfo
    {
        /// <summary>
        /// Capacity, speed and data width come straight from WMI, with 0 when the property is
        /// missing.
        /// </summary>
        private long _capacity;
        private int _speed;
        private int _dataWidth;
        private string _deviceLocator = Strings.Empty;
        private string _manufacturer = Strings.Empty;
        private string _partNumber = Strings.Empty;
        /// <summary>
        /// Holds the name from GetMemoryFormFactor, not the numeric code.
        /// </summary>
        private string _formFactor = Strings.Empty;

        /// <summary>
        /// Memory module slot identifier.
        /// </summary>
        public string DeviceLocator
        {
            get => _deviceLocator;
            set => _deviceLocator = value;
        }

        /// <summary>
        /// Memory module capacity in bytes.
        /// </summary>
        public long Capacity
        {
            get => _capacity;
            set => _capacity = value;
        }

        /// <summary>
        /// Memory module speed in MHz.
        /// </summary>
        public int Speed
        {
            get => _speed;
            set => _speed = value;
        }

        /// <summary>
        /// Memory module manufacturer.
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;
            set => _manufacturer = value;
        }

        /// <summary>
        /// Memory module part number.
        /// </summary>
        public string PartNumber
        {
            get => _partNumber;
            set => _partNumber = value;
        }

        /// <summary>
        /// Memory module form factor (DIMM, SODIMM, etc.).
        /// </summary>
        public string FormFactor
        {
            get => _formFactor;
            set => _formFactor = value;
        }

        /// <summary>
        /// Memory module data width in bits.
        /// </summary>
        public int DataWidth
        {
            get => _dataWidth;
            set => _dataWidth = value;
        }
    }

    /// <summary>
    /// Contains detailed GPU information and real-time usage metrics.
    /// </summary>
    public class GpuDeviceInfo
    {
        /// <summary>
        /// Counts matched adapters only, not DXGI positions.
        /// </summary>
        private int _index;
        private long _dedicatedVideoMemory;
        private long _dedicatedSystemMemory;
        private long _sharedSystemMemory;
        private int _vendorId;
        private int _deviceId;
        private bool _hasEngineCounters;
        private bool _hasMemoryCounters;
        /// <summary>
        /// The three engine-based utilization figures are capped at 100 by
        /// UpdateGpuPerformanceCounters. The memory percentages further down are not capped.
        /// </summary>
        private double _currentUtilization;
        private double _current3DUtilization;
        private double _currentVideoDecodeUtilization;
        private long _currentDedicatedMemoryUsage;
        private long _currentSharedMemoryUsage;
        private double _dedicatedMemoryUtilization;
        private double _sharedMemoryUtilization;
        private double _temperature;
        private double _powerUsage;
        private string _name = Strings.Empty;
        /// <summary>
        /// The key into the monitor's engine counter map and the prefix of its memory map keys.
        /// </summary>
        private string _luidString = Strings.Empty;
        private string _vendorName = Strings.Empty;
        /// <summary>
        /// The instance lists are assigned the List objects built in GetGpuAdapterInstances, not
        /// copies.
        /// </summary>
        private List<string> _engineInstances = new();
        private List<string> _memoryInstances = new();
        /// <summary>
        /// Maps each engine type to its summed utilization. GetCounter seeds each type with 0, and
        /// UpdateGpuPerformanceCounters clears and refills the map.
        /// </summary>
        private Dictionary<string, double> _engineUtilizations = new();

        /// <summary>
        /// GPU adapter index in the system.
        /// </summary>
        public int Index
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        /// GPU adapter name/description.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Dedicated video memory size in bytes.
        /// </summary>
        public long DedicatedVideoMemory
        {
            get => _dedicatedVideoMemory;
            set => _dedicatedVideoMemory = value;
        }

        /// <summary>
        /// Dedicated system memory size in bytes.
        /// </summary>
        public long DedicatedSystemMemory
        {
            get => _dedicatedSystemMemory;
            set => _dedicatedSystemMemory = value;
        }

        /// <summary>
        /// Shared system memory size in bytes.
        /// </summary>
        public long SharedSystemMemory
        {
            get => _sharedSystemMemory;
            set => _sharedSystemMemory = value;
        }

        /// <summary>
        /// GPU vendor ID.
        /// </summary>
        public int VendorId
        {
            get => _vendorId;
            set => _vendorId = value;
        }

        /// <summary>
        /// GPU device ID.
        /// </summary>
        public int DeviceId
        {
            get => _deviceId;
            set => _deviceId = value;
        }

        /// <summary>
        /// LUID (Locally Unique Identifier) string for this GPU.
        /// </summary>
        public string LuidString
        {
            get => _luidString;
            set => _luidString = value;
        }

        /// <summary>
        /// GPU vendor name (NVIDIA, AMD, Intel, etc.).
        /// </summary>
        public string VendorName
        {
            get => _vendorName;
            set => _vendorName = value;
        }

        /// <summary>
        /// Indicates whether 3D engine performance counters are available.
        /// </summary>
        public bool HasEngineCounters
        {
            get => _hasEngineCounters;
            set => _hasEngineCounters = value;
        }

        /// <summary>
        /// Indicates whether memory performance counters are available.
        /// </summary>
        public bool HasMemoryCounters
        {
            get => _hasMemoryCounters;
            set => _hasMemoryCounters = value;
        }

        /// <summary>
        /// List of available 3D engine counter instances.
        /// </summary>
        public List<string> EngineInstances
        {
            get => _engineInstances;
            set => _engineInstances = value;
        }

        /// <summary>
        /// List of available memory counter instances.
        /// </summary>
        public List<string> MemoryInstances
        {
            get => _memoryInstances;
            set => _memoryInstances = value;
        }

        /// <summary>
        /// Current overall GPU utilization percentage (0-100).
        /// </summary>
        public double CurrentUtilization
        {
            get => _currentUtilization;
            set => _currentUtilization = value;
        }

        /// <summary>
        /// Current 3D engine utilization percentage (0-100).
        /// </summary>
        public double Current3DUtilization
        {
            get => _current3DUtilization;
            set => _current3DUtilization = value;
        }

        /// <summary>
        /// Current video decode engine utilization percentage (0-100).
        /// </summary>
        public double CurrentVideoDecodeUtilization
        {
            get => _currentVideoDecodeUtilization;
            set => _currentVideoDecodeUtilization = value;
        }

        /// <summary>
        /// Current dedicated memory usage in bytes.
        /// </summary>
        public long CurrentDedicatedMemoryUsage
        {
            get => _currentDedicatedMemoryUsage;
            set => _currentDedicatedMemoryUsage = value;
        }

        /// <summary>
        /// Current shared memory usage in bytes.
        /// </summary>
        public long CurrentSharedMemoryUsage
        {
            get => _currentSharedMemoryUsage;
            set => _currentSharedMemoryUsage = value;
        }

        /// <summary>
        /// Dedicated memory utilization percentage (0-100).
        /// </summary>
        public double DedicatedMemoryUtilization
        {
            get => _dedicatedMemoryUtilization;
            set => _dedicatedMemoryUtilization = value;
        }

        /// <summary>
        /// Shared memory utilization percentage (0-100).
        /// </summary>
        public double SharedMemoryUtilization
        {
            get => _sharedMemoryUtilization;
            set => _sharedMemoryUtilization = value;
        }

        /// <summary>
        /// Dictionary of engine type utilization percentages from performance counters.
        /// </summary>
        public Dictionary<string, double> EngineUtilizations
        {
            get => _engineUtilizations;
            set => _engineUtilizations = value;
        }

        /// <summary>
        /// GPU temperature in Celsius (0 if not available).
        /// </summary>
        public double Temperature
        {
            get => _temperature;
            set => _temperature = value;
        }

        /// <summary>
        /// GPU power usage in watts (0 if not available).
        /// </summary>
        public double PowerUsage
        {
            get => _powerUsage;
            set => _powerUsage = value;
        }
    }

    /// <summary>
    /// Contains PDH counter information for performance data collection.
    /// </summary>
    public class PdhCounter
    {
        /// <summary>
        /// The full counter path, used as the lookup key into the value dictionaries returned by
        /// GetGpu3DEngineUtilization and GetGpuMemoryUsage.
        /// </summary>
        public string CounterName;

        /// <summary>
        /// Belongs to the PDH query it was added to; closing that query releases it.
        /// </summary>
        public IntPtr CounterHandle;
    }

    /// <summary>
    /// Groups GPU performance counter instances by GPU device.
    /// </summary>
    private class Gpu3DInstances
    {
        /// <summary>
        /// Repeats the dictionary key under which GetGpuAdapterInstances stores this group.
        /// </summary>
        private string _adapterLuid = Strings.Empty;

        /// <summary>
        /// GetGpu3DAdapters passes this list on as GpuDeviceInfo.EngineInstances, where GetCounter
        /// filters it by Strings.TypeKey.
        /// </summary>
        private List<string> _engineInstances = new();

        /// <summary>
        /// Passed on as GpuDeviceInfo.MemoryInstances, where GetCounter splits it into dedicated
        /// and shared counters.
        /// </summary>
        private List<string> _memoryInstances = new();

        public string AdapterLuid
        {
            get => _adapterLuid;
            set => _adapterLuid = value;
        }

        public List<string> EngineInstances
        {
            get => _engineInstances;
            set => _engineInstances = value;
        }

        public List<string> MemoryInstances
        {
            get => _memoryInstances;
            set => _memoryInstances = value;
        }
    }
}
