/*
 * Deserialisation target for an upgrade-check response, holding version codes, the package
 * download link with its MD5 and size, tip text, and force and silent upgrade flags.
 */
using Common.Extensions;
using Newtonsoft.Json;

namespace Common.Models
{
    public class CheckUpgradeResp
    {
        [JsonProperty("force_update")]
        public bool ForceUpdate;

        [JsonProperty("min_supported_version_code")]
        public int MinSupportedVersionCode;

        [JsonProperty("version_code")]
        public int VersionCode;

        [JsonProperty("download_url")]
        public string DownloadUrl;

        [JsonProperty("file_md5")]
        public string FileMd5;

        [JsonProperty("package_name")]
        public string PackageName;

        [JsonProperty("tips")]
        public string Tips;

        [JsonProperty("version_name")]
        public string VersionName;

        [JsonProperty("file_size")]
        public int FileSize;

        [JsonProperty("support_silent_upgrade")]
        public bool SupportSilentUpgrade;

        /// <summary>
        /// The field name differs from its JSON key silent_upgrade_required_version_code, so match
        /// server payloads by the key.
        /// </summary>
        [JsonProperty("silent_upgrade_required_version_code")]
        public int SilentUpgradeRequiredClientVersion;
    }
}
