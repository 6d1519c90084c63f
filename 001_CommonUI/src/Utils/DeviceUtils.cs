/*
 * Collects hardware identity for the UI and for reporting: CPU and GPU names, WMI video controller
 * records, total physical memory, primary screen size and a device identifier. Most lookups are
 * lazy and cached in static fields, so the first call pays for the WMI or native query and later
 * calls return the stored value. GetGpuInfo is the shared source for the driver-version string and
 * for the availability and NVIDIA checks, which filter its list by name and status. The device
 * identifier is read from the registry and, when absent, taken from a MAC address and written
 * back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Runtime.CompilerServices;
using Common.Extensions;
using Common.Helpers;
using Common.Helpers.Pinvoke;
using Newtonsoft.Json;
using Serilog;

namespace Common.UI.Utils
{
    public static class DeviceUtils
    {
        /// <summary>
        /// The JsonProperty names give the keys under which these fields are written when
        /// serialized with Newtonsoft.Json.
        /// </summary>
        public class GpuInfo
        {
            [JsonProperty("gpu_model")]
            public string Name;
            [JsonProperty("video_memory")]
            public ulong TotalMemory;
            [JsonProperty("status")]
            public string Status;
            [JsonProperty("driver_ver")]
            public string DriverVersion;
        }

        public class MemoryInfo
        {
            public ulong TotalMemory;
        }

        private static string _cpuName;
        private static string _gpuName;
        private static List<GpuInfo> _gpuInfo;
        private static MemoryInfo _memoryInfo;
        private static Size _primaryScreenSize;

        /// <summary>
        /// 获取 CPU 名字
        /// </summary>
        public static string GetCpuName()
        {
            // The names of all processors are joined with "&", so a two-socket machine reports
            // each socket's Name separated by "&"; once set, the value is returned without
            // querying again.
            if (_cpuName == null)
            {
                List<string> names = [];
                try
                {
                    using var searcher = new ManagementObjectSearcher("select Name from WIN32_PROCESSOR");
                    var cpuCollections = searcher.Get();
                    if (cpuCollections is { Count: > 0 })
                    {
                        foreach (var managementObject in cpuCollections)
                        {
                            names.Add(managementObject["Name"] as string);
                        }
                    }

                }
                catch (System.Exception e)
                {
                    Log.Error(e, "GetCpuName error");
                }
                _cpuName = names.Join("&");
            }

            return _cpuName;
        }
        
        /// <summary>
        /// 获取 GPU 显卡名字
        /// </summary>
        public static string GetGpuName()
        {
            if (_gpuName == null)
            {
                _gpuName = DeviceHelper.EnumGPU();
            }
            return _gpuName;
        }
        
        /// <summary>
        /// 获取 GPU 显卡信息
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static List<GpuInfo> GetGpuInfo()
        {
            // Synchronized makes concurrent first calls wait on one lock, so only one of them
            // queries WMI. The field is set to an empty list before the query, so a failure leaves
            // an empty or partly filled list cached, and it is not retried.
            if (_gpuInfo == null)
            {
                _gpuInfo = [];
                try
                {
                    var searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
                    var gpuCollections = searcher.Get();
                    foreach (var managementObject in gpuCollections)
                    {
                            GpuInfo model = new();
                            model.Name = managementObject["Name"] as string;
                            // A null AdapterRAM converts to 0.
                            model.TotalMemory = Convert.ToUInt32(managementObject["AdapterRAM"]);
                            model.DriverVersion = managementObject["DriverVersion"] as string;
                            model.Status = managementObject["Status"] as string;
                            _gpuInfo.Add(model);
                    }
                    Log.Information("_gpuInfo = {Content}", _gpuInfo.JsonStringify());
                }
                catch (System.Exception e)
                {
                    Log.Error(e, "GetGpuInfo");
                }
            }
            return _gpuInfo;
        }
        /// <summary>
        /// 获取显卡的驱动版本
        /// </summary>
        public static string GetGpuDriverVersions()
        {
            // Produces name-driver pairs joined with "&", for example "A-1.0&B-2.0" for two
            // controllers.
            var gpuList = GetGpuInfo();
            List<string> gpus = new();
            try
            {
                foreach (var gpu in gpuList)
                {
                    gpus.Add(gpu.Name + "-" + gpu.DriverVersion);
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "GetGpuDriverVersions");
            }
            return gpus.Join("&");
        }

        /// <summary>
        /// 获取可用的显卡
        /// </summary>
        public static List<GpuInfo> GetAvailableGpuInfo()
        {
            var gpu = GetGpuInfo();
            List<GpuInfo > rst = [];
            try
            {
                foreach (var gpuInfo in gpu)
                {
                    // Keeps controllers whose name does not contain "remote" in any letter case
                    // and whose status is "ok". A null name or status throws, and the entries
                    // accepted before it are returned.
                    if (gpuInfo.Name.ToLower().IndexOf("remote") == -1 &&
                        gpuInfo.Status.ToLower() == "ok")
                    {
                        rst.Add(gpuInfo);
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "GetAvailableGpuInfo");
            }
            return rst;
        }
        
        /// <summary>
        /// 当前是否存在可用显卡
        /// </summary>
        public static bool HasAvailableGpu()
        {
            var gpu = GetGpuInfo();
            try
            {
                Log.Information("HasAvailableGpu: {gpu}", gpu.JsonStringify());
                foreach (var gpuInfo in gpu)
                {
                    // Uses the same filter as GetAvailableGpuInfo but stops at the first match; a
                    // null name or status ends the search with false.
                    if (gpuInfo.Name.ToLower().IndexOf("remote") == -1 &&
                        gpuInfo.Status.ToLower() == "ok")
                    {
                        return true;
                    }
                }
                Log.Information("不存在非Remote显卡");
            }
            catch (System.Exception e)
            {
                Log.Error(e, "HasAvailableGpu");
            }
            return false;
        }

        public static bool HasNvidiaGpu()
        {
            var gpu = GetGpuInfo();
            try
            {
                foreach (var gpuInfo in gpu)
                {
                    // True for the first controller whose name contains "nvidia" in any letter
                    // case and whose status is "ok"; DeviceMonitor.GetSystemMetrics uses this to
                    // decide whether to read NVIDIA clocks.
                    if (gpuInfo.Name.ToLower().IndexOf("nvidia") != -1 &&
                        gpuInfo.Status.ToLower() == "ok")
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "HasAvailableGpu");
            }
            return false;
        }

        /// <summary>
        /// 获取内存信息
        /// </summary>
        public static MemoryInfo GetMemoryInfo()
        {
            // Total physical memory in bytes comes from GlobalMemoryStatusEx. It is cached only
            // when the call succeeds; otherwise null is returned and the next call tries again.
            if (_memoryInfo == null)
            {
                MemoryInfo model = new();
                NativeMethods.MEMORYSTATUSEX memoryStatus = new();
                bool result = NativeMethods.GlobalMemoryStatusEx(memoryStatus);
                if (result)
                {
                    model.TotalMemory = memoryStatus.ullTotalPhys;
                    _memoryInfo = model;
                }
            }

            return _memoryInfo;
        }
        /// <summary>
        /// 获取屏幕尺寸，
        /// 因为在MDI下使用了 Screen 对象会导致提前实例化 MdiClient，并且处于错误的位置，同时也不能设置焦点
        /// </summary>
        public static Size GetPrimaryScreenSize()
        {

            // Indexes 0 and 1 are SM_CXSCREEN and SM_CYSCREEN, the primary screen's width and
            // height in pixels, read on every call rather than cached.
            var width = NativeMethods.GetSystemMetrics(0);
            var height = NativeMethods.GetSystemMetrics(1);
            return new Size(width, height);
        }

        /// <summary>
        /// 获取设备识别标识，使用在Token验证码中
        /// </summary>
        public static string GetTokenDeviceId()
        {
            // A stored identifier is used as it is; otherwise the MAC address is taken and saved
            // to the registry, so later calls return the same value even if adapters change. If
            // both are empty, the empty value is returned and nothing is saved.
            var deviceId = LauncherHelper.DeviceIdFromRegistry();
            if (deviceId.IsNullOrEmpty())
            {
                deviceId = NetworkHelper.Instance.GetMacAddress();
                if(!deviceId.IsNullOrEmpty())
                {
                    Log.Error("从MacAddress生成设备识别号");
                    LauncherHelper.SaveDeviceIdToRegistry(deviceId);
                }
            }
            return deviceId;
        }
    }
}
