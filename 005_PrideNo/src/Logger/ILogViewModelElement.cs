/*
 * Implementers need to supply only one settable Text string.
 */
namespace PrideNo.Logger
{
    /// <summary>
    /// 日志显示元素
    /// </summary>
    public interface ILogViewModelElement
    {
        string Text { get; set; }
    }
}
