/*
 * Sets the Windows lock screen from an image file, and copies the current lock screen image to a
 * given path. Failures are logged, not thrown.
 */
using System.IO;

using Serilog;

using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.UserProfile;

namespace Common.UI.Helpers;

/// <summary>
/// 锁屏助手
/// </summary>
public static class LockScreenHelper
{
    /// <summary>
    /// 使用文件中的图片设置锁屏
    /// </summary>
    public static async void SetLockScreenImage(string imgPath)
    {
        // The method is async void, so callers cannot await it; a failed file lookup is only
        // logged here.
        try
        {
            var getImageFileAsync = await StorageFile.GetFileFromPathAsync(imgPath);
            LockScreen.SetImageFileAsync(getImageFileAsync);
        }
        catch (Exception ex)
        {
            Log.Error(ex, ddwpRes.LockScreen_Error1);
        }
    }

    /// <summary>
    /// 保存当前锁屏图片
    /// </summary>
    public static async Task<string> SaveCurrentLockScreenImage(string imgPath)
    {
        // This resource text is what callers get back if any step below fails.
        var imagePath = ddwpRes.LockScreen_Error2;
        try
        {
            // get the lockscreen image
            using var lockScreen = LockScreen.GetImageStream();
            // create the destination file
            var fileInfo = new FileInfo(imgPath);

            var folder = await StorageFolder.GetFolderFromPathAsync(fileInfo.DirectoryName);
            // ReplaceExisting overwrites a file already at imgPath instead of failing.
            var saveFile = await folder.CreateFileAsync(fileInfo.Name, CreationCollisionOption.ReplaceExisting);

            using var reader = new DataReader(lockScreen.GetInputStreamAt(0));
            // The whole stream is loaded in one call, and the buffer is sized to the full stream
            // length.
            await reader.LoadAsync((uint)lockScreen.Size);
            var buffer = new byte[(int)lockScreen.Size];
            reader.ReadBytes(buffer);

            await FileIO.WriteBytesAsync(saveFile, buffer);
            // Set only after the write completes, so a returned imgPath means the copy succeeded.
            imagePath = imgPath;
        }
        catch (Exception)
        {
            Log.Error(ddwpRes.LockScreen_Error3);
        }

        return imagePath;
    }
}
