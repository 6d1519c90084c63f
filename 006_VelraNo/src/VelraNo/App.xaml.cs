/*
 * Runs the upgrade process. The constructor sets up logging, the thread-pool helper and a shutdown
 * hook, then OnLaunched parses the command line into a MainUpgradeViewModel. Parsing can also
 * switch HttpDNS and fill the CdnFailoverRegistry singleton before any window exists. A valid
 * request opens a fixed-size window, reports launch events and starts the download under a
 * cancellation token; an invalid one cancels that token, flushes the log and exits.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.UI.Xaml;
using System;
using Common.Services;
using Common.Interface;
using Strings;
using Microsoft.UI.Dispatching;
using System.Linq;
using App.Interop;
using Downloader;
using System.Threading;
using Common.Utils;
using Serilog;
using Common.Helpers;
using Common.Extensions;
using Common.UI.Services;
using WinUIEx;
using Common.Net;
using Common.Net.HttpDns;

namespace VelraNo;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Built once at type initialization, with every service a singleton, so the static
    /// ParseArguments can resolve services without an App instance.
    /// </summary>
    private static readonly IHost AppHost = Host.CreateDefaultBuilder()
   .ConfigureServices((context, services) =>
   {
       services.AddSingleton<IUserTokenReader, UserTokenReaderImpl>();
       services.AddSingleton<IUserInfoReader, UserInfoReaderImpl>();
       services.AddSingleton<IUserBehaviorReader, UserBehaviorReaderImpl>();
       services.AddSingleton<CdnFailoverRegistry>();
       services.AddSingleton<SensorsReporter>();
   })
   .Build();

    private MainWindow Mainwindow;

    public App()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        this.InitializeComponent();
        LauncherHelper.SetCurrentProcessType(LauncherHelper.CurrentProcessType.Upgrade);
        // Logging is configured before any later step writes to Log.
        InitLogger();
        UpgradeThreadPoolUtils.Init(DispatcherQueue.GetForCurrentThread());
        DispatcherQueue.GetForCurrentThread().ShutdownStarting += OnDispatcherQueueShutdownStarting;
    }

    private CancellationTokenSource _cancellationTokenSource;
    private void OnDispatcherQueueShutdownStarting(DispatcherQueue sender, DispatcherQueueShutdownStartingEventArgs args)
    {
        // Pending reports are flushed, then the dispatcher thread is blocked for 2 seconds before
        // shutdown continues.
        GetService<SensorsReporter>().Flush();
        Thread.Sleep(2000);
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        StartUpgrade();
    }

    private void StartUpgrade()
    {
        // The first element from GetCommandLineArgs is the program itself, so it is skipped.
        var cmds = Environment.GetCommandLineArgs().Skip(1).ToArray();
        StartUpgrade(ParseArguments(cmds));
    }

    /// <summary>
    /// Reads the update request from the arguments; creates no window.
    /// </summary>
    internal static MainUpgradeViewModel ParseArguments(string[] cmds)
    {
        var viewModel = new MainUpgradeViewModel();
        foreach (var arg in cmds)
        {
            // Each argument is a key and a value joined by the separator; one without a separator
            // gives a single part and is skipped. Unknown keys are ignored, and a repeated key
            // overwrites the earlier value.
            var parts = arg.Split(StringTable.GetString13());
            if (parts.Length < 2) continue;
            // Text fields rejoin every part after the key, so an argument key, separator, a,
            // separator, b restores the value a, separator, b; the MD5 and force flag keep only
            // the second part.
            if (parts[0] == StringTable.GetString14()) viewModel.VersionName = string.Join(StringTable.GetString13(), parts.Skip(1));
            else if (parts[0] == StringTable.GetString15()) viewModel.VersionDescription = string.Join(StringTable.GetString13(), parts.Skip(1));
            else if (parts[0] == StringTable.GetString16()) viewModel.DownloadUrl = string.Join(StringTable.GetString13(), parts.Skip(1));
            else if (parts[0] == StringTable.GetString17()) viewModel.FileMd5 = parts[1];
            else if (parts[0] == StringTable.GetString18()) viewModel.ForceUpgrade = parts[1].SafeBool();
            else if (parts[0] == StringTable.GetString19())
            {
                // httpDNS(HttpDNS) CommandLine
                var enabled = parts[1] == StringTable.GetString20() || parts[1].Equals(StringTable.GetString21(), StringComparison.OrdinalIgnoreCase);
                // The value enables HttpDNS if it matches either string-table token, the second
                // compared case-insensitively; any other value turns HttpDNS off.
                Log.Information(StringTable.GetString22(), enabled);
                if (enabled) HttpDnsManager.Init();
                else HttpDnsManager.SetOpen(false);
            }
            else if (parts[0] == StringTable.GetString23())
            {
                // CDN failover domain map. Payload is a base64-encoded JSON object:
                //   { "<apiHost>": ["backup.example.com", ...], ... }
                try
                {
                    // Converts URL-safe base64 to the standard alphabet, then pads with the
                    // separator string until the length is a multiple of four before decoding.
                    var base64 = parts[1].Replace('-', '+').Replace('_', '/');
                    while (base64.Length % 4 != 0) base64 += StringTable.GetString13();
                    var json = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(base64));
                    Log.Information(StringTable.GetString24(), json.Length);
                    var domainMap = Newtonsoft.Json.Linq.JObject.Parse(json);
                    var registry = GetService<CdnFailoverRegistry>();
                    foreach (var property in domainMap.Properties())
                    {
                        var host = property.Name?.Trim();
                        if (string.IsNullOrEmpty(host)) continue;
                        if (property.Value is not Newtonsoft.Json.Linq.JArray domains) continue;
                        var list = new System.Collections.Generic.List<string>();
                        foreach (var token in domains)
                        {
                            // Array elements become trimmed text and empty ones are dropped; hosts
                            // with blank names, non-array values or no remaining domains are
                            // skipped.
                            var value = token?.ToString()?.Trim();
                            if (!string.IsNullOrEmpty(value)) list.Add(value);
                        }
                        if (list.Count == 0) continue;
                        // Hosts registered before an exception stay registered; any decode, parse
                        // or register failure is only logged, and parsing moves on to the next
                        // argument.
                        registry.Register(host, list.ToArray());
                        Log.Information(StringTable.GetString25(), host, list.Count);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, StringTable.GetString26());
                }
            }
        }
        return viewModel;
    }

    private void StartUpgrade(MainUpgradeViewModel viewModel)
    {
        // An invalid request never shows a window and goes straight to Shutdown.
        if (viewModel.IsValid())
        {
            Mainwindow = new MainWindow(viewModel);
            Mainwindow.Title = StringTable.GetString27();
            Mainwindow.SetIcon(StringTable.GetString28());
            // 窗口不允许最大化、最小化，不允许调整大小
            Mainwindow.SetIsMaximizable(false);
            Mainwindow.SetIsMinimizable(false);
            Mainwindow.SetIsResizable(false);
            Mainwindow.SetWindowSize(640, 480);
            Mainwindow.CenterOnScreen();
            Mainwindow.Activate();
            GetService<SensorsReporter>().TrackAppLaunch();
            // The third value is one of two string-table entries, chosen by ForceUpgrade.
            GetService<SensorsReporter>().Track(StringTable.GetString29(), StringTable.GetString30(), viewModel.ForceUpgrade ? StringTable.GetString32() : StringTable.GetString31());
            viewModel.StartDownload(_cancellationTokenSource.Token);
        }
        else
        {
            this.Shutdown();
        }
    }


    public static T GetService<T>() where T : class
    {
        // An unregistered type resolves to null, which fails the pattern and throws
        // ArgumentException naming the type.
        if (AppHost.Services.GetService(typeof(T)) is not T service)
        {
            throw new ArgumentException($"{StringTable.GetString33()}{typeof(T)}{StringTable.GetString34()}");
        }

        return service;
    }

    public static T GetService<I, T>() where T : class
    {
        if (AppHost.Services.GetService(typeof(I)) is not T service)
        {
            throw new ArgumentException($"{StringTable.GetString33()}{typeof(T)}{StringTable.GetString34()}");
        }

        return service;
    }

    private void Shutdown()
    {
        // Cancels first so a running download is signalled to stop, then logs and flushes Serilog,
        // then ends the process with exit code 0.
        _cancellationTokenSource.Cancel();
        Exit();
        Environment.Exit(0);
    }

    private static void InitLogger()
    {
        Common.Helpers.LogHelper.InitLogger(StringTable.GetString35());
    }

    private static void Exit()
    {
        Log.Information(StringTable.GetString36());
        Log.CloseAndFlush();
    }
}
