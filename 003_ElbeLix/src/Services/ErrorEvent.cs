/*
 * Error message with a fixed ActionRequestID.ERROR tag, a numeric EResult code and message text.
 */
using System.Text.Json.Serialization;

namespace ElbeLix.Services;

public class ErrorEvent
{
    [JsonPropertyName("type")]
    public string Type { get; } = ActionRequestID.ERROR;

    [JsonPropertyName("eresult")]
    public int EResult { get; set; }

    [JsonPropertyName("msg")]
    public string Msg { get; set; } = string.Empty;
}
