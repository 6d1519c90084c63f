/*
 * Progress message with a fixed ActionRequestID.LOGINPROGRESS tag and an integer Percent.
 */
using System.Text.Json.Serialization;

namespace ElbeLix.Services;

public class LoginProgressEvent
{
    [JsonPropertyName("type")]
    public string Type { get; } = ActionRequestID.LOGINPROGRESS;

    [JsonPropertyName("percent")]
    public int Percent { get; set; }
}
