using Newtonsoft.Json;

namespace Common.Rpc.Models.Game;

/// <summary>
/// 游戏方 ReportOp 发往 GameCenter 的 JSON 信封
/// </summary>
public sealed class RpcOpEnvelope
{
    /// <summary>
    /// Op selects how Data is interpreted, e.g. sync_game_bind_done means SyncGameBindDoneData.
    /// </summary>
    [JsonProperty("op")]
    public string? Op { get; set; }

    [JsonProperty("data")]
    public object? Data { get; set; }
}
