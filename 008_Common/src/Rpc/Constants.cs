namespace Common.Rpc;

/// <summary>
/// Names PrideNo uses to reach and start the wallpaper (engine) process: its pipe, process and
/// single-instance key, pointing at the shared names of Common.Constants.
/// </summary>
public static class Constants
{
    public const string WallpaperServiceNamePipeName = "WallpaperService";
    public const string EngineProcessName = Common.Constants.ServerProcessName;
    public const string EngineProcessNameWithExtensionName = Common.Constants.AppProcess;
    public const string EngineFileExistSingleKey = Common.Constants.ServerProcessName + "_SingleInstance";
    public const string EngineProcessKillGroupArgs = "Failed to kill the engine process group";
}
