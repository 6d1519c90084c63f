using Newtonsoft.Json;

namespace Common.Rpc.Models.Game;

/// <summary>
/// op=sync_game_auth_changed 时 data 的数据结构
/// </summary>
public class SyncGameAuthChangedData
{
    /// <summary>需要更新的游戏 ID 列表，由客户端拿这些 ID 发起状态检查</summary>
    [JsonProperty("game_ids")]
    public List<string> GameIds { get; set; } = [];

    /// <summary>业务账户登录状态，true=已登录，false=已登出</summary>
    [JsonProperty("is_login")]
    public bool IsLogin { get; set; }

    /// <summary>
    /// Count -1 marks a null GameIds, which deserialization can produce from an explicit JSON null
    /// despite the initializer.
    /// </summary>
    public override string ToString()
    {
        // Stays null-safe because a JSON null can replace the empty-list default.
        var count = GameIds?.Count ?? -1;
        var ids = GameIds == null ? "null" : string.Join(",", GameIds);
        return $"GameIds.Count={count}, GameIds=[{ids}], IsLogin={IsLogin}";
    }
}

/// <summary>
/// op=sync_game_bind_done 时 data 的数据结构
/// </summary>
public class SyncGameBindDoneData
{
    /// <summary>关联方向游戏自己发起时携带的 game_id</summary>
    [JsonProperty("game_id")]
    public string? GameId { get; set; }

    public override string ToString() => $"GameId={GameId}";
}
