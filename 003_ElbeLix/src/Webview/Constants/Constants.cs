namespace ElbeLix.Webview.Constants;

/// <summary>
/// Names of the bridge's built-in handlers and the callback-id shape; the page script
/// (wallpaper-inject.js, not in this source) must use the same handler names.
/// </summary>
internal static class Constants
{
    public const string kInitialRequest = "kInitialRequest";

    public const string kHasJsHandler = "kHasJsHandler";

    public const string kObjCCallbackPrefix = "kObjCCallbackPrefix_";

    /// <summary>
    /// Guid format of callback ids: 32 digits, no hyphens.
    /// </summary>
    public const string kGuidFormat = "N";
}
