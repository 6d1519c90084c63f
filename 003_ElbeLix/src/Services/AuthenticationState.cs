/*
 * Login notification message for System.Text.Json, tagged ActionRequestID.LOGINNOTIFY, carrying
 * login type, status, allowed methods, a QR link, an email and a wrong-code flag.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ElbeLix.Services;

public class AuthenticationState
{
    /// <summary>
    /// Getter-only, so System.Text.Json writes this tag when serializing but cannot set it when
    /// reading.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; } = ActionRequestID.LOGINNOTIFY;

    [JsonPropertyName("loginType")]
    public string LoginType { get; set; } = string.Empty;

    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("methods")]
    public List<string> Methods { get; set; } = new List<string>();

    /// <summary>
    /// QrRawUrl and Email have no initializer, so they start as null, unlike the empty-string and
    /// empty-list defaults above.
    /// </summary>
    [JsonPropertyName("qrRawUrl")]
    public string QrRawUrl { get; set; }

    [JsonPropertyName("email")]
    public string Email { get; set; }

    [JsonPropertyName("lastCodeWrong")]
    public bool LastCodeWrong { get; set; }
}
