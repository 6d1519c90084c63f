namespace ElbeLix;

/// <summary>
/// Log-text ids: each call site passes its text, which is its own id.
/// </summary>
internal static class SID
{
    public static string ID(string text) => text;
}
