namespace Common.Utils;

/// <summary>
/// Pipe names of the processes the server process talks to.
/// </summary>
public static class IpcIdentifiers
{
    /// <summary>
    /// RPC pipe of the scene engine player.
    /// </summary>
    public const string SENGINE_SERVICE_PIPENAME = Constants.RpcDDEnginePlayerName;
}
