/*
 * Samples one process's CPU and memory through Windows performance counters and its GPU engine and
 * memory use through a PDH query, and returns them together as one snapshot. The constructor finds
 * the process's counter instance and opens the counters, then opens the PDH query, picks out the
 * GPU counter paths that carry the process ID, adds them and takes a first sample. Each
 * GetPerformance call reads the counters again, collects the query, and folds the named GPU values
 * into overall, 3D, decode and memory figures. Dispose closes the query and releases the counters
 * and the process it was given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Common.UI.Utils;

namespace Common.UI.Utils
{
    /// <summary>
    /// Owns the process and every counter it opens; callers should dispose it once they stop
    /// sampling.
    /// </summary>
    internal class ProcessPerformanceMonitor : IDisposable
    {
        // 数据转换常量
        private const float BytesPerKilobyte = 1024f;

        // 性能计数器
        private Process _process;
        /// <summary>
        /// Any of these four stays null if setup throws, and GetPerformance then reports zero for
        /// that value.
        /// </summary>
        private PerformanceCounter _cpuCounter;
        private PerformanceCounter _workingSetCounter;
        private PerformanceCounter _privateWorkingSetCounter;
        private PerformanceCounter _commitSizeCounter;

        // PDH相关字段
        private IntPtr _queryHandle = IntPtr.Zero;
        /// <summary>
        /// Maps a readable counter name to a PDH counter handle; the handles belong to _queryHandle
        /// and are freed when the query is closed.
        /// </summary>
        private Dictionary<string, IntPtr> _gpuCounters = new Dictionary<string, IntPtr>();

        public ProcessPerformanceMonitor(Process process)
        {
            _process = process;
            // Standard counters are set up before the PDH query; a failure in one step is logged
            // and does not stop the other.
            InitializeCounters();
            InitializeGpuCounters();
        }

        /// <summary>
        /// 初始化性能计数器
        /// </summary>
        private void InitializeCounters()
        {
            try
            {
                // More than one process can share a name, so the instance is matched by process ID
                // before any counter is created.
                string processInstanceName = GetProcessInstanceName(_process.ProcessName, _process.Id);

                // 初始化基础性能计数器
                _cpuCounter = new PerformanceCounter(ck.cv.ak(), ck.cv.aL(), processInstanceName, true);
                _workingSetCounter = new PerformanceCounter(ck.cv.ak(), ck.cv.al(), processInstanceName, true);

                _privateWorkingSetCounter = new PerformanceCounter(ck.cv.ak(), ck.cv.aM(), processInstanceName, true);
                _commitSizeCounter = new PerformanceCounter(ck.cv.ak(), ck.cv.am(), processInstanceName, true);

                // 第一读取CPU值
                _cpuCounter.NextValue();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.aN() + ex.Message);
            }
        }

        /// <summary>
        /// 获取进程实例名称
        /// </summary>
        private string GetProcessInstanceName(string processName, int processId)
        {
            string targetProcessName = processName;

            // Instances are matched by prefix without case, so several processes with the same
            // name all appear here.
            var categoryInstances = new PerformanceCounterCategory(ck.cv.ak()).GetInstanceNames()
                .Where(name => name.StartsWith(targetProcessName, StringComparison.OrdinalIgnoreCase)).ToArray();

            // A single candidate is returned at once, without reading its process ID.
            if (categoryInstances.Length == 1)
            {
                return categoryInstances[0];
            }

            foreach (var instance in categoryInstances)
            {
                // Each candidate's process-ID counter is read raw; a candidate that throws is
                // skipped and the search goes on.
                using (var pidCounter = new PerformanceCounter(ck.cv.ak(), ck.cv.an(), instance, true))
                {
                    try
                    {
                        int instancePid = (int)pidCounter.RawValue;
                        if (instancePid == processId)
                        {
                            return instance;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }

            // With no candidate at all the bare process name is used, so creating the counters
            // will likely throw and be logged.
            if (categoryInstances.Length == 0)
            {
                return targetProcessName;
            }

            // Several candidates but no ID match falls back to the first one.
            return categoryInstances[0];
        }

        /// <summary>
        /// 使用PDH API初始化GPU性能计数器
        /// </summary>
        private void InitializeGpuCounters()
        {
            try
            {
                // A null data source opens the query on live data; a nonzero status means no GPU
                // counters at all.
                uint status = PdhHelper.PdhOpenQuery((string)null, IntPtr.Zero, out _queryHandle);
                if (status != 0) //ERROR_SUCCESS
                {
                    Serilog.Log.Error(ck.cv.aO() + status.ToString(ck.cv.ao()));
                    return;
                }

                List<string> allGpuCounters = EnumerateGpuCounters();
                if (allGpuCounters.Count == 0)
                {
                    Serilog.Log.Error(ck.cv.aP());
                    return;
                }

                // Only paths whose instance carries this process's ID are kept.
                List<string> processCounters = FilterProcessCounters(allGpuCounters, _process.Id);
                if (processCounters.Count == 0)
                {
                    Serilog.Log.Error($"{ck.cv.ap()}{_process.Id}{ck.cv.aQ()}");
                    // The fallback set replaces _gpuCounters; the loop below then adds nothing,
                    // since the filtered list is empty.
                    _gpuCounters = AddFallbackCounters();
                }

                foreach (var counterPath in processCounters)
                {
                    IntPtr counterHandle;
                    status = PdhHelper.PdhAddCounter(_queryHandle, counterPath, IntPtr.Zero, out counterHandle);
                    if (status == 0)
                    {
                        string counterName = GetCounterName(counterPath);
                        // Names equal to GetCounterName's result for an unrecognised path are
                        // skipped. If two paths map to the same name, later ones get a numbered
                        // suffix so every handle is kept.
                        if (counterName != ck.cv.ai())
                        {
                            string key = counterName;
                            int n = 1;
                            while (_gpuCounters.ContainsKey(key))
                            {
                                key = counterName + "#" + n++;
                            }
                            _gpuCounters.Add(key, counterHandle);
                        }
                    }
                    else
                    {
                        Serilog.Log.Error($"{ck.cv.aq()}{counterPath}{ck.cv.aR()}{status.ToString(ck.cv.ao())}");
                    }
                }

                // This first collection gives rate counters a baseline, so the first
                // CollectGpuValues call can format a value.
                PdhHelper.PdhCollectQueryData(_queryHandle);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.ar() + ex.Message);
            }
        }

        /// <summary>
        /// 枚举所有GPU计数器
        /// </summary>
        private List<string> EnumerateGpuCounters()
        {
            List<string> counters = new List<string>();
            try
            {
                string[] counterPatterns = new string[]
                {
                    ck.cv.aS(),
                    ck.cv.@as()
                };

                foreach (string pattern in counterPatterns)
                {
                    uint bufferSize = 0;
                    // The first call passes no buffer, so PDH only reports the size it needs in
                    // bufferSize; the expansion is read only when it answers with its more-data
                    // status and a positive size.
                    uint status = PdhHelper.PdhExpandCounterPath(pattern, null, ref bufferSize);
                    if (status == 0x800007D2 && bufferSize > 0)
                    {
                        char[] buffer = new char[bufferSize];
                        status = PdhHelper.PdhExpandCounterPath(pattern, buffer, ref bufferSize);
                        if (status == 0)
                        {
                            // The result is a list of strings, each ended by a null character,
                            // with one more null after the last.
                            int j = 0;
                            while (j < buffer.Length)
                            {
                                string current = ck.cv.ai();
                                while (j < buffer.Length && buffer[j] != '\0')
                                {
                                    current += buffer[j++];
                                }

                                // Skips the null that ended the current path.
                                j++;
                                if (!string.IsNullOrEmpty(current) && !counters.Contains(current))
                                {
                                    counters.Add(current);
                                }

                                // A null right after another one marks the end of the list, even
                                // if the buffer has room left.
                                if (j < buffer.Length && buffer[j] == '\0') break;
                            }
                        }
                        else
                        {
                            Serilog.Log.Error($"{ck.cv.aT()}{pattern}{ck.cv.aR()}{status.ToString(ck.cv.ao())}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.at() + ex.Message);
            }

            return counters;
        }

        /// <summary>
        /// 过滤GPU计数器，只保留目标进程的计数器
        /// </summary>
        private List<string> FilterProcessCounters(List<string> counters, int processId)
        {
            List<string> d2 = new List<string>();

            try
            {
                // This is a substring test that also requires the ID to end there, so process 12
                // does not match 123.
                string text = $"{ck.cv.aU()}{processId}";
                foreach (string text2 in counters)
                {
                    int idx = text2.IndexOf(text, StringComparison.Ordinal);
                    if (idx >= 0 && (idx + text.Length == text2.Length || !char.IsDigit(text2[idx + text.Length])))
                    {
                        d2.Add(text2);
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.au() + ex.Message);
            }

            return d2;
        }

        /// <summary>
        /// 添加特定的GPU计数器作为后备方案
        /// </summary>
        private Dictionary<string, IntPtr> AddFallbackCounters()
        {
            // Built into a new dictionary that the caller assigns in place of _gpuCounters.
            Dictionary<string, IntPtr> d = new Dictionary<string, IntPtr>();

            try
            {
                string[] array = new string[]
                {
                    ck.cv.aV(),
                    ck.cv.av(),
                    ck.cv.aW()
                };

                foreach (string text in array)
                {
                    IntPtr intPtr;
                    uint num = PdhHelper.PdhAddCounter(_queryHandle, text, IntPtr.Zero, out intPtr);
                    if (num == 0)
                    {
                        string text2 = GetCounterName(text);
                        // Two fallback paths that map to the same name make Add throw; the outer
                        // catch logs it and returns the entries added so far.
                        d.Add(text2, intPtr);
                    }
                    else
                    {
                        Serilog.Log.Error($"{ck.cv.aw()}{text}{ck.cv.aR()}{num.ToString(ck.cv.ao())}");
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.aX() + ex.Message);
            }

            return d;
        }

        /// <summary>
        /// 从计数器路径中提取有意义的计数器名称并自动补充Engtype
        /// </summary>
        private string GetCounterName(string path)
        {
            try
            {
                // 处理引擎使用计数器
                if (path.Contains(ck.cv.ax()))
                {
                    string engineType = ExtractEngineType(path);
                    return $"{ck.cv.aY()}{engineType}{ck.cv.ay()}";
                }

                // 处理内存使用计数器
                if (path.Contains(ck.cv.aZ()))
                {
                    string memType = ExtractMemoryType(path);
                    return $"{ck.cv.az()}{memType}{ck.cv.ay()}";
                }

                // 处理本地内存计数器
                if (path.Contains(ck.cv.BA()))
                {
                    string memType = ExtractMemoryType(path);
                    return $"{ck.cv.Ba()}{memType}{ck.cv.ay()}";
                }

                // 处理非本地内存计数器
                if (path.Contains(ck.cv.BB()))
                {
                    string memType = ExtractMemoryType(path);
                    return $"{ck.cv.Bb()}{memType}{ck.cv.ay()}";
                }

                // 处理共享内存计数器
                if (path.Contains(ck.cv.BC()))
                {
                    string memType = ExtractMemoryType(path);
                    return $"{ck.cv.Bc()}{memType}{ck.cv.ay()}";
                }

                // Paths matching no marker get this value, which the caller treats as a signal to
                // skip the counter.
                return ck.cv.ai();
            }
            catch
            {
                // On an exception the raw path becomes the name, so the counter is still kept
                // under a unique key.
                return path;
            }
        }

        /// <summary>
        /// 从完整路径中提取Engtype
        /// </summary>
        public static string ExtractEngineType(string fullPath)
        {
            // The type runs from the end of the marker to the next ')' or '\', whichever comes
            // first.
            int num = fullPath.IndexOf(ck.cv.BD());
            if (num < 0)
            {
                return string.Empty;
            }

            num += ck.cv.BD().Length;
            int num2 = fullPath.IndexOf(')', num);
            int num3 = fullPath.IndexOf('\\', num);
            // Example: with the marker ending at 17, ')' at 25 and '\' at 22, the end becomes 22
            // and a 5-character type is returned.
            if (num2 < 0 || (num3 > 0 && num3 < num2))
            {
                num2 = num3;
            }

            // Neither delimiter after the marker gives an empty type, not the rest of the string.
            if (num2 < 0)
            {
                return string.Empty;
            }

            return fullPath.Substring(num, num2 - num);
        }

        /// <summary>
        /// 从完整路径中提取memType
        /// </summary>
        public static string ExtractMemoryType(string fullPath)
        {
            // Same scan as ExtractEngineType, keyed on a different marker.
            int num = fullPath.IndexOf(ck.cv.Bd());
            if (num < 0)
            {
                return string.Empty;
            }

            num += ck.cv.Bd().Length;
            int num2 = fullPath.IndexOf(')', num);
            int num3 = fullPath.IndexOf('\\', num);
            if (num2 < 0 || (num3 > 0 && num3 < num2))
            {
                num2 = num3;
            }

            if (num2 < 0)
            {
                return string.Empty;
            }

            return fullPath.Substring(num, num2 - num);
        }

        /// <summary>
        /// 从GPU计数器获取性能数据
        /// </summary>
        private Dictionary<string, double> CollectGpuValues()
        {
            Dictionary<string, double> d = new Dictionary<string, double>();

            try
            {
                // With no query or no counters an empty result is returned, and GetPerformance
                // logs that it has no GPU data.
                if (_queryHandle == IntPtr.Zero || _gpuCounters.Count == 0)
                {
                    return d;
                }

                // One collection refreshes every counter in the query; the values below are
                // formatted from this sample and the one before it.
                uint status = PdhHelper.PdhCollectQueryData(_queryHandle);
                if (status != 0)
                {
                    Serilog.Log.Error(ck.cv.BE() + status.ToString(ck.cv.ao()));
                    return d;
                }

                // Receives the counter type from each call; it is only passed along and never
                // read.
                uint cpuType = 0;
                foreach (var counter in _gpuCounters)
                {
                    PdhHelper.PDH_FMT_COUNTERVALUE_DOUBLE counterValue = default;
                    status = PdhHelper.PdhGetFormattedCounterValue(counter.Value,
                        (uint)PdhHelper.PdhFmt.PDH_FMT_DOUBLE, ref cpuType, out counterValue);

                    // Status 0 and status 1 both keep the value; any other status drops that
                    // counter for this sample.
                    if (status == 0 || status == 1)
                    {
                        d[counter.Key] = counterValue.DoubleValue;
                    }
                    else
                    {
                        Serilog.Log.Error($"{ck.cv.Be()}{counter.Key}{ck.cv.BF()}{status.ToString(ck.cv.ao())}");
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.Bf() + ex.Message);
            }

            return d;
        }

        /// <summary>
        /// Fills a new ProcessPerformance on each call; an exception leaves the values set so far
        /// and zero for the rest.
        /// </summary>
        public ProcessPerformance GetPerformance()
        {
            ProcessPerformance processPerformance = new ProcessPerformance();

            try
            {
                _process.Refresh();

                // The process-time value is summed over all cores, so dividing by the core count
                // scales it to the whole machine: 400 on 8 cores gives 50.
                processPerformance.CpuUsage = _cpuCounter == null ? 0.0f : _cpuCounter.NextValue() / Environment.ProcessorCount;
                processPerformance.WorkingSet = _workingSetCounter == null ? 0L : (long)_workingSetCounter.NextValue();
                processPerformance.PrivateWorkingSet = _privateWorkingSetCounter == null ? 0L : (long)_privateWorkingSetCounter.NextValue();
                // Shared memory is the rest of the working set: 300 MB total with 200 MB private
                // gives 100 MB.
                processPerformance.SharedWorkingSet = processPerformance.WorkingSet - processPerformance.PrivateWorkingSet;
                processPerformance.CommitSize = _commitSizeCounter == null ? 0L : (long)_commitSizeCounter.NextValue();

                Dictionary<string, double> dictionary = CollectGpuValues();
                processPerformance.GpuPerformance = dictionary;

                if (dictionary.Count > 0)
                {
                    foreach (var kvp in dictionary)
                    {
                        // The key tests run in order: an engine-usage key never counts toward the
                        // memory figures below.
                        if (kvp.Key.Contains(ck.cv.BG()))
                        {
                            // Each figure keeps the highest value over all matching engines, not
                            // their sum: engines at 12.5 and 40 give 40.
                            processPerformance.GpuUsage = Math.Max(processPerformance.GpuUsage, (float)kvp.Value);

                            if (kvp.Key.ToLower().Contains(ck.cv.Bg()))
                            {
                                processPerformance.Gpu3DUsage = Math.Max(processPerformance.Gpu3DUsage, (float)kvp.Value);
                            }

                            // Any of three engine kinds counts as decode, again keeping the
                            // largest of them.
                            if (kvp.Key.ToLower().Contains(ck.cv.BH()) ||
                                kvp.Key.ToLower().Contains(ck.cv.Bh()) ||
                                kvp.Key.ToLower().Contains(ck.cv.BI()))
                            {
                                processPerformance.GpuDecodeUsage = Math.Max(processPerformance.GpuDecodeUsage, (float)kvp.Value);
                            }
                        }
                        else if (kvp.Key.Contains(ck.cv.Bi()))
                        {
                            // Memory values are cast to long, dropping any fraction, and the
                            // largest match wins.
                            processPerformance.GpuSharedMemoryUsed =
                                Math.Max(processPerformance.GpuSharedMemoryUsed, (long)kvp.Value);
                        }
                        else if (kvp.Key.Contains(ck.cv.BJ()))
                        {
                            processPerformance.GpuDedicatedMemoryUsed =
                                Math.Max(processPerformance.GpuDedicatedMemoryUsed, (long)kvp.Value);
                        }
                    }
                }
                else
                {
                    Serilog.Log.Error(ck.cv.Bj());
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.BK() + ex.Message);
            }

            return processPerformance;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The handle is zeroed after closing so a second Dispose does not close the query
                // again.
                if (_queryHandle != IntPtr.Zero)
                {
                    PdhHelper.PdhCloseQuery(_queryHandle);
                    _queryHandle = IntPtr.Zero;
                }

                _cpuCounter?.Dispose();
                _workingSetCounter?.Dispose();
                _privateWorkingSetCounter?.Dispose();
                _commitSizeCounter?.Dispose();
                // The process passed to the constructor is disposed here as well, so the caller
                // must not keep using it.
                _process?.Dispose();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ck.cv.Bk() + ex.Message);
            }
        }
    }
}
