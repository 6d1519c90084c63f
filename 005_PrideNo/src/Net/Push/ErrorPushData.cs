/*
 * Holds an error push's code and message as read from JSON.
 */
using Newtonsoft.Json;

namespace PrideNo.Net.Push
{
    public class ErrorPushData
    {
        [JsonProperty("errcode")]
        public bool ErrCode;
        [JsonProperty("errmsg")]
        public string ErrMsg;
    }
}
