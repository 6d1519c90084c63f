using Common.Consts;

namespace Common.Services;

/// <summary>
/// Outcome of packing a wallpaper folder or file into a package.
/// </summary>
public class WallpaperGeneratePackagingResult
{
    public string id;
    public bool success;
    public string ErrorMessage;
    public string sourcepath;
    public string savepath;
    public string password;
    public WallpaperType format;
    public long size;
}

/// <summary>
/// Packing progress, 0..1 in progress.
/// </summary>
public class WallpaperGeneratePackagingProgress
{
    public string id;
    public double progress;
    public long bytesPackaged;
    public long bytesTotal;
    public int filesPackaged;
    public int filesTotal;
    public bool isFolder;
}

/// <summary>
/// A package extracted: the metadata read from its comment and the folder it went to.
/// </summary>
public class WallpaperExtractPackageInfo
{
    public WallpaperData data;
    public string path;
}

/// <summary>
/// Metadata stored in a package's zip comment.
/// </summary>
public class WallpaperData
{
    public string originalfile;
}
