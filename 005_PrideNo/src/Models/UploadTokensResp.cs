using Newtonsoft.Json;

namespace PrideNo.Models
{
    /// <summary>Upload destination and token for one file upload.</summary>
    public class UploadTokensResp
    {
        [JsonProperty("upload_url")]
        public string UploadUrl;

        [JsonProperty("upload_token")]
        public string UploadToken;
    }
}
