/*
 * Holds one wallpaper author's id, nickname and avatar, read from the JSON fields user_id,
 * nickname and avatar.
 */
using Newtonsoft.Json;

namespace PrideNo.Models
{
    /// <summary>An author of a wallpaper.</summary>
    public class WallpaperAuthorInfo
    {
        [JsonProperty("user_id")] public string UserId;
        [JsonProperty("nickname")] public string Nickname;
        [JsonProperty("avatar")] public string Avatar;
    }
}
