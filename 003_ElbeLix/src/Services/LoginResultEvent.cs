/*
 * Login result message tagged ActionRequestID.LOGINRESULT. Its payload is created up front, so
 * Result is never null by default, and its Status starts as LoginStatus.SUCCESS.
 */
using System.Text.Json.Serialization;

namespace ElbeLix.Services;

public class LoginResultEvent
{
    [JsonPropertyName("type")]
    public string Type { get; } = ActionRequestID.LOGINRESULT;
    [JsonPropertyName("result")]
    public LoginResultPayload Result { get; set; } = new LoginResultPayload();
}

public class LoginResultPayload
{
    [JsonPropertyName("status")]
    public string Status { get; set; } = LoginStatus.SUCCESS;
    [JsonPropertyName("msg")]
    public string Msg { get; set; }
    [JsonPropertyName("accountName")]
    public string AccountName { get; set; }
    [JsonPropertyName("steamId")]
    public string SteamId { get; set; }
    [JsonPropertyName("personaName")]
    public string PersonaName { get; set; }
    /// <summary>
    /// Nullable, so a count that was never set stays null instead of 0.
    /// </summary>
    [JsonPropertyName("ownedGameCount")]
    public int? OwnedGameCount { get; set; }
    [JsonPropertyName("countryCode")]
    public string CountryCode { get; set; }
}
