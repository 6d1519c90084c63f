using Common.Utils;

namespace PrideNo.Helpers;

internal static class FileExtensions
{
    /// <summary>Deletes the file if it can; failures are logged.</summary>
    public static void SafeDelete(this string path) => FileUtils.SafeDelete(path);
}
