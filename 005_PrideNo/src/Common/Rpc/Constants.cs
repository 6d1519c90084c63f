namespace Common.Rpc;

/// <summary>
/// Names PrideNo uses to reach and start the other processes over RPC: the wallpaper process's RPC
/// server (AppName, also its pipe) and the scene engine's (EngineExName), the wallpaper process's
/// executable, its single-instance key and the arguments that make it end its process group. They
/// point at the shared names of Common.Constants; PrideNo.Core.CoreConstants caches the Get* values.
/// Internal to PrideNo: a public Common.Rpc.Constants would make Common.Constants ambiguous in every
/// other part that imports both namespaces.
/// </summary>
internal static class Constants
{
    public const string AppName = Common.Constants.ServerProcessName;
    public const string EngineExName = Common.Constants.SceneWallpaperRenderProcessName;

    public static string WallpaperServiceNamePipeName => GetWallpaperServiceNamePipeName();
    public static string EngineProcessName => GetEngineProcessName();
    public static string EngineProcessNameWithExtensionName => GetEngineProcessNameWithExtensionName();
    public static string EngineFileExistSingleKey => GetAppIdWithVersionKey();
    public static string EngineProcessKillGroupArgs => GetCommonArgs();

    public static string GetWallpaperServiceNamePipeName() => AppName;

    public static string GetEngineProcessName() => Common.Constants.ServerProcessName;

    public static string GetEngineProcessNameWithExtensionName() => Common.Constants.AppProcess;

    /// <summary>The wallpaper process's single-instance key: its name and version.</summary>
    public static string GetAppIdWithVersionKey() => $"{Common.Constants.ServerProcessName}_{Common.Utils.PackageUtils.VersionName}";

    public static string GetCommonArgs() => "--kill-process-group";
}

/// <summary>The RPC client name of the wallpaper process, as some callers name it.</summary>
internal static class RpcConst
{
    public const string RpcClientName = Constants.AppName;
}
