/*
 * Internal type that reads a single active flag from JSON through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace ElbeLix.Vip
{
    class MemberInfo
    {
        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }
    }
}
