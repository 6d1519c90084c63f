using Common.Consts;

namespace Common.Extensions;

public static partial class LangExtensions
{
    /// <summary>
    /// Kinds the engine player renders (scene projects and packages).
    /// </summary>
    public static bool IsSceneWallpaperType(this WallpaperType type)
    {
        return type is WallpaperType.ddproject or WallpaperType.ddnwp or WallpaperType.pkg or WallpaperType.ddbz
            or WallpaperType.scene or WallpaperType.Scene or WallpaperType.Pkg or WallpaperType.PkgWallpaper
            or WallpaperType.PKGV or WallpaperType.PKGTHREE or WallpaperType.RePKG;
    }

    /// <summary>
    /// Kinds shown in a web view (pages, files and URLs).
    /// </summary>
    public static bool IsWebWallpaperType(this WallpaperType type)
    {
        return type is WallpaperType.web or WallpaperType.WEB or WallpaperType.Web or WallpaperType.WebUrl
            or WallpaperType.WebFile or WallpaperType.url or WallpaperType.Html or WallpaperType.Htmlwallpaper
            or WallpaperType.HtmlInType or WallpaperType.webTransparentSupport;
    }

    public static bool IsWebWallpaper(this WallpaperType type)
    {
        return type.IsWebWallpaperType();
    }

    /// <summary>
    /// Kinds played as video.
    /// </summary>
    public static bool IsVideoWallpaper(this WallpaperType type)
    {
        return type is WallpaperType.video or WallpaperType.Video or WallpaperType.VIDEO or WallpaperType.VIDEO_LOCAL
            or WallpaperType.VIDEO_URL or WallpaperType.VideoWallpaper or WallpaperType.VideoMpv or WallpaperType.videostream;
    }

    /// <summary>
    /// Kinds with user properties: scene and web wallpapers.
    /// </summary>
    public static bool CanSetPropertiesWallpaperType(this WallpaperType type)
    {
        return type.IsSceneWallpaperType() || type.IsWebWallpaperType();
    }
}
