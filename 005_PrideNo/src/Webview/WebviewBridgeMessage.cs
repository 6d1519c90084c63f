/*
 * Plain data shapes for webview bridge messages, as public fields that Newtonsoft.Json reads and
 * writes directly.
 */
using Newtonsoft.Json;

namespace PrideNo.Webview;
public class WebviewBridgeMessage
{
    public string? data;
    public string? callbackId;
    public string? handlerName;
    public string? responseId;
    public string? responseData;
}


public class PageCanCloseResp
{
    /// <summary>
    /// The JSON keys are all lowercase, unlike the field names.
    /// </summary>
    [JsonProperty("canclose")]
    public bool CanClose;

    [JsonProperty("needconfirm")]
    public bool NeedConfirm;
}
