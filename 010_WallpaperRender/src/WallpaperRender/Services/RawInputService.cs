/*
 * Routes desktop keyboard and mouse input to wallpaper windows so that they can react while the
 * desktop is in front. Input comes from three mouse sources: a raw-input message window, a
 * low-level mouse hook and a cursor poller. The raw-input window also supplies keyboard events.
 * Each source feeds its own handler, which dedupes where needed and then calls a shared forwarder.
 * The forwarder picks wallpapers by category, pause state, monitor and arrangement, converts the
 * screen point to wallpaper-local coordinates and posts standard window messages to each
 * wallpaper's input handle. Desktop window handles are found at construction and rebound on Start
 * when they go stale, and throttled debug logs report counters kept by the entry points.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using static Common.Constants;
using Common.Consts;
using Common.Helpers.Pinvoke;
using Common.Interface;
using Serilog;
using Serilog.Events;
using WallpaperRender.Interface;
using WallpaperRender.MsgWindows;
using WallpaperRender.Hooks;
using RawInputMsgModel = WallpaperRender.Models.RawInputMsgModel;

namespace WallpaperRender.Services;

public class RawInputService
{
    private readonly string _userSettingsPath = CommonPaths.UserSettingsPath;
    private readonly string _conditionPath = CommonPaths.AppRulesPath;
    private readonly string _wallpaperLayoutPath = CommonPaths.WallpaperLayoutPath;
    private readonly IUserSettingsService _settingsService;
    private readonly IWallpaperService _wallpaperService;
    private readonly IDisplayService _displayManager;
    private RawInputMsgWindow _rawInputMsgWindow;
    private IntPtr _desktopProgmanHandle;
    private IntPtr _desktopWindowHandle;
    private IntPtr _desktopKeyboardHookWindowHandle;
    private LowLevelMouseHook? _lowLevelMouseHook;
    /// <summary>
    /// Two identical mouse events are merged only if they arrive at most this many milliseconds
    /// apart.
    /// </summary>
    private const int DesktopMouseMoveCoalesceIntervalMs = 8;
    /// <summary>
    /// A timestamp of 0 marks the snapshot as empty, so the first event is never coalesced.
    /// </summary>
    private LastMouseSnapshot _lastMouseSnapshot = new LastMouseSnapshot(0, 0, 0, RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.move);
    // 看门狗：WM_INPUT 鼠标消息最近一次到达的 tick_count。
    // 超过阈值未更新时，低级鼠标钩子入口会记录一次降级日志。
    private long _rawInputLastReceiveMs;
    /// <summary>
    /// Both the raw-input and hook handlers write this flag. It keeps the degrade warning to one
    /// per stall.
    /// </summary>
    private volatile bool _mouseHookDegradedLogged;
    /// <summary>
    /// Example: raw input last arrived at tick 10000 and a hook event comes at 15500. The gap is
    /// 5500, which is over 5000, so one warning is logged.
    /// </summary>
    private const long MouseHookDegradeThresholdMs = 5000;
    /// <summary>
    /// The field is set to null and disposed in Stop, so Start builds a new instance each time.
    /// </summary>
    private CursorPollFallback? _cursorPollFallback;
    // ---- Desktop 链路诊断计数器 ----
    private long _diagDesktopMoveReceived;          // RawInput 入口 move 到达次数
    private long _diagHookMoveReceived;             // 低级鼠标钩子入口 move 到达次数
    private long _diagDesktopMoveDispatched;        // 实际至少 1 个 wallpaper 收到过 move 的次数
    private long _diagDesktopMoveCoalesced;         // 被去重丢弃的 move 次数
    private long _diagRawMoveIgnoredForegroundNotTarget; // 前台不是桌面时丢弃的 move 次数
    private long _diagLastPostMsgLogTickMs; // 上一次输出 PostMessage 详细日志的时间戳
    /// <summary>
    /// Minimum gap between forwarding diagnostic logs while the foreground window stays the same.
    /// </summary>
    private const long DesktopDiagLogIntervalMs = 1000;
    /// <summary>
    /// Stored as a long so that Interlocked can read and write it.
    /// </summary>
    private long _diagForegroundHwnd; // 上一次写入日志的前景窗口句柄

    public event EventHandler<RawInputMsgModel.MouseRawArgs> MouseRawMsg;
    public event EventHandler<RawInputMsgModel.KeyboardArgs> KeyboardRawMsg;

    /// <summary>
    /// Desktop handles are bound here, so the foreground checks work even before Start runs.
    /// </summary>
    public RawInputService(IDisplayService displayManager, IUserSettingsService settingsService, IWallpaperService wallpaperService)
    {
        _settingsService = settingsService;
        _wallpaperService = wallpaperService;
        _displayManager = displayManager;
        BindDesktopWindow();
    }

    public void Start()
    {
        // Stop first detaches this service's handlers, so calling Start twice does not subscribe
        // them twice.
        Stop();
        if (_rawInputMsgWindow == null)
        {
            // The message window and its loop are created only once. Later Start calls reuse the
            // same running window.
            _rawInputMsgWindow = new RawInputMsgWindow();
            _rawInputMsgWindow.StartMessageLoopAsync();
        }
        _rawInputMsgWindow.MouseRawMsg += OnMouseRawMsg;
        _rawInputMsgWindow.KeyboardRawMsg += OnKeyboardRawMsg;
        // 同时挂 WH_MOUSE_LL 低级 hook 兜底。
        try
        {
            if (_lowLevelMouseHook == null)
            {
                // Stop stops the hook but keeps the instance, so this handler is attached only
                // once, when the hook is created.
                _lowLevelMouseHook = new LowLevelMouseHook();
                _lowLevelMouseHook.MouseRawMsg += OnFallbackMouseRawMsg;
            }
            // If starting the hook fails, the exception is logged and the other input sources
            // still come up.
            _lowLevelMouseHook.Start();
        }
        catch (Exception e)
        {
            Log.Warning(e, Resources.LogMessages.Ce());
        }
        
        // 光标轮询兜底
        try
        {
            if (_cursorPollFallback == null)
            {
                _cursorPollFallback = new CursorPollFallback();
                _cursorPollFallback.MouseRawMsg += OnCursorPollFallbackMouseRawMsg;
            }
            _cursorPollFallback.Start();
            // WakeUp runs right after Start, so polling is active at once.
            _cursorPollFallback.WakeUp();
        }
        catch (Exception e)
        {
            Log.Warning(e, Resources.LogMessages.CF());
        }
        // The desktop windows may have been recreated since they were bound. A handle that is no
        // longer a window triggers a fresh lookup before the keyboard hook is rebound.
        if (!NativeMethods.IsWindow(_desktopProgmanHandle))
        {
            Log.Information(Resources.LogMessages.Cf());
            BindDesktopWindow();
        }
        // The keyboard hook target is the window that holds the child found in BindDesktopWindow.
        // It is zero when that lookup found nothing.
        _rawInputMsgWindow.TryRebindDesktopKeyboardHook(_desktopKeyboardHookWindowHandle);

        try
        {
            // This log is diagnostic only. A failure reading settings here is swallowed so that
            // Start still completes.
            Log.Debug(Resources.LogMessages.CG(),
                _settingsService.Settings.InputForward,
                _settingsService.Settings.MouseInputMovAlways,
                _settingsService.Settings.WallpaperArrangement,
                (long)_desktopProgmanHandle,
                (long)_desktopWindowHandle,
                _lowLevelMouseHook?.IsRunning == true);
        }
        catch
        {
        }
    }

    public void Stop()
    {
        // Nothing has been created yet, so there is nothing to detach.
        if (_rawInputMsgWindow == null && _lowLevelMouseHook == null && _cursorPollFallback == null)
        {
            return;
        }
        if (_rawInputMsgWindow != null)
        {
            _rawInputMsgWindow.MouseRawMsg -= OnMouseRawMsg;
            _rawInputMsgWindow.KeyboardRawMsg -= OnKeyboardRawMsg;
        }
        if (_lowLevelMouseHook != null)
        {
            // The hook instance is kept after stopping, so the next Start reuses it.
            try { _lowLevelMouseHook.Stop(); }
            catch (Exception e) { Log.Warning(e, Resources.LogMessages.Cg()); }
        }
        if (_cursorPollFallback != null)
        {
            try
            {
                _cursorPollFallback.GoToSleep();
                _cursorPollFallback.MouseRawMsg -= OnCursorPollFallbackMouseRawMsg;
                // The poller is unsubscribed before it is disposed, and the field is cleared even
                // if disposal throws.
                _cursorPollFallback.Dispose();
            }
            catch (Exception e) { Log.Warning(e, Resources.LogMessages.CH()); }
            _cursorPollFallback = null;
        }
        // 不停止 _rawInputMsgWindow 本身，仅断开本服务与 RawInputMsgWindow 的事件绑定。
    }

    /// <summary>
    /// Returns zero until Start has created the message window.
    /// </summary>
    public IntPtr Handle()
    {
        if (_rawInputMsgWindow == null)
        {
            return IntPtr.Zero;
        }
        return _rawInputMsgWindow.GetWindowHandle();
    }

    // ---------------- 键盘链路 ----------------

    private void OnKeyboardRawMsg(object? sender, RawInputMsgModel.KeyboardArgs e)
    {
        // The wallpapers get the key first. Exceptions are caught inside the forwarder, so the
        // public event below is raised in every case.
        ForwardKeyboardToWallpaper(e);
        KeyboardRawMsg?.Invoke(this, e);
    }

    /// <summary>
    /// 前台为桌面时，按光标所在屏筛选壁纸并通过
    /// <see cref="NativeMethods.PostMessageW"/> 转发键盘消息。
    /// </summary>
    private void ForwardKeyboardToWallpaper(RawInputMsgModel.KeyboardArgs a)
    {
        try
        {
            // Keys are forwarded only while the desktop is the foreground window.
            if (!IsForegroundWallpaperOrSelf())
            {
                return;
            }
            if (!NativeMethods.GetCursorPos(out var pos))
            {
                return;
            }
            // Keyboard messages carry no position, so the cursor's monitor decides which
            // wallpapers receive them.
            var monitor = _displayManager.GetDisplayMonitorFromPoint(new Point(pos.X, pos.Y));
            foreach (var wallpaper in _wallpaperService.Wallpapers)
            {
                if (!IsSupportedInputCategory(wallpaper.Category) || wallpaper.IsPaused)
                {
                    continue;
                }
                // In Expand arrangement every eligible wallpaper receives the key, whatever its
                // screen.
                if (monitor.Equals(wallpaper.Screen) ||
                    _settingsService.Settings.WallpaperArrangement == WallpaperArrangement.Expand)
                {
                    // The original message, wParam and lParam are posted unchanged. lParam is
                    // reinterpreted without sign checks.
                    NativeMethods.PostMessageW(wallpaper.InputHandle, (int)a.Message, a.WParam, unchecked((nuint)a.LParam));
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(Resources.LogMessages.Ch() + ex.Message);
        }
    }

    // ---------------- 鼠标链路 ----------------

    /// <summary>
    /// 鼠标 raw input 入口：更新看门狗时间戳，丢弃重复事件；
    /// move 只做统计不转发，其余事件转发给壁纸并向外通知。
    /// </summary>
    private void OnMouseRawMsg(object? sender, RawInputMsgModel.MouseRawArgs e)
    {
        // Records the latest raw-input arrival for the hook-side watchdog.
        Interlocked.Exchange(ref _rawInputLastReceiveMs, Environment.TickCount64);
        // Raw input is flowing again, so the next stall can log a fresh warning.
        if (_mouseHookDegradedLogged)
        {
            // WM_INPUT 恢复到达，下次再次停摆时允许重新记录一次
            Log.Information(Resources.LogMessages.CI());
            _mouseHookDegradedLogged = false;
        }

        if (e.Type == RawInputMsgModel.RawInputMouseType.move)
        {
            Interlocked.Increment(ref _diagDesktopMoveReceived);
        }

        // The snapshot is shared with the hook handler, so a click reported by both sources within
        // the interval is forwarded once.
        if (ShouldCoalesceDesktopMouseMove(e))
        {
            if (e.Type == RawInputMsgModel.RawInputMouseType.move)
            {
                Interlocked.Increment(ref _diagDesktopMoveCoalesced);
            }
            return;
        }

        // Moves from raw input are counted and deduped but never forwarded. Of the three entry
        // points, only the cursor-poll handler passes moves on to the forwarder.
        if (e.Type == RawInputMsgModel.RawInputMouseType.move)
        {
            return;
        }

        ForwardMouseToWallpapers(e);
        MouseRawMsg?.Invoke(this, e);
    }

    /// <summary>
    /// 低级鼠标钩子入口。
    /// WM_INPUT 超过阈值未到达时记录一次降级日志；与 RawInput 共用同一去重快照。
    /// </summary>
    private void OnFallbackMouseRawMsg(object? sender, RawInputMsgModel.MouseRawArgs e)
    {
        var rawInputLastReceiveMs = Interlocked.Read(ref _rawInputLastReceiveMs);
        var now = Environment.TickCount64;
        // If raw input has never arrived, the stored tick is 0, so the stall check is skipped
        // until the first raw-input event.
        if (!_mouseHookDegradedLogged && rawInputLastReceiveMs > 0 &&
            now - rawInputLastReceiveMs > MouseHookDegradeThresholdMs)
        {
            _mouseHookDegradedLogged = true;
            Log.Warning(Resources.LogMessages.Ci(), now - rawInputLastReceiveMs);
        }

        if (e.Type == RawInputMsgModel.RawInputMouseType.move)
        {
            Interlocked.Increment(ref _diagHookMoveReceived);
        }

        // Same dedupe as the raw-input path. Moves reported by the hook are also counted and then
        // dropped below.
        if (ShouldCoalesceDesktopMouseMove(e))
        {
            if (e.Type == RawInputMsgModel.RawInputMouseType.move)
            {
                Interlocked.Increment(ref _diagDesktopMoveCoalesced);
            }
            return;
        }

        if (e.Type == RawInputMsgModel.RawInputMouseType.move)
        {
            return;
        }

        ForwardMouseToWallpapers(e);
        MouseRawMsg?.Invoke(this, e);
    }

    /// <summary>
    /// CursorPollFallback 轮询到的事件入口，不走去重，直接转发。
    /// </summary>
    private void OnCursorPollFallbackMouseRawMsg(object? sender, RawInputMsgModel.MouseRawArgs e)
    {
        // The poller is not deduped, and it is the one source whose moves reach the wallpapers.
        ForwardMouseToWallpapers(e);
        MouseRawMsg?.Invoke(this, e);
    }

    /// <summary>
    /// Coalesced events do not refresh the snapshot. Example: a move at (100,200) at tick 1000 is
    /// stored. The same move at 1006 is dropped, since 6 ≤ 8. At 1009 the gap is 9, so it passes
    /// and is stored.
    /// </summary>
    private bool ShouldCoalesceDesktopMouseMove(RawInputMsgModel.MouseRawArgs e)
    {
        var now = Environment.TickCount64;
        var last = _lastMouseSnapshot;
        if (last.timestampMs != 0 && now - last.timestampMs <= DesktopMouseMoveCoalesceIntervalMs &&
            last.x == e.X && last.y == e.Y && last.button == e.Button && last.type == e.Type)
        {
            return true;
        }

        // A fresh immutable snapshot is swapped in as a whole, so a reader never sees fields from
        // two different events.
        Interlocked.Exchange(
            ref _lastMouseSnapshot,
            new LastMouseSnapshot(now, e.X, e.Y, e.Button, e.Type));
        return false;
    }

    private void ForwardMouseToWallpapers(RawInputMsgModel.MouseRawArgs a)
    {
        var isMove = a.Type == RawInputMsgModel.RawInputMouseType.move;
        // When forwarding is off, nothing is posted. Moves still produce a throttled diagnostic
        // line.
        if (_settingsService.Settings.InputForward == InputForwardMode.Off)
        {
            if (isMove)
            {
                LogPostMsgIfThrottled(Resources.LogMessages.CJ(), false, a, -1, -1, -1, -1, -1, default, 0);
            }
            return;
        }

        // With a non-desktop window in front, moves go on only if MouseInputMovAlways is set.
        // Other events go on only if the desktop window is under the cursor.
        if (!IsForegroundWallpaperOrSelf())
        {
            if (isMove)
            {
                // 前台不是桌面时，仅在 MouseInputMovAlways 开启时继续转发 move
                if (!_settingsService.Settings.MouseInputMovAlways)
                {
                    Interlocked.Increment(ref _diagRawMoveIgnoredForegroundNotTarget);
                    LogPostMsgIfThrottled(Resources.LogMessages.Cj(), false, a, -1, -1, -1, -1, -1, default, 0);
                    return;
                }
            }
            else if (!IsWindowOfWallpapersAtLocation(a.X, a.Y))
            {
                return;
            }
        }

        try
        {
            var monitor = _displayManager.GetDisplayMonitorFromPoint(new Point((int)a.X, (int)a.Y));
            // The offset is relative to the cursor's monitor, or to the virtual-screen origin in
            // Expand mode.
            var oft = CalcOffset(a.X, a.Y, monitor, _settingsService.Settings.WallpaperArrangement);

            // These tallies feed the diagnostic reason below. dispatched counts every wallpaper
            // visited. skipNotInControl counts those that passed the category and pause filter.
            // hit counts those matched by monitor or Expand.
            var dispatched = 0;
            var skipNotInControl = 0;
            var hit = 0;
            var dispatchSuccess = 0;
            var dispatchFail = 0;
            var firstFailHandle = IntPtr.Zero;
            var firstFailErr = 0;

            foreach (var wallpaper in _wallpaperService.Wallpapers)
            {
                dispatched++;
                if (!IsSupportedInputCategory(wallpaper.Category) || wallpaper.IsPaused)
                {
                    continue;
                }
                skipNotInControl++;
                // Wallpapers on the cursor's monitor, or all of them in Expand mode, get the full
                // message type. Others get only moves.
                if (wallpaper.Screen.Equals(monitor) ||
                    _settingsService.Settings.WallpaperArrangement == WallpaperArrangement.Expand)
                {
                    hit++;
                    // lParam packs Y in the high word and X in the low word. Example: offset
                    // (300,120) gives 120<<16 | 300 = 7864620. Convert.ToUInt32 throws
                    // OverflowException on a negative value, which the catch below logs.
                    uint lParam = Convert.ToUInt32(oft.Y);
                    lParam <<= 16;
                    lParam |= Convert.ToUInt32(oft.X);

                    // Button and modifier state is read again for every wallpaper when the message
                    // is posted.
                    nint wParam = (nint)GetModifierKeyStation();
                    int msg = 0;
                    // msg stays 0 for any type or button not listed here.
                    switch (a.Type)
                    {
                        case RawInputMsgModel.RawInputMouseType.move:
                            msg = 0x0200; // WM_MOUSEMOVE
                            break;
                        case RawInputMsgModel.RawInputMouseType.up:
                            switch (a.Button)
                            {
                                case RawInputMsgModel.RawInputMouseBtn.left: msg = 0x0202; break; // WM_LBUTTONUP
                                case RawInputMsgModel.RawInputMouseBtn.right: msg = 0x0205; break; // WM_RBUTTONUP
                                case RawInputMsgModel.RawInputMouseBtn.middle: msg = 0x0208; break; // WM_MBUTTONUP
                            }
                            break;
                        case RawInputMsgModel.RawInputMouseType.down:
                            switch (a.Button)
                            {
                                case RawInputMsgModel.RawInputMouseBtn.left: msg = 0x0201; break; // WM_LBUTTONDOWN
                                case RawInputMsgModel.RawInputMouseBtn.right: msg = 0x0204; break; // WM_RBUTTONDOWN
                                case RawInputMsgModel.RawInputMouseBtn.middle: msg = 0x0207; break; // WM_MBUTTONDOWN
                            }
                            break;
                    }

                    var ret = NativeMethods.PostMessageW(wallpaper.InputHandle, msg, wParam, unchecked((nuint)lParam));
                    // PostMessageW returns zero on failure. Only the first failing handle and its
                    // error code are kept for the log.
                    if (ret == IntPtr.Zero)
                    {
                        dispatchFail++;
                        if (firstFailHandle == IntPtr.Zero)
                        {
                            firstFailHandle = wallpaper.InputHandle;
                            firstFailErr = Marshal.GetLastWin32Error();
                        }
                    }
                    else
                    {
                        dispatchSuccess++;
                    }
                }
                else if (a.Type == RawInputMsgModel.RawInputMouseType.move)
                {
                    // 非当前屏壁纸：move 也允许发送，用于 hover 反馈
                    var oftOther = CalcOffset(a.X, a.Y, wallpaper.Screen, _settingsService.Settings.WallpaperArrangement);
                    // Here negative offsets are allowed, because the point can lie outside this
                    // wallpaper's screen. X is masked to 16 bits and Y is shifted, so each keeps
                    // its two's-complement low word. Example: X = −10 becomes 0xFFF6.
                    uint lParamOther = (uint)oftOther.Y;
                    lParamOther <<= 16;
                    lParamOther |= (uint)(oftOther.X & 0xFFFF);
                    nint wParamOther = (nint)GetModifierKeyStation();
                    int msgOther = 0x0200; // WM_MOUSEMOVE
                    var retOther = NativeMethods.PostMessageW(wallpaper.InputHandle, msgOther, wParamOther, unchecked((nuint)lParamOther));
                    if (retOther == IntPtr.Zero)
                    {
                        dispatchFail++;
                        if (firstFailHandle == IntPtr.Zero)
                        {
                            firstFailHandle = wallpaper.InputHandle;
                            firstFailErr = Marshal.GetLastWin32Error();
                        }
                    }
                    else
                    {
                        dispatchSuccess++;
                    }
                }
            }

            // A move counts as dispatched if any post succeeded, including hover posts to other
            // screens.
            if (isMove && dispatchSuccess > 0)
            {
                Interlocked.Increment(ref _diagDesktopMoveDispatched);
            }

            if (isMove)
            {
                string reason;
                if (dispatchSuccess > 0)
                {
                    reason = Resources.LogMessages.CK();
                }
                else if (hit == 0)
                {
                    // If hit is 0, the reason tells apart two cases: no wallpaper passed the
                    // filter at all, or some did but none matched the cursor's monitor.
                    reason = skipNotInControl == 0 ? Resources.LogMessages.CL() : Resources.LogMessages.Ck();
                }
                else
                {
                    reason = $"{Resources.LogMessages.Cl()}{dispatchFail}{Resources.LogMessages.ah()}{hit}{Resources.LogMessages.aG()}";
                }
                LogPostMsgIfThrottled(reason, dispatchSuccess > 0, a, dispatched, skipNotInControl, hit, dispatchSuccess, dispatchFail, firstFailHandle, firstFailErr);
            }
        }
        catch (Exception ex)
        {
            Log.Error(Resources.LogMessages.CM() + ex.Message);
        }
    }

    // ---------------- 工具方法 ----------------

    private static bool IsSupportedInputCategory(WallpaperType type)
    {
        // Gif, GifWe, Signal and any type not listed return false, so they never receive input.
        return type switch
        {
            WallpaperType.Video => true,
            WallpaperType.Image => true,
            WallpaperType.Ink => true,
            WallpaperType.Terminal => true,
            WallpaperType.Web => true,
            WallpaperType.Universal => true,
            WallpaperType.GifWe => false,
            WallpaperType.Gif => false,
            WallpaperType.Subprocess => true,
            WallpaperType.VideoMpv => true,
            WallpaperType.Html => true,
            WallpaperType.Signal => false,
            WallpaperType.Ffmpeg => true,
            WallpaperType.Unity => true,
            _ => false
        };
    }

    /// <summary>
    /// 生成 WM_MOUSEMOVE/WM_LBUTTONDOWN 等鼠标消息 wParam 所需的按键状态位（MK_*）。
    /// </summary>
    private long GetModifierKeyStation()
    {
        // Example: left button held and right Ctrl down give 0x0001 | 0x0008 = 0x0009.
        long result = 0;
        // Bit 0x8000 of GetKeyState is set while the key is down. The short result widens with its
        // sign, so the masked value is still positive.
        if ((NativeMethods.GetKeyState(0x01) & 0x8000) > 0)
        {
            result |= 0x0001; // MK_LBUTTON
        }
        if ((NativeMethods.GetKeyState(0x02) & 0x8000) > 0)
        {
            result |= 0x0002; // MK_RBUTTON
        }
        if ((NativeMethods.GetKeyState(0x04) & 0x8000) > 0)
        {
            result |= 0x0010; // MK_MBUTTON
        }
        // Left and right Shift set the same MK bit. Left and right Ctrl below work the same way.
        if ((NativeMethods.GetKeyState(0xA0) & 0x8000) > 0)
        {
            result |= 0x0004; // MK_SHIFT
        }
        if ((NativeMethods.GetKeyState(0xA1) & 0x8000) > 0)
        {
            result |= 0x0004; // MK_SHIFT
        }
        if ((NativeMethods.GetKeyState(0xA2) & 0x8000) > 0)
        {
            result |= 0x0008; // MK_CONTROL
        }
        if ((NativeMethods.GetKeyState(0xA3) & 0x8000) > 0)
        {
            result |= 0x0008; // MK_CONTROL
        }
        return result;
    }

    private Point CalcOffset(long x, long y, IDisplayMonitor monitor, WallpaperArrangement arrangement)
    {
        // On a single screen, screen coordinates are used as they are.
        if (_displayManager.IsMultiScreen())
        {
            // In Expand mode the wallpaper spans the virtual screen. Example: origin (−1920,0) and
            // cursor (−100,50) give (1820,50).
            if (arrangement == WallpaperArrangement.Expand)
            {
                var bounds = _displayManager.VirtualScreenBounds;
                x -= bounds.Location.X;
                y -= bounds.Location.Y;
            }
            else
            {
                // Per-monitor mode. Example: a monitor at X = 1920 and cursor (2000,300) give
                // (80,300).
                x += -1 * monitor.Bounds.X;
                y += -1 * monitor.Bounds.Y;
            }
        }
        // The long values are cast to int without a range check.
        return new Point((int)x, (int)y);
    }

    // ---------------- 诊断日志 ----------------

    /// <summary>
    /// 输出鼠标转发的诊断日志（仅 Debug 级别启用时）。
    /// 前台窗口未变化时，每 <see cref="DesktopDiagLogIntervalMs"/> 毫秒最多输出一次。
    /// </summary>
    private void LogPostMsgIfThrottled(
        string reason,
        bool postSucceeded,
        RawInputMsgModel.MouseRawArgs args,
        int wallpaperTotal = -1,
        int wallpaperInControlWindows = -1,
        int wallpaperMatchedMonitor = -1,
        int wallpaperPostSucceeded = -1,
        int wallpaperPostFailed = -1,
        IntPtr firstFailHandle = default,
        int firstFailWin32Error = 0)
    {
        try
        {
            // When Debug is off, this returns before any window or process lookups.
            if (!Log.IsEnabled(LogEventLevel.Debug))
            {
                return;
            }

            var now = Environment.TickCount64;
            var fgHwnd = NativeMethods.GetForegroundWindow();
            var fgHwndVal = fgHwnd.ToInt64();
            var prevFgHwnd = Interlocked.Read(ref _diagForegroundHwnd);
            var lastTick = Interlocked.Read(ref _diagLastPostMsgLogTickMs);
            var fgChanged = fgHwndVal != prevFgHwnd;
            // A change of foreground window bypasses the interval, so every switch is logged at
            // once.
            var intervalPassed = now - lastTick >= DesktopDiagLogIntervalMs;

            if (!fgChanged && !intervalPassed)
            {
                return;   // 节流：前台不变且未到间隔
            }

            // The tick is always stored. The foreground handle is stored when no other thread
            // swapped the tick in between, or when the foreground changed.
            if (Interlocked.Exchange(ref _diagLastPostMsgLogTickMs, now) == lastTick | fgChanged)
            {
                Interlocked.Exchange(ref _diagForegroundHwnd, fgHwndVal);
            }

            var rootHwnd = IntPtr.Zero;
            var fgPid = 0;
            var fgProc = Resources.LogMessages.aR();
            var fgClass = Resources.LogMessages.aR();
            if (fgHwnd != IntPtr.Zero)
            {
                // Window details are read from the root ancestor. If the lookup returns zero, the
                // foreground handle itself is used.
                rootHwnd = NativeMethods.GetAncestor(fgHwnd, NativeMethods.GetAncestorFlags.GA_ROOT);
                if (rootHwnd == IntPtr.Zero)
                {
                    rootHwnd = fgHwnd;
                }
                try
                {
                    NativeMethods.GetWindowThreadProcessId(rootHwnd, out fgPid);
                    if (fgPid > 0)
                    {
                        using var proc = Process.GetProcessById(fgPid);
                        fgProc = proc.ProcessName;
                    }
                }
                catch
                {
                }

                try
                {
                    var sb = new StringBuilder(128);
                    // Failures here or in the process lookup leave the placeholder text in place,
                    // and logging goes on.
                    NativeMethods.GetClassName(rootHwnd, sb, sb.Capacity);
                    fgClass = sb.ToString();
                }
                catch
                {
                }
            }

            var rawMovesReceived = Interlocked.Read(ref _diagDesktopMoveReceived);
            var hookMovesReceived = Interlocked.Read(ref _diagHookMoveReceived);
            var movesDispatched = Interlocked.Read(ref _diagDesktopMoveDispatched);
            var movesCoalesced = Interlocked.Read(ref _diagDesktopMoveCoalesced);
            var rawMovesIgnoredFg = Interlocked.Read(ref _diagRawMoveIgnoredForegroundNotTarget);
            // Tick ages are logged as −1 when a source has never delivered an event.
            var lastFallbackTick = _lowLevelMouseHook?.LastEventTickMs ?? 0L;
            var lastRawInputTick = Interlocked.Read(ref _rawInputLastReceiveMs);

            var foregroundWasDesktop = IsForegroundWallpaperOrSelf();
            // True when no post failed, or when the failing handle is still a valid window.
            var firstFailHandleValid = firstFailHandle == IntPtr.Zero || NativeMethods.IsWindow(firstFailHandle);

            Log.Debug(Resources.LogMessages.Cm(),
                reason, postSucceeded,
                args.X, args.Y,
                fgHwndVal, (long)rootHwnd, fgClass, fgProc, fgPid,
                foregroundWasDesktop,
                _settingsService.Settings.MouseInputMovAlways,
                _settingsService.Settings.WallpaperArrangement,
                wallpaperTotal, wallpaperInControlWindows, wallpaperMatchedMonitor,
                wallpaperPostSucceeded, wallpaperPostFailed,
                (long)firstFailHandle,
                firstFailHandleValid,
                firstFailWin32Error,
                rawMovesReceived, hookMovesReceived, movesDispatched, movesCoalesced,
                rawMovesIgnoredFg,
                lastRawInputTick == 0 ? -1L : now - lastRawInputTick,
                lastFallbackTick == 0 ? -1L : now - lastFallbackTick);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, Resources.LogMessages.CN());
        }
    }

    /// <summary>
    /// 前台窗口是否为桌面（Progman 或承载桌面图标的 WorkerW）。
    /// </summary>
    private bool IsForegroundWallpaperOrSelf()
    {
        var fg = NativeMethods.GetForegroundWindow();
        // A match is by handle value against either bound desktop window. Child windows of those
        // windows do not count.
        return object.Equals(fg, _desktopWindowHandle) || object.Equals(fg, _desktopProgmanHandle);
    }

    /// <summary>
    /// 光标所在位置的顶层窗口是否为桌面（Progman 或承载桌面图标的 WorkerW）。
    /// </summary>
    private bool IsWindowOfWallpapersAtLocation(long x, long y)
    {
        // Unlike the foreground check, this looks at the window under the given screen point and
        // takes its root ancestor.
        var atPoint = NativeMethods.WindowFromPoint(new NativeMethods.POINT
        {
            X = (int)x,
            Y = (int)y
        });
        if (atPoint == IntPtr.Zero)
        {
            return false;
        }
        var root = NativeMethods.GetAncestor(atPoint, NativeMethods.GetAncestorFlags.GA_ROOT);
        if (root == IntPtr.Zero)
        {
            root = atPoint;
        }
        // The second handle is compared only when it was found, so a zero handle never matches.
        return root == _desktopProgmanHandle
            || (_desktopWindowHandle != IntPtr.Zero && root == _desktopWindowHandle);
    }

    // 最近一次处理的鼠标事件，用于去重
    private sealed class LastMouseSnapshot
    {
        public readonly long timestampMs;
        public readonly long x;
        public readonly long y;
        public readonly RawInputMsgModel.RawInputMouseBtn button;
        public readonly RawInputMsgModel.RawInputMouseType type;
        public LastMouseSnapshot(long t, long x, long y, RawInputMsgModel.RawInputMouseBtn b, RawInputMsgModel.RawInputMouseType type)
        {
            timestampMs = t;
            this.x = x;
            this.y = y;
            button = b;
            this.type = type;
        }
    }

    /// <summary>
    /// Handles are cleared first, so a failed lookup leaves zeros and not stale values.
    /// </summary>
    private void BindDesktopWindow()
    {
        _desktopWindowHandle = IntPtr.Zero;
        _desktopProgmanHandle = IntPtr.Zero;
        _desktopKeyboardHookWindowHandle = IntPtr.Zero;
        // The top-level window is located by a class name taken from resources. Its child of
        // another resource class marks where the desktop view lives.
        _desktopProgmanHandle = NativeMethods.FindWindow(Resources.LogMessages.Cn(), null);
        var defView = NativeMethods.FindWindowEx(_desktopProgmanHandle, IntPtr.Zero, Resources.LogMessages.CO(), null);
        if (defView == IntPtr.Zero)
        {
            // If the child is not under the first window, top-level windows of a third class are
            // walked one sibling at a time, until one holds the child or the walk ends at zero.
            do
            {
                _desktopWindowHandle = NativeMethods.FindWindowEx(NativeMethods.GetDesktopWindow(), _desktopWindowHandle, Resources.LogMessages.Co(), null);
                defView = NativeMethods.FindWindowEx(_desktopWindowHandle, IntPtr.Zero, Resources.LogMessages.CO(), null);
            } while (defView == IntPtr.Zero && _desktopWindowHandle != IntPtr.Zero);
            // When the walk finds nothing, both this handle and the keyboard target stay zero.
            _desktopKeyboardHookWindowHandle = _desktopWindowHandle;
        }
        else
        {
            // The child sits directly under the first window, so keyboard hooking targets that
            // window.
            _desktopKeyboardHookWindowHandle = _desktopProgmanHandle;
        }
        Log.Information(Resources.LogMessages.CP());
    }
}
