/*
 * JSON model of a user profile: nickname, avatar, intro text, author verification flag and status,
 * and a wallpaper count given both as an int and as a display string.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class MeUserInfoResp
    {
        [JsonProperty("nickname")]
        public string Nickname;

        [JsonProperty("avatar")]
        public string Avatar;

        [JsonProperty("intro")]
        public string Intro;

        [JsonProperty("verified_author")]
        public bool VerifiedAuthor;

        [JsonProperty("verify_status")]
        public string VerifyStatus;

        [JsonProperty("wallpapers")]
        public int Wallpapers;

        [JsonProperty("wallpapers_display")]
        public string WallpapersDisplay;
    }
}
