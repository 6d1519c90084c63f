namespace WallpaperRender.Helpers;

/// <summary>
/// Key names of the capabilities block in a wallpaper's project.json. A hidden-string table: its
/// data is not in the repository, so each name is a placeholder made from its own key.
/// </summary>
internal static class ProjectCapabilityNames
{
    private static readonly string[] StringCache = new string[11];

    private static string LoadString(int index, string key) => StringCache[index] = key;

    public static string JsonBlock => StringCache[0] ?? LoadString(0, nameof(JsonBlock));
    public static string DedicatedProcess => StringCache[1] ?? LoadString(1, nameof(DedicatedProcess));
    public static string DedicatedProcessArgs => StringCache[2] ?? LoadString(2, nameof(DedicatedProcessArgs));
    public static string ArgsProperty => StringCache[3] ?? LoadString(3, nameof(ArgsProperty));
    public static string DedicatedProcessCapabilityDotArgs => StringCache[4] ?? LoadString(4, nameof(DedicatedProcessCapabilityDotArgs));
    public static string Graphics => StringCache[5] ?? LoadString(5, nameof(Graphics));
    public static string GraphicsCapabilityDotArgs => StringCache[6] ?? LoadString(6, nameof(GraphicsCapabilityDotArgs));
    public static string ArgsPerAdapterProperty => StringCache[7] ?? LoadString(7, nameof(ArgsPerAdapterProperty));
    public static string ArgsPerAdapterCapabilityDot => StringCache[8] ?? LoadString(8, nameof(ArgsPerAdapterCapabilityDot));
    public static string TransparentOverlay => StringCache[9] ?? LoadString(9, nameof(TransparentOverlay));
    public static string TransparentOverlayDotArgs => StringCache[10] ?? LoadString(10, nameof(TransparentOverlayDotArgs));
}
