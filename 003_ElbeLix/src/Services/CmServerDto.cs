/*
 * Maps one JSON server entry onto C# properties with Newtonsoft.Json attributes, each keyed by the
 * JSON field name.
 */
using System;
using Newtonsoft.Json;


namespace ElbeLix.Services
{
    /// <summary>
    /// 单条 Steam CM 服务记录
    /// </summary>
    internal sealed class CmServerDto
    {
        #region JSON → C# 映射

        /// <summary>
        /// Only Endpoint and Type are read when converting to a SteamKit record; the string
        /// properties default to empty when a field is absent.
        /// </summary>
        [JsonProperty("endpoint")]
        public string Endpoint { get; set; } = string.Empty;


        [JsonProperty("legacy_endpoint")]
        public string LegacyEndpoint { get; set; } = string.Empty;


        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;



        [JsonProperty("dc")]
        public string Dc { get; set; } = string.Empty;


        [JsonProperty("realm")]
        public string Realm { get; set; } = string.Empty;


        [JsonProperty("load")]
        public int Load { get; set; }


        [JsonProperty("wtd_load")]
        public double WtdLoad { get; set; }

        #endregion
    }
}
