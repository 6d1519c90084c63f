/*
 * Maps a payload's wallpaper_id and static_cover keys to strings for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace ElbeLix.Net.Push
{
    public class StaticCoverData
    {
        [JsonProperty(PropertyName = "wallpaper_id")]
        public string WallpaperId;
        [JsonProperty(PropertyName = "static_cover")]
        public string StaticCover;
    }
}
