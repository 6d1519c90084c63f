/*
 * Maps a JSON reply's has_registered flag and phone string onto typed fields.
 */
using Newtonsoft.Json;

namespace PrideNo.Models
{
    public class CheckOnceTokenResp
    {
        [JsonProperty("has_registered")]
        public bool IsRegistered;
        [JsonProperty("phone")]
        public string Phone;
    }
}
