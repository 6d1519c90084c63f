/*
 * Changes native window styles, hides or minimizes windows, and polls for windows owned by a given
 * process, all through Win32 calls wrapped by NativeMethods. The style methods read the current
 * style or extended style, change bits, and write the value back with SetWindowLongPtr.
 * CustomizeWindowStyles chains a borderless style change with RemoveWindowFromTaskbar on the same
 * handle. The desktop helpers send command messages to the Shell_TrayWnd window, walk the
 * top-level windows with EnumWindows and minimize those that pass a set of filters, or call a COM
 * shell object. The WaitFor methods poll FindWindowEx every 100 ms until a matching window of the
 * process appears, the timeout runs out, or the token is cancelled.
 */
using System.Runtime.InteropServices;
using System.Text;
using Common.Extensions;
using Common.Helpers.Pinvoke;
using Serilog;

namespace Common.Helpers;

public static class WindowHelper
{
    /// <summary>
    /// Window classes that SetAllWindowsMinEx skips, both for a window itself and for its parent.
    /// The comparer makes lookups case-insensitive, so a lowercased class name still matches.
    /// </summary>
    private static readonly HashSet<string> IGNORED_CLASSES = new(StringComparer.OrdinalIgnoreCase)
    {
        "Shell_TrayWnd",
        "WorkerW",
        "Progman",
        "Windows.UI.Core.CoreWindow",
        "MSTaskListWClass",
        "#32768"
    };

    #region SafeParent

    /// <summary>
    /// Sent as the wParam of a WM_COMMAND to the Shell_TrayWnd window by SetAllWindowsMin.
    /// </summary>
    private const int MSG_ALLWINDOWS_MIN = 419;

    /// <summary>
    /// Sent the same way by ResumeAllWIndowsMin.
    /// </summary>
    private const int MSG_ALLWINDOWS_MIN_RESUME = 416;

    /// <summary>
    /// Used only by CheckPPTModeAndModify; lParam is marshalled as a string, so a text argument can
    /// be passed directly.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr SendMessageTimeout(
        IntPtr hWnd,
        uint Msg,
        IntPtr wParam,
        string lParam,
        uint fuFlags,
        uint uTimeout,
        out UIntPtr lpdwResult);

    /// <summary>
    /// Forwards to SetParent with no checks of its own and ignores the returned value.
    /// </summary>
    public static void SetParentSafe(IntPtr child, IntPtr parent)
    {
        NativeMethods.SetParent(child, parent);
    }

    /// <summary>
    ///     隐藏顶部窗口在任务栏的显示
    /// </summary>
    /// <param name="handle"></param>
    public static void RemoveWindowFromTaskbar(IntPtr handle)
    {
        //防止元素被添加到任务栏
        var exStyle = NativeMethods.GetWindowLongPtr(handle, NativeMethods.GWL_EXSTYLE);
        // OR keeps every existing extended bit and adds the tool-window and no-activate bits.
        long new_exStyle = exStyle.ToInt64() | NativeMethods.WS_EX_TOOLWINDOW | NativeMethods.WS_EX_NOACTIVATE;

        // The visibility state is read before the change so the window can be restored to the same
        // state afterwards.
        var isVisible = NativeMethods.IsWindowVisible(handle);
        if (isVisible)
        {
            NativeMethods.ShowWindow(handle, (uint)NativeMethods.CmdShow.SW_HIDE);
        }

        // If the window was visible, it is hidden before the new extended style is written and
        // shown again afterwards, so the style is written while the window is hidden.
        var result = NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_EXSTYLE,
            (IntPtr)new_exStyle);
        // A zero return is only logged; the window is still shown again below.
        if (result == IntPtr.Zero)
        {
            Log.Warning("Setting WindowLongPtr extended style got error");
        }

        if (isVisible)
        {
            NativeMethods.ShowWindow(handle, (uint)NativeMethods.CmdShow.SW_SHOW);
        }
    }

    /// <summary>
    /// Flips the WS_VISIBLE bit in the style value directly instead of calling ShowWindow, leaving
    /// all other style bits as they are.
    /// </summary>
    public static void SetWindowVisible(IntPtr handle, bool visible)
    {
        var exStyle = NativeMethods.GetWindowLongPtr(handle, NativeMethods.GWL_STYLE);
        long newStyle = exStyle.ToInt64();
        if (visible)
            newStyle |= NativeMethods.WS_VISIBLE;
        else
            newStyle &= ~NativeMethods.WS_VISIBLE;
        var result = NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_STYLE,
            (IntPtr)newStyle);
        if (result == IntPtr.Zero)
        {
            Log.Error("Setting WindowLongPtr visible as {Visible} got error ", visible);
        }
        else
        {
            Log.Error("Setting WindowLongPtr visible {Visible}", visible);
        }
    }

    public static void ClipChildrenWinStyle(IntPtr handle)
    {
        var exStyle = NativeMethods.GetWindowLongPtr(handle, NativeMethods.GWL_STYLE);


        // Returns early only when both clip bits are already set; if either one is missing, both
        // are OR'ed in.
        if ((exStyle & NativeMethods.WS_CLIPSIBLINGS) > 0 && (exStyle & NativeMethods.WS_CLIPCHILDREN) > 0)
        {
            return;
        }

        long newExStyle = exStyle.ToInt64() | NativeMethods.WS_CLIPSIBLINGS | NativeMethods.WS_CLIPCHILDREN;
        var result = NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_STYLE,
                                                    (IntPtr)newExStyle);//set window style
        var len = IntPtr.Zero;

        // The flags keep the position, size and activation unchanged, so this call only reapplies
        // the window after its style was rewritten.
        NativeMethods.SetWindowPos(handle, new IntPtr(1), 0, 0, 0, 0,
                                   NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOACTIVATE);
    }

    public static void BorderlessWinStyle(IntPtr handle)
    {
        var oldStyle = NativeMethods.GetWindowLongPtr(handle, NativeMethods.GWL_STYLE);
        var oldExStyle = NativeMethods.GetWindowLongPtr(handle, NativeMethods.GWL_EXSTYLE);

        // Clearing the overlapped-window bits removes the caption and frame bits while other bits,
        // such as the visible bit, are kept.
        long newStyle = oldStyle.ToInt64()
                      & ~(long)WindowStyles.WS_OVERLAPPEDWINDOW;
        // Clears edge, frame, tool-window, app-window, layered and composited extended bits in one
        // mask and keeps the rest.
        long newExStyle = oldExStyle.ToInt64()
                        & ~(long)(WindowStylesEx.WS_EX_DLGMODALFRAME
                                  | WindowStylesEx.WS_EX_CLIENTEDGE
                                  | WindowStylesEx.WS_EX_STATICEDGE
                                  | WindowStylesEx.WS_EX_TOOLWINDOW
                                  | WindowStylesEx.WS_EX_WINDOWEDGE
                                  | WindowStylesEx.WS_EX_APPWINDOW
                                  | WindowStylesEx.WS_EX_LAYERED
                                  | WindowStylesEx.WS_EX_COMPOSITED);

        //设置窗口信息
        var result1 = NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_STYLE,
                                                     (IntPtr)newStyle);
        var len = IntPtr.Zero;
        var result2 =NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_EXSTYLE,
                                                    (IntPtr)newExStyle);
        len = IntPtr.Zero;
        var hMenu = NativeMethods.GetMenu(handle);
        if (hMenu != IntPtr.Zero)
        {
            // Each removal at position 0 shifts the remaining items down, so removing position 0
            // count times empties the menu; with 3 items, position 0 is removed three times.
            var intMenuItemCount = NativeMethods.GetMenuItemCount(hMenu);
            for (var i = 0; i < intMenuItemCount; i++)
            {
                NativeMethods.RemoveMenu(hMenu, 0, NativeMethods.MF_BYPOSITION | NativeMethods.MF_REMOVE);
            }

            // Force to update the window
            NativeMethods.DrawMenuBar(handle);
        }
    }

    public static void BorderlessLayeredWinStyle(IntPtr handle)
    {
        // The style is replaced outright rather than OR'ed, so any style bits the window had
        // before, other than these two, are discarded.
        long new_exStyle = (long)(WindowStyles.WS_POPUP | WindowStyles.WS_CLIPSIBLINGS);
        //set window style
        if ((long)NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_STYLE,
                                                 (IntPtr)new_exStyle) == 0)
        {
            Log.Error("Setting WindowLongPtr style failed.");
        }
        else
        {
            Log.Error("Setting WindowLongPtr style sucessfully.");
        }

        // The extended style is also replaced outright with only the no-activate and layered bits.
        long temp_new_exStyle = (long)(WindowStylesEx.WS_EX_NOACTIVATE | WindowStylesEx.WS_EX_LAYERED);
        //set window extend style
        if ((long)NativeMethods.SetWindowLongPtr(new HandleRef(null, handle), NativeMethods.GWL_EXSTYLE,
                                                 (IntPtr)temp_new_exStyle) == 0)
        {
            Log.Error("Setting WindowLongPtr style Ex failed.");
        }
        else
        {
            Log.Error("Setting WindowLongPtr style Ex sucessfully.");
        }
    }

    public static void CustomizeWindowStyles(IntPtr handle)
    {
        var enableTransparent = true;
        // The non-short-circuit | always evaluates IsWin11SpecialVersion; with enableTransparent
        // true, the layered branch runs.
        if (enableTransparent | EnviromentHelper.IsWin11SpecialVersion())
        {
            BorderlessLayeredWinStyle(handle);
        }
        else
        {
            BorderlessWinStyle(handle);
        }

        // Runs after the style change, so the tool-window and no-activate bits are OR'ed onto the
        // extended style just written.
        RemoveWindowFromTaskbar(handle);
    }

    #endregion SafeParent

    /// <summary>
    ///     设置当前窗口为半透明
    /// </summary>
    /// <param name="Handle"></param>
    public static void SetWindowTransparency(IntPtr Handle)
    {
        var exStyle = NativeMethods.GetWindowLongPtr(Handle, NativeMethods.GWL_EXSTYLE);
        // OR sets the layered bit, so an already layered window stays layered. An
        // alpha of 128 out of 255 gives about half opacity.
        long newExStyle = exStyle.ToInt64() | (long)WindowStylesEx.WS_EX_LAYERED;
        NativeMethods.SetWindowLongPtr(new HandleRef(null, Handle), NativeMethods.GWL_EXSTYLE,
                                       (IntPtr)newExStyle);
        NativeMethods.SetLayeredWindowAttributes(Handle, 0, 128, NativeMethods.LWA_ALPHA);
    }

    #region ToggleDesktop

    public static void SetAllWindowsMin()
    {
        // FindWindow locates the window by class name alone.
        NativeMethods.SendMessage(NativeMethods.FindWindow("Shell_TrayWnd", null),
                                  NativeMethods.WM_COMMAND, (IntPtr)MSG_ALLWINDOWS_MIN, IntPtr.Zero);
    }

    public static void ResumeAllWIndowsMin()
    {
        NativeMethods.SendMessage(NativeMethods.FindWindow("Shell_TrayWnd", null),
                                  NativeMethods.WM_COMMAND, (IntPtr)MSG_ALLWINDOWS_MIN_RESUME, IntPtr.Zero);
    }

    public static void SetAllWindowsMinEx()
    {
        // The local function returns true on every path, so enumeration never stops early, even
        // after an exception.
        NativeMethods.EnumWindows(Func, IntPtr.Zero);

        bool Func(IntPtr h, IntPtr p)
        {
            try
            {
                // Filters run in order: invisible windows, ignored classes, windows with no title
                // text, windows without a minimize box or that are disabled, and finally windows
                // whose parent class is ignored.
                if (!NativeMethods.IsWindowVisible(h))
                    return true;
                var className = new StringBuilder(256);
                // Class and title buffers hold 256 characters; longer names are cut at that
                // capacity.
                NativeMethods.GetClassName(h, className, className.Capacity);
                if (IGNORED_CLASSES.Contains(className.ToString()))
                {
                    Log.Debug("ignore:{ClassName}", className.ToString());
                    return true;
                }

                var text = new StringBuilder(256);
                NativeMethods.GetWindowText(h, text, text.Capacity);
                if (text.ToString().IsNullOrEmpty())
                {
                    Log.Debug("ignore since there is not text:{ClassName}", className.ToString());
                    return true;
                }

                // 没有最小化按钮或已禁用的窗口不处理
                var style = NativeMethods.GetWindowLong(h, NativeMethods.GWL_STYLE);
                if ((style & NativeMethods.WS_MINIMIZEBOX) == 0 || (style & NativeMethods.WS_DISABLED) != 0)
                {
                    Log.Debug("ignore WS_EX_TOOLWINDOW:{ClassName}", className.ToString());
                    return true;
                }

                // Only windows whose parent class is not in the ignored set are minimized.
                var parent = NativeMethods.GetAncestor(h, NativeMethods.GetAncestorFlags.GetParent);
                var parentClassName = new StringBuilder(256);
                NativeMethods.GetClassName(parent, parentClassName, parentClassName.Capacity);
                // Lowercasing does not change the lookup result, because the set compares
                // case-insensitively.
                var pcn = parentClassName.ToString().ToLower();
                if (!IGNORED_CLASSES.Contains(pcn))
                {
                    Log.Debug("minimum failed :{ClassName}", className.ToString());
                    NativeMethods.ShowWindow(h, NativeMethods.SW_MINIMIZE);
                    Log.Debug("set minimum");
                }
                else
                {
                    Log.Debug("ignore since parent in set:{ClassName}", className.ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged per window, so one failing window does not end the
                // enumeration.
                Log.Error("SetAllWindowsMinEx error {e}",ex.ToString());
            }

            return true;
        }
    }

    public static async Task ToggleDesktop()
    {
        Log.Debug("Toggle Desktop");
        // Creates the shell object by its CLSID through Activator and casts it to Shell32.Shell.
        var shellApp = (Shell32.Shell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000")));
        shellApp.ToggleDesktop();
        // Callers awaiting this method resume only after a further 500 ms.
        await Task.Delay(500);
    }

    #region Window Locator
    /// <summary>
    /// 窗口定位
    /// </summary>
    /// <param name="title"></param>
    /// <param name="procId"></param>
    /// <returns></returns>
    public static async Task<IntPtr> WaitForWindow(string title,int procId,int timeOut,CancellationToken ct)
    {
        // An empty or null title returns zero at once without polling.
        if (title.IsNullOrEmpty()) return IntPtr.Zero;
        IntPtr hwnd = IntPtr.Zero;
        var tryCount = 0;
        do
        {
            ct.ThrowIfCancellationRequested();

            // Passing the previous handle as the start point walks through every window with this
            // title in turn; when no more follow, FindWindowEx returns zero and the next pass
            // starts again from the first one.
            hwnd = NativeMethods.FindWindowEx(IntPtr.Zero, hwnd, null, title);
            if (!Equals(hwnd, IntPtr.Zero))
            {
                // A window with the right title but another process id is skipped, and the loop
                // waits 100 ms before trying the next match.
                NativeMethods.GetWindowThreadProcessId(hwnd, out var pId);
                if (pId == procId)
                {
                    return hwnd;
                }
            }

            // Cancellation surfaces as an exception, either from ThrowIfCancellationRequested or
            // from this delay.
            await Task.Delay(100, ct);
            // tryCount counts only the delay time in milliseconds. For example, a timeOut of 3000
            // allows 30 polls. On timeout zero is returned, never a window of another process.
            tryCount += 100;
        } while (tryCount < timeOut);

        return IntPtr.Zero;
    }
    /// <summary>
    /// 窗口定位
    /// </summary>
    /// <param name="classname"></param>
    /// <param name="procId"></param>
    /// <returns></returns>
    public static async Task<IntPtr> WaitForClassNameWindow(string classname, int procId, int timeOut, CancellationToken ct)
    {
        // Same polling as WaitForWindow, but FindWindowEx matches on class name instead of title.
        if (classname.IsNullOrEmpty()) return IntPtr.Zero;
        IntPtr hwnd = IntPtr.Zero;
        var tryCount = 0;
        do
        {
            ct.ThrowIfCancellationRequested();

            // Each pass resumes after the previous handle, so several windows of this class are
            // checked across passes.
            hwnd = NativeMethods.FindWindowEx(IntPtr.Zero, hwnd, classname, null);
            if (!Equals(hwnd, IntPtr.Zero))
            {
                NativeMethods.GetWindowThreadProcessId(hwnd, out var pId);
                if (pId == procId)
                {
                    return hwnd;
                }
            }

            // With timeOut zero or negative, the do-while still makes one search and one 100 ms
            // delay before returning zero.
            await Task.Delay(100, ct);
            tryCount += 100;
        } while (tryCount < timeOut);

        return IntPtr.Zero;
    }
    /// <summary>
    /// 获取独立窗口
    /// </summary>
    /// <param name="mirrorCount"></param>
    /// <param name="procId"></param>
    /// <param name="timeOut"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public static async Task<List<IntPtr>> WaitForMirrorWindows(int mirrorCount, int procId, int timeOut, CancellationToken ct)
    {
        // Looks for windows titled Mirror_1 through Mirror_{mirrorCount} in order and returns the
        // handles found for procId.
        List<IntPtr> Windows = new();
        // A negative count also returns an empty list, because the loop below does not run.
        if (mirrorCount == 0) return Windows;
        IntPtr window= IntPtr.Zero;
        for (var i = 1; i <= mirrorCount; i++)
        {
            // Each title gets its own full timeout, so the total wait can reach mirrorCount times
            // timeOut; 3 windows with 2000 ms can take up to 6000 ms.
            var tryCount = 0;
            var found = false;
            do
            {
                ct.ThrowIfCancellationRequested();
                var p = IntPtr.Zero;
                // The handle from the previous title is used as the start point of this search.
                window = NativeMethods.FindWindowEx( p, window, null, $"Mirror_{i}");
                Log.Debug("FindWindowEx:{i} is {window}",i,window);
                if (!Equals(window, IntPtr.Zero))
                {
                    NativeMethods.GetWindowThreadProcessId(window, out var pId);
                    if (pId == procId)
                    {
                        found = true;
                        break;
                    }
                }

                await Task.Delay(100, ct);
                tryCount += 100;
            } while (tryCount < timeOut);
            // Only handles owned by procId are added, so the list can hold fewer than mirrorCount
            // entries.
            if(found)
                Windows.Add(window);
        }

        return Windows;
    }

    #endregion

    /// <summary>
    /// 检查PPT是否为码流模式，如果是则修改一个配置
    /// </summary>
    public static void CheckPPTModeAndModify()
    {
        // Any exception from the registry reads or native calls is caught and only its message is
        // logged.
        try
        {
            // 读取PPT模式配置
            int pptMode = RegistryHelper.GetRegistryValue("HKEY_CURRENT_USER\\Control Panel\\Desktop", "ppt_mode").SafeInt(0);

            // 如果是码流模式(值为2)，修改壁纸配置
            if (pptMode == 2)
            {
                // Runs only when the registry value read above equals 2.
                Log.Information("PPT处于码流模式，尝试进行配置调整");

                // 获取当前壁纸路径
                string wallPaperPath = RegistryHelper.GetRegistryValue("HKEY_CURRENT_USER\\Control Panel\\Desktop", "WallPaper").SafeString();


                // 调用Windows API设置壁纸
                int result = NativeMethods.SystemParametersInfo(20, 0, wallPaperPath, 0x0001 | 0x0002);
                // The wallpaper path just read is passed back to SystemParametersInfo, so the same
                // wallpaper is applied again; the integer result is only logged.
                Log.Information("调整壁纸配置结果: {Result}", result);

                // 通知壁纸已更改
                UIntPtr lRes;
                // Sends the string "Policy" with SendMessageTimeout, waiting at most 500 ms; the
                // result in lRes is not read.
                SendMessageTimeout(new IntPtr(0xFFFF), 0x001A, IntPtr.Zero, "Policy", 0x0002, 500, out lRes);
            }
        }
        catch (Exception ex)
        {
            Log.Error("调整码流PPT壁纸配置出错: {Message}", ex.Message);
        }
    }
    #endregion ToggleDesktop


}
