/*
 * Drives the ClipBuilder command-line program in-process through its assembly entry point and
 * checks exit codes and printed text. It covers the self-test, the encoder probe, dry runs in four
 * source modes, argument errors, the non-Windows encode stop and FFmpeg library discovery. Each
 * test instance gets a fresh temp folder holding an endcard image and an endcard JSON; the
 * constructor builds them and Dispose removes them. Run redirects both console streams around each
 * call, which relies on tests not running in parallel.
 */
using System.Reflection;
using ClipBuilder;
using Xunit;

namespace Client.Tests.ClipBuilder;

/// <summary>
/// Runs the CLI through its own entry point (Program.Main → MainEntry → OptionsParser) on input made
/// in a temp folder, and checks exit code and output. One class, so the console capture never overlaps.
/// </summary>
public class ClipBuilderCliTests : IDisposable
{
    /// <summary>
    /// Base64 image bytes; the constructor writes them to end.png so that options taking an image
    /// path point at a real file.
    /// </summary>
    private const string OnePixelPng =
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

    /// <summary>
    /// A new folder per test instance (xUnit builds one instance per test), deleted recursively in
    /// Dispose.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("clip-").FullName;
    private readonly string _png;
    private readonly string _json;
    private readonly string _out;

    public ClipBuilderCliTests()
    {
        _png = Path.Combine(_dir, "end.png");
        File.WriteAllBytes(_png, Convert.FromBase64String(OnePixelPng));
        _json = Path.Combine(_dir, "end.json");
        // A minimal endcard description with no layers; its .json extension is what gives the
        // dry-run and encode tests a JSON endcard.
        File.WriteAllText(_json, """{"width":1920,"height":1080,"background":"#000000","layers":[]}""");
        // Only a path: no test expects this file to be created.
        _out = Path.Combine(_dir, "out.mp4");
    }

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Returns the exit code plus everything written to stdout and stderr during one run of Main.
    /// </summary>
    private static (int Code, string Out, string Err) Run(params string[] args)
    {
        var oldOut = Console.Out;
        var oldErr = Console.Error;
        var stdout = new StringWriter();
        var stderr = new StringWriter();
        Console.SetOut(stdout);
        Console.SetError(stderr);
        try
        {
            // The entry point of the assembly that holds OptionsParser, which is the program's
            // Main, found by reflection.
            var main = typeof(OptionsParser).Assembly.EntryPoint!;
            // The string array is wrapped in an object array so it is passed as Main's single
            // argument rather than spread as several; the cast requires Main to return int.
            int code = (int)main.Invoke(null, new object[] { args })!;
            return (code, stdout.ToString(), stderr.ToString());
        }
        finally
        {
            // Restored in finally so that a throwing Main does not leave later tests writing into
            // a discarded StringWriter.
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
        }
    }

    [Fact]
    public void SelfTestPassesAllHeaderCases()
    {
        var r = Run("--self-test");

        Assert.Equal(0, r.Code);
        Assert.Contains("self-test PASSED (4/4)", r.Out);
    }

    [Fact]
    public void ProbeEncoderOffWindowsSaysSoWithExit1()
    {
        // Checked off Windows only; on Windows the test returns early and checks nothing.
        if (OperatingSystem.IsWindows()) return;

        var r = Run("--probe-encoder");

        Assert.Equal(1, r.Code);
        Assert.Contains("--probe-encoder is Windows-only", r.Err);
    }

    [Theory]
    [InlineData("shm", "# placeholder SHM header")]
    [InlineData("input", "endcard is .json")]
    [InlineData("image", "loop=loop=59:size=1:start=0[v0]")]
    [InlineData("hwnd", "[in0]scale=640:360:")]
    public void DryRunPrintsPlanAndGraphInEachMode(string mode, string expected)
    {
        // Each mode gets its own source options; shm, image and hwnd pass --duration, and hwnd
        // adds an explicit 640x360 size that appears in the expected scale filter.
        string[] source = mode switch
        {
            "shm" => new[] { "--shm", "wp_share", "--duration", "5", "--endcard", _png },
            "input" => new[] { "--input", Path.Combine(_dir, "clip.mp4"), "--endcard", _json },
            "image" => new[] { "--image", _png, "--duration", "2", "--endcard", _png },
            _ => new[] { "--hwnd", "0x1A2B", "--duration", "4", "--width", "640", "--height", "360", "--endcard", _png },
        };

        // --out and --dry-run are appended in every mode, so the plan is printed without loading
        // native code.
        var r = Run(source.Concat(new[] { "--out", _out, "--dry-run" }).ToArray());

        Assert.Equal(0, r.Code);
        Assert.Contains("# filter graph descriptor:", r.Out);
        Assert.Contains(expected, r.Out);
        Assert.Contains("# output: " + _out, r.Out);
        Assert.Contains("dry-run complete, native DLL not loaded", r.Err);
        // A dry run must not produce the output file.
        Assert.False(File.Exists(_out));
    }

    [Theory]
    [InlineData("--input a.mp4 --endcard e.png --out o.mp4 --warmup", "unknown option --warmup")]
    [InlineData("--input a.mp4 --endcard e.png", "missing required option --out")]
    [InlineData("--input a.mp4 --out o.mp4", "missing required option --endcard")]
    [InlineData("--hwnd 0x1A2B --endcard e.png --out o.mp4", "missing required option --duration > 0 (required in --hwnd mode)")]
    public void ArgumentErrorsPrintUsageWithExit2(string args, string message)
    {
        // Splitting on spaces gives the argument tokens; none of the cases contain quoted values.
        var r = Run(args.Split(' '));

        Assert.Equal(2, r.Code);
        // The expected text has no space after the colon, and the usage text must follow,
        // recognised by its --hwnd line.
        Assert.Contains("ERROR:" + message, r.Err);
        Assert.Contains("--hwnd <handle>", r.Err);
    }

    [Fact]
    public void EncodeOffWindowsStopsBeforeLoadingNativeLibrariesWithExit1()
    {
        if (OperatingSystem.IsWindows()) return;

        // The input clip path is never written to disk.
        var r = Run("--input", Path.Combine(_dir, "clip.mp4"), "--endcard", _json, "--out", _out);

        Assert.Equal(1, r.Code);
        Assert.Contains("endcard kind = Json", r.Err);
        Assert.Contains("SolteBex is Windows-only (h264_mf + GDI+ + named SHM)", r.Err);
        Assert.False(File.Exists(_out));
    }

    [Fact]
    public void FFmpegBootstrapNamesTheMissingLibraries()
    {
        // The folder the bootstrap is expected to search, relative to the test binaries.
        var dllDir = Path.Combine(AppContext.BaseDirectory, "thirdparty", "ffmpeg-7.x", "x64");
        // With no DLLs present, the message lists the missing libraries and the folder that was
        // searched.
        var ex = Assert.Throws<FileNotFoundException>(FFmpegBootstrap.Initialize);
        Assert.Contains("avcodec-61.dll, avformat-61.dll, avutil-59.dll", ex.Message);
        Assert.Contains(dllDir, ex.Message);

        // All six files present but not loadable (not FFmpeg 7.1 for this platform): the bindings
        // name the library that failed instead of a bare NotSupportedException.
        Directory.CreateDirectory(dllDir);
        try
        {
            // Zero-byte files: present under the expected names but not loadable.
            foreach (var dll in new[] { "avcodec-61", "avformat-61", "avutil-59", "swscale-8", "swresample-5", "avfilter-10" })
                File.WriteAllBytes(Path.Combine(dllDir, dll + ".dll"), Array.Empty<byte>());

            var load = Assert.Throws<DllNotFoundException>(FFmpegBootstrap.Initialize);
            // The load failure names avutil and the folder rather than giving a bare error.
            Assert.Contains("Unable to load DLL 'avutil.59 under " + dllDir, load.Message);
        }
        finally
        {
            // Removes the whole thirdparty tree so that later runs see the missing-library case
            // again.
            Directory.Delete(Path.Combine(AppContext.BaseDirectory, "thirdparty"), true);
        }
    }
}
