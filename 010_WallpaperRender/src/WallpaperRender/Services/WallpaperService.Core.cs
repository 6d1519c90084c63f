/*
 * Holds the wallpaper host's shared state: the live wallpaper list, the pending and preview lists,
 * the layouts awaiting restore, and the desktop window handles. It also holds the constructor, the
 * events and many one-line members that forward to the methods doing the work. Applying goes
 * through ChangeWallpaper, and closing goes through the Close methods, which remove entries from
 * _wallpapers and raise ChangedEvent. DiscoverWorkerW queries the desktop shell windows and
 * returns one WorkerWDiscoveryAttempt describing what it found. RestoreContext then re-places
 * every wallpaper and hooks window events. Restore reads the layouts held in the user settings and
 * saves the settings after each change to them.
 */
using System.Diagnostics;
using Common.Consts;
using Common.Display;
using Common.Extensions;
using Common.Interface;
using Common.Models;
using Serilog;
using WallpaperRender.Exceptions;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Wallpapers;
using WinEventHook;
using LogMessages = global::Resources.LogMessages;

namespace WallpaperRender.Services;

/// <summary>
/// The part of the wallpaper host none of the other files holds: its state, constructor and
/// events, and the members the other parts call under the names of their own revision. Where
/// several parts name one thing differently, the other names point at one member here.
/// </summary>
public partial class WallpaperService : IWallpaperService, IDisposable
{
    private readonly IUserSettingsService _userSettingService;
    private readonly IDisplayService _displayService;
    private readonly IWallpaperFactory _wallpaperFactory;

    /// <summary>
    /// The live wallpapers. The Close methods remove entries from it, so loops here that await
    /// inside their body iterate a copy instead.
    /// </summary>
    private readonly List<IWallpaper> _wallpapers = new List<IWallpaper>();
    /// <summary>
    /// Consumed and then always cleared by CloseAttachHandleWallpaper.
    /// </summary>
    private readonly List<IWallpaper> _pendingWallpapers = new List<IWallpaper>();
    /// <summary>
    /// Emptied by CloseWallpaperWindow(bool, bool) even when no preview wallpaper was found.
    /// </summary>
    private readonly List<nint> _previewHandles = new List<nint>();
    /// <summary>Layouts waiting to be restored (a display not there yet, a failed restore).</summary>
    private readonly List<IWallpaperLayoutModel> _wallpaperLayoutModels = new List<IWallpaperLayoutModel>();

    /// <summary>
    /// Both semaphores have a single slot, so at most one caller holds each at a time.
    /// </summary>
    private readonly SemaphoreSlim _wallpaperChangedWaitLock = new SemaphoreSlim(1, 1);
    /// <summary>
    /// IsBusy reads this semaphore's free count without waiting on it.
    /// </summary>
    private readonly SemaphoreSlim _changeWallpaperSemaphore = new SemaphoreSlim(1, 1);
    /// <summary>
    /// AsyncLocal keeps one value per async call chain, so concurrent restore flows each see their
    /// own diagnostic context.
    /// </summary>
    private readonly AsyncLocal<WallpaperRestoreDiagnosticContext> _restoreDiagnosticContext = new AsyncLocal<WallpaperRestoreDiagnosticContext>();

    /// <summary>
    /// Exposed as DesktopWorkerW.
    /// </summary>
    private nint _workerW;
    /// <summary>
    /// Rewritten by both ReattachProgmanAsync and DiscoverWorkerW, so it always holds the handle
    /// from the most recent lookup.
    /// </summary>
    private nint _progman;
    /// <summary>
    /// Reset to false by ReattachProgmanAsync before rediscovery starts.
    /// </summary>
    private bool _isProgmanKilled;
    /// <summary>
    /// Read through Volatile.Read in LastWorkerWDiagnosticSnapshot.
    /// </summary>
    private WorkerWDiagnosticSnapshot _lastWorkerWDiagnosticSnapshot;
    private WindowEventHook _windowEventHook;
    private bool _needRestoreCarousel;

    /// <summary>How this process was started, recorded with each WorkerW discovery.</summary>
    private readonly Lazy<string> _commandLine = new Lazy<string>(() => string.Join(" ", Environment.GetCommandLineArgs().Skip(1)));

    /// <summary>
    /// The constructor subscribes to DisplayUpdated, and Dispose unsubscribes. Until Dispose runs,
    /// the display service keeps this instance reachable.
    /// </summary>
    public WallpaperService(IUserSettingsService userSettingService, IDisplayService displayService, IWallpaperFactory wallpaperFactory)
    {
        _userSettingService = userSettingService;
        _displayService = displayService;
        _wallpaperFactory = wallpaperFactory;
        _displayService.DisplayUpdated += DisplayService_DisplaysChanged;
    }

    // ---- one thing, several names ----

    public List<IWallpaper> Wallpapers => _wallpapers;
    /// <summary>The layouts saved with the settings for the next start.</summary>
    private List<IWallpaperLayoutModel> WallpaperLayout => _userSettingService.WallpaperLayout;

    /// <summary>
    /// Set by ShowSceneWallpaper to the scene renderer it creates, before the show succeeds or
    /// fails.
    /// </summary>
    public IWallpaper WallpaperSetting { get; private set; }
    public IWallpaper ActivedWallpaper { get; set; }
    public nint DesktopWorkerW => _workerW;
    /// <summary>
    /// Volatile.Read makes a reader on another thread see the latest snapshot reference written.
    /// </summary>
    public WorkerWDiagnosticSnapshot LastWorkerWDiagnosticSnapshot => Volatile.Read(ref _lastWorkerWDiagnosticSnapshot);

    // ---- events ----

    private event EventHandler ChangedEvent;
    /// <summary>
    /// Public add and remove route to the private ChangedEvent, so subscribers receive every raise
    /// made by the close and show methods.
    /// </summary>
    public event EventHandler WallpaperChanged { add => ChangedEvent += value; remove => ChangedEvent -= value; }

    public event EventHandler<Exception> WallpaperError;

    public event EventHandler<ErrorCode> ReportError;

    public event EventHandler<WallpaperErrorReport> ReportErrorWithMessage;
    public event EventHandler WallpaperRestoreCarousel;
    public event EventHandler WallpaperCloseed;
    public event EventHandler AfterCloseWallpaper;
    public event EventHandler WTerminalHandle;
    public event EventHandler OnDisplayChanged;
    /// <summary>Raised after each WorkerW discovery, once its snapshot is stored.</summary>
    public event EventHandler WorkerWDiscovered;

    /// <summary>
    /// Forwards a wallpaper's error with the wallpaper as sender. ShowSceneWallpaper attaches it to
    /// each scene renderer.
    /// </summary>
    private void OnWallpaperError(object sender, Exception e) => WallpaperError?.Invoke(sender, e);

    /// <summary>
    /// Logs the task's aggregated exception.
    /// </summary>
    private static void UnobservedTaskExceptionHandler(Task task)
    {
        Log.Error(task.Exception, "[WallpaperService] wallpaper task failed");
    }

    // ---- applying ----

    public Task<int> SetWallpaperAsync(IWallpaperModel model, IDisplayMonitor screen, bool force = false, bool useTransition = true, bool isStartupCreate = false, bool isQualityDowngrade = false)
    {
        // Only model and screen reach ChangeWallpaper. The restore flag is read from
        // model.IsRestore.
        return ChangeWallpaper(model, screen, isRestore: model.IsRestore);
    }

    public Task<int> SetCarouselWallpaperAsync(WallpaperModel model, DisplayMonitor display, bool force)
    {
        return SetWallpaperAsync(model, display, force);
    }

    public Task<int> SetWallpaperPreviewAsync(WallpaperModel model, DisplayMonitor display, bool force)
    {
        // Marks the caller's model itself as a preview, so the IsPreview filters in the close
        // methods later treat its wallpaper as a preview.
        model.IsPreview = true;
        return SetWallpaperAsync(model, display, force);
    }

    /// <summary>
    /// True while the single slot of _changeWallpaperSemaphore is held. It never blocks.
    /// </summary>
    private bool IsBusy() => _changeWallpaperSemaphore.CurrentCount == 0;

    /// <summary>Places the wallpaper window on the monitor (PlaceWallpaperWindowAsync).</summary>
    private Task<int> SetWallpaperPlayAreaSize(nint handle, IDisplayMonitor screen) => PlaceWallpaperWindowAsync(screen, handle);

    /// <summary>
    /// A scene is rendered once by the engine player and mirrored to the other displays, so one
    /// renderer on the primary display stands for all of them.
    /// </summary>
    private async Task<int> ShowSceneWallpaper(IWallpaperModel model, bool isPreview, bool isScreenSaver)
    {
        var primary = _displayService.PrimaryDisplayMonitor;
        // The renderer is always created for the primary display.
        var setting = _wallpaperFactory.CreateWallpaper(model, primary, _userSettingService, _displayService, isPreview, isScreenSaver);
        WallpaperSetting = setting;
        setting.WallpaperError += OnWallpaperError;
        // A nonzero result means failure and is returned unchanged to the caller.
        var hResult = await setting.ShowAsync(true);
        if (hResult != 0)
        {
            return hResult;
        }
        // If placement fails, the shown window is closed so no visible renderer is left outside
        // _wallpapers.
        hResult = await SetWallpaperPlayAreaSize(setting.Handle, setting.Screen);
        if (hResult != 0)
        {
            await setting.Close();
            return hResult;
        }
        // Listed only after both showing and placement return 0.
        _wallpapers.Add(setting);
        await SetDesktopPictureOrLockscreen(setting);
        return 0;
    }

    private async Task DisplayWallpaper(bool ignoreIsUiReady, bool quality, IWallpaperModel model, IDisplayMonitor monitor)
    {
        if (model != null)
        {
            // The target monitor is stored on the model before it is shown, so the model's layout
            // matches where it is displayed.
            model.Layout = monitor;
        }
        // ChangedEvent below is raised even when the model matched no wallpaper.
        await ShowWallpapers(true, ignoreIsUiReady, model);
        ChangedEvent?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Shows (and plays) or hides (and pauses) the wallpapers, or only those of the given model;
    /// scene wallpapers wait for the player's UI unless told otherwise.
    /// </summary>
    public async Task ShowWallpapers(bool show, bool ignoreIsUiReady, IWallpaperModel model)
    {
        // Iterates a copy because IsUiReady is awaited inside the loop.
        foreach (var wallpaper in new List<IWallpaper>(_wallpapers))
        {
            // A null model matches every wallpaper. Otherwise only wallpapers for which
            // model.Compare returns true are touched.
            if (model != null && !model.Compare(wallpaper.Model))
            {
                continue;
            }
            // A scene whose player UI is not ready is skipped entirely: it is neither made visible
            // nor played. Hiding never waits on the UI.
            if (show && !ignoreIsUiReady && wallpaper.Category.IsSceneWallpaperType() &&
                !await WallpaperPlayerHelper.IsUiReady(wallpaper.Model.WallpaperInfo.Title))
            {
                continue;
            }
            // A wallpaper without a window handle still gets Play or Pause, but no ShowWindow
            // call.
            if (wallpaper.Handle != IntPtr.Zero)
            {
                WorkerWNative.ShowWindow(wallpaper.Handle, show ? WorkerWNative.SW_SHOW : 0);
            }
            if (show)
            {
                wallpaper.Play();
            }
            else
            {
                wallpaper.Pause();
            }
        }
    }

    private Task CloseWallpapers(IWallpaperModel staticModel) => CloseWallpapersExceptStatic(false, staticModel, false);

    /// <summary>Makes the desktop icons visible again (the desktop's list-view host).</summary>
    private void ShowDesktopSymbol()
    {
        // The icon host is looked for first inside Progman.
        var defView = WorkerWNative.FindWindowEx(_progman, IntPtr.Zero, LogMessages.CO(), null);
        var host = IntPtr.Zero;
        // If Progman has no icon host, top-level windows of the other class are visited one after
        // another, each search continuing after the previous match. The search stops at the first
        // one containing the host or when none remain.
        while (defView == IntPtr.Zero)
        {
            host = WorkerWNative.FindWindowEx(IntPtr.Zero, host, LogMessages.Co(), null);
            if (host == IntPtr.Zero)
            {
                break;
            }
            defView = WorkerWNative.FindWindowEx(host, IntPtr.Zero, LogMessages.CO(), null);
        }
        if (defView != IntPtr.Zero)
        {
            WorkerWNative.ShowWindow(defView, WorkerWNative.SW_SHOW);
        }
    }

    /// <summary>
    /// Reports (tip FullScreenCover) when the foreground window covers a whole display, where a
    /// new wallpaper would not be seen.
    /// </summary>
    private Task DetectFullScreenApplication(bool showTip, bool pause)
    {
        var foreground = WorkerWNative.GetForegroundWindow();
        // No window, a desktop window, or a failed rect lookup counts as nothing covering. This
        // keeps the desktop itself from being reported.
        if (foreground == IntPtr.Zero || foreground == _progman || foreground == _workerW ||
            !WorkerWNative.GetWindowRect(foreground, out var rect))
        {
            return Task.CompletedTask;
        }
        // A display is covered when the window rect fully contains its bounds. Example: a window
        // at -8,-8 to 1928,1088 covers a display at 0,0 to 1920,1080. A window at 0,0 to 1920,1040
        // does not.
        var covers = _displayService.DisplayMonitors.Any(m =>
            rect.Left <= m.Bounds.Left && rect.Top <= m.Bounds.Top && rect.Right >= m.Bounds.Right && rect.Bottom >= m.Bounds.Bottom);
        if (covers)
        {
            Log.Information("[WallpaperService] a full-screen application covers a display");
            if (showTip)
            {
                ReportError?.Invoke(this, ErrorCode.FullScreenCover);
            }
        }
        // The check is synchronous, and the returned task is already complete.
        return Task.CompletedTask;
    }

    private void NotifyErrorCode(ErrorCode errorCode, IWallpaperModel model, int failErrorCode, string log)
    {
        Log.Information(log);
        // Retry falls back to false when the model or its WallpaperInfo is null.
        ReportErrorWithMessage?.Invoke(this, new WallpaperErrorReport
        {
            Code = errorCode,
            Model = model,
            FailErrorCode = failErrorCode,
            Retry = model?.WallpaperInfo?.Retry ?? false,
            Message = log
        });
    }

    /// <summary>A wallpaper that failed before has now been applied: its saved failure is dropped.</summary>
    private void ThrowWallpaperFilePath() => SettingSave();

    // ---- closing ----

    public Task CloseWallpaper(IWallpaperModel model, bool raiseChanged = true) => CloseWallpaperWindow(model, raiseChanged);

    public async Task CloseAllWallpapers(bool raiseChanged)
    {
        // Closing runs without its own event, and ChangedEvent is raised here only when
        // raiseChanged is set.
        await CloseWallpapersExceptStatic(true, null, false);
        if (raiseChanged)
        {
            ChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    private Task<List<IWallpaper>> CloseQualityWallpaperAsync() => CloseApplicationWallpaper();

    /// <summary>
    /// Quick close without an event. CloseModelWallpaper calls it after it has already raised
    /// ChangedEvent itself.
    /// </summary>
    private Task ClosePreviewWallpaper() => CloseWallpaperWindow(true, false);

    /// <summary>
    /// Quick close of all previews, this time raising ChangedEvent.
    /// </summary>
    public Task StopCurrentRenderingWallpaperViewer() => CloseWallpaperWindow(true, true);

    // ---- showing state ----

    public Task CheckWallpapersShowStatus(bool forceShow) => ShowWallpapersByCoverState(forceShow);

    public Task SetDesktopPictureOrLockscreen(IWallpaper wallpaper) => CaptureLockScreenAsync(wallpaper);

    /// <summary>
    /// Decided by each wallpaper's Category, not by its model type.
    /// </summary>
    public bool HasSceneWallpaper() => _wallpapers.Any(w => w.Category.IsSceneWallpaperType());

    public void NotifyWallpaperResumeByImageMode()
    {
        // Only wallpapers paused by image mode are played, over a snapshot. ChangedEvent fires
        // even when none were paused.
        foreach (var wallpaper in _wallpapers.Where(w => w.IsPausedByImageMode).ToList())
        {
            wallpaper.Play();
        }
        ChangedEvent?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The owner check is the authorisation check of every running wallpaper.</summary>
    public Task<bool> CheckWallpaperOwner() => CheckWallpapersFullscreen();

    // ---- displays ----

    private bool IsSelectedDisplay(IDisplayMonitor monitor) =>
        monitor.DeviceName == _userSettingService.Settings.SelectedDisplay?.DeviceName;

    /// <summary>Binds each wallpaper to the current monitor object of its device.</summary>
    private void UpdateDisplayDevice()
    {
        // A wallpaper whose device is no longer listed keeps its old monitor object.
        foreach (var wallpaper in _wallpapers)
        {
            var monitor = _displayService.DisplayMonitors.FirstOrDefault(m => m.DeviceName == wallpaper.Screen?.DeviceName);
            if (monitor != null)
            {
                wallpaper.Screen = monitor;
            }
        }
    }

    /// <summary>Places every wallpaper again on its display, after the displays changed.</summary>
    private async Task ArrangeWallpapersAsync()
    {
        // Iterates a copy because placement is awaited. Wallpapers without a screen or window
        // handle are skipped.
        foreach (var wallpaper in new List<IWallpaper>(_wallpapers))
        {
            if (wallpaper.Screen == null || wallpaper.Handle == IntPtr.Zero)
            {
                continue;
            }
            var result = await SetWallpaperPlayAreaSize(wallpaper.Handle, wallpaper.Screen);
            if (result != 0)
            {
                // A failed placement is only logged, and the remaining wallpapers are still
                // arranged.
                Log.Warning("[WallpaperService] arrange failed on {Device}: {Code}", wallpaper.Screen.DeviceName, result);
            }
        }
    }

    // ---- restore ----

    public void SetNeedRestoreCarousel(bool needRestore) => _needRestoreCarousel = needRestore;

    public bool NeedRestoreWallpaper(out bool needLaunchEnginePlayer, WallpaperRestoreDiagnosticContext context)
    {
        // A missing layout list counts as empty, so both answers are false.
        var layouts = WallpaperLayout ?? new List<IWallpaperLayoutModel>();
        // Preview layouts count here. Example: a single saved preview scene gives
        // needLaunchEnginePlayer true while the return value is false.
        needLaunchEnginePlayer = layouts.Any(l => l.Wallpaper?.WallpaperInfo != null && l.Wallpaper.WallpaperInfo.Type.IsSceneWallpaperType());
        // Restore is needed only when a layout holds a non-preview wallpaper.
        var need = layouts.Any(l => l.Wallpaper != null && !l.Wallpaper.IsPreview);
        Log.Information("[WallpaperService] need restore {Need} layouts={Count} attempt={Attempt}", need, layouts.Count, context?.RestoreAttemptId);
        return need;
    }

    public async Task<RestoreWallpaperResp> RestoreWallpaperOnceAsync(bool isRetry, WallpaperRestoreDiagnosticContext context)
    {
        var resp = await RestoreWallpaperWithDiagnosticsAsync(isRetry, context);
        // The carousel event fires at most once per request: the flag is cleared before raising,
        // and only after a successful restore.
        if (resp.Sucecss && _needRestoreCarousel)
        {
            _needRestoreCarousel = false;
            WallpaperRestoreCarousel?.Invoke(this, EventArgs.Empty);
        }
        return resp;
    }

    /// <summary>
    /// Same call with the argument order swapped.
    /// </summary>
    private Task<RestoreWallpaperResp> RestoreWallpaperCoreAsync(bool retry, WallpaperRestoreDiagnosticContext diagnostics) =>
        RestoreWallpaperAsync(diagnostics, retry);

    /// <summary>
    /// A preview is never restored: saved preview layouts are dropped, and true tells the caller
    /// to report it.
    /// </summary>
    public bool CheckAndReportPreviewXRestore()
    {
        // Works on the settings' own list, so removals persist once saved.
        var layouts = WallpaperLayout;
        if (layouts == null)
        {
            return false;
        }
        // Settings are saved only when something was removed.
        var removed = layouts.RemoveAll(l => l.Wallpaper?.IsPreview == true);
        if (removed > 0)
        {
            SettingSave();
        }
        return removed > 0;
    }

    private Task<RestoreWallpaperResp> TestSet(List<IWallpaperLayoutModel> layouts, bool retry) => EnableDesktopIcon(layouts, retry);

    /// <summary>
    /// Passes a copy, so the called method can change _wallpaperLayoutModels while working through
    /// the layouts.
    /// </summary>
    private Task<RestoreWallpaperResp> EnableDesktopIcon() => EnableDesktopIcon(_wallpaperLayoutModels.ToList(), false);

    /// <summary>
    /// Counts one more failure on each failed layout and keeps one layout per display.
    /// </summary>
    private List<WallpaperLayoutModel> FilterLayouts(List<WallpaperLayoutModel> failed)
    {
        var result = new List<WallpaperLayoutModel>();
        foreach (var layout in failed)
        {
            // Every failed layout counts one more failure, including those not kept.
            layout.RestoreFailCount++;
            // Keeps the first layout per display device name and skips layouts already pending.
            // Example: failed A on D1, B on D1 and C on D2, with none pending, gives A and C, and
            // all three counts rise by one. Two layouts without a display share the null name, so
            // only the first is kept.
            if (result.All(r => r.Display?.DeviceName != layout.Display?.DeviceName) &&
                !_wallpaperLayoutModels.Contains(layout))
            {
                result.Add(layout);
            }
        }
        return result;
    }

    /// <summary>
    /// A new list holding the same layout objects.
    /// </summary>
    private static List<WallpaperLayoutModel> ConvertWallpaperLayoutsTo(List<WallpaperLayoutModel> layouts) =>
        new List<WallpaperLayoutModel>(layouts);

    /// <summary>
    /// Drops the layout from both the saved settings and the pending list, then persists the
    /// change.
    /// </summary>
    private void Clear(IWallpaperLayoutModel layout)
    {
        WallpaperLayout?.Remove(layout);
        _wallpaperLayoutModels.Remove(layout);
        SettingSave();
    }

    private void SettingSave() => _userSettingService.Save();

    private void SaveRestoreStatus() => SettingSave();

    private void ReportRestoreTelemetry(ErrorCode code, IWallpaperModel model, int failErrorCode, string message) =>
        NotifyErrorCode(code, model, failErrorCode, message);

    // ---- WorkerW ----

    /// <summary>Finds Progman and the WorkerW again (after Explorer restarted).</summary>
    private async Task ReattachProgmanAsync(string reason, string reasonText)
    {
        // Progman is looked up again and the killed flag is cleared before any rediscovery.
        _progman = WorkerWNative.FindWindow(LogMessages.Cn(), null);
        _isProgmanKilled = false;
        Log.Information("[WallpaperService] reattach progman={Progman} reason={Reason} {Text}", (long)_progman, reason, reasonText);
        // With no Progman, no rediscovery is attempted and _progman stays zero.
        if (_progman != IntPtr.Zero)
        {
            await RediscoverWorkerWAsync(reason, null);
        }
    }

    private void WindowEventHook_EventReceived(object sender, WinEventHookEventArgs e) => OnWorkerWWindowEvent(sender, e);

    private static bool IsLiveWindow(nint window) => window != IntPtr.Zero && WorkerWNative.IsWindow(window);

    /// <summary>Makes the wallpaper window a child of the given desktop window.</summary>
    private static bool SetParentWindow(nint child, nint parent)
    {
        // Both handles must name existing windows, otherwise false is returned without calling
        // SetParent.
        if (!WorkerWNative.IsWindow(child) || !WorkerWNative.IsWindow(parent))
        {
            return false;
        }
        WorkerWNative.SetParent(child, parent);
        // Success is judged from the thread's last Win32 error after SetParent.
        return System.Runtime.InteropServices.Marshal.GetLastWin32Error() == 0;
    }

    private static void GetWindowProcessAndThread(nint window, out int processId, out int threadId)
    {
        // A zero handle gives 0 for both ids without calling the API.
        processId = 0;
        threadId = window == IntPtr.Zero ? 0 : WorkerWNative.GetWindowThreadProcessId(window, out processId);
    }

    /// <summary>Whether Explorer runs, recorded with each discovery.</summary>
    private static bool? IsExplorerRunning()
    {
        try
        {
            // Null means the process query itself threw, distinct from false meaning no such
            // process.
            return Process.GetProcessesByName("explorer").Length > 0;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// One WorkerW discovery: asks Progman (message 0x052C) to create the WorkerW behind the
    /// desktop icons, then takes the WorkerW after the window hosting the icons, or else the one
    /// inside Progman (newer shells).
    /// </summary>
    private WorkerWDiscoveryAttempt DiscoverWorkerW(string updateId, string trigger, string restoreAttemptId, int attempt, Stopwatch clock)
    {
        var shellTray = WorkerWNative.FindWindow(LogMessages.Go(), null);
        var progman = WorkerWNative.FindWindow(LogMessages.Cn(), null);
        _progman = progman;
        GetWindowProcessAndThread(shellTray, out var shellTrayPid, out _);
        GetWindowProcessAndThread(progman, out var progmanPid, out _);
        // The process of the shell tray is preferred, and Progman's is used only when the tray
        // gave none.
        var explorerPid = shellTrayPid != 0 ? shellTrayPid : progmanPid;

        bool sendOk = false;
        long sendResult = 0;
        int sendError = 0;
        if (progman != IntPtr.Zero)
        {
            // The 1000 ms timeout keeps a hung shell from blocking discovery. Success is a nonzero
            // return, and the last error is read only on failure.
            sendOk = WorkerWNative.SendMessageTimeout(progman, 0x052C, new IntPtr(0xD), new IntPtr(0x1), WorkerWNative.SMTO_NORMAL, 1000, out var result) != IntPtr.Zero;
            sendResult = result.ToInt64();
            sendError = sendOk ? 0 : System.Runtime.InteropServices.Marshal.GetLastWin32Error();
        }

        var defViewHost = IntPtr.Zero;
        var sibling = IntPtr.Zero;
        // Returning false stops enumeration at the first top-level window holding the icon host.
        // The sibling is the next top-level window of the other class after it.
        WorkerWNative.EnumWindows((top, _) =>
        {
            if (WorkerWNative.FindWindowEx(top, IntPtr.Zero, LogMessages.CO(), null) != IntPtr.Zero)
            {
                defViewHost = top;
                sibling = WorkerWNative.FindWindowEx(IntPtr.Zero, top, LogMessages.Co(), null);
                return false;
            }
            return true;
        }, IntPtr.Zero);
        var progmanChild = progman == IntPtr.Zero ? IntPtr.Zero : WorkerWNative.FindWindowEx(progman, IntPtr.Zero, LogMessages.Co(), null);
        GetWindowProcessAndThread(defViewHost, out var defViewHostPid, out _);

        // Example: with both a sibling and a Progman child found, candidates is 2 and the sibling
        // is selected with strategy "sibling".
        var candidates = (sibling != IntPtr.Zero ? 1 : 0) + (progmanChild != IntPtr.Zero ? 1 : 0);
        var selected = sibling != IntPtr.Zero ? sibling : progmanChild;
        var strategy = sibling != IntPtr.Zero ? "sibling" : progmanChild != IntPtr.Zero ? "progman_child" : null;
        GetWindowProcessAndThread(selected, out var selectedPid, out _);
        // Valid requires a live window with a nonempty rect. A rect 0,0 to 0,1080 is invalid.
        var valid = IsLiveWindow(selected) && WorkerWNative.GetWindowRect(selected, out var rect) && rect.Right > rect.Left && rect.Bottom > rect.Top;
        WorkerWWindowBounds bounds = null;
        if (selected != IntPtr.Zero && WorkerWNative.GetWindowRect(selected, out var r))
        {
            bounds = new WorkerWWindowBounds(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
        }
        var visible = selected != IntPtr.Zero && WorkerWNative.IsWindowVisible(selected);
        // Failure is named in order: missing Progman first, then a missing window, split by
        // whether the send succeeded. It is null whenever a window was selected, even an invalid
        // one.
        var failure = progman == IntPtr.Zero ? "progman_not_found"
            : selected == IntPtr.Zero ? (sendOk ? "workerw_not_found" : "send_052c_failed")
            : null;

        return new WorkerWDiscoveryAttempt(
            updateId, restoreAttemptId, attempt, clock.ElapsedMilliseconds, trigger,
            shellTray.ToInt64(), shellTrayPid, WorkerWNative.SessionOf(shellTrayPid),
            progman.ToInt64(), progmanPid, WorkerWNative.SessionOf(progmanPid),
            explorerPid, WorkerWNative.SessionOf(explorerPid),
            sendOk, sendResult, sendError,
            defViewHost.ToInt64(), defViewHostPid,
            sibling.ToInt64(), progmanChild.ToInt64(), candidates,
            selected.ToInt64(), selectedPid, WorkerWNative.SessionOf(selectedPid),
            strategy, valid, visible, bounds,
            WorkerWNative.GetSystemMetrics(WorkerWNative.SM_REMOTESESSION) != 0,
            Environment.OSVersion.Version.ToString(),
            failure);
    }

    /// <summary>
    /// State of one WorkerW discovery; attaching puts the running wallpapers into the new WorkerW
    /// and watches it for destruction.
    /// </summary>
    private sealed class RestoreContext
    {
        public WallpaperService Owner { get; set; }
        public string WallpaperName { get; set; }
        public WorkerWDiscoveryAttempt Discovery { get; set; }
        public string ScreenName { get; set; }

        public void Attach()
        {
            // Fire-and-forget. AttachAsync catches and logs its own exceptions, so none go
            // unobserved.
            _ = AttachAsync();
        }

        private async Task AttachAsync()
        {
            try
            {
                // Iterates a copy because placement is awaited. Window events are hooked only
                // after all wallpapers are placed.
                foreach (var wallpaper in new List<IWallpaper>(Owner.Wallpapers))
                {
                    if (wallpaper.Screen != null && wallpaper.Handle != IntPtr.Zero)
                    {
                        await Owner.SetWallpaperPlayAreaSize(wallpaper.Handle, wallpaper.Screen);
                    }
                }
                Owner.HookWindowEvents(WallpaperName, Discovery, ScreenName);
            }
            catch (Exception e)
            {
                Log.Error(e, "[WallpaperService] attach to WorkerW failed {Name}", WallpaperName);
            }
        }
    }

    public void Dispose()
    {
        // Unsubscribing first stops display updates from arriving while the wallpapers are torn
        // down.
        _displayService.DisplayUpdated -= DisplayService_DisplaysChanged;
        _windowEventHook?.Dispose();
        _windowEventHook = null;
        // Terminates over a snapshot, then empties the list.
        foreach (var wallpaper in _wallpapers.ToList())
        {
            wallpaper.Terminate();
        }
        _wallpapers.Clear();
    }
}
