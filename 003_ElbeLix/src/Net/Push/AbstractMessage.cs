/*
 * Base for messages sent to the push server, serialized with id, op and data keys. The constructor
 * sets the id from a timestamp and seeds data with platform and ua entries; subclasses then add
 * their own keys, and ToString gives the text that gets sent.
 */
using System.Collections.Generic;
using Common.Extensions;
using Common.Utils;
using Newtonsoft.Json;

namespace ElbeLix.Net.Push
{
    public abstract class AbstractMessage
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "op")]
        public string Operation;

        [JsonProperty(PropertyName = "data")]
        public Dictionary<string, object> Data;

        public AbstractMessage(string operation)
        {
            Id = TimeUtils.TimeStamp().ToString();
            Operation = operation;
            Data = new Dictionary<string, object>();
            // Subclasses fill Data with Add, so reusing the platform or ua key would throw
            // ArgumentException, since Dictionary.Add rejects duplicate keys.
            Data.Add("platform", PackageUtils.GetLogicPlatform());
            Data.Add("ua", PackageUtils.GetUserAgent());
        }

        public override string ToString()
        {
            return LangExtensions.JsonStringify(this);
        }
    }

    public class ErrorPushData
    {
        [JsonProperty(PropertyName = "errcode")]
        public bool ErrCode;
        [JsonProperty(PropertyName = "errmsg")]
        public string ErrMsg;
    }
}
