/*
 * Holds wallpaper names, a format string, pause states and monitor resolutions as public lists and
 * fields, each list starting empty.
 */
using System.Collections.Generic;
using Serilog;
using Newtonsoft.Json;
using SensorsData.Analytics;
using Common.UI.Utils;

namespace Common.UI.Utils
{
    public class ProcessWallpaperInfo
    {
        public List<string> WallpaperList = new List<string>();
        public string Format;

        public List<string> PauseStatus = new List<string>();
        public List<string> MonitorResolution = new List<string>();
    }
}
