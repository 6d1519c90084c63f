/*
 * JSON response model for an engine player package: its version name, download URL and the file's
 * MD5 value.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class GetEnginePlayerResp
    {
        [JsonProperty("engine_version_name")]
        public string VersionName;

        [JsonProperty("player_download_url")]
        public string DownloadUrl;

        [JsonProperty("player_md5")]
        public string FileMd5;
    }
}
