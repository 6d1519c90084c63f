/*
 * Path helpers that compare directory paths by fully resolving them, trimming trailing separators
 * and unifying separators, compared case-insensitively. Other helpers find the nearest existing
 * ancestor directory and open Explorer.
 */
using System.Diagnostics;

namespace Common.Extensions;

public static partial class PathExtensions
{
    public static string NormalizePath(this string path)
    {
        // Resolves relative parts, drops trailing separators and makes all separators uniform, so
        // on Windows "C:/a/b/" becomes "C:\a\b".
        return Path.GetFullPath(path)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            .Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
    }

    public static bool EqualPath(this string path1, string path2)
    {
        var normalized1 = NormalizePath(path1);
        var normalized2 = NormalizePath(path2);
        return string.Equals(normalized1, normalized2, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsParentPath(this string potentialParent, string childPath)
    {
        var normalizedParent = NormalizePath(potentialParent);
        var normalizedChild = NormalizePath(childPath);
        // The separator check stops "C:\a" from counting as the parent of "C:\ab". Equal paths
        // return false because the child must be longer.
        return normalizedChild.Length > normalizedParent.Length &&
               normalizedChild.StartsWith(normalizedParent, StringComparison.OrdinalIgnoreCase) &&
               normalizedChild[normalizedParent.Length] == Path.DirectorySeparatorChar;
    }

    /// <summary>
    ///     查找给定目录路径中已存在的目录.
    /// </summary>
    /// <returns>完全路径目录名</returns>
    public static string GetExistingPathLevel(this string folderFullPath)
    {
        var currentPath = folderFullPath;

        // Climbs one level at a time. At a root, GetDirectoryName returns null, so the method
        // returns "" when no level exists.
        while (!string.IsNullOrEmpty(currentPath) && !Directory.Exists(currentPath))
            currentPath = Path.GetDirectoryName(currentPath);

        return currentPath ?? "";
    }

    /// <summary>
    ///     打开资源管理器
    /// </summary>
    /// <param name="folderPath">文件夹完全目录名</param>
    public static void OpenFolderInExplorer(this string folderPath)
    {
        // A missing folder still opens Explorer, just without a target path.
        if (Directory.Exists(folderPath))
            Process.Start(@"explorer.exe", folderPath);
        else
            Process.Start(@"explorer.exe");
    }
}
