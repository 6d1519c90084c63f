namespace ElbeLix;

/// <summary>
/// Hidden-string table EngineStartMode. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class EngineStartMode
{
    public const string DEBUG = "EngineStartMode.DEBUG";

    public const string NORMAL = "EngineStartMode.NORMAL";
}
