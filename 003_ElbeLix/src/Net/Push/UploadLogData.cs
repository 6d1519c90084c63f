/*
 * Deserialization target for a push payload, with user_id, token and url as strings and start_time
 * and end_time as long values, mapped by key name through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace ElbeLix.Net.Push
{
    public class UploadLogData
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserId;
        [JsonProperty(PropertyName = "start_time")]
        public long StartTime;
        [JsonProperty(PropertyName = "end_time")]
        public long EndTime;
        [JsonProperty(PropertyName = "token")]
        public string Token;
        [JsonProperty(PropertyName = "url")]
        public string Url;
    }
}
