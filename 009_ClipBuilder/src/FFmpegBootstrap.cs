using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using FFmpegApi = FFmpeg.AutoGen.ffmpeg;

namespace ClipBuilder;

/// <summary>
/// Resolves FFmpeg (avcodec-61 / avformat-61 / avutil-59 / swscale-8 /
/// swresample-5 / avfilter-10 DLLs, BtbN LGPL shared build 7.x x64) and then
/// triggers ffmpeg-autogen's DynamicallyLoadedBindings.Initialize().
///
/// DLL lookup order:
///   1. Same directory as the executable.
///   2. thirdparty/ffmpeg-7.x/x64/ off the executable directory.
///
/// ffmpeg-autogen requires an explicit call to Initialize() before any
/// P/Invoke into FFmpeg; this wrapper centralises that.
/// </summary>
internal static class FFmpegBootstrap
{
    /// <summary>
    /// All six must sit in one directory; a directory missing any of them is skipped as a whole, so
    /// a partial copy beside the executable falls through to the thirdparty path.
    /// </summary>
    private static readonly string[] RequiredDlls =
    {
        "avcodec-61.dll",
        "avformat-61.dll",
        "avutil-59.dll",
        "swscale-8.dll",
        "swresample-5.dll",
        "avfilter-10.dll",
    };

    /// <summary>
    /// Not thread-safe: concurrent first calls can both run the load sequence. Set only after every
    /// step succeeds, so a throw leaves the next call free to retry.
    /// </summary>
    private static bool _initialized;

    /// <summary>
    /// Must be the same managed delegate kept alive for the process lifetime;
    /// otherwise the native function pointer handed to libavutil dangles.
    /// </summary>
    private static av_log_set_callback_callback? _logCallback;

    public static void Initialize()
    {
        if (_initialized) return;

        // Throws FileNotFoundException before anything is loaded, so a failed lookup leaves no
        // half-bound state behind.
        string dir = ResolveDllDir();
        FFmpegApi.RootPath = dir;
        // A library that fails to load is reported by name (DllNotFoundException "Unable to load
        // DLL 'avutil.59 under <dir>'") instead of a bare NotSupportedException on the first call.
        DynamicallyLoadedBindings.ThrowErrorIfFunctionNotFound = true;
        // RootPath must be assigned before this call, because the bindings resolve each library
        // from that directory when they load.
        DynamicallyLoadedBindings.Initialize();
        // Installed before any further libav call so that warnings raised from here on already
        // reach Log.
        InstallLogCallback();

        // Keep the libav level at WARNING so only Warn/Error events reach
        // our Log layer.
        FFmpegApi.av_log_set_level(
            FFmpegApi.AV_LOG_WARNING);

        Log.Info($"FFmpeg loaded from {dir}");
        Log.Info($"  av_version_info     = {FFmpegApi.av_version_info()}");
        Log.Info($"  avcodec_version()   = 0x{FFmpegApi.avcodec_version():X}");
        Log.Info($"  avformat_version()  = 0x{FFmpegApi.avformat_version():X}");
        Log.Info($"  avfilter_version()  = 0x{FFmpegApi.avfilter_version():X}");

        // Reached only when loading, logging and version queries all succeeded.
        _initialized = true;
    }

    /// <summary>
    /// Only checks for files on disk; it loads nothing and does not require Initialize to have run.
    /// </summary>
    public static bool IsDllPresent()
    {
        return TryResolveDllDir(out _);
    }

    public static unsafe void EnsureEncoderAvailable(string name)
    {
        // Needs Initialize first, since the lookup is a P/Invoke into avcodec.
        AVCodec* codec = FFmpegApi.avcodec_find_encoder_by_name(name);
        if (codec == null)
            throw new InvalidOperationException($"encoder '{name}' not available");
        Log.Info($"FFmpegBootstrap: encoder '{name}' available");
    }

    private static string ResolveDllDir()
    {
        if (TryResolveDllDir(out string dir))
            return dir;

        string baseDir = AppContext.BaseDirectory;
        string devDir = Path.Combine(baseDir, "thirdparty", "ffmpeg-7.x", "x64");
        // Lists only what is absent from the executable directory; the thirdparty directory is
        // named in the message but not itemised.
        string missing = string.Join(", ",
            RequiredDlls.Where(d => !File.Exists(Path.Combine(baseDir, d))));

        throw new FileNotFoundException(
            $"FFmpeg DLLs not found. Looked in:\n" +
            $"  1. {baseDir}\n" +
            $"  2. {devDir}\n" +
            $"Missing in baseDir: {missing}\n" +
            $"Download BtbN LGPL shared 7.x build (see thirdparty/README.md) " +
            $"and place 6 DLLs into the exe directory or thirdparty/ffmpeg-7.x/x64/.");
    }

    private static bool TryResolveDllDir(out string dir)
    {
        string baseDir = AppContext.BaseDirectory;
        if (AllDllsPresent(baseDir))
        {
            dir = baseDir;
            return true;
        }

        string devDir = Path.Combine(baseDir, "thirdparty", "ffmpeg-7.x", "x64");
        if (AllDllsPresent(devDir))
        {
            dir = devDir;
            return true;
        }

        dir = null!;
        return false;
    }

    private static bool AllDllsPresent(string dir)
    {
        if (!Directory.Exists(dir)) return false;
        foreach (string dll in RequiredDlls)
            if (!File.Exists(Path.Combine(dir, dll))) return false;
        return true;
    }
    private static unsafe void InstallLogCallback()
    {
        _logCallback = LogCallback;
        FFmpegApi.av_log_set_callback(_logCallback);
    }

    private static unsafe void LogCallback(void* avcl, int level, string? fmt, byte* vl)
    {
        // Drops anything more verbose than the current libav level, which Initialize sets to
        // WARNING, before any formatting work.
        if (level > FFmpegApi.av_log_get_level()) return;

        try
        {
            const int LINE_SIZE = 1024;
            byte* lineBuf = stackalloc byte[LINE_SIZE];
            int printPrefix = 1;

            // Writes at most LINE_SIZE bytes including the terminator, so longer messages arrive
            // truncated instead of overrunning the stack buffer.
            FFmpegApi.av_log_format_line2(avcl, level, fmt, vl, lineBuf,
                                          LINE_SIZE, &printPrefix);

            string? text = Marshal.PtrToStringAnsi((IntPtr)lineBuf);
            if (text is null) return;
            // libav lines usually carry their own newline, and a line holding only that newline is
            // dropped below.
            text = text.TrimEnd('\r', '\n');
            if (string.IsNullOrEmpty(text)) return;

            string prefixed = "[av] " + text;
            // Lower libav levels are more severe, so the checks go from most to least severe.
            if (level <= FFmpegApi.AV_LOG_ERROR)        Log.Error(prefixed);
            else if (level <= FFmpegApi.AV_LOG_WARNING)  Log.Warn(prefixed);
            else                                         Log.Info(prefixed);
        }
        catch
        {
            // Never let a managed exception escape into libav; that path is
            // not defined behaviour and the runtime turns it into a crash.
        }
    }
}
