/*
 * Exposes flags and id lists that record which guides, dialogs and tips the user has already seen
 * or dismissed. They are backed by a JSON file in the config write location and read through a
 * Config.Net proxy built on IBehaviorRecords. Refresh rebuilds that proxy, and the constructor
 * calls it so properties work at once. Getters read the proxy directly, while the rebuild and
 * every write run inside a GlobalFileMutex on the same path. ChangedHandler is raised only by the
 * screen saver setter, the two game login guide setters and the two append methods.
 * IsFirstOpenOfToday is fixed at false and reads nothing.
 */
using Common.Helpers;
using Common.Interface;
using Config.Net;

namespace Common.Services;

public class UserBehaviorReaderImpl : IUserBehaviorReader
{
    /// <summary>
    /// Computed once in the field initializer, before the constructor's Refresh; the proxy and
    /// every GlobalFileMutex use this same path.
    /// </summary>
    private string m_BehaviorRecordsPath =
        Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.Config), C.BehaviorRecordsJson);

    /// <summary>
    /// Assigned by Refresh. Refresh has no try block, so if building the proxy throws, the
    /// constructor throws too.
    /// </summary>
    private IBehaviorRecords m_behaviorRecords;
    /// <summary>
    /// Subscribers get EventArgs.Empty and must read the properties again to learn what changed.
    /// </summary>
    public event EventHandler? ChangedHandler;

    public UserBehaviorReaderImpl()
    {
        Refresh();
    }

    public void Refresh()
    {
        using (new GlobalFileMutex(m_BehaviorRecordsPath))
        {
            // Rebuilding replaces the proxy object; every later getter and setter goes through the
            // new one.
            m_behaviorRecords = new ConfigurationBuilder<IBehaviorRecords>()
                .UseJsonFile(m_BehaviorRecordsPath)
                .Build();
        }
    }

    //开关状态
    public bool IsFirstOpenOfToday => false;

    //状态
    public bool HasChangedMultiDisplayConfig => m_behaviorRecords.HasChangedMultiDisplayConfig;

    public bool HasTriggeredScreenSaverConfigure
    {
        get => m_behaviorRecords.HasTriggeredScreenSaverConfigure;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasTriggeredScreenSaverConfigure = value;
            }

            // Raised after the mutex block ends, so handlers run outside it. The append methods,
            // by contrast, raise it while still inside the mutex.
            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }


    //引导
    public bool HasConfigWallpaperProperty => m_behaviorRecords.HasConfigWallpaperProperty;
    public int HasShownUpgradeVersion => m_behaviorRecords.HasShownUpgradeVersion;
    public bool HasShownWallpaperGuide => m_behaviorRecords.HasShownWallpaperGuide;
    public bool HasClosedWallpaperGuide => m_behaviorRecords.HasClosedWallpaperGuide;
    public bool HasClosedQualityGuide => m_behaviorRecords.HasClosedQualityGuide;
    public bool HasShownWallpaperMouseGuide => m_behaviorRecords.HasShownWallpaperMouseGuide;
    public bool HasClosedWallpaperMouseGuide => m_behaviorRecords.HasClosedWallpaperMouseGuide;
    public bool HasShownWallpaperMusicGuide => m_behaviorRecords.HasShownWallpaperMusicGuide;
    public bool HasClosedWallpaperMusicGuide => m_behaviorRecords.HasClosedWallpaperMusicGuide;
    public bool HasShownWallpaperCustomGuide => m_behaviorRecords.HasShownWallpaperCustomGuide;
    public bool HasClosedWallpaperCustomGuide => m_behaviorRecords.HasClosedWallpaperCustomGuide;
    public bool HasShownWallpaperTimeGuide => m_behaviorRecords.HasShownWallpaperTimeGuide;
    public bool HasClosedWallpaperTimeGuide => m_behaviorRecords.HasClosedWallpaperTimeGuide;
    public bool HasShownWallpaperMonitorGuide => m_behaviorRecords.HasShownWallpaperMonitorGuide;
    public bool HasClosedWallpaperMonitorGuide => m_behaviorRecords.HasClosedWallpaperMonitorGuide;
    public bool HasShownWallpaperCloudMusicGuide => m_behaviorRecords.HasShownWallpaperCloudMusicGuide;
    public bool HasClosedWallpaperCloudMusicGuide => m_behaviorRecords.HasClosedWallpaperCloudMusicGuide;
    public bool HasShownWallpaperGameGuide => m_behaviorRecords.HasShownWallpaperGameGuide;
    public bool HasClosedWallpaperGameGuide => m_behaviorRecords.HasClosedWallpaperGameGuide;
    public bool HasShownWallpaperHarmonizationGuide => m_behaviorRecords.HasShownWallpaperHarmonizationGuide;
    public bool HasClosedWallpaperHarmonizationGuide => m_behaviorRecords.HasClosedWallpaperHarmonizationGuide;
    public bool HasShownCloudMusicLoginGuide => m_behaviorRecords.HasShownCloudMusicLoginGuide;
    public bool HasGuidedCloudMusicLoginFromWallpaper => m_behaviorRecords.HasGuidedCloudMusicLoginFromWallpaper;
    public bool HasShownWallpaperFirstSet => m_behaviorRecords.HasShownWallpaperFirstSet;
    public bool HasShownDeviceRequirement => m_behaviorRecords.HasShownDeviceRequirement;
    public bool HasShownWallpaperUseAlbum => m_behaviorRecords.HasShownWallpaperUseAlbum;

    //引导造成的弹窗禁用
    public bool HasAppLastCrashed
    {
        get => m_behaviorRecords.HasAppLastCrashed;
        set
        {
            // Like the setters below it, this writes under the mutex but raises no ChangedHandler,
            // so subscribers are not told of the change.
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasAppLastCrashed = value;
            }
        }
    }

    public bool HasTriggeredAlwaysShowProperty
    {
        get => m_behaviorRecords.HasTriggeredAlwaysShowProperty;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasTriggeredAlwaysShowProperty = value;
            }
        }
    }

    public bool HasSetDefaultSceneQuality
    {
        get => m_behaviorRecords.HasSetDefaultSceneQuality;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasSetDefaultSceneQuality = value;
            }
        }
    }

    public bool NotShowUserPropertiesPausedDialog
    {
        get => m_behaviorRecords.NotShowUserPropertiesPausedDialog;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.NotShowUserPropertiesPausedDialog = value;
            }
        }
    }

    public bool HasSetWallpaperUseVisitor
    {
        get => m_behaviorRecords.HasSetWallpaperUseVisitor;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasSetWallpaperUseVisitor = value;
            }
        }
    }

    //弹窗开关
    public bool HasShownBaterryDialog
    {
        get => m_behaviorRecords.HasShownBaterryDialog;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasShownBaterryDialog = value;
            }
        }
    }

    public bool NeverShowBaterryDialog
    {
        get => m_behaviorRecords.NeverShowBaterryDialog;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.NeverShowBaterryDialog = value;
            }
        }
    }

    public bool HasShownAutoStartDialogAfterAppOpen
    {
        get => m_behaviorRecords.HasShownAutoStartDialogAfterAppOpen;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasShownAutoStartDialogAfterAppOpen = value;
            }
        }
    }

    public bool HasShownAutoStartDialogAfterWallpaperOpen
    {
        get => m_behaviorRecords.HasShownAutoStartDialogAfterWallpaperOpen;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasShownAutoStartDialogAfterWallpaperOpen = value;
            }
        }
    }

    public List<string> GetGameBindTipsNeverNotifyWallpaperIds()
    {
        var idStr = m_behaviorRecords.GameBindTipsNeverNotifyWallpaperIds;
        // Null or empty stored text gives a new empty list.
        if (string.IsNullOrEmpty(idStr))
        {
            return [];
        }

        // Empty pieces are dropped, so "a,,b," yields [a, b]. Each call builds a fresh list, so
        // callers may change it without touching the stored text.
        return idStr.Split(',').Where(it => !string.IsNullOrEmpty(it)).ToList();
    }

    /// <summary>
    /// Keeps the ids oldest first, capped at maxCount. With maxCount 100 and 100 stored ids, a new
    /// id is appended and the first one is removed.
    /// </summary>
    public void AppendGameBindTipsNeverNotifyWallpaperId(string wallpaperId, int maxCount = 100)
    {
        using (new GlobalFileMutex(m_BehaviorRecordsPath))
        {
            // Reading inside the mutex keeps the read and the write-back within one hold of it.
            var ids = GetGameBindTipsNeverNotifyWallpaperIds();
            // An id that is already listed leaves the stored text untouched, but ChangedHandler is
            // still raised below.
            if (!ids.Contains(wallpaperId))
            {
                ids.Add(wallpaperId);
                if (ids.Count > maxCount)
                {
                    // At most one entry is removed per call: a list already holding 150 ids with
                    // maxCount 100 still holds 150 after one more is added.
                    ids.RemoveAt(0);
                }

                m_behaviorRecords.GameBindTipsNeverNotifyWallpaperIds = string.Join(",", ids);
            }

            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Follows the same splitting rules as the game bind list, over a separate stored string.
    /// </summary>
    public List<string> GetGamePrivacyTipsNeverNotifyWallpaperIds()
    {
        var idStr = m_behaviorRecords.GamePrivacyTipsNeverNotifyWallpaperIds;
        if (string.IsNullOrEmpty(idStr))
        {
            return [];
        }

        return idStr.Split(',').Where(it => !string.IsNullOrEmpty(it)).ToList();
    }

    /// <summary>
    /// Follows the same cap and duplicate rules as AppendGameBindTipsNeverNotifyWallpaperId,
    /// writing the privacy tips string instead.
    /// </summary>
    public void AppendGamePrivacyTipsNeverNotifyWallpaperId(string wallpaperId, int maxCount = 100)
    {
        using (new GlobalFileMutex(m_BehaviorRecordsPath))
        {
            var ids = GetGamePrivacyTipsNeverNotifyWallpaperIds();
            if (!ids.Contains(wallpaperId))
            {
                ids.Add(wallpaperId);
                if (ids.Count > maxCount)
                {
                    ids.RemoveAt(0);
                }

                m_behaviorRecords.GamePrivacyTipsNeverNotifyWallpaperIds = string.Join(",", ids);
            }

            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool HasShownGameWallpaperVisitorLoginGuide
    {
        get => m_behaviorRecords.HasShownGameWallpaperVisitorLoginGuide;
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                m_behaviorRecords.HasShownGameWallpaperVisitorLoginGuide = value;
            }

            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool HasShownGameWallpaperLoginGuide
    {
        // True once the stored id text is non-empty; the ids themselves are not parsed here.
        get => !string.IsNullOrEmpty(m_behaviorRecords.HasShownGameWallpaperLoginGuideGameIds);
        set
        {
            using (new GlobalFileMutex(m_BehaviorRecordsPath))
            {
                // Only false has an effect, clearing the ids; setting true writes nothing yet
                // still raises ChangedHandler.
                if (!value)
                {
                    m_behaviorRecords.HasShownGameWallpaperLoginGuideGameIds = string.Empty;
                }
            }

            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
