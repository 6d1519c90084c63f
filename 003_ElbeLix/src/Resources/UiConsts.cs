namespace ElbeLix;

/// <summary>
/// Hidden-string table UiConsts. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable. The window class names are the
/// shell's own.
/// </summary>
internal static class UiConsts
{
    public const string DeepLinkSelect = "UiConsts.DeepLinkSelect";

    public const string DeepLinkSettings = "UiConsts.DeepLinkSettings";

    public const string GameLoginPage = "UiConsts.GameLoginPage";

    public const string ExplorerClassName = "SHELLDLL_DefView";

    public const string ProgmanClassName = "Progman";

    public const string RegistryBehaviorWidget = "UiConsts.RegistryBehaviorWidget";

    public const string SysListView32ClassName = "SysListView32";
}
