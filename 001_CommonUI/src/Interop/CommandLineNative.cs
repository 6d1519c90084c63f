/*
 * Splits a raw command line into arguments with the Windows shell parser and copies each native
 * string into a managed array before freeing the native block. Any failure is logged and ends in a
 * fallback array. The second class adds byte-array JSON extension helpers built on
 * System.Text.Json with one shared options object.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Resources;

namespace Interop
{
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class CommandLineNative
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        public static string[] SplitCommandLine(string commandLine)
        {
            var ptr = IntPtr.Zero;
            try
            {
                ptr = CommandLineToArgvW(commandLine, out var argCount);
                // A zero pointer means parsing failed, and throwing sends control to the catch,
                // which logs the error and falls through to the fallback return.
                if (ptr == IntPtr.Zero) throw new System.ComponentModel.Win32Exception();
                var args = new string[argCount];
                for (var i = 0; i < argCount; i++)
                {
                    // The native result is an array of pointers, so the i-th entry sits at i times
                    // the pointer size, for example at offset 16 for i = 2 in a 64-bit process.
                    var argPtr = Marshal.ReadIntPtr(ptr, i * Marshal.SizeOf(typeof(IntPtr)));
                    args[i] = Marshal.PtrToStringUni(argPtr);
                }
                return args;
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, TextResources.GetText252());
            }
            finally
            {
                // This runs on both success and failure, and one call releases the whole block
                // because the argument strings live inside it.
                LocalFree(ptr);
            }
            // This is reached only after an exception, and it returns a one-element array whose
            // single element is null.
            return new string[1];
        }
        public delegate IntPtr ArgvCallback(HookCode hook_code, IntPtr w_param, IntPtr l_param, out bool handled);
    }
}
namespace Interop {
    internal static class JsonExtensions
    {
        /// <summary>
        /// With no naming policy, JSON names match the C# property names exactly. Trailing commas
        /// are accepted when reading.
        /// </summary>
        static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new System.Text.Json.JsonSerializerOptions()
        {
            PropertyNamingPolicy=null,
            AllowTrailingCommas=true
        };
        internal static byte[] ToJsonBytes<T>(this T value)
        {
            return System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(value, JsonOptions);
        }
        internal static T FromJsonBytes<T>(this byte[] bytes)
        {
            return System.Text.Json.JsonSerializer.Deserialize<T>(bytes, JsonOptions);
        }
    }
}
