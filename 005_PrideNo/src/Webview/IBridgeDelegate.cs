/*
 * Has the same shape as PrideNo.Services.IBridgeDelegate but is a distinct type, so the two are
 * not interchangeable.
 */
namespace PrideNo.Webview
{
    public interface IBridgeDelegate
    {
        void NoticeJsMsg(string msg);
    }
}
