/*
 * Supplies device information to the H5 side as string-keyed dictionaries. GetDeviceInfoForH5
 * builds a fixed set of entries once and keeps them in a static field. Each call then returns a
 * fresh copy with the editor-hide flag from EditorEntryGate refreshed. GetRealtimeDeviceInfoForH5
 * reads a resolution from incoming JSON and returns a resolution preference and a usage flag taken
 * from the registry. The primary monitor's width and height are read lazily and cached together.
 */
using System;
using System.Collections.Generic;
using Resources;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Utils;
using PrideNo.Models;
using PrideNo.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Newtonsoft.Json;
using Serilog;

namespace PrideNo.Helpers;
using StringTable = Resources.StringTable;

public static class DeviceInfoHelper
{
    /// <summary>
    ///     H5获取的静态的设备信息缓存，固定不变的信息，如操作系统版本、应用版本、设备ID等
    /// </summary>
    private static Dictionary<string, object> GetStaticDeviceInfoForH5;


    /// <summary>
    /// Zero means not yet read. Either getter fills both width and height from one query, so a
    /// monitor reporting 0 is queried again on each read.
    /// </summary>
    private static int _displayWidth;

    public static int DisplayWidth
    {
        get
        {
            if (_displayWidth == 0)
            {
                var displayService = App.GetService<IDisplayService>();
                _displayWidth = displayService.PrimaryDisplayMonitor.Bounds.Width;
                _displayHeight = displayService.PrimaryDisplayMonitor.Bounds.Height;
            }

            return _displayWidth;
        }
    }

    private static int _displayHeight;

    public static int DisplayHeight
    {
        get
        {
            if (_displayHeight == 0)
            {
                var displayService = App.GetService<IDisplayService>();
                _displayWidth = displayService.PrimaryDisplayMonitor.Bounds.Width;
                _displayHeight = displayService.PrimaryDisplayMonitor.Bounds.Height;
            }

            return _displayHeight;
        }
    }

    /// <summary>
    ///     获取设备静态信息，静态指的是长时间不会发生变化的信息
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetDeviceInfoForH5()
    {
        // 仅在第一次执行或者应用重启时执行
        if (GetStaticDeviceInfoForH5 == null)
        {
            var osInfo = Environment.OSVersion;

            // Entries are built only while the cache is null. Add throws ArgumentException if two
            // StringTable keys come out equal.
            GetStaticDeviceInfoForH5 = new Dictionary<string, object>
            {
                { StringTable.QY(), StringTable.Qy() },
                { StringTable.QZ(), Common.Utils.PackageUtils.GetEnginePlayerVersion() },
                { StringTable.Qz(), PackageUtils.WallpaperEncryptVersion },
                { StringTable.qA(), Environment.MachineName }
            };

            GetStaticDeviceInfoForH5.Add(StringTable.qa(), osInfo.Platform.ToString());
            GetStaticDeviceInfoForH5.Add(StringTable.qB(), EnviromentHelper.OsVersion());
            GetStaticDeviceInfoForH5.Add(StringTable.qb(), App.GetService<IUserTokenReader>().GetDeviceId());
            GetStaticDeviceInfoForH5.Add(StringTable.qC(), StringTable.qc());
            GetStaticDeviceInfoForH5.Add(StringTable.qD(), PackageUtils.AppChannel);
            // GPU and CPU descriptions are Base64-encoded, and a null description is replaced by
            // StringTable.dr() instead of being stored as null.
            GetStaticDeviceInfoForH5.Add(StringTable.qd(), PackageUtils.GetGPUInfo()?.Base64Encode() ?? StringTable.dr());
            GetStaticDeviceInfoForH5.Add(StringTable.qE(), PackageUtils.GetCPUInfo()?.Base64Encode() ?? StringTable.dr());
            GetStaticDeviceInfoForH5.Add(StringTable.qe(), PackageUtils.IsLaptop());
            GetStaticDeviceInfoForH5.Add(StringTable.qF(), PowerHelper.IsPower);
            // Reading DisplayWidth here triggers the monitor query if it has not run yet, so width
            // and height (e.g. 1920 and 1080) both come from one Bounds read.
            GetStaticDeviceInfoForH5.Add(StringTable.qf(), string.Format(StringTable.QL(), DisplayWidth, DisplayHeight));
        }

        //每次都返回一个新的信息并且更新上透传的信息，透传的信息主要为超时公告
        var _staticInfo = new Dictionary<string, object>(GetStaticDeviceInfoForH5);
        // Callers get a copy, so they cannot alter the cache. The indexer overwrite makes the hide
        // flag reflect the gate's decision at call time.
        _staticInfo[StringTable.qG()] = EditorEntryGate.ShouldHide();
        return _staticInfo;
    }

    /// <summary>
    ///     解析H5传过来车来的信息，返回要透传的
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetRealtimeDeviceInfoForH5(string msg)
    {
        // 初始化分辨率为空
        var lastestResolution = StringTable.dr();

        try
        {
            // A parse failure is logged and leaves the initial StringTable.dr() value. JSON that
            // deserializes to null sets the resolution to null through ?.
            var wallperInfo = JsonConvert.DeserializeObject<WallpaperResolution>(msg);
            lastestResolution = wallperInfo?.wallpaper;
        }
        catch (Exception e)
        {
            Log.Error(StringTable.qg(), $"{e}");
        }

        // 获取分辨率偏好
        var resolutionPreference = UserBehaviorProvider.ResolutionPreference(lastestResolution, null);
        var ussage = RegistryHelper.GetBehaviorRegistryValue(StringTable.ES());

        return new Dictionary<string, object>
        {
            { StringTable.qH(), resolutionPreference },
            { StringTable.qh(), ussage is not int ussageValue || ussageValue != 0 }
        };
    }
}
