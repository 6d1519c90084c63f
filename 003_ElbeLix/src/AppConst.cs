namespace ElbeLix;

/// <summary>
/// Names the server process uses for the UI process and the scene engine.
/// </summary>
internal static class AppConst
{
    /// <summary>
    /// Folder under the install root that holds the UI process's folder.
    /// </summary>
    public const string AppDirectory = "app";

    public const string App_UI = Common.Constants.UiProcessName;

    public const string App_UI_Exe = Common.Constants.UiProcess;

    public const string SingleInstanceKeyUi = Common.Constants.UIProcessSingletonKey;

    /// <summary>
    /// Pipe of the scene engine player's RPC service.
    /// </summary>
    public const string CmSceneEngine = Common.Constants.RpcDDEnginePlayerName;

    /// <summary>
    /// The id sent when there is no user or visitor.
    /// </summary>
    public const string CommonNullUuid = "00000000-0000-0000-0000-000000000000";
}
