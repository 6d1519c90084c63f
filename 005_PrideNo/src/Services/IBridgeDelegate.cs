/*
 * Takes one message string. This interface is separate from the identically shaped one in
 * PrideNo.Webview.
 */
namespace PrideNo.Services
{
    public interface IBridgeDelegate
    {
        void NoticeJsMsg(string msg);
    }
}
