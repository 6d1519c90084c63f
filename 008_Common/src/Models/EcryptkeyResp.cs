/*
 * JSON response model with a single encrypt_key string field.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class EcryptkeyResp
    {
        [JsonProperty("encrypt_key")]
        public string EncryptKey;
    }
}
