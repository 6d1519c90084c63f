using System.Text.Json.Serialization;

namespace Common.Net.HttpDns
{
    /// <summary>
    /// 域名解析记录结果
    /// </summary>
    internal class RecordResult
    {
        /// <summary>
        /// 域名
        /// </summary>
        [JsonPropertyName("domain")]
        public string Domain { get; set; } = string.Empty;

        /// <summary>
        /// 地址列表
        /// </summary>
        [JsonPropertyName("addrs")]
        public string[] Addrs { get; set; } = Array.Empty<string>();

        /// <summary>
        /// 生存时间
        /// </summary>
        [JsonPropertyName("ttl")]
        public int Ttl { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        [JsonPropertyName("status")]
        public int Status { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        [JsonPropertyName("desc")]
        public string Desc { get; set; } = string.Empty;
    }
};
