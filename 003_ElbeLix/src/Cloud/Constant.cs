namespace ElbeLix.Cloud;

/// <summary>
/// Identity the server process shows its Windows toasts under.
/// </summary>
internal static class Constant
{
    public const string AppId = Common.Constants.ServerProcessName;

    public const string AppName = Common.Constants.ServerProcessName;
}
