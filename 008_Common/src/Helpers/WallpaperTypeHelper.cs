/*
 * Classifies a file as a wallpaper type and checks whether that type is allowed.
 * IsSupport(FileInfo) first maps the file's format to a type by suffix. It then overrides that
 * type when the containing folder passes a folder check, and the nwp check runs last, so it wins
 * when both folder checks match. IsRemoteSupport and IsLocalSupport run IsSupport and then filter
 * the result: remote accepts ddproject, video, gif, picture and web, while local accepts the same
 * set without ddproject.
 */
using System;
using System.IO;
using Common.Extensions;

namespace Common.Helpers;

public class WallpaperTypeHelper
{
    /// <summary>
    ///     Determines whether the given file path corresponds to a supported wallpaper and its type.
    /// </summary>
    public static bool IsSupport(string filePath, out Consts.WallpaperType support)
    {
        return IsSupport(new FileInfo(filePath), out support);
    }

    public static bool IsRemoteSupport(FileInfo fileInfo, out Consts.WallpaperType support)
    {
        // The out value keeps the detected type even when this returns false because the type is
        // filtered out, so app or pkg can come back alongside false.
        return IsSupport(fileInfo, out support) && IsRemoteSupport(support);
    }

    public static bool IsRemoteSupport(Consts.WallpaperType support)
    {
        if (support is Consts.WallpaperType.ddproject or Consts.WallpaperType.video or Consts.WallpaperType.gif
            or Consts.WallpaperType.picture
            or Consts.WallpaperType.web)
        {
            return true;
        }

        return false;
    }

    public static bool IsLocalSupport(FileInfo fileInfo, out Consts.WallpaperType support)
    {
        return IsSupport(fileInfo, out support) && IsLocalSupport(support);
    }

    public static bool IsLocalSupport(Consts.WallpaperType support)
    {
        if (support is Consts.WallpaperType.video or Consts.WallpaperType.gif or Consts.WallpaperType.picture
            or Consts.WallpaperType.web)
        {
            return true;
        }

        return false;
    }

    public static bool IsSupport(FileInfo fileInfo, out Consts.WallpaperType support)
    {
        var suffix = fileInfo.GetFormat();
        support = GetWallpaperTypeBySuffix(suffix);

        // The folder checks look at the file's directory, not the file itself, so every file
        // inside a matching folder gets the folder's type whatever its suffix.
        if (IsDDProejectFolder(fileInfo.DirectoryName!))
        {
            support = Consts.WallpaperType.ddproject;
        }

        if (IsDDNwpFolder(fileInfo.DirectoryName!))
        {
            support = Consts.WallpaperType.ddnwp;
        }

        // The result is unknown only when the suffix maps to nothing and neither folder check
        // matched.
        if (support == Consts.WallpaperType.unknown)
        {
            return false;
        }

        return true;
    }

    public static bool IsDDProejectFolder(string path)
    {
        return File.Exists(Path.Combine(path, Resources.StringTable.StringAt518())) &&
               File.Exists(
                       Path.Combine(path, Resources.StringTable.StringAt519(), Resources.StringTable.StringAt520())
                   );
    }

    public static bool IsDDNwpFolder(string filePath)
    {
        // This shares its marker file with the project check, but it also needs a top-level file
        // whose extension equals StringAt521 exactly. The == comparison is case-sensitive, and
        // subfolders are not searched.
        if (Directory.Exists(filePath) && File.Exists(Path.Combine(filePath, Resources.StringTable.StringAt518())))
        {
            var folder = new DirectoryInfo(filePath);
            var files = folder.GetFiles();
            foreach (var file in files)
            {
                if (file.Extension == Resources.StringTable.StringAt521())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static Consts.WallpaperType GetWallpaperTypeBySuffix(string suffix)
    {
        var support = Consts.WallpaperType.unknown;
        // Each branch of this chain is tried in order and the first match wins. Within the image
        // branch, gif is split off by an exact, case-sensitive comparison. The app, pkg and ddbz
        // results pass neither the remote nor the local filter.
        if (suffix.IsImage())
        {
            if (suffix.Equals(Resources.StringTable.StringAt522()))
            {
                support = Consts.WallpaperType.gif;
            }
            else
            {
                support = Consts.WallpaperType.picture;
            }
        }
        else if (suffix.IsSupportVideo())
        {
            support = Consts.WallpaperType.video;
        }
        else if (suffix.Equals(Resources.StringTable.StringAt523()))
        {
            support = Consts.WallpaperType.web;
        }
        else if (suffix.Equals(Resources.StringTable.StringAt524()))
        {
            support = Consts.WallpaperType.app;
        }
        else if (suffix.Equals(Resources.StringTable.StringAt525()))
        {
            support = Consts.WallpaperType.pkg;
        }
        else if (suffix.Equals(Resources.StringTable.StringAt526()))
        {
            support = Consts.WallpaperType.ddbz;
        }

        return support;
    }
}
