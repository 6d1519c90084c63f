using Serilog;

namespace Common.Utils;

public static class FileUtils
{
    /// <summary>
    /// Deletes a file, or a folder with everything in it; a missing path or a failure is only
    /// logged.
    /// </summary>
    public static void SafeDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch (Exception e)
        {
            Log.Warning(e, "SafeDelete failed: {Path}", path);
        }
    }

    /// <summary>
    /// True when the file is older than maxAge: by its last write, or by its creation when
    /// byCreationTime is set. A missing file counts as expired.
    /// </summary>
    public static bool FileExpired(FileInfo file, TimeSpan maxAge, bool byCreationTime)
    {
        file.Refresh();
        if (!file.Exists)
        {
            return true;
        }
        var time = byCreationTime ? file.CreationTimeUtc : file.LastWriteTimeUtc;
        return DateTime.UtcNow - time > maxAge;
    }

    public static bool FileExpired(string path, TimeSpan maxAge, bool byCreationTime)
    {
        return FileExpired(new FileInfo(path), maxAge, byCreationTime);
    }

    /// <summary>
    /// Free bytes available to the user on the drive holding the path.
    /// </summary>
    public static long GetFreeSpace(string path)
    {
        return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))!).AvailableFreeSpace;
    }
}
