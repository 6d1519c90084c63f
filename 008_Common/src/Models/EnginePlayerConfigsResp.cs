using Common.Extensions;
using Newtonsoft.Json;
using System;

namespace Common.Models
{
    public class EnginePlayerConfigsResp
    {
        [JsonProperty("revert_ret")]
        public int CanRevert;

        [JsonProperty("prefer_model")]
        public string PreferRender;

        // GPU渲染优化选项：0关闭 1开启 2自适应
        [JsonProperty("engine_priority_level")]
        public int GpuOptimize { get; set; } = 1;

        // Check guard thread CPU usage when engine is running, 0 指关闭，5 指监控触发的阈值设置为50%(0-100 百分比)
        [JsonProperty("guard_thread")]
        public int GuardThread { get; set; } = 2;

        // 切换指令零拷贝
        [JsonProperty("zero_copy_level")]
        private string ZeroCopyLevel { get; set; } = "";
        public string GpuZC  => System.Uri.UnescapeDataString(ZeroCopyLevel);
    }
}
