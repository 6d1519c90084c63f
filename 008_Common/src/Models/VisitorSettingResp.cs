using Newtonsoft.Json;

namespace Common.Models
{
    /// <summary>The visitor's push switches (PrideNo's visitor settings request and reply).</summary>
    public class VisitorSettingResp
    {
        [JsonProperty("enable_wallpaper_push")]
        public bool EnableWallpaperPush;

        [JsonProperty("enable_activity_push")]
        public bool EnableAcitivityPush;
    }
}
