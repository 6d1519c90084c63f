namespace Common.Utils;

/// <summary>
/// File names inside a wallpaper folder.
/// </summary>
public static class PathUtils
{
    /// <summary>The engine's diagnostic file, uploaded when a wallpaper fails its file check.</summary>
    public const string DiagnosticFileCheck = "diagnostic_check.log";
}
