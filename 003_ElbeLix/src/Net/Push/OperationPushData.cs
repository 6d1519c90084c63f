using Newtonsoft.Json;

namespace ElbeLix.Net.Push
{
    /// <summary>
    /// An operation push (op "operation_push"): one notification to show the user. The task id is
    /// acknowledged back with PushAckRequest once the user has acted on it.
    /// </summary>
    public class OperationPushData
    {
        [JsonProperty(PropertyName = "task_id")]
        public string TaskId;

        [JsonProperty(PropertyName = "title")]
        public string Title;

        [JsonProperty(PropertyName = "sub_title")]
        public string SubTitle;

        [JsonProperty(PropertyName = "tag")]
        public string Tag;

        [JsonProperty(PropertyName = "image")]
        public string Image;

        [JsonProperty(PropertyName = "url")]
        public string Url;
    }
}
