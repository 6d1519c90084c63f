/*
 * Base for outgoing push messages. The constructor stamps an id from the current time, sets the op
 * name and pre-fills data with the platform and device config. ToString yields the JSON text.
 */
using Common.Extensions;
using Common.Utils;
using Newtonsoft.Json;

namespace PrideNo.Net.Push
{
    public abstract class AbstractMessage
    {

        /// <summary>
        /// 唯一标识当前发送的请求ID
        /// </summary>
        [JsonProperty("id")]
        public string? Id;
        
        /// <summary>
        /// 操作类型
        /// </summary>
        [JsonProperty("op")]
        public string Operation;

        [JsonProperty("data")]
        public Dictionary<string, object>? Data;

        public AbstractMessage(string operation)
        {
            Id = TimeUtils.TimeStamp().ToString();
            Operation = operation;
            Data = new Dictionary<string, object>();
            // Subclasses add to Data after this runs; Dictionary.Add throws on a repeated key, so
            // they must not add these keys again.
            Data.Add("platform", PackageUtils.GetLogicPlatform());
            Data.Add("device_config", PackageUtils.GetUserAgent());
        }

        public override string ToString()
        {
            return this.JsonStringify();
        }
    }
}
