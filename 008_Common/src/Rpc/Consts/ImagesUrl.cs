namespace Common.Rpc.Consts;

/// <summary>
/// Image locations a cover may already be (web, packaged resource) and the icon shown when a
/// cover is missing. Used by 005's LocalWallpaperItemViewModel. The repository has no art, so
/// the default icon is blank.
/// </summary>
public static class ImagesUrl
{
    public const string WebImageScheme = "http";
    public const string ResImageScheme = "ms-appx";
    public const string DefaultIconUrl = "";
}
