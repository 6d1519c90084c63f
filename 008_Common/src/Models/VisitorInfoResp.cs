using Newtonsoft.Json;

namespace Common.Models;

/// <summary>
/// A visitor (not signed-in) identity and its token.
/// </summary>
public class VisitorInfoResp
{
    [JsonProperty("visitor_id")]
    public string VisitorId;

    [JsonProperty("token")]
    public string Token;

    public VisitorInfoResp()
    {
    }

    public VisitorInfoResp(string visitorId, string visitorToken)
    {
        VisitorId = visitorId;
        Token = visitorToken;
    }
}
