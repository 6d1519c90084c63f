/*
 * Maps one banner record from JSON onto public fields, with JsonProperty naming each key that
 * differs from its field name.
 */
using Newtonsoft.Json;

namespace PrideNo.Models
{
    public class BannerItem
    {
        [JsonProperty("_id")]
        public string Id;
        /// <summary>
        /// Title, Image and Link have no attribute, so they bind by field name, which Newtonsoft
        /// matches ignoring case.
        /// </summary>
        public string Title;
        public string Image;
        [JsonProperty("delay")]
        public int Delay;
        [JsonProperty("banner_action_type")]
        public string BannerActionType;
        [JsonProperty("wallpaper_id")]
        public string WallpaperId;
        [JsonProperty("name")]
        public string WallpaperName;
        public string Link;
        [JsonProperty("popup_content")]
        public string PopupContent;
        [JsonProperty("today_recommend")]
        public bool TodayRecommend;
    }
}
