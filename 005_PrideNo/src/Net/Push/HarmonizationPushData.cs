using Newtonsoft.Json;

namespace PrideNo.Net.Push
{
    /// <summary>
    /// Result of blending a foreground and a background image for one wallpaper.
    /// </summary>
    public class HarmonizationPushData
    {
        /// <summary>
        /// 壁纸唯一标识
        /// </summary>
        [JsonProperty("wallpaper_id")]
        public string WallpaperId;

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        public string Status;

        /// <summary>
        /// 结果url
        /// </summary>
        [JsonProperty("result_url")]
        public string ResultUrl;

        /// <summary>
        /// 前景url
        /// </summary>
        [JsonProperty("fg_url")]
        public string FgUrl;

        /// <summary>
        /// 背景url
        /// </summary>
        [JsonProperty("bg_url")]
        public string BgUrl;

        /// <summary>
        /// 错误信息
        /// </summary>
        [JsonProperty("error")]
        public string Error;
        
        /// <summary>
        /// -1为VIP
        /// </summary>
        [JsonProperty("remain_times")]
        public int RemainTimes = -1;
    }
}
