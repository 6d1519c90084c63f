/*
 * Plain data shapes for web dialogs and webview bridge messages, plus a parser that turns a config
 * string into a dialog size and the content to load.
 */
using Newtonsoft.Json;
using Common.Extensions;

namespace PrideNo.Models;

public class WebDialogContent
{
    [JsonProperty("title")]
    public string Title;

    [JsonProperty("agree_btn_text")]
    public string AgreeBtnText;

    [JsonProperty("cancel_btn_text")]
    public string CancelBtnText;

    [JsonProperty("content")]
    public string Content;

    [JsonProperty("notify")]
    public string Notify;
}

public class WebDialogConfig
{
    // WebContent 是传入字符串经过解析后的产物
    public string WebContent;
    public int Width;
    public int Height;
    /// <summary>
    /// Starts from a 540 by 640 dialog. In a string of the form width:height:rest with both numbers
    /// as integers, the numbers set the size and rest becomes the content. Colons inside rest are
    /// kept, because the split stops at three parts. Any other non-empty string, such as "page:1"
    /// (two parts) or "a:b:c", becomes the content as a whole at the default size. Null or empty
    /// input leaves WebContent null.
    /// </summary>
    public static WebDialogConfig FromConfigStr(string str)
    {
        var config = new WebDialogConfig
        {
            Width = 540,
            Height = 640
        };
        if (!str.IsNullOrEmpty())
        {
            // 尝试解析分辨率，兼容本来提供的格式，例如 176:86:https://www.bilibili.com/
            var items = str.Split(":", 3);
            if (items.Length == 3 && int.TryParse(items[0], out var width) && int.TryParse(items[1], out var height))
            {
                // The first two parts are used as sizes only when both are integers.
                config.Width = width;
                config.Height = height;
                config.WebContent = items[2];
            } else if (items.Length != 0)
            {
                config.WebContent = str;
            }
        }
        return config;
    }
}

/// <summary>
/// Container for the message shapes passed over the webview bridge; the nested classes don't depend
/// on one another.
/// </summary>
public class WebviewBridgeModel
{
    public class CommonToastMsg
    {
        public string Content;
        public string Type;
    }

    public class CommonDialogMsg
    {
        public string Title;
        public string Content;
        public string BtnOk;
        public string BtnCancel;
    }

    /// <summary>
    /// Maps errcode, errmsg, errmsgcn and token from a JSON error payload.
    /// </summary>
    public class CommonError
    {
        [JsonProperty("errcode")]
        public int ErrorCode;
        [JsonProperty("errmsg")]
        public string ErrorMsg;
        [JsonProperty("errmsgcn")]
        public string ErrorMsgCn;
        [JsonProperty("token")]
        public string Token;
    }
}
