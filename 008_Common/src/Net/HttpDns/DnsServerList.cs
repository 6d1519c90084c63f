using System.Text.Json.Serialization;

namespace Common.Net.HttpDns
{
    /// <summary>
    /// 从服务器下载的域名列表 JSON 结构
    /// <code>
    /// {
    ///   "mainland": ["example.com"]
    /// }
    /// </code>
    /// </summary>
    public class DnsServerList
    {
        /// <summary>境内域名列表</summary>
        [JsonPropertyName("mainland")]
        public string[] Mainland { get; set; } = Array.Empty<string>();
    }
}
