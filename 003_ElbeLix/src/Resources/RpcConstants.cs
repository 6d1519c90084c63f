namespace ElbeLix;

/// <summary>
/// Pipes of the processes the server calls: the scene engine player and the UI process.
/// </summary>
internal static class RpcConstants
{
    public const string EventKVRofScene = Common.Constants.RpcDDEnginePlayerName;

    /// <summary>
    /// The UI process's pipe; the same name BackgroundController connects the UI on.
    /// </summary>
    public static string SERVICE_UNIQUE_ID_UI => wr.agv.kI();
}
