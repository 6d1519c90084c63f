/*
 * Exposes the engine and wallpaper-service identifiers as static read-only strings, each read once
 * from a matching getter in Common.Rpc.Constants when the class is first used.
 */
namespace PrideNo.Core;

internal class CoreConstants
{
    public static readonly string EngineFileExistSingleKey = Common.Rpc.Constants.GetAppIdWithVersionKey();
    public static readonly string EngineProcessName = Common.Rpc.Constants.GetEngineProcessName();
    public static readonly string EngineProcessNameWithExtensionName = Common.Rpc.Constants.GetEngineProcessNameWithExtensionName();
    public static readonly string WallpaperServiceNamePipeName = Common.Rpc.Constants.GetWallpaperServiceNamePipeName();
    public static readonly string EngineProcessKillGroupArgs = Common.Rpc.Constants.GetCommonArgs();
}
