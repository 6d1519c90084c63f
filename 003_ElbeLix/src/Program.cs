using System.Windows.Forms;
using Common.Helpers;
using Common.Models;
using Common.Utils;

namespace ElbeLix;

internal static class Program
{
    /// <summary>
    /// The server process: logging first (BackgroundController.InitializeLogger), then the command
    /// line as ServerArgs, the App with the UI thread's WinForms context, the controller's start
    /// stages, and the message loop. The loop ends through App.ExitApplication, after the shutdown
    /// steps.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        var startTimestamp = TimeUtils.TimeStamp();
        BackgroundController.InitializeLogger();
        var serverArgs = ServerArgs.FromCmdArgs(CmdArgs.Parse(args));
        Application.SetHighDpiMode(HighDpiMode.PerMonitorV2);
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        var app = new App(startTimestamp, SynchronizationContext.Current, Application.ExitThread);
        app.Start(serverArgs);
        Application.Run();
        Environment.Exit(0);
    }
}
