/*
 * Serves as the WinUI entry point: it checks XAML process requirements and sets up COM wrappers,
 * then decides whether this process should hand its activation to a process already registered
 * under a shared key. Only when there is no redirect does it start the XAML application,
 * installing a dispatcher-queue synchronization context and building App with the boot timestamp.
 * The key process listens for later activations and forwards their launch arguments to App on the
 * UI thread. UnregisterKeyInstance detaches that listener and releases the key.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Helpers;
using PrideNo;
using PrideNo.Utils;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppLifecycle;
using Serilog;
using Windows.ApplicationModel.Activation;
using WinRT;
using static caa.cup;

namespace PrideNo;

public static class Program
{
    private static App? App;

    private static AppInstance? KeyInstance;

    [STAThread]
    private static void Main(string[] args)
    {
        var bootTime = Common.Utils.TimeUtils.TimeStamp();
        XamlCheckProcessRequirements();
        ComWrappersSupport.InitializeComWrappers();

        // When redirection is chosen, Main returns without calling Application.Start, so this
        // process ends.
        bool isRedirect = DecideRedirection();
        if (!isRedirect)
        {
            Application.Start(p =>
            {
                var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
                // Installed before App is built so that awaits in App code resume on this
                // dispatcher thread.
                SynchronizationContext.SetSynchronizationContext(context);
                App = new App(bootTime);
            });
        }
    }

    private static bool DecideRedirection()
    {
        var isRedirect = false;

        // 获取activate参数
        var args = AppInstance.GetCurrent().GetActivatedEventArgs();
        var cmdArgs = CmdArgs.Parse(Environment.GetCommandLineArgs());

        // A preload-from-boot launch never registers the key and never redirects, so it always
        // starts its own App.
        if (!cmdArgs.IsPreloadFromBoot())
        {
            // redirect到key instance，如果你自己的不是key instance
            _ = args.Kind;
            KeyInstance = AppInstance.FindOrRegisterForKey(caa.cup.eH());
            if (KeyInstance.IsCurrent)
            {
                KeyInstance.Activated += OnActivated;
            }
            else
            {
                // A non-key process still forwards its activation, but if this flag is present
                // isRedirect stays false and it also starts its own App.
                isRedirect = !cmdArgs.HasFlag(caa.cup.EC());

                // 异步版本会导致新的实例启动后没有等到此实例被redirected立马就启动，本实例还没来得及处理启动创建Mika窗口，导致没有Mika窗口的额外进程
                KeyInstance.RedirectActivationToAsync(args).AsTask().Wait(3000);
            }
        }

        return isRedirect;
    }

    public static void UnregisterKeyInstance()
    {
        if (KeyInstance != null)
        {
            KeyInstance.Activated -= OnActivated;
            KeyInstance.UnregisterKey();
            // Clearing the field makes a second call do nothing.
            KeyInstance = null;
        }
    }

    private static void OnActivated(object? o, AppActivationArguments arg)
    {
        Log.Information($"{eh()}{arg.Kind}");
        if (arg.Kind == ExtendedActivationKind.Launch)
        {
            var launchArgs = arg.Data as ILaunchActivatedEventArgs;
            Log.Information(eh() + launchArgs.Arguments);
            Log.Information(eI());
            Task.Run(async () =>
            {
                // 等待App初始化结束
                if (App == null || ThreadPoolUtils.isNull()) await Task.Delay(2500);

                ThreadPoolUtils.RunInUiThread(() =>
                {
                    if (App != null)
                    {
                        App.OnRedirected(CmdArgs.SplitArgs(launchArgs.Arguments));
                        return;
                    }

                    Log.Warning(YT());
                });
            });
        }
    }

    [System.Runtime.InteropServices.DllImport(
        "Microsoft.UI.Xaml.dll",
        EntryPoint = "XamlCheckProcessRequirements",
        ExactSpelling = true
    )]
    private static extern void XamlCheckProcessRequirements();
}
