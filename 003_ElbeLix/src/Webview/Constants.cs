namespace ElbeLix.Webview.Constants;

/// <summary>
/// Names of the WebView bridge protocol. The texts are hidden and not part of this source; each
/// name is a placeholder made from its own key. kGuidFormat is the .NET format of the callback
/// ids ("N": 32 digits).
/// </summary>
internal static class Constants
{
    public const string kInitialRequest = "Constants.kInitialRequest";

    public const string kObjCCallbackPrefix = "Constants.kObjCCallbackPrefix";

    public const string kHasJsHandler = "Constants.kHasJsHandler";

    public const string kGuidFormat = "N";
}
