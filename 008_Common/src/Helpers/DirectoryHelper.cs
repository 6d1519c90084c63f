using System;
using System.IO;
using static Common.Constants;

namespace Common.Helpers;

/// <summary>
/// Folders a process writes to, chosen by kind.
/// </summary>
public enum WriteLocationType
{
    New,
    Config,
    Log,
    Cache,
    TempDownload,
    WallpaperPreviewCache,
    REVIEW,
    DataLocation,
    Document,
    Local,
    Root,
    UserFile,
    eInboxFile,
    壁纸锁屏拷贝缓存文件夹,
}

public static class DirectoryHelper
{
    /// <summary>
    /// The folder the running program was started from.
    /// </summary>
    public static string CurrentPath()
    {
        return AppContext.BaseDirectory;
    }

    /// <summary>
    /// Copies the files of a folder into another, overwriting; with recursive, sub-folders too.
    /// </summary>
    public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
    {
        var dir = new DirectoryInfo(sourceDir);
        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(sourceDir);
        }
        Directory.CreateDirectory(destinationDir);
        foreach (var file in dir.GetFiles())
        {
            file.CopyTo(Path.Combine(destinationDir, file.Name), true);
        }
        if (recursive)
        {
            foreach (var subDir in dir.GetDirectories())
            {
                CopyDirectory(subDir.FullName, Path.Combine(destinationDir, subDir.Name), true);
            }
        }
    }

    /// <summary>
    /// Creates the per-user folders the processes write to (called once at start-up).
    /// </summary>
    public static void MakeSureDirectory()
    {
        string[] dirs =
        [
            CommonPaths.AppDataDir, CommonPaths.ConfigDir, CommonPaths.SavedTempDir, CommonPaths.TempDir,
            CommonPaths.ImageCacheDir, CommonPaths.ImageCaptureDir, CommonPaths.UpgradeDownloadDir,
            CommonPaths.SilentUpgradeDownloadDir, CommonPaths.PluginsUpgradeDownloadDir, CommonPaths.WallpaperCacheDir,
            CommonPaths.TempWebView2Dir, CommonPaths.DatabaseDir, CommonPaths.LogDir, CommonPaths.LogDirUI,
            CommonPaths.TempCefDir, CommonPaths.TempVideoDir, CommonPaths.ThemeDir, CommonPaths.ReviewDir,
            CommonPaths.TempDataDir, CommonPaths.ThemeCacheDir, CommonPaths.CefRootCacheDir,
        ];
        foreach (var dir in dirs)
        {
            Directory.CreateDirectory(dir);
        }
    }

    /// <summary>
    /// The folder for the given kind, created when missing. The default kind is the per-user data
    /// folder itself; kinds with no folder of their own get a sub-folder of it named after the kind.
    /// </summary>
    public static string WriteLocation(WriteLocationType type = WriteLocationType.New)
    {
        var path = type switch
        {
            WriteLocationType.New or WriteLocationType.Local => CommonPaths.AppDataDir,
            WriteLocationType.Config => CommonPaths.ConfigDir,
            WriteLocationType.Log or WriteLocationType.Cache or WriteLocationType.TempDownload => CommonPaths.TempDir,
            WriteLocationType.WallpaperPreviewCache => CommonPaths.ImageCacheDir,
            WriteLocationType.REVIEW => CommonPaths.ReviewDir,
            WriteLocationType.DataLocation => CommonPaths.DatabaseDir,
            WriteLocationType.Document => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            WriteLocationType.Root => LauncherHelper.RootPath(),
            _ => Path.Combine(CommonPaths.AppDataDir, type.ToString()),
        };
        Directory.CreateDirectory(path);
        return path;
    }
}
