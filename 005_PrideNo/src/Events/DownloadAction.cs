namespace PrideNo.Events;

/// <summary>
/// The members are lowercase, so ToString() yields lowercase names; renaming one changes any text
/// produced from it.
/// </summary>
public enum DownloadAction
{
    /// <summary>
    /// 开始
    /// </summary>
    start,

    /// <summary>
    /// 继续
    /// </summary>
    resume,

    /// <summary>
    /// 进度
    /// </summary>
    downloading,

    /// <summary>
    /// 暂停
    /// </summary>
    paused,

    /// <summary>
    /// 取消
    /// </summary>
    cancelled,

    /// <summary>
    /// 错误
    /// </summary>
    error,
    /// <summary>
    /// 结束
    /// </summary>
    finished
}
