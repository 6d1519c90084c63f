using Common.Consts;
using Newtonsoft.Json;

namespace PrideNo.Models
{
    /// <summary>The config.json (Base64 JSON) beside a wallpaper package: which online wallpaper it is.</summary>
    public class WallpaperConfig
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("name")] public string Name;
        [JsonProperty("format")] public WallpaperType Format;
        [JsonProperty("cover")] public string Cover;
    }
}
