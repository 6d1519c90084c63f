namespace Args;

/// <summary>
/// Pipe names the server process connects to.
/// </summary>
internal static class Args
{
    /// <summary>
    /// The UI process's RPC pipe; the same name BackgroundController connects the UI on.
    /// </summary>
    public static string ServerPipeName => wr.agv.kI();
}
