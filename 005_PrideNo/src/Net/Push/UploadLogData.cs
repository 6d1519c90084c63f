using Newtonsoft.Json;

namespace PrideNo.Net.Push;

/// <summary>
/// Holds a user id, a token and start and end times as longs, bound to snake_case JSON keys.
/// </summary>
public class UploadLogData
{
    [JsonProperty("user_id")]
    public string UserId;
    
    [JsonProperty("start_time")]
    public long StartTime;
    
    [JsonProperty("end_time")]
    public long EndTime;
    
    [JsonProperty("token")]
    public string Token;
}
