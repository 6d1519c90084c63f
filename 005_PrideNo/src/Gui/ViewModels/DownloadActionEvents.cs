namespace PrideNo.Events;

/// <summary>
/// Posted on the event bus when a wallpaper's download starts, resumes, progresses, is cancelled,
/// fails or finishes (WallpaperDetailViewModel).
/// </summary>
public class DownloadActionEvent(string id, DownloadAction action)
{
    public string Id { get; } = id;

    public DownloadAction Action { get; } = action;
}

/// <summary>
/// Posted on the event bus when a wallpaper package's extraction starts, fails or finishes
/// (WallpaperDetailViewModel).
/// </summary>
public class ExtractActionEvent(string id, ExtractAction action)
{
    public string Id { get; } = id;

    public ExtractAction Action { get; } = action;
}

/// <summary>
/// Posted on the event bus with a wallpaper's download progress in percent (WallpaperDetailViewModel).
/// </summary>
public class DownloadDownloadingEvent(string id, int progress)
{
    public string Id { get; } = id;

    public int Progress { get; } = progress;
}
