/*
 * Privacy result message with a fixed ActionRequestID.PRIVACYRESULT tag, a status defaulting to
 * LoginStatus.SUCCESS, message text and an integer PrivacyProfile.
 */
using System.Text.Json.Serialization;

namespace ElbeLix.Services;

public class PrivacyResultEvent
{
    [JsonPropertyName("type")]
    public string Type { get; } = ActionRequestID.PRIVACYRESULT;

    [JsonPropertyName("status")]
    public string Status { get; set; } = LoginStatus.SUCCESS;

    [JsonPropertyName("msg")]
    public string Msg { get; set; }

    [JsonPropertyName("privacyProfile")]
    public int PrivacyProfile { get; set; }
}
