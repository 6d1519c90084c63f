using Serilog;
using Windows.Storage;
using Windows.System.UserProfile;

namespace Common.UI.Helpers;

/// <summary>
/// Sets the lock-screen image (the server's copy of the UI's Common.UI.Helpers.LockScreenHelper,
/// without the UI's resources).
/// </summary>
public static class LockScreenHelper
{
    public static async void SetLockScreenImage(string imgPath)
    {
        try
        {
            var file = await StorageFile.GetFileFromPathAsync(imgPath);
            await LockScreen.SetImageFileAsync(file);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "SetLockScreenImage failed");
        }
    }
}
