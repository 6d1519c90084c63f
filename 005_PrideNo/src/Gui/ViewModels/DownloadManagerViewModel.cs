using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Helpers;
using Serilog;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Keeps the running downloads by id, so a reopened detail page attaches to its download
/// instead of starting another, and tells whether a wallpaper package is already on disk.
/// </summary>
public partial class DownloadManagerViewModel : ObservableObject
{
    private readonly ConcurrentDictionary<string, DownloadItemViewModel> _downloads = new();

    /// <summary>
    /// Returns the running download of this id, or a new one saving the url's file into the
    /// temporary save folder.
    /// </summary>
    public DownloadItemViewModel PrepareDownloadViewModel(string id, string url)
    {
        return _downloads.GetOrAdd(id, key =>
        {
            var extension = Path.GetExtension(new Uri(url).AbsolutePath);
            var filePath = Path.Combine(WallpaperDirHelper.GetWallpaperTempSaveDir(), key + extension);
            return new DownloadItemViewModel(key, url, filePath);
        });
    }

    public DownloadItemViewModel? GetCachedDownloadViewModelById(string id)
    {
        return id != null && _downloads.TryGetValue(id, out var item) ? item : null;
    }

    public void RemoveCachedDownloadById(string id)
    {
        _downloads.TryRemove(id, out _);
    }

    /// <summary>
    /// Forgets the download; its file stays where it is.
    /// </summary>
    public void CleanDownloadViewModel(DownloadItemViewModel? item)
    {
        if (item == null) return;
        _downloads.TryRemove(new(item.Id, item));
    }

    /// <summary>
    /// Cancels and forgets every download (on exit).
    /// </summary>
    public void CleanAllDownload()
    {
        foreach (var item in _downloads.Values)
        {
            item.CancelCommand.Execute(null);
        }
        _downloads.Clear();
    }

    /// <summary>
    /// True when the package of this id and MD5 is in its package folder
    /// (WallpaperDirHelper.GetPackageFolder): a file named id, separator, MD5, with any extension.
    /// </summary>
    public bool CheckWallpaperDownload(string id, string md5, out string path)
    {
        path = string.Empty;
        try
        {
            var folder = WallpaperDirHelper.GetPackageFolder(id, md5);
            if (!Directory.Exists(folder)) return false;
            var name = Path.GetFileName(folder);
            path = Directory.GetFiles(folder, name + "*", SearchOption.TopDirectoryOnly)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) ?? string.Empty;
            return path.Length > 0;
        }
        catch (Exception e)
        {
            Log.Error(e, "[DownloadManagerViewModel] check download of {Id} failed", id);
            return false;
        }
    }

    /// <summary>
    /// Moves a finished download of this id and MD5 into its package folder, where
    /// CheckWallpaperDownload finds it; returns the new path.
    /// </summary>
    public string MoveToPackageFolder(DownloadItemViewModel item, string md5)
    {
        var folder = WallpaperDirHelper.GetPackageFolder(item.Id, md5);
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, Path.GetFileName(folder) + Path.GetExtension(item.FilePath));
        File.Move(item.FilePath, path, true);
        return path;
    }
}
