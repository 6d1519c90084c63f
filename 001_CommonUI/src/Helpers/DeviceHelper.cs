using System;
using System.Collections.Generic;
using System.Management;
using Common.Extensions;
using Serilog;

namespace Common.Helpers
{
    public static class DeviceHelper
    {
        /// <summary>
        /// Names of the video controllers joined with "&amp;"; empty where they cannot be read.
        /// </summary>
        public static string EnumGPU()
        {
            var names = new List<string>();
            try
            {
                using var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController");
                foreach (var item in searcher.Get())
                {
                    names.Add(item["Name"] as string);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "EnumGPU error");
            }
            return names.Join("&");
        }
    }
}
