/*
 * JSON response model carrying only a redirect_url value.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class JimuLoginResp
    {
        [JsonProperty("redirect_url")]
        public string RedirectUrl;
    }
}
