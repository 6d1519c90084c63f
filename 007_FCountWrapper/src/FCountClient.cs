/*
 * Exposes a native library through a managed object with a one-way lifecycle. Initialize must
 * succeed before the launch-event, logout and flush calls reach native code, and every call
 * becomes a no-op once the object is disposed. Disposal flushes native events one time and then
 * marks the object disposed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace FCountWrapper
{
    public class FCountClient : IDisposable
    {
        private bool _initialized;
        private bool _disposed;
        /// <summary>
        /// Static, so it is shared by all instances, and each Initialize call that passes its guard
        /// replaces the previous reference.
        /// </summary>
        private static NativeLogHandler s_nativeLog;

        public FCountClient()
        {
            _initialized = false;
            _disposed = false;
        }

        /// <summary>
        /// Registers the native log callback (held in s_nativeLog so it stays alive while the native
        /// side keeps it) and initialises the native library once. Ignored after disposal.
        /// </summary>
        public bool Initialize(string dataDir, NativeLogHandler logHandler)
        {
            if (!_disposed && !_initialized)
            {
                s_nativeLog = logHandler;
                // A false result leaves _initialized false, so a later call tries again.
                _initialized = NativeMethods.Initialize(dataDir, s_nativeLog);
            }
            return _initialized;
        }

        private void ReleaseNative()
        {
            if (!_disposed)
            {
                NativeMethods.FlushEvents();
                // Set after the flush, so repeated Dispose calls flush only once.
                _disposed = true;
            }
        }

        public void LogLaunchAppEvent()
        {
            if (!_disposed && _initialized)
            {
                NativeMethods.LogLaunchAppEvent();
            }
        }

        public void UserLogout()
        {
            if (!_disposed && _initialized)
            {
                NativeMethods.UserLogout();
            }
        }

        public void Flush()
        {
            if (!_disposed && _initialized)
            {
                NativeMethods.FlushEvents();
            }
        }

        public bool IsInitialized => _initialized;
        public bool IsDisposed => _disposed;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose() passes true, so that call is what releases native state.
            if (disposing)
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
