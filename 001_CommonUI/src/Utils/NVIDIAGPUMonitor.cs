/*
 * Reads per-GPU clocks, temperature and utilisation from the NVIDIA Management Library through
 * P/Invoke. Initialize calls nvmlInit once and records success in a static flag. GetGPUClockInfo
 * calls Initialize on every use, counts the devices, and asks GetGPUInfo to fill one NVIDIAGPUInfo
 * per index. Each metric query there is independent, so a failed query leaves that field at its
 * default. Cleanup shuts the library down and clears the flag, so the next query starts it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Serilog;

namespace Common.UI.Utils
{
    public class NVIDIAGPUMonitor
    {
        /// <summary>
        /// This flag is true only between a successful nvmlInit and Cleanup, and it keeps nvmlInit
        /// from being called again while the library is initialised.
        /// </summary>
        private static bool _initialized = false;

        #region NVML API Enums

        /// <summary>
        /// Only NVML_SUCCESS is tested. Other values matter only because they appear by name in log
        /// messages, and unlisted codes print as numbers.
        /// </summary>
        public enum nvmlReturn_t
        {
            NVML_SUCCESS = 0,
            NVML_ERROR_UNINITIALIZED = 1,
            NVML_ERROR_INVALID_ARGUMENT = 2,
            NVML_ERROR_NOT_SUPPORTED = 3,
            NVML_ERROR_NO_PERMISSION = 4,
            NVML_ERROR_ALREADY_INITIALIZED = 5,
            NVML_ERROR_NOT_FOUND = 6,
            NVML_ERROR_INSUFFICIENT_SIZE = 7,
            NVML_ERROR_INSUFFICIENT_POWER = 8,
            NVML_ERROR_DRIVER_NOT_LOADED = 9,
            NVML_ERROR_TIMEOUT = 10,
            NVML_ERROR_IRQ_ISSUE = 11,
            NVML_ERROR_LIBRARY_NOT_FOUND = 12,
            NVML_ERROR_FUNCTION_NOT_FOUND = 13,
            NVML_ERROR_CORRUPTED_INFOROM = 14,
            NVML_ERROR_GPU_IS_LOST = 15,
            NVML_ERROR_RESET_REQUIRED = 16,
            NVML_ERROR_OPERATING_SYSTEM = 17,
            NVML_ERROR_LIB_RM_VERSION_MISMATCH = 18,
            NVML_ERROR_IN_USE = 19,
            NVML_ERROR_MEMORY = 20,
            NVML_ERROR_NO_DATA = 21,
            NVML_ERROR_VGPU_ECC_NOT_SUPPORTED = 22,
            NVML_ERROR_INSUFFICIENT_RESOURCES = 23,
            NVML_ERROR_FREQ_NOT_SUPPORTED = 24,
            NVML_ERROR_ARGUMENT_VERSION_MISMATCH = 25,
            NVML_ERROR_DEPRECATED = 26,
            NVML_ERROR_UNKNOWN = 999
        }

        /// <summary>
        /// Selects the clock domain to query, and this class queries only the graphics and memory
        /// domains.
        /// </summary>
        public enum nvmlClockType_t
        {
            NVML_CLOCK_GRAPHICS = 0,  // Core clock
            NVML_CLOCK_SM = 1,        // SM clock
            NVML_CLOCK_MEM = 2,       // Memory clock
            NVML_CLOCK_VIDEO = 3      // Video clock
        }

        public enum nvmlTemperatureSensors_t
        {
            NVML_TEMPERATURE_GPU = 0
        }

        /// <summary>
        /// The field order and widths must match the native structure, because the library writes
        /// both 32-bit values into it by reference.
        /// </summary>
        public struct nvmlUtilization_t
        {
            public uint gpu;     // GPU 利用率 (0-100)
            public uint memory;  // 显存利用率 (0-100)
        }

        #endregion

        /// <summary>
        /// The DLL loads on the first call, so a missing library surfaces as DllNotFoundException
        /// inside Initialize.
        /// </summary>
        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlInit();

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlShutdown();

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetCount(ref uint deviceCount);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetHandleByIndex(uint index, ref IntPtr device);

        /// <summary>
        /// The StringBuilder's capacity serves as the output buffer, so the length argument must
        /// not exceed it.
        /// </summary>
        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetName(IntPtr device, System.Text.StringBuilder name, uint length);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetClockInfo(IntPtr device, nvmlClockType_t type, ref uint clock);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetMaxClockInfo(IntPtr device, nvmlClockType_t type, ref uint clock);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetTemperature(IntPtr device, nvmlTemperatureSensors_t sensorType, ref uint temp);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern nvmlReturn_t nvmlDeviceGetUtilizationRates(IntPtr device, ref nvmlUtilization_t utilization);

        #region 公共方法

        /// <summary>
        /// 初始化 NVML
        /// </summary>
        public static bool Initialize()
        {
            // After a success, later calls return at once without touching the library. A failure
            // leaves the flag false, so the next call tries nvmlInit again.
            if (_initialized)
            {
                return true;
            }

            try
            {
                var result = nvmlInit();
                _initialized = (result == nvmlReturn_t.NVML_SUCCESS);
                
                if (_initialized)
                {
                    Log.Information("NVIDIA NVML initialized successfully");
                }
                else
                {
                    Log.Error($"NVML initialization failed: {result}");
                }
                
                return _initialized;
            }
            catch (DllNotFoundException)
            {
                // This specific catch comes before the general one, so a missing driver library
                // gets its own log message.
                Log.Error("nvml.dll not found - NVIDIA drivers not installed");
                return false;
            }
            catch (Exception ex)
            {
                Log.Error($"NVML initialization exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 获取所有 GPU 的时钟频率信息
        /// </summary>
        public static List<NVIDIAGPUInfo> GetGPUClockInfo()
        {
            var result = new List<NVIDIAGPUInfo>();
            
            // An empty list comes back both when the library is unavailable and when there are no
            // GPUs, so callers cannot tell these cases apart from the result.
            if (!Initialize())
            {
                return result;
            }

            try
            {
                uint deviceCount = 0;
                var ret = nvmlDeviceGetCount(ref deviceCount);
                
                if (ret != nvmlReturn_t.NVML_SUCCESS)
                {
                    Log.Error($"Failed to get device count: {ret}");
                    return result;
                }

                Log.Information($"Found {deviceCount} NVIDIA GPU(s)");

                // A device whose handle or data cannot be read is skipped. With three GPUs and
                // index 1 failing, the list holds indexes 0 and 2, and DeviceIndex keeps the
                // original numbers.
                for (uint i = 0; i < deviceCount; i++)
                {
                    var gpu = GetGPUInfo(i);
                    if (gpu != null)
                    {
                        result.Add(gpu);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here returns whatever GPUs were collected before it, not an empty
                // list.
                Log.Error($"GetGPUClockInfo error: {ex.Message}");
            }

            return result;
        }

        #endregion

        #region 私有方法

        private static NVIDIAGPUInfo GetGPUInfo(uint index)
        {
            try
            {
                IntPtr device = IntPtr.Zero;
                // Every query below needs this handle, so a failure here is the only case that
                // drops the whole device.
                var ret = nvmlDeviceGetHandleByIndex(index, ref device);
                
                if (ret != nvmlReturn_t.NVML_SUCCESS)
                {
                    Log.Error($"Failed to get GPU handle {index}: {ret}");
                    return null;
                }

                // Fields not filled below keep their defaults, with Name null and numbers 0, so a
                // 0 can mean that the query failed.
                var info = new NVIDIAGPUInfo { DeviceIndex = index };

                // 获取 GPU 名称
                var nameBuilder = new System.Text.StringBuilder(64);
                // The name is read into a 64-character buffer, and a failure leaves Name null.
                ret = nvmlDeviceGetName(device, nameBuilder, 64);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    info.Name = nameBuilder.ToString();
                }

                // 获取当前核心时钟
                uint clock = 0;
                ret = nvmlDeviceGetClockInfo(device, nvmlClockType_t.NVML_CLOCK_GRAPHICS, ref clock);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    // The unsigned clock is cast to int, and the log records the value in MHz.
                    info.CoreClockCurrent = (int)clock;
                    Log.Debug("GPU Core Clock: {CoreClock} MHz", info.CoreClockCurrent);
                }

                // 获取当前显存时钟
                uint memClock = 0;
                ret = nvmlDeviceGetClockInfo(device, nvmlClockType_t.NVML_CLOCK_MEM, ref memClock);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    info.MemoryClockCurrent = (int)memClock;
                }

                // 获取最大核心时钟
                uint maxClock = 0;
                // The maximum clock is read separately from the current one, so either can be
                // present without the other.
                ret = nvmlDeviceGetMaxClockInfo(device, nvmlClockType_t.NVML_CLOCK_GRAPHICS, ref maxClock);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    info.CoreClockMax = (int)maxClock;
                    Log.Debug("GPU Max Core Clock: {MaxCoreClock} MHz", info.CoreClockMax);
                }

                // 获取最大显存时钟
                uint maxMemClock = 0;
                ret = nvmlDeviceGetMaxClockInfo(device, nvmlClockType_t.NVML_CLOCK_MEM, ref maxMemClock);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    info.MemoryClockMax = (int)maxMemClock;
                }

                // 获取温度
                uint temp = 0;
                // Reads the temperature of the GPU sensor, the only sensor the enum defines.
                ret = nvmlDeviceGetTemperature(device, nvmlTemperatureSensors_t.NVML_TEMPERATURE_GPU, ref temp);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    info.Temperature = (int)temp;
                }

                // 获取 GPU 利用率
                var utilization = new nvmlUtilization_t();
                ret = nvmlDeviceGetUtilizationRates(device, ref utilization);
                if (ret == nvmlReturn_t.NVML_SUCCESS)
                {
                    // Both values are percentages from 0 to 100, as the struct's field comments
                    // state.
                    info.GPUUtilization = utilization.gpu;
                    info.MemoryUtilization = utilization.memory;
                }

                // The object is returned even if every metric query failed, as long as the handle
                // was obtained.
                return info;
            }
            catch (Exception ex)
            {
                Log.Error($"GetGPUInfo({index}) error: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        public static void Cleanup()
        {
            // Nothing happens when the library is not initialised. The return code of nvmlShutdown
            // is ignored and the flag is cleared regardless.
            if (_initialized)
            {
                nvmlShutdown();
                _initialized = false;
                Log.Information("NVML shutdown completed");
            }
        }

        #endregion
    }

    /// <summary>
    /// GPU 信息
    /// </summary>
    public class NVIDIAGPUInfo
    {
        /// <summary>
        /// This holds the NVML device index used to get the handle, not the position in the
        /// returned list.
        /// </summary>
        public uint DeviceIndex { get; set; }
        public string Name { get; set; }
        public int CoreClockCurrent { get; set; }
        public int CoreClockMax { get; set; }
        public int MemoryClockCurrent { get; set; }
        public int MemoryClockMax { get; set; }
        public int Temperature { get; set; }
        /// <summary>
        /// A percentage from 0 to 100, copied from the utilisation struct, or 0 when that query
        /// failed.
        /// </summary>
        public uint GPUUtilization { get; set; }      // GPU 利用率 (0-100)
        public uint MemoryUtilization { get; set; }     // 显存利用率 (0-100)

        /// <summary>
        /// Builds a multi-line summary. With a core clock of 1500 out of 1800, the second line
        /// reads "Core: 1500/1800 MHz", and a missing name prints as an empty first line.
        /// </summary>
        public override string ToString()
        {
            return $"{Name}\nCore: {CoreClockCurrent}/{CoreClockMax} MHz\nMem: {MemoryClockCurrent}/{MemoryClockMax} MHz\nTemp: {Temperature}?C\n利用率: {GPUUtilization}%\n显存: {MemoryUtilization}%";
        }
    }
}
