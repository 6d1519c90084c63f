using System.Diagnostics;
using System.IO;
using Common.Extensions;
using Common.Utils;

namespace PrideNo.Helpers;

internal static class FileExtensions
{
    /// <summary>Deletes the file if it can; failures are logged.</summary>
    public static void SafeDelete(this string path) => FileUtils.SafeDelete(path);

    /// <summary>Opens Explorer with the file (or folder) selected; a missing path opens its nearest existing folder.</summary>
    public static void OpenFolderAndSelectFile(string path)
    {
        if (File.Exists(path) || Directory.Exists(path))
            Process.Start("explorer.exe", $"/select,\"{path}\"");
        else
            path.GetExistingPathLevel().OpenFolderInExplorer();
    }
}
