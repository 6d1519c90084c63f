namespace ElbeLix.Webview;

/// <summary>
/// 定义 Bridge 通讯接口
/// </summary>
public interface IWebviewBridgeMsgHandler
{
    /// <summary>
    /// The message is passed as script text, so callers must escape any data they embed in it.
    /// </summary>
    public void RunJavaScript(string msg);
}

/// <summary>
/// Bridge 方法的回调
/// </summary>
/// <param name="message"></param>
public delegate void BridgeCallback(string message);

/// <summary>
/// Bridge 通讯的 Handler
/// </summary>
/// <param name="message"></param>
/// <param name="callback"></param>
public delegate void BridgeHandler(string message, BridgeCallback callback);

/// <summary>
/// Bridge 代理方法
/// </summary>
public interface IBridgeDelegate
{
    /// <summary>
    /// 通知 js 消息
    /// </summary>
    /// <param name="msg"></param>
    public void NoticeJsMsg(string msg);
}
