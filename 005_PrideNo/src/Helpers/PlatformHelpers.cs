using System;
using Windows.System.Power;

namespace PrideNo
{
    /// <summary>Public download page of the WebView2 runtime (Microsoft's evergreen bootstrapper link).</summary>
    internal static class RemoteUrls
    {
        public const string DownLoadWebView2Url = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
    }

    /// <summary>Names of the channels to other processes.</summary>
    internal static class AppPaths
    {
        public static class Rpc
        {
            /// <summary>The wallpaper process's RPC server (the name WallpaperPropertyHelper connects to).</summary>
            public static string GetWallpaperServiceChannelName() => Common.Rpc.Constants.AppName;
        }
    }

    /// <summary>Extra browser arguments of the WebView2 environment that plays web wallpapers; none are added.</summary>
    internal static class PreLoadWallpaper
    {
        public static string GetArguments() => string.Empty;
    }

    internal static class PowerHelper
    {
        /// <summary>Whether the machine runs on external power (outside Windows, where WinRT is absent: yes).</summary>
        public static bool IsPower
        {
            get
            {
                if (!OperatingSystem.IsWindows()) return true;
                try
                {
                    return PowerManager.PowerSupplyStatus != PowerSupplyStatus.NotPresent;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }
    }
}
