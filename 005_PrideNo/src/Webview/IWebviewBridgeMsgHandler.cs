/*
 * Passes a script string to RunJavaScript; nothing is returned to the caller.
 */
namespace PrideNo.Webview
{
    public interface IWebviewBridgeMsgHandler
    {
        void RunJavaScript(string msg);
    }
}
