namespace ElbeLix.Net.Push;

/// <summary>
/// These strings are message type names in the push protocol, so renaming a value breaks matching
/// with the other side.
/// </summary>
public static class PushOperations
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public const string RESULT = "result";

    /// <summary>
    /// 连接校验
    /// </summary>
    public const string AUTH = "auth";

    /// <summary>
    /// 错误
    /// </summary>
    public const string ERROR = "error";

    /// <summary>
    /// 订单已完成支付
    /// </summary>
    public const string ORDER_PAID = "order_paid";

    /// <summary>
    /// 上传日志
    /// </summary>
    public const string UPLOAD_LOG = "upload_log";

    /// <summary>
    /// 静态封面生成完成
    /// </summary>
    public const string STATIC_COVER_READY = "static_cover_ready";

    /// <summary>
    /// 运营推送（关闭引导等）
    /// </summary>
    public const string OPERATION_PUSH = "operation_push";

    /// <summary>
    /// ensureBound 游戏登录绑定结果
    /// </summary>
    public const string GAME_BIND_RESULT = "game_bind_result";

    /// <summary>
    /// 游戏账号数据变更通知（换绑检测）
    /// </summary>
    public const string GAME_DATA_CHANGED = "game_data_changed";
}
