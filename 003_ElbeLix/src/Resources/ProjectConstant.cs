namespace ElbeLix;

/// <summary>
/// Limits of the engine player's supervision.
/// </summary>
internal static class ProjectConstant
{
    /// <summary>
    /// Engine crashes within the hourly check after which the player is repaired.
    /// </summary>
    public const int CrashCountLimit = 3;
}
