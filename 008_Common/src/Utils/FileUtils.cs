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
}
