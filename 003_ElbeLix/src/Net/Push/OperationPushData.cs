using Newtonsoft.Json;

namespace ElbeLix.Net.Push
{
    /// <summary>
    /// An operation push: a notification card (title, subtitle, tag, image) with the link a click
    /// opens, acknowledged to the server by its task id.
    /// </summary>
    public class OperationPushData
    {
        [JsonProperty(PropertyName = "task_id")]
        public string TaskId;
        [JsonProperty(PropertyName = "title")]
        public string Title;
        [JsonProperty(PropertyName = "subtitle")]
        public string Subtitle;
        [JsonProperty(PropertyName = "tag")]
        public string Tag;
        [JsonProperty(PropertyName = "image")]
        public string Image;
        [JsonProperty(PropertyName = "url")]
        public string Url;
    }
}
