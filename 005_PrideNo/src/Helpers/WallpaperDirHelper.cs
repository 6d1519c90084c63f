/*
 * Builds and cleans the wallpaper directories that sit under the current write location, which is
 * the settings SaveDir when that folder exists and otherwise the Document write location. Every
 * Get…Dir method calls Directory.CreateDirectory, so asking for a path also makes its folder.
 * Package folders, blend files and cover files share a "<id><Separator>…" naming pattern, and the
 * delete methods rely on that prefix to find all the items for one id. Save-directory history from
 * user settings is walked together with the current location, so packages kept in folders chosen
 * earlier are cleaned as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static Common.Constants;
using Common.Extensions;
using Common.Helpers;
using Common.Utils;
using PrideNo;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace PrideNo.Helpers;

public static class WallpaperDirHelper
{
    /// <summary>
    /// 清理壁纸解压缓存目录的方法
    /// </summary>
    public static void CleanWallpaperCacheDir()
    {
        // 清理目录
        FileUtils.SafeDelete(GetWallpaperExtractDir());
    }

    /// <summary>
    /// 清理壁纸另存中的临时文件目录
    /// </summary>
    public static void CleanWallpaperTempSaveDir()
    {
        // 清理目录
        FileUtils.SafeDelete(GetWallpaperTempSaveDir());
    }

    /// <summary>
    /// 清理所有已保存的目录
    /// </summary>
    public static void CleanAllSavedDir()
    {
        // The current root goes in first, then every history entry as stored. Both the package
        // folder and the temp folder are removed under each root.
        List<string> dirs = [GetCurrentWriteLocation()];

        var historyDirs = App.GetService<IUserSettingsService>().Settings.SaveDirHistory;
        if (!historyDirs.IsNullOrEmpty())
        {
            dirs.AddRange(historyDirs);
        }

        foreach (var dir in dirs)
        {
            FileUtils.SafeDelete(Path.Combine(dir, FileNameConst.WallpaperPackageDir));
            FileUtils.SafeDelete(Path.Combine(dir, FileNameConst.WallpaperPackageTempDir));
        }
    }

    /// <summary>
    /// 清理审核目录
    /// </summary>
    public static void CleanReviewDir()
    {
        var localPath = CommonPaths.ReviewDir;
        FileUtils.SafeDelete(localPath);
    }

    /// <summary>
    /// 清理应用的temp目录
    /// </summary>
    public static void CleanTempDir()
    {
        FileUtils.SafeDelete(CommonPaths.TempDir);
    }

    /// <summary>
    /// 获取文件夹
    /// </summary>
    /// <param name="id">壁纸id，可能是ws或者wk</param>
    /// <param name="fileMD5">文件的MD5</param>
    /// <returns></returns>
    public static string GetPackageFolder(string id, string fileMD5)
    {
        var dir = GetWallpaperSaveDir();
        // 兼容wallpaperHub的格式
        var wallpaperName = string.Format("{0}{1}{2}", id, FileNameConst.Separator, fileMD5);
        return Path.Combine(dir, wallpaperName);
    }

    /// <summary>
    /// 删除壁纸缓存
    /// </summary>
    /// <param name="id">指定壁纸的</param>
    public static void DeleteSavedPackages(string id)
    {
        try
        {
            // GetWallpaperSaveDir creates its folder, and the history entries are already filtered
            // to package folders that exist. If any one directory throws, the remaining ones are
            // skipped and the error is only logged.
            List<string> dirs = [GetWallpaperSaveDir()];
            var historyDirs = GetSaveWallpaperHistory();
            if (!historyDirs.IsNullOrEmpty())
            {
                dirs.AddRange(historyDirs);
            }

            foreach (var dir in dirs)
            {
                // 找出Id匹配然后删除
                foreach (string subDir in Directory.GetDirectories(dir, $"{id}{FileNameConst.Separator}*",
                             SearchOption.TopDirectoryOnly))
                {
                    Directory.Delete(subDir, true);
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "delete saved packages record error");
        }
    }

    /// <summary>
    /// 获取壁纸保存文件夹的路径
    /// </summary>
    /// <returns></returns>
    public static List<string>? GetSaveWallpaperHistory()
    {
        // A null history returns null, while a history whose folders are all gone returns an empty
        // list. Callers must handle both.
        List<string>? dirs = App.GetService<IUserSettingsService>().Settings.SaveDirHistory;
        if (dirs is null)
        {
            return null;
        }

        // 可能用户修改了保存位置后又删除了相关的文件，这里要干掉这部分的情况
        List<string> result = [];
        foreach (string item in dirs)
        {
            // Both the chosen root and its package subfolder must still exist. The list holds the
            // package subfolders, not the roots the user picked.
            if (Directory.Exists(item))
            {
                var existsSaveDir = Path.Combine(item, FileNameConst.WallpaperPackageDir);
                // 只要被选择过，就需要创建文件夹
                if (Directory.Exists(existsSaveDir))
                {
                    result.Add(existsSaveDir);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 获取当前的写入位置
    /// </summary>
    /// <returns></returns>
    private static string GetCurrentWriteLocation()
    {
        var settings = App.GetService<IUserSettingsService>().Settings;
        // When settings are null or SaveDir no longer exists, the Document write location is used.
        // That fallback path is not created here.
        if (settings is not null)
        {
            if (Directory.Exists(settings!.SaveDir))
            {
                return settings.SaveDir;
            }
        }
        return DirectoryHelper.WriteLocation(WriteLocationType.Document);
    }

    /// <summary>
    /// 获取壁纸保存的文件夹
    /// settings里面的保存地址/我的壁纸
    /// </summary>
    /// <returns></returns>
    public static string GetWallpaperSaveDir()
    {
        string writeLocation = GetCurrentWriteLocation();
        var dir = Path.Combine(writeLocation, FileNameConst.WallpaperPackageDir);
        // CreateDirectory does nothing if the folder already exists, so repeated calls are cheap.
        // Each call can still create the folder again after a cleanup method has deleted it.
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string GetWallpaperTempSaveDir()
    {
        string writeLocation = GetCurrentWriteLocation();
        var dir = Path.Combine(writeLocation, FileNameConst.WallpaperPackageTempDir);
        Directory.CreateDirectory(dir);
        return dir;
    }

    //以前是我的壁纸/Caches,这个与壁纸保存的文件夹冲突了，需要更换一个地方
    public static string GetWallpaperExtractDir()
    {
        var writeLocation = GetCurrentWriteLocation();

        // 原始解压目录放在壁纸根目录的上一级Cache目录(一个特殊处理，不允许删掉壁纸根目录，避免他将源文件彻底删除了)
        var extractDir = Path.Combine(writeLocation.EndsWith('\\')
            ? Directory.GetParent(writeLocation)?.FullName ?? writeLocation
            : writeLocation, FileNameConst.WallpaperExtractDir, FileNameConst.WallpaperExtractCacheDir);
        Directory.CreateDirectory(extractDir);
        return extractDir;
    }

    public static string GetNativeWallpaperCoversDir()
    {
        var writeLocation = GetCurrentWriteLocation();
        var dir = Path.Combine(writeLocation, FileNameConst.WallpaperCoverDir);
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string GetHarmonizationBlendDir()
    {
        var writeLocation = GetCurrentWriteLocation();
        var dir = Path.Combine(writeLocation, FileNameConst.WallpaperBlendDir);
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string GetHarmonizationBlendPath(string wallpaperId, string taskId)
    {
        // The same wallpaperId and taskId give three files in the blend folder: this .webp one
        // plus the foreground and background files, which differ only in suffix.
        return Path.Combine(
            GetHarmonizationBlendDir(),
            wallpaperId + FileNameConst.Separator + taskId + FileNameConst.WebpExtension);
    }

    public static string GetHarmonizationBlendFgPath(string wallpaperId, string taskId)
    {
        return Path.Combine(
            GetHarmonizationBlendDir(),
            wallpaperId + FileNameConst.Separator + taskId + FileNameConst.BlendForegroundSuffix);
    }

    public static string GetHarmonizationBlendBgPath(string wallpaperId, string taskId)
    {
        return Path.Combine(
            GetHarmonizationBlendDir(),
            wallpaperId + FileNameConst.Separator + taskId + FileNameConst.BlendBackgroundSuffix);
    }

    public static string GetNativeWallpaperCoverPath(string id)
    {
        // A millisecond Unix timestamp makes each call return a new file name, for example
        // "<id><Separator><ms>.webp".
        var timeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        // 这里如果不追加时间戳的话, 图片控件因为路径没有发生变化, 是不会重新读取图片的
        // 追加时间戳后, 可以保证图片控件会重新读取图片, 让更改能够立即显示
        // 本地封面文件名：<id><分隔符><时间戳><扩展名>, 让用户可以直接依据时间戳删除本地文件
        var fileName = $"{id}{FileNameConst.Separator}{timeStamp}{FileNameConst.WebpExtension}";
        var coverDir = GetNativeWallpaperCoversDir();
        return Path.Combine(coverDir, fileName);
    }

    /// <summary>
    /// 删除指定壁纸的所有本地封面文件（包括带时间戳的覆盖文件），
    /// 供壁纸删除时统一清理调用。
    /// </summary>
    /// <param name="id">壁纸ID</param>
    public static void DeleteNativeWallpaperCovers(string id)
    {
        // An empty id returns before the loop so it cannot prefix-match other ids' files.
        if (string.IsNullOrEmpty(id))
            return;

        try
        {
            var coversDir = GetNativeWallpaperCoversDir();
            // "*.*" lists every file in the covers folder; matching is done on names below.
            foreach (var file in Directory.EnumerateFiles(coversDir, "*.*"))
            {
                // For id "abc", the names "abc" and "abc<Separator><ms>" match, but "abcd" does
                // not. The comparison ignores case.
                var fileName = Path.GetFileNameWithoutExtension(file);
                if (string.Equals(fileName, id, StringComparison.OrdinalIgnoreCase)
                    || fileName.StartsWith(id + FileNameConst.Separator, StringComparison.OrdinalIgnoreCase))
                {
                    // Files are deleted one by one. An exception part way through leaves the rest
                    // in place and is logged as a warning.
                    FileUtils.SafeDelete(file);
                }
            }
        }
        catch (Exception e)
        {
            Log.Warning(e, "delete native wallpaper covers error, id: {@id}", id);
        }
    }

    public static bool IsNativeWallpaperCover(string coverPath)
    {
        if (string.IsNullOrEmpty(coverPath))
        {
            return false;
        }

        try
        {
            // Both paths are made absolute, so relative and ".." segments are resolved first. The
            // trailing '\' stops a sibling folder such as "<covers>2" from passing the prefix
            // test. Calling GetNativeWallpaperCoversDir also creates the covers folder.
            var coversDir = Path.GetFullPath(GetNativeWallpaperCoversDir()).TrimEnd('\\') + "\\";
            return Path.GetFullPath(coverPath).StartsWith(coversDir, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception e)
        {
            // A path that GetFullPath rejects is treated as not being a native cover.
            Log.Warning(e, "check native wallpaper cover path error, path: {@path}", coverPath);
            return false;
        }
    }
}
