using Common.Helpers;
using Serilog;

namespace JalvoRo
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            // Logging is set up before the window opens. The line after Run is logged only once
            // the message window has closed.
            LogHelper.InitLogger("ddnotification_.log");
            Application.Run(new MessageForm());
            Log.Information("last line");
        }
    }
}
