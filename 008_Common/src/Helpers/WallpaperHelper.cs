using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Serilog;

namespace Common.Helpers;

public class WallpaperHelper
{
    /// <summary>
    /// Entries are matched against Path.GetExtension output after ToLowerInvariant, so they only
    /// match when written in lowercase with the leading dot.
    /// </summary>
    private static readonly string[] EncryptableExtensions = [
        Resources.StringTable.StringAt514(),
        Resources.StringTable.StringAt515(),
        Resources.StringTable.StringAt516(),
        Resources.StringTable.StringAt517(),
    ];

    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall)]
    public static extern IntPtr MacAddress();

    [DllImport(@"WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall)]
    public static extern IntPtr EncryptToken();

    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern bool DecryptToken(string encryptData);

    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall)]
    public static extern bool FreeCString(IntPtr encryptData);

    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern bool VerifySignature([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)]
        string[] fileList, int count);

    // Decrypt an encrypted image container file and return bytes. Caller should
    // later free the memory pointed by returned pointer via FreeCString.
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern IntPtr DecryptImageFile(string file, string wallpaperId, out int length);

    // Decrypt an encrypted HTML container file and return the original HTML bytes.
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern IntPtr DecryptHtmlFile(string file, string wallpaperId, out int length);

    // Encrypt an existing HTML file. Returns true on success.
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern bool EncryptHtmlFile(string file, string wallpaperId);

    // Encrypt raw HTML bytes and return an encrypted container.
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern IntPtr EncryptHtmlBytes([MarshalAs(UnmanagedType.LPArray)] byte[] plain, int plainLen,
        string wallpaperId,
        out int outLen);

    /// <summary>
    /// Configures the Sentry SDK using the native WallpaperHelper implementation.
    /// </summary>
    /// <param name="envs">Array containing initialization parameters such as DSN, database path, release, and environment.</param>
    /// <param name="count">Number of items contained in <paramref name="envs" />.</param>
    /// <returns>Result code reported by the native library.</returns>
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int InitSentry([In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)]
        string[] envs,
        int count);

    /// <summary>
    /// Populates the Sentry scope with device and environment information.
    /// </summary>
    /// <param name="envs">Array containing scope entries such as process, CPU, GPU, device ID, version, and user ID.</param>
    /// <param name="count">Number of items contained in <paramref name="envs" />.</param>
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void InitSentryScope([In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)]
        string[] envs,
        int count);

    /// <summary>
    /// Determines whether the specified folder resides on an SSD-backed volume.
    /// </summary>
    /// <param name="folder">Target folder path whose drive type is inspected.</param>
    /// <returns><c>true</c> if the drive is an SSD; otherwise <c>false</c>.</returns>
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern bool IsSSD(string folder);

    /// <summary>
    /// Retrieves the drive type of the specified folder.
    /// </summary>
    /// <param name="folder">Target folder path whose drive type is inspected.</param>
    /// <returns>Drive type code reported by the native library.</returns>
    [DllImport("WallpaperHelper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public static extern int DriveType(string folder);

    /// <summary>
    /// Returns how many files the native call reported as encrypted. Files with other extensions,
    /// files where the call returns false, and files that throw are left out of the count. One file
    /// throwing is logged and does not stop the loop.
    /// </summary>
    public static int EncryptHtmlDirectory(string dir, string wallpaperId)
    {
        int encrypted = 0;
        // Searches every subdirectory. An error from Directory.GetFiles, such as a missing dir, is
        // outside the try and reaches the caller.
        var files = Directory.GetFiles(dir, Resources.StringTable.StringAt507(), SearchOption.AllDirectories);
        foreach (var file in files)
        {
            var fileLower = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(EncryptableExtensions, fileLower) < 0)
            {
                continue;
            }

            try
            {
                var result = EncryptHtmlFile(file, wallpaperId);
                if (result)
                {
                    encrypted++;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, Resources.StringTable.StringAt508(), file);
            }
        }

        return encrypted;
    }

    public static string MacAddressStr()
    {
        // The native string is copied into managed memory before FreeCString. Reading it after the
        // free would read released memory.
        var macPtr = MacAddress();
        if (macPtr == IntPtr.Zero)
        {
            // A zero pointer gets the fallback string, and nothing is freed on this path.
            return Resources.StringTable.StringAt62();
        }

        var ret = Marshal.PtrToStringAnsi(macPtr)!;
        FreeCString(macPtr);
        return ret;
    }

    public static string EncryptTokenStr()
    {
        var ptr = EncryptToken();
        if (ptr == IntPtr.Zero)
        {
            return Resources.StringTable.StringAt62();
        }

        var ret = Marshal.PtrToStringAnsi(ptr)!;
        FreeCString(ptr);
        return ret;
    }

    /// <summary>
    /// The count passed is always the array length, so the native side reads exactly that many
    /// paths. An empty list passes zero.
    /// </summary>
    public static bool SafeVerifySignatures(List<string> files)
    {
        var strArray = files.ToArray();
        return VerifySignature(strArray, strArray.Length);
    }

    public static bool VerifyFilesSignagures()
    {
        // Checks the app, launcher and UI binaries in one native call. The result is logged either
        // way and returned unchanged.
        var result = SafeVerifySignatures([
            LauncherHelper.RootAppPath(),
            LauncherHelper.RootLauncherPath(),
            LauncherHelper.RootUIPath(),
        ]);

        if (result)
        {
            Log.Information(Resources.StringTable.StringAt509());
            return result;
        }

        Log.Information(Resources.StringTable.StringAt510());
        return result;
    }

    public static string FakeWallpaperId()
    {
        // Random on every call. The format string must produce at least 24 characters, or the
        // range throws.
        var wallpaperId = Guid.NewGuid().ToString(Resources.StringTable.StringAt172())[..24];
        return wallpaperId;
    }

    /// <summary>
    /// Deterministic: the same path, device and user always give the same id. If each byte formats
    /// to two characters, the 16-byte MD5 hash gives 32 characters and the first 24 are kept.
    /// </summary>
    public static string FakeWallpaperId(string filePath, string deviceId, string userId)
    {
        using var md5 = MD5.Create();
        var separator = Resources.StringTable.StringAt511();
        // The separator keeps field boundaries apart, so "ab"+"c" and "a"+"bc" hash differently,
        // as long as the fields do not contain it.
        var hash = md5.ComputeHash(Encoding.UTF8.GetBytes($"{filePath}{separator}{deviceId}{separator}{userId}"));
        var sb = new StringBuilder(32);
        foreach (var b in hash)
        {
            sb.Append(b.ToString(Resources.StringTable.StringAt88()));
        }

        return sb.ToString()[..24];
    }

    /// <summary>
    /// Converts a native pointer to a managed byte array. The caller must free the pointer afterwards.
    /// </summary>
    /// <param name="ptr">Pointer that references native memory.</param>
    /// <param name="length">Length value that reports the native buffer size.</param>
    /// <returns>Managed byte array or <c>null</c> when the input is invalid.</returns>
    public static byte[]? IntPtrToBytes(IntPtr ptr, int length)
    {
        if (ptr == IntPtr.Zero)
        {
            return null;
        }

        if (length <= 0)
        {
            return null;
        }

        var bytes = new byte[length];
        Marshal.Copy(ptr, bytes, 0, length);
        return bytes;
    }


    /// <summary>
    /// Attempts to decrypt an encrypted image file and returns the original bytes when successful.
    /// </summary>
    /// <param name="path">Encrypted container path.</param>
    /// <param name="wallpaperId">Identifier used to derive the decryption key.</param>
    /// <returns>Decrypted bytes or <c>null</c> if decryption fails.</returns>
    public static byte[]? TryDecryptImageFile(string path, string wallpaperId)
    {
        var length = 0;
        // The bytes are copied before the buffer is freed. null comes back when the pointer is
        // zero or the reported length is not positive.
        var ptr = DecryptImageFile(path, wallpaperId, out length);
        var bytes = IntPtrToBytes(ptr, length);
        FreeCString(ptr);
        return bytes;
    }

    /// <summary>
    /// 尝试将加密的 HTML 容器解密为原始 HTML 字节。
    /// </summary>
    public static byte[]? TryDecryptHtmlFile(string path, string wallpaperId)
    {
        var length = 0;
        var ptr = DecryptHtmlFile(path, wallpaperId, out length);
        var bytes = IntPtrToBytes(ptr, length);
        FreeCString(ptr);
        return bytes;
    }

    /// <summary>
    /// 尝试加密 HTML 文件。
    /// </summary>
    public static bool TryEncryptHtmlFile(string path, string wallpaperId)
    {
        // Exceptions from the native call are logged and turned into false, so callers only see a
        // bool.
        try
        {
            return EncryptHtmlFile(path, wallpaperId);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, Resources.StringTable.StringAt512(), path);
            return false;
        }
    }

    /// <summary>
    /// 将原始 HTML 字节加密为容器。
    /// </summary>
    public static byte[]? TryEncryptHtmlBytes(byte[] plain, string wallpaperId)
    {
        // A null input returns null without calling native code.
        if (plain == null)
        {
            return null;
        }

        IntPtr ptr = IntPtr.Zero;
        try
        {
            var outLen = 0;
            // A null wallpaperId is passed as an empty string.
            ptr = EncryptHtmlBytes(plain, plain.Length, wallpaperId ?? string.Empty, out outLen);
            if (ptr == IntPtr.Zero || outLen <= 0)
            {
                return null;
            }

            var bytes = new byte[outLen];
            Marshal.Copy(ptr, bytes, 0, outLen);
            return bytes;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, Resources.StringTable.StringAt513(), plain?.Length ?? 0);
            return null;
        }
        finally
        {
            // Runs on every path, including the early return when a non-zero pointer comes back
            // with a non-positive length. That buffer is still freed.
            if (ptr != IntPtr.Zero)
            {
                try
                {
                    // A failure while freeing is swallowed, so it cannot replace the value already
                    // being returned.
                    FreeCString(ptr);
                }
                catch
                {
                    /* ignore */
                }
            }
        }
    }

    /// <summary>
    /// Initializes the Sentry SDK via the native helper library.
    /// </summary>
    public static int InitNativeSentry(SentryInitParams param)
    {
        // The native side reads these by position: DSN, database path, release, environment.
        // Reordering changes what each value means there.
        var envs = new[] { param.Dsn, param.DataBasePath, param.Release, param.Enviroment };
        var result = InitSentry(envs, envs.Length);
        return result;
    }

    /// <summary>
    /// Populates the Sentry scope with environment and device context.
    /// </summary>
    public static void InitNativeSentryScope(SentryScopeParams param)
    {
        // Positional as well: process, CPU, GPU, device id, version, user id.
        var envs = new[] { param.Process, param.CPU, param.GPU, param.DeviceId, param.DevVersion, param.UserId };
        InitSentryScope(envs, envs.Length);
    }
}
