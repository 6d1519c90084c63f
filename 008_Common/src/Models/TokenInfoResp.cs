using Newtonsoft.Json;

namespace Common.Models;

/// <summary>
/// A signed-in user's token as the login API returns it and the settings file stores it.
/// </summary>
public class TokenInfoResp
{
    [JsonProperty("user_id")]
    public string UserId;

    [JsonProperty("token")]
    public string Token;

    [JsonProperty("encrypt")]
    public string Encrypt;

    [JsonProperty("register_time")]
    public long RegisterTime;

    [JsonProperty("phone")]
    public string Phone;

    [JsonProperty("is_new")]
    public bool IsNew;

    [JsonProperty("debug")]
    public bool Debug;

    public TokenInfoResp()
    {
    }

    public TokenInfoResp(string userId, string token, string encrypt, long registerTime, string phone, bool isNew, bool debug)
    {
        UserId = userId;
        Token = token;
        Encrypt = encrypt;
        RegisterTime = registerTime;
        Phone = phone;
        IsNew = isNew;
        Debug = debug;
    }
}
