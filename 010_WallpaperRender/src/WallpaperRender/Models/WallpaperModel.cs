/*
 * Builds a displayable wallpaper item from a WallpaperInfoModel and its folder. The main
 * constructor resolves the file, preview clip and thumbnail paths, and the gallery constructor
 * sets only the text and image fields. The item also carries download, preview, restore and
 * carousel state set by callers, and some of it is excluded from JSON. A separate immutable type
 * carries restore diagnostics, which serialize under snake_case names.
 */
using Common;
using Common.Consts;
using Common.Helpers;
using Common.Interface;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;

namespace WallpaperRender.Models;

public class WallpaperModel : IWallpaperModel
{
    public WallpaperModel(
        WallpaperInfoModel data,
        string folderPath,
        LibraryItemType tileType = LibraryItemType.ready,
        bool preferPreviewGif = false)
    {
        // The item keeps its own WallpaperInfoModel built from data instead of holding the
        // caller's instance.
        WallpaperInfo = new WallpaperInfoModel(data);
        Title = data.Title;
        Desc = data.Desc;
        Author = data.Author;
        try
        {
            // If sanitizing throws, SrcWebsite is left null even though its type is not nullable,
            // so readers must expect null.
            SrcWebsite = LinkHandler.SanitizeUrl(data.Contact);
        }
        catch
        {
            SrcWebsite = null!;
        }

        // The file path is used as stored. Preview and thumbnail are cut to bare file names and
        // re-rooted under folderPath, so they resolve inside this folder wherever they pointed
        // before.
        if (data.IsAbsolutePath)
        {
            FilePath = data.FileName;
            PreviewClipPath = CombineOrNull(folderPath, () => Path.GetFileName(data.Preview));
            ThumbnailPath = CombineOrNull(folderPath, () => Path.GetFileName(data.Thumbnail));
        }
        else
        {
            // The url and videostream types keep FileName unchanged because it is not a local
            // file. Other types are combined with folderPath.
            FilePath = data.Type == WallpaperType.url || data.Type == WallpaperType.videostream
                ? data.FileName
                : CombineOrNull(folderPath, () => data.FileName);
            PreviewClipPath = CombineOrNull(folderPath, () => data.Preview);
            ThumbnailPath = CombineOrNull(folderPath, () => data.Thumbnail);
        }

        WallpaperInfoFolderPath = folderPath;
        // The preview clip is used only when asked for and present on disk; a null path fails
        // File.Exists and falls back to the thumbnail.
        ImagePath = preferPreviewGif && File.Exists(PreviewClipPath) ? PreviewClipPath : ThumbnailPath;
        ItemStartup = false;
    }

    public WallpaperModel(WallpaperInfoModel data, LibraryItemType tileType = LibraryItemType.gallery)
    {
        Title = data.Title;
        Desc = data.Desc;
        // No folder is given, so the stored preview or thumbnail value is used as it is, with
        // preview taking priority.
        ImagePath = data.Preview ?? data.Thumbnail;
        WallpaperInfo = new WallpaperInfoModel(data);
    }

    public WallpaperModel()
    {
    }

    /// <summary>
    /// Returns null instead of throwing. Because the name comes through a delegate, an exception
    /// while reading it is caught too. For example, a folder "w" and the name "a.mp4" give
    /// "w/a.mp4" (with the platform separator), while a null name makes Path.Combine throw, so the
    /// result is null.
    /// </summary>
    private static string? CombineOrNull(string folderPath, Func<string?> fileName)
    {
        try
        {
            return Path.Combine(folderPath, fileName()!);
        }
        catch
        {
            return null;
        }
    }

    public string? Author { get; set; }
    public string? Desc { get; set; }
    public string? FilePath { get; set; }
    public string? ImagePath { get; set; }
    public bool ItemStartup { get; set; }
    public WallpaperInfoModel WallpaperInfo { get; set; }
    public string? WallpaperInfoFolderPath { get; set; }
    public string? PreviewClipPath { get; set; }
    public Uri SrcWebsite { get; set; }
    public string? ThumbnailPath { get; set; }
    public string Title { get; set; }
    public bool IsDownloading { get; set; }
    public float DownloadingProgress { get; set; }
    public string? DownloadingProgressText { get; set; }
    public bool IsSubscribed { get; set; }
    public bool IsPreview { get; set; }
    public int PreviewCountDown { get; set; }
    public bool IsNativeWallpaper { get; set; }
    public bool IsPrimaryScreenWallpaper { get; set; }
    public string? Token { get; set; }
    public string? UserId { get; set; }

    /// <summary>
    /// JsonIgnore keeps these restore flags out of serialized output, so they do not survive a save
    /// and reload.
    /// </summary>
    [DefaultValue(false)] [JsonIgnore] public bool IsRestore { get; set; }

    [DefaultValue(false)]
    [JsonIgnore]
    public bool IsRestoreOnce { get; set; }

    [DefaultValue(0)] public int FailErrorCode { get; set; }
    [DefaultValue(false)] [JsonIgnore] public string? EncryptKey { get; set; }
    public long CarouselExpireTime { get; set; }
    public bool IsCarousel { get; set; }
    public string? GameId { get; set; }
    public string? GameName { get; set; }
    /// <summary>
    /// The monitor layout is excluded from JSON and must be set again after deserialization.
    /// </summary>
    [JsonIgnore] public IDisplayMonitor Layout { get; set; }

    public bool Compare(IWallpaperModel other)
    {
        // Two items match when their info Ids and file paths are equal. Both having null info
        // counts as matching Ids.
        return other != null && WallpaperInfo?.Id == other.WallpaperInfo?.Id && FilePath == other.FilePath;
    }
}

/// <summary>
/// Immutable once built. The JsonProperty names fix the serialized field names, and SourceEventId
/// may be null when no source event is given.
/// </summary>
public sealed class WallpaperRestoreDiagnosticContext
{
    public WallpaperRestoreDiagnosticContext(string restoreAttemptId, string trigger, int attempt, string? sourceEventId = null)
    {
        RestoreAttemptId = restoreAttemptId;
        Trigger = trigger;
        Attempt = attempt;
        SourceEventId = sourceEventId;
    }

    [JsonProperty("restore_attempt_id")] public string RestoreAttemptId { get; }

    [JsonProperty("trigger")] public string Trigger { get; }

    [JsonProperty("attempt")] public int Attempt { get; }

    [JsonProperty("source_event_id")] public string? SourceEventId { get; }
}
