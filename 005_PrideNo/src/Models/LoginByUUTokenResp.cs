using Common.Models;
using Newtonsoft.Json;

namespace PrideNo.Models
{
    /// <summary>
    /// Reply to a UU-token sign-in: a registered account gets its token info; an unregistered one
    /// gets its phone and a once-token for phone registration.
    /// </summary>
    public class LoginByUUTokenResp
    {
        [JsonProperty("is_registered")] public bool IsRegistered;
        [JsonProperty("phone")] public string Phone;
        [JsonProperty("once_token")] public string OnceToken;
        [JsonProperty("user_id")] public string UserId;
        [JsonProperty("token")] public string Token;
        [JsonProperty("encrypt")] public string Encrypt;
        [JsonProperty("register_time")] public long RegisterTime;
        [JsonProperty("is_new")] public bool IsNew;
        [JsonProperty("debug")] public bool Debug;

        public TokenInfoResp ConvertToTokenInfoResp()
            => new TokenInfoResp(UserId, Token, Encrypt, RegisterTime, Phone, IsNew, Debug);
    }
}
