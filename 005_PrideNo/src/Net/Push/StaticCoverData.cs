/*
 * Carries a pushed wallpaper id and its static cover, mapped from the wallpaper_id and
 * static_cover JSON fields.
 */
using Newtonsoft.Json;

namespace PrideNo.Net.Push
{
    public class StaticCoverData
    {
        /// <summary>
        /// 壁纸Id
        /// </summary>
        [JsonProperty("wallpaper_id")]
        public string WallpaperId;

        /// <summary>
        /// 静态封面
        /// </summary>
        [JsonProperty("static_cover")]
        public string StaticCover;
    }
}
