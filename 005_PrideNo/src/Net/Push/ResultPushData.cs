/*
 * Maps a push payload's debug flag and req_op string onto fields.
 */
using Newtonsoft.Json;

namespace PrideNo.Net.Push;

public class ResultPushData
{
    [JsonProperty("debug")]
    public bool Debug;
    
    [JsonProperty("req_op")]
    public string ReqOp;
}
