/*
 * Warms up WebView2 once per process in the background. After a delay it times creation of the
 * shared environment and then of a controller on a hidden one-pixel window, logs the timings, and
 * reports timeouts and exceptions to analytics. ProbeAsync drives the stages and keeps the current
 * stage name in a local, so the catch can say which one failed. A null result from
 * WithTimeoutAsync is treated as a timeout; the still-running task is left to finish, with its
 * faults observed and, for the controller, its host window destroyed afterwards. Otherwise the
 * finally block destroys the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Common.Services;
using Common.Utils;
using Microsoft.Web.WebView2.Core;
using Serilog;

namespace PrideNo.Helpers
{
    /// <summary>
    /// WebView2 启动体检：在临时宿主窗口上预热一次 WebView2 环境与控制器，记录并上报耗时。
    /// </summary>
    public static class WebView2ProbeHelper
    {
        // 挂控制器的临时宿主窗口类名
        private const string ProbeWindowClassName = "EvsaRiaWebView2Probe";

        // 体检开始前的延迟
        private static readonly TimeSpan ProbeDelay = TimeSpan.FromSeconds(10);

        // 环境与控制器创建的超时阈值（超时即视为退化环境）
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(20);

        // 窗口过程委托须在宿主窗口存活期间保持引用，避免被 GC 回收
        private static Common.Helpers.Pinvoke.NativeMethods.WndProc? ProbeWindowProc;

        /// <summary>
        /// Set before the first await, so a second call made while the first is still waiting on
        /// the delay returns at once; it is never reset.
        /// </summary>
        private static bool _probeStarted;

        public static async Task ProbeAsync()
        {
            if (_probeStarted) return;
            _probeStarted = true;

            // 延迟执行，避免与启动流程争抢资源
            await Task.Delay(ProbeDelay);

            // Holds the step under way, so the catch and the timeout reports name either
            // environment or controller.
            var stage = "environment";
            IntPtr hostWnd = IntPtr.Zero;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                try
                {
                    // Awaiting the helper's environment task also fills its static cache, so real
                    // WebView2 controls later reuse the warmed environment.
                    var environmentTask = WebView2Helper.GetEnviroment();
                    var createdEnvironment =
                        await environmentTask.WithTimeoutAsync(ProbeTimeout, null);
                    var envElapsedMs = stopwatch.ElapsedMilliseconds;

                    if (createdEnvironment == null)
                    {
                        // The environment task keeps running past the timeout; observing it keeps
                        // a later exception from going unobserved.
                        ObserveFault(environmentTask);
                        Log.Warning("[WebView2 Probe] 环境创建超时 {EnvMs}ms，疑似 runtime 退休异常", envElapsedMs);
                        Track(stage, "timeout", envElapsedMs);
                        return;
                    }

                    stage = "controller";
                    hostWnd = CreateProbeWindow();
                    if (hostWnd == IntPtr.Zero)
                    {
                        // This case is only logged, with no analytics event.
                        Log.Warning("[WebView2 Probe] 创建临时宿主窗口失败，跳过控制器预热");
                        return;
                    }

                    // Restarting makes elapsedMs the controller time alone: an environment taking
                    // 3000 ms and a controller taking 500 ms are logged as 3000 and 500, not 3500.
                    stopwatch.Restart();
                    var handle = CoreWebView2ControllerWindowReference.CreateFromWindowHandle((ulong)hostWnd);
                    var controllerTask = createdEnvironment.CreateCoreWebView2ControllerAsync(handle).AsTask();
                    var created = await controllerTask.WithTimeoutAsync(ProbeTimeout, null);
                    var elapsedMs = stopwatch.ElapsedMilliseconds;

                    if (created == null)
                    {
                        // 控制器晚完成时再关闭它并销毁宿主窗口
                        DestroyHostWindowAfterController(controllerTask, hostWnd);
                        // Zeroing hands the window to the late cleanup, so the finally block
                        // leaves it alone while the controller may still attach to it.
                        hostWnd = IntPtr.Zero;
                        Log.Warning(
                            "[WebView2 Probe] 环境创建 {EnvMs}ms，控制器创建超时 {ControllerMs}ms，疑似 runtime 退休异常",
                            envElapsedMs, elapsedMs);
                        Track(stage, "timeout", elapsedMs);
                        return;
                    }

                    Log.Information("[WebView2 Probe] 环境 {EnvMs}ms，控制器 {ControllerMs}ms，就绪",
                        envElapsedMs, elapsedMs);
                    // The warmed controller is closed at once; only the environment stays cached,
                    // and a successful probe sends no analytics event.
                    CloseController(created);
                }
                catch (Exception e)
                {
                    Log.Warning(e, "[WebView2 Probe] 体检失败，阶段 {Stage}，耗时 {ElapsedMs}ms", stage,
                        stopwatch.ElapsedMilliseconds);
                    // The result is the HRESULT as eight hex digits, for example an HResult of
                    // -2147467259 is sent as "0x80004005".
                    Track(stage, $"0x{e.HResult:X8}", stopwatch.ElapsedMilliseconds);
                }
            }
            finally
            {
                // Runs on every exit, including the early returns, unless the window was never
                // created or was handed off.
                if (hostWnd != IntPtr.Zero) Common.Helpers.Pinvoke.NativeMethods.DestroyWindow(hostWnd);
            }
        }

        /// <summary>
        /// Builds a 1x1 tool window at the origin with no parent or menu, whose messages all get
        /// DefWindowProcW's default handling.
        /// </summary>
        private static IntPtr CreateProbeWindow()
        {
            var hInstance = Common.Helpers.Pinvoke.NativeMethods.GetModuleHandleW(null);
            ProbeWindowProc = Common.Helpers.Pinvoke.NativeMethods.DefWindowProcW;

            var wndClass = new Common.Helpers.Pinvoke.NativeMethods.WNDCLASSW
            {
                style = 0,
                lpfnWndProc = ProbeWindowProc,
                cbClsExtra = 0,
                cbWndExtra = 0,
                hInstance = hInstance,
                hIcon = IntPtr.Zero,
                hCursor = IntPtr.Zero,
                hbrBackground = IntPtr.Zero,
                lpszMenuName = null,
                lpszClassName = ProbeWindowClassName
            };
            // The registration result is not checked; a failure shows up as CreateWindowExW
            // returning zero, which ProbeAsync handles.
            Common.Helpers.Pinvoke.NativeMethods.RegisterClassW(ref wndClass);

            const uint WS_OVERLAPPED = 0x00000000;
            const uint WS_EX_TOOLWINDOW = 0x00000080;
            const uint WS_EX_NOACTIVATE = 0x08000000;
            const uint exStyle = WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE; // 不激活，不进任务栏/Alt+Tab

            // The window is never shown; it only gives the controller a valid handle to attach to.
            return Common.Helpers.Pinvoke.NativeMethods.CreateWindowExW(
                exStyle,
                ProbeWindowClassName, ProbeWindowClassName, WS_OVERLAPPED,
                0, 0, 1, 1,
                IntPtr.Zero, IntPtr.Zero, hInstance, IntPtr.Zero);
        }

        // 观察任务异常，避免出现未观察的异常
        private static void ObserveFault(Task task)
        {
            // The continuation runs only for faulted tasks, and reading Exception there marks the
            // fault as observed.
            task.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private static void DestroyHostWindowAfterController(Task<CoreWebView2Controller> controllerTask, IntPtr hostWnd)
        {
            // The continuation runs on the caller's synchronization context, so this must be
            // called on the thread that created the window, which Win32 requires for
            // DestroyWindow; FromCurrentSynchronizationContext throws if there is no context. The
            // wrapper task is itself observed.
            ObserveFault(controllerTask.ContinueWith(task =>
            {
                // A controller that finishes late is closed before its window goes; a faulted one
                // has its exception read.
                if (task.IsCompletedSuccessfully)
                {
                    CloseController(task.Result);
                }
                else
                {
                    _ = task.Exception;
                }

                Common.Helpers.Pinvoke.NativeMethods.DestroyWindow(hostWnd);
            }, TaskScheduler.FromCurrentSynchronizationContext()));
        }

        /// <summary>
        /// Accepts null and turns close errors into a warning, so cleanup paths never throw from
        /// here.
        /// </summary>
        private static void CloseController(CoreWebView2Controller? controller)
        {
            try
            {
                controller?.Close();
            }
            catch (Exception e)
            {
                Log.Warning(e, "[WebView2 Probe] 关闭控制器失败");
            }
        }

        /// <summary>
        /// Sends one WebView2Probe event with stage, result and elapsed_ms, for example a
        /// controller timeout gives stage "controller", result "timeout" and about 20000 ms;
        /// reporting errors are only logged.
        /// </summary>
        private static void Track(string stage, string result, long elapsedMs)
        {
            try
            {
                var properties = new Dictionary<string, object>();
                properties["stage"] = stage;
                properties["result"] = result;
                properties["elapsed_ms"] = elapsedMs;
                App.GetService<SensorsReporter>().Track("WebView2Probe", properties);
            }
            catch (Exception e)
            {
                Log.Warning(e, "[WebView2 Probe] 上报失败");
            }
        }
    }
}
