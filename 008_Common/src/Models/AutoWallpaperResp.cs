/*
 * JSON model for an auto-wallpaper entry with an id, a name and a preview image.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class AutoWallpaperResp
    {
        [JsonProperty("id")]
        public string ID;

        [JsonProperty("wallpaper_name")]
        public string Title;

        [JsonProperty("preview_image")]
        public string Image;

        /// <summary>
        /// Arguments map to fields by position: wallpaper_name fills Title and preview_image fills
        /// Image.
        /// </summary>
        public AutoWallpaperResp(string id, string wallpaper_name, string preview_image)
        {
            ID = id;
            Title = wallpaper_name;
            Image = preview_image;
        }
    }
}
