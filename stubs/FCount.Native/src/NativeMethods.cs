// Stand-in for the native FCount analytics library that FCountWrapper.FCountClient calls (the
// library is not in the repository and no package serves it). Events are queued in memory and,
// on FlushEvents, appended to a local file in the data directory given to Initialize; nothing is
// sent anywhere.
using System.Collections.Generic;
using System.IO;

namespace FCountWrapper
{
    /// <summary>Receives the library's log lines (level, message).</summary>
    public delegate void NativeLogHandler(int level, string message);

    public static class NativeMethods
    {
        private static readonly object s_lock = new object();
        private static readonly List<string> s_pending = new List<string>();
        private static string s_eventsPath;
        private static NativeLogHandler s_log;

        /// <summary>Fails (false) when the data directory cannot be created.</summary>
        public static bool Initialize(string dataDir, NativeLogHandler logHandler)
        {
            lock (s_lock)
            {
                s_log = logHandler;
                try
                {
                    Directory.CreateDirectory(dataDir);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
                {
                    s_log?.Invoke(2, "init failed: " + ex.Message);
                    return false;
                }
                s_eventsPath = Path.Combine(dataDir, "fcount_events.log");
                s_log?.Invoke(0, "init " + dataDir);
                return true;
            }
        }

        public static void LogLaunchAppEvent()
        {
            Enqueue("launch_app");
        }

        public static void UserLogout()
        {
            Enqueue("user_logout");
        }

        public static void FlushEvents()
        {
            lock (s_lock)
            {
                if (s_pending.Count == 0)
                {
                    return;
                }
                if (s_eventsPath != null)
                {
                    File.AppendAllLines(s_eventsPath, s_pending);
                }
                s_pending.Clear();
            }
        }

        private static void Enqueue(string name)
        {
            lock (s_lock)
            {
                s_pending.Add(name);
            }
        }
    }
}
