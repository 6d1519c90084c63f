using Common.Helpers;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using static Common.Constants;

namespace WallpaperRender.Services;

/// <summary>
/// The user's settings (CommonPaths.UserSettingsPath) and the wallpaper layouts saved for the
/// next start (CommonPaths.WallpaperLayoutPath), as JSON files shared by the processes.
/// </summary>
public class UserSettingsService : IUserSettingsService
{
    public event EventHandler ChangedHandler;

    public ISettingsModel Settings { get; private set; } = new SettingsModel();

    public List<IWallpaperLayoutModel> WallpaperLayout { get; private set; } = new List<IWallpaperLayoutModel>();

    public UserSettingsService()
    {
        LoadAll();
    }

    public void Save()
    {
        Save<ISettingsModel>();
        Save<List<IWallpaperLayoutModel>>();
    }

    public void Save<T>()
    {
        try
        {
            if (typeof(T) == typeof(ISettingsModel))
            {
                using (new GlobalFileMutex(CommonPaths.UserSettingsPath))
                {
                    JsonStorage.StoreData(CommonPaths.UserSettingsPath, (SettingsModel)Settings);
                }
            }
            else if (typeof(T) == typeof(List<IWallpaperLayoutModel>))
            {
                using (new GlobalFileMutex(CommonPaths.WallpaperLayoutPath))
                {
                    JsonStorage.StoreData(CommonPaths.WallpaperLayoutPath, WallpaperLayout.OfType<WallpaperLayoutModel>().ToList());
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "An error occurred while saving user settings.");
        }
        ChangedHandler?.Invoke(this, EventArgs.Empty);
    }

    public void Load<T>()
    {
        try
        {
            if (typeof(T) == typeof(ISettingsModel))
            {
                using (new GlobalFileMutex(CommonPaths.UserSettingsPath))
                {
                    Settings = JsonStorage.LoadData<SettingsModel>(CommonPaths.UserSettingsPath) ?? new SettingsModel();
                }
            }
            else if (typeof(T) == typeof(List<IWallpaperLayoutModel>))
            {
                using (new GlobalFileMutex(CommonPaths.WallpaperLayoutPath))
                {
                    var layouts = JsonStorage.LoadData<List<WallpaperLayoutModel>>(CommonPaths.WallpaperLayoutPath);
                    WallpaperLayout = layouts != null ? new List<IWallpaperLayoutModel>(layouts) : new List<IWallpaperLayoutModel>();
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "An error occurred while loading user settings.");
        }
    }

    public void LoadAll()
    {
        Load<ISettingsModel>();
        Load<List<IWallpaperLayoutModel>>();
    }
}
