/*
 * Toast message whose Type is settable and starts empty, unlike the fixed tags of the other
 * events.
 */
using System.Text.Json.Serialization;

namespace ElbeLix.Services;

public class ToastEvent
{
    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("content")]
    public string Content { get; set; } = string.Empty;
}
