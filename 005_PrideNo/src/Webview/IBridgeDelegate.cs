namespace PrideNo.Webview
{
    /// <summary>
    /// This has the same shape as Services.IBridgeDelegate but is a distinct type; implementing one
    /// does not satisfy the other.
    /// </summary>
    public interface IBridgeDelegate
    {
        void NoticeJsMsg(string msg);
    }
}
