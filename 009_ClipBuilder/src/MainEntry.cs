/*
 * Entry point that turns the command line into a process exit code. It handles a self-test, an
 * encoder probe, a dry run that prints a filter-graph description, and four Windows-only encode
 * modes: shared memory, video file, still image and window capture. Each encode mode arms
 * cancellation from Ctrl+C and an optional named event, then initializes FFmpeg and resolves an
 * even-sized canvas. It then builds a FilterGraph and an EncoderSink and moves frames from a
 * source through the graph into the encoder. Every mode except image mode then composes one
 * endcard frame from the last main frame and repeats it. FinishOutput returns 0 and prints the
 * output path, or deletes the output and returns 130 when cancelled.
 */
using System.Diagnostics;
using FFmpeg.AutoGen;

namespace ClipBuilder;

/// <summary>
/// Holds no fields, so all pipeline state lives in locals of the mode runner that is active.
/// </summary>
internal static class MainEntry
{
    /// <summary>
    /// Returns the exit code: the self-test or probe result, 0 on success, 130 on cancellation. The
    /// two special flags are recognized only when they are the sole argument, and they return
    /// before any option parsing.
    /// </summary>
    public static int Run(string[] args)
    {
        // Appends "+dirty" to the commit when the build flag says the working tree had changes.
        Log.Info($"SolteBex build={ThisAssembly.Git.Commit}{(ThisAssembly.Git.IsDirty ? "+dirty" : "")} date={ThisAssembly.Git.CommitDate}");

        if (args.Length == 1 && args[0] == "--self-test")
        {
            return SelfTestRunner.Run();
        }
        if (args.Length == 1 && args[0] == "--probe-encoder")
        {
            if (!OperatingSystem.IsWindows())
                throw new InvalidOperationException("--probe-encoder is Windows-only");
            return EncoderProbe.RunProbeChild();
        }

        var options = OptionsParser.Parse(args);
        Log.Info("SolteBex starting with options:");
        // The option summary goes to stderr; stdout carries the dry-run listing or, on success,
        // the single output-path line.
        Console.Error.Write(OptionsParser.Describe(options));

        // The kind is decided from the file extension alone, before any file is opened.
        var endcardKind = ResolveEndcardKind(options.EndcardPath);
        Log.Info($"endcard kind = {endcardKind} (path={options.EndcardPath})");

        // The dry run returns before the Windows check and before FFmpeg is initialized, so it
        // runs on any OS.
        if (options.DryRun)
        {
            return RunDryRun(options, endcardKind);
        }

        if (!OperatingSystem.IsWindows())
            throw new InvalidOperationException(
                "SolteBex is Windows-only (h264_mf + GDI+ + named SHM)");

        // This catch covers cancellation that surfaces as an exception. Cancellation seen by
        // polling the token reaches FinishOutput instead, and both paths delete the output and
        // return 130.
        try
        {
            return options.Mode switch
            {
                InputMode.Shm   => RunShmMode(options, endcardKind),
                InputMode.Input => RunInputMode(options, endcardKind),
                InputMode.Image => RunImageMode(options, endcardKind),
                InputMode.Hwnd  => RunHwndMode(options, endcardKind),
                _ => throw new InvalidOperationException($"unknown InputMode {options.Mode}"),
            };
        }
        catch (OperationCanceledException)
        {
            Log.Info($"cancelled (exception path): deleting incomplete output '{options.OutputPath}'");
            TryDelete(options.OutputPath);
            return 130;
        }
    }

    /// <summary>
    /// ".json" in any letter case gives Json. Any other extension, or none, gives Image.
    /// </summary>
    public static EndcardKind ResolveEndcardKind(string path)
    {
        var ext = Path.GetExtension(path);
        return string.Equals(ext, ".json", StringComparison.OrdinalIgnoreCase)
            ? EndcardKind.Json
            : EndcardKind.Image;
    }

    /// <summary>
    /// Uses 1920x1080 at 30 fps for any value not given on the command line. The stride printed for
    /// RGBA8 is width*4, e.g. 1920 gives 7680. The GOP is printed as fps*2, i.e. two seconds of
    /// frames. A JSON endcard path is passed through unrendered, with only a note printed.
    /// </summary>
    private static int RunDryRun(Options o, EndcardKind endcardKind)
    {
        int width = o.Width ?? 1920;
        int height = o.Height ?? 1080;
        int fps = o.Fps ?? 30;

        if (o.Mode == InputMode.Shm)
        {
            Console.WriteLine("# placeholder SHM header (dry-run):");
            Console.WriteLine($"  width={width} height={height} fps={fps} format=RGBA8 stride={width * 4}");
        }

        string endcardPath = o.EndcardPath;
        if (endcardKind == EndcardKind.Json)
        {
            Console.WriteLine("# (note: endcard is .json, runtime will render to a tmp PNG before feeding the graph)");
        }

        Console.WriteLine();
        Console.WriteLine("# filter graph descriptor:");
        Console.WriteLine(BuildDryRunDescriptor(o, endcardPath, width, height, fps));
        Console.WriteLine();
        Console.WriteLine("# encoder:");
        Console.WriteLine($"  name=h264_mf pix_fmt=NV12 bitrate={o.Bitrate}kbps gop={fps * 2} fps={fps}");
        Console.WriteLine("# output: " + Path.GetFullPath(o.OutputPath));
        Log.Info("dry-run complete, native DLL not loaded");
        return 0;
    }

    /// <summary>
    /// The main input is scaled to fit inside the canvas keeping its aspect ratio, padded black and
    /// centered, and converted to yuv420p with square pixels. The endcard gets the same chain. The
    /// loop count is frames minus one because loop repeats the single frame after its first output:
    /// 3 s at 30 fps gives loop=89, i.e. 90 frames. Negative results are clamped to 0.
    /// </summary>
    private static string BuildDryRunDescriptor(Options o, string endcardPath, int width, int height, int fps)
    {
        var sb = new System.Text.StringBuilder();

        string mainScale = $"scale={width}:{height}:force_original_aspect_ratio=decrease:flags=lanczos," +
                           $"pad={width}:{height}:(ow-iw)/2:(oh-ih)/2:black,format=yuv420p,setsar=1";

        int endcardLoopFrames = Math.Max(0, o.EndcardDuration * fps - 1);

        string escapedEndcard = EscapeMoviePath(endcardPath);
        // Image mode reads the main picture through a movie source and loops it for Duration
        // seconds. The other modes use the [in0] label for frames fed in from code.
        if (o.Mode == InputMode.Image)
        {
            int mainLoopFrames = Math.Max(0, o.Duration * fps - 1);
            string escapedMain = EscapeMoviePath(o.ImagePath);
            sb.Append($"movie='{escapedMain}',{mainScale},loop=loop={mainLoopFrames}:size=1:start=0[v0];");
        }
        else
        {
            sb.Append($"[in0]{mainScale}[v0];");
        }
        sb.Append($"movie='{escapedEndcard}',{mainScale},loop=loop={endcardLoopFrames}:size=1:start=0[v1];");

        // Main frames play first, then the endcard frames.
        sb.Append("[v0][v1]concat=n=2:v=1:a=0[vcat];");

        // With a watermark, it is overlaid on the joined stream at the given position before
        // conversion to nv12. Without one, the stream is converted straight to nv12.
        if (!string.IsNullOrEmpty(o.WatermarkPath))
        {
            string escapedWm = EscapeMoviePath(o.WatermarkPath);
            sb.Append($"movie='{escapedWm}'[wm];");
            sb.Append($"[vcat][wm]overlay={o.WatermarkX}:{o.WatermarkY}:format=auto,format=nv12[out]");
        }
        else
        {
            sb.Append("[vcat]format=nv12[out]");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Prepares a path for use inside movie='...' in the descriptor.
    /// </summary>
    private static string EscapeMoviePath(string p)
    {
        // Backslashes are turned into forward slashes first, so a Windows path has none left to
        // escape. Colons are escaped because they would otherwise end the option inside
        // movie='...', e.g. C:\a becomes C\:/a. A quote closes the outer quotes, adds the
        // option-escaped quote and reopens them.
        string fwd = p.Replace('\\', '/');

        var sb = new System.Text.StringBuilder(fwd.Length + 8);
        foreach (char c in fwd)
        {
            if (c == '\'')
            {
                // One quote becomes five characters.
                sb.Append("\\'\\''");
                continue;
            }
            if (c == ':' || c == '\\')
            {
                sb.Append('\\');
            }
            sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Waits for the shared-memory header, then takes the canvas from the command line or the
    /// header, and the fps from the command line or the header. The source scales each frame to the
    /// canvas, and the main graph expects YUV420P.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static unsafe int RunShmMode(Options o, EndcardKind endcardKind)
    {
        var mainSw = Stopwatch.StartNew();

        using var cts = new System.Threading.CancellationTokenSource();
        // Setting e.Cancel keeps the process alive on Ctrl+C, so the loop can stop and the output
        // can be removed by FinishOutput.
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            cts.Cancel();
        };
        HookCancelEvent(o.CancelEventName, cts);

        // Initialization and the h264_mf check happen before the wait for the header.
        FFmpegBootstrap.Initialize();
        FFmpegBootstrap.EnsureEncoderAvailable("h264_mf");

        // Blocks until the header is available. The token lets Ctrl+C or the cancel event end the
        // wait.
        var header = ShmReader.WaitForHeader(o.ShmName, cts.Token);
        var (canvasW, canvasH) = ResolveCanvas(o.Width, o.Height, header.Width, header.Height);
        int fps = o.Fps ?? header.Fps;

        var reader = ShmReader.OpenWithHeader(o.ShmName, header);

        // Resolved after the canvas is known, because a JSON endcard is rendered at canvas size. A
        // rendered temp PNG is deleted in the finally block.
        string endcardForGraph = ResolveEndcardForGraph(o, endcardKind, canvasW, canvasH, out string? endcardTmpPng);
        try
        {
            // These using declarations are disposed in reverse order (sink, graph, source) when
            // the try block ends. That is before the finally block and before FinishOutput runs.
            using var source = new ShmFrameSource(reader, fps, o.Duration, cts.Token, dstWidth: canvasW, dstHeight: canvasH);
            using var graph = new FilterGraph(
                canvasW, canvasH, fps,
                mainPixFmt: AVPixelFormat.AV_PIX_FMT_YUV420P,
                endcardPath: endcardForGraph,
                endcardDurationSec: o.EndcardDuration,
                watermarkPath: o.WatermarkPath,
                watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight,
                imageMainPath: null,
                imageDurationSec: 0,
                null, true);
            using var sink = new EncoderSink(o.OutputPath, canvasW, canvasH, fps, o.Bitrate, useHardware: o.UseHardware);

            // Source and target fps are equal, so the ratio is 1.0 and no frame is skipped for
            // retiming.
            var lastFrame = RunPipeline(source, graph, sink, sourceFps: fps, targetFps: fps, ct: cts.Token);

            // The main graph's tail is written before any endcard frame, so the endcard timestamps
            // that follow the last main frame stay in order.
            FinalizePipeline(graph, sink);

            // The endcard is added only when at least one frame was pushed, the run was not
            // cancelled and an endcard path exists.
            if (lastFrame != null && !cts.IsCancellationRequested && !string.IsNullOrEmpty(endcardForGraph))
            {
                // The endcard graph is built for the last frame's pixel format, so a clone of that
                // frame can be pushed into it directly.
                var endcardFormat = (AVPixelFormat)lastFrame->format;
                using var endcardGraph = FilterGraph.CreateEndcardGraph(
                    canvasW, canvasH, fps, endcardFormat,
                    endcardPath: endcardForGraph,
                    watermarkPath: null,
                    watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                    watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight);
                PushEndcard(lastFrame, endcardGraph, sink, fps, o.EndcardDuration, ResolveEndcardStartPts(lastFrame));
                ffmpeg.av_frame_free(&lastFrame);
            }
            // Flushed after the endcard so the encoder emits every buffered frame.
            sink.Flush();
            Log.Info("pipeline: endcard done, encoder flushed");
        }
        finally
        {
            if (endcardTmpPng != null) TryDelete(endcardTmpPng);
        }
        return FinishOutput(o, cts.Token, mainSw);
    }

    /// <summary>
    /// Decodes a video file. The canvas accounts for the source sample aspect ratio, and the graph
    /// takes the decoder's pixel format.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static unsafe int RunInputMode(Options o, EndcardKind endcardKind)
    {
        var mainSw = Stopwatch.StartNew();

        using var cts = new System.Threading.CancellationTokenSource();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            cts.Cancel();
        };
        HookCancelEvent(o.CancelEventName, cts);

        FFmpegBootstrap.Initialize();
        FFmpegBootstrap.EnsureEncoderAvailable("h264_mf");

        using var source = new Mp4FrameSource(o.InputPath);

        var (canvasW, canvasH) = ResolveCanvas(o.Width, o.Height, source.Width, source.Height, source.SarNum, source.SarDen);
        int fps = o.Fps ?? source.Fps;
        // Falls back when the result is not positive, e.g. --width 1 --height 1 rounds down to 0x0
        // and becomes 1920x1080.
        if (canvasW <= 0 || canvasH <= 0) { canvasW = 1920; canvasH = 1080; }
        // A source reporting 0 fps falls back to 30.
        if (fps <= 0) fps = 30;

        string endcardForGraph = ResolveEndcardForGraph(o, endcardKind, canvasW, canvasH, out string? endcardTmpPng);
        try
        {
            using var graph = new FilterGraph(
                canvasW, canvasH, fps,
                mainPixFmt: source.PixelFormat,
                endcardPath: endcardForGraph,
                endcardDurationSec: o.EndcardDuration,
                watermarkPath: o.WatermarkPath,
                watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight,
                imageMainPath: null,
                imageDurationSec: 0,
                null, false);
            using var sink = new EncoderSink(o.OutputPath, canvasW, canvasH, fps, o.Bitrate, useHardware: o.UseHardware);

            // Source and target fps can differ here, so RunPipeline may skip frames, e.g. 60 to 30
            // keeps every other frame.
            var lastFrame = RunPipeline(source, graph, sink, sourceFps: source.Fps, targetFps: fps, ct: cts.Token);
            FinalizePipeline(graph, sink);

            if (lastFrame != null && !cts.IsCancellationRequested && !string.IsNullOrEmpty(endcardForGraph))
            {
                var lastForEncode = lastFrame;
                // The decoded last frame may not be canvas-sized. It is rescaled in its own pixel
                // format, and the unscaled frame is freed so only one frame remains to free.
                if (lastFrame->width != canvasW || lastFrame->height != canvasH)
                {
                    lastForEncode = ScaleFrameTo(lastFrame, canvasW, canvasH);
                    ffmpeg.av_frame_free(&lastFrame);
                    lastFrame = null;
                }
                var lastEncoderFormat = (AVPixelFormat)lastForEncode->format;
                using var endcardGraph = FilterGraph.CreateEndcardGraph(
                    canvasW, canvasH, fps, lastEncoderFormat,
                    endcardPath: endcardForGraph,
                    watermarkPath: null,
                    watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                    watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight);
                PushEndcard(lastForEncode, endcardGraph, sink, fps, o.EndcardDuration, ResolveEndcardStartPts(lastForEncode));
                ffmpeg.av_frame_free(&lastForEncode);
            }
            else if (lastFrame != null)
            {
                ffmpeg.av_frame_free(&lastFrame);
            }
            sink.Flush();
        }
        finally
        {
            if (endcardTmpPng != null) TryDelete(endcardTmpPng);
        }
        return FinishOutput(o, cts.Token, mainSw);
    }

    /// <summary>
    /// Captures a window. Its physical size is read once at start to set the canvas, and the source
    /// scales each capture to that canvas. Fps defaults to 30.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static unsafe int RunHwndMode(Options o, EndcardKind endcardKind)
    {
        var mainSw = Stopwatch.StartNew();

        using var cts = new System.Threading.CancellationTokenSource();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            cts.Cancel();
        };
        HookCancelEvent(o.CancelEventName, cts);

        FFmpegBootstrap.Initialize();
        FFmpegBootstrap.EnsureEncoderAvailable("h264_mf");

        var hwnd = (IntPtr)o.HwndValue;
        int fps = o.Fps ?? 30;

        var (physW, physH) = HwndFrameSource.GetPhysicalSize(hwnd);

        var (canvasW, canvasH) = ResolveCanvas(o.Width, o.Height, physW, physH);

        using var source = new HwndFrameSource(hwnd, fps, o.Duration, cts.Token, dstWidth: canvasW, dstHeight: canvasH);
        Log.Info($"RunHwndMode: hwnd=0x{o.HwndValue:X} src(physical)={physW}x{physH} canvas={canvasW}x{canvasH} fps={fps}");

        string endcardForGraph = ResolveEndcardForGraph(o, endcardKind, canvasW, canvasH, out string? endcardTmpPng);
        try
        {
            using var fgGraph = new FilterGraph(
                canvasW, canvasH, fps,
                mainPixFmt: AVPixelFormat.AV_PIX_FMT_YUV420P,
                endcardPath: endcardForGraph,
                endcardDurationSec: o.EndcardDuration,
                watermarkPath: o.WatermarkPath,
                watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight,
                imageMainPath: null,
                imageDurationSec: 0,
                null, true);
            using var sink = new EncoderSink(o.OutputPath, canvasW, canvasH, fps, o.Bitrate, useHardware: o.UseHardware);

            var lastFrame = RunPipeline(source, fgGraph, sink, sourceFps: fps, targetFps: fps, ct: cts.Token);
            FinalizePipeline(fgGraph, sink);

            if (lastFrame != null && !cts.IsCancellationRequested && !string.IsNullOrEmpty(endcardForGraph))
            {
                var endcardFormat = (AVPixelFormat)lastFrame->format;
                using var endcardGraph = FilterGraph.CreateEndcardGraph(
                    canvasW, canvasH, fps, endcardFormat,
                    endcardPath: endcardForGraph,
                    watermarkPath: null,
                    watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                    watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight);
                PushEndcard(lastFrame, endcardGraph, sink, fps, o.EndcardDuration, ResolveEndcardStartPts(lastFrame));
                ffmpeg.av_frame_free(&lastFrame);
            }
            sink.Flush();
        }
        finally
        {
            if (endcardTmpPng != null) TryDelete(endcardTmpPng);
        }
        return FinishOutput(o, cts.Token, mainSw);
    }

    /// <summary>
    /// Has no frame source. The graph itself reads and loops the image for Duration seconds and
    /// appends the endcard, so the run only signals end of stream and drains.
    /// </summary>
    private static int RunImageMode(Options o, EndcardKind endcardKind)
    {
        var mainSw = Stopwatch.StartNew();

        using var cts = new System.Threading.CancellationTokenSource();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            cts.Cancel();
        };
        HookCancelEvent(o.CancelEventName, cts);

        FFmpegBootstrap.Initialize();
        FFmpegBootstrap.EnsureEncoderAvailable("h264_mf");

        int probedSrcW = 0, probedSrcH = 0;

        // The image is probed only when the width or height is missing.
        if (!o.Width.HasValue || !o.Height.HasValue)
        {
            try
            {
                using var probe = System.Drawing.Image.FromFile(o.ImagePath);
                probedSrcW = probe.Width;
                probedSrcH = probe.Height;
                Log.Info($"image probed: {probedSrcW}x{probedSrcH} from '{o.ImagePath}'");
            }
            catch (Exception ex)
            {
                Log.Warn($"failed to probe image '{o.ImagePath}', falling back to 1920x1080: {ex.Message}");
            }
        }

        int canvasW, canvasH;
        // With both dimensions given, they are used exactly as passed.
        if (o.Width.HasValue && o.Height.HasValue)
        {
            (canvasW, canvasH) = (o.Width.Value, o.Height.Value);
        }
        else if (o.Width.HasValue || o.Height.HasValue)
        {
            if (probedSrcW <= 0 || probedSrcH <= 0)
            {
                Log.Warn($"image source probe failed; cannot derive missing dimension from source ratio, falling back to {1920}x{1080}");
                canvasW = 1920;
                canvasH = 1080;
            }
            else
            {
                (canvasW, canvasH) = ResolveCanvas(o.Width, o.Height, probedSrcW, probedSrcH);
            }
        }
        else if (probedSrcW > 0 && probedSrcH > 0)
        {
            (canvasW, canvasH) = CapToBox(probedSrcW, probedSrcH, 1920, 1080);
            if (canvasW != probedSrcW || canvasH != probedSrcH)
            {
                Log.Info($"image canvas capped: {probedSrcW}x{probedSrcH} -> {canvasW}x{canvasH} " +
                         $"(default cap {1920}x{1080}, pass --width/--height to override)");
            }
        }
        else
        {
            canvasW = 1920;
            canvasH = 1080;
        }

        int fps = o.Fps ?? 30;

        string endcardForGraph = ResolveEndcardForGraph(o, endcardKind, canvasW, canvasH, out string? endcardTmpPng);
        try
        {
            using var graph = new FilterGraph(
                canvasW, canvasH, fps,
                mainPixFmt: AVPixelFormat.AV_PIX_FMT_RGBA,
                endcardPath: endcardForGraph,
                endcardDurationSec: o.EndcardDuration,
                watermarkPath: o.WatermarkPath,
                watermarkX: o.WatermarkX, watermarkY: o.WatermarkY,
                watermarkWidth: o.WatermarkWidth, watermarkHeight: o.WatermarkHeight,
                imageMainPath: o.ImagePath,
                imageDurationSec: o.Duration,
                null, false);
            using var sink = new EncoderSink(o.OutputPath, canvasW, canvasH, fps, o.Bitrate, useHardware: o.UseHardware);

            // There is no main input to push, so end of stream is signalled first, and the drain
            // then pulls until the graph reports eof.
            graph.EndOfStream();
            long drainedN = DrainAllToEncoder(graph, sink);

            sink.Flush();
            Log.Info($"image pipeline: drained tail frames={drainedN}, encoder flushed");
        }
        finally
        {
            if (endcardTmpPng != null) TryDelete(endcardTmpPng);
        }
        return FinishOutput(o, cts.Token, mainSw);
    }

    /// <summary>
    /// An image endcard is returned as given, with nothing to delete. A JSON endcard is loaded,
    /// rendered to a PNG at canvas size, and returned together with that PNG as the file the caller
    /// must delete.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static string ResolveEndcardForGraph(Options o, EndcardKind kind,
                                                  int canvasW, int canvasH,
                                                  out string? tmpPngToDelete)
    {
        if (kind == EndcardKind.Image)
        {
            tmpPngToDelete = null;
            return o.EndcardPath;
        }

        var cfg = EndcardRenderer.LoadConfig(o.EndcardPath);
        // This only logs. The returned path is the same either way, and EndcardDuration keeps its
        // command-line value.
        if (cfg.Duration.HasValue)
        {
            if (cfg.Duration.Value > 0 && o.EndcardDuration == 3)
            {
                Log.Info($"endcard JSON duration={cfg.Duration} (CLI not set, using JSON)");
            }
        }
        string png = EndcardRenderer.Render(cfg, canvasW, canvasH);
        tmpPngToDelete = png;
        return png;
    }

    /// <summary>
    /// Pulls frames until the source ends or cancellation is seen, and stamps each pushed frame
    /// with a target-rate pts. That pts is floor(inN * targetFps / sourceFps). At 60 to 30 the
    /// ratio is 0.5: frames 0 and 1 both give pts 0, so frame 1 is skipped. At 30 to 60 the pts are
    /// 0, 2, 4 with gaps and no duplicates. Returns a clone of the last pushed frame for the
    /// endcard step, or null if nothing was pushed, and the caller must free it.
    /// </summary>
    private static unsafe AVFrame* RunPipeline(IFrameSource source, FilterGraph graph, EncoderSink sink,
                                                int sourceFps, int targetFps,
                                                CancellationToken ct = default)
    {
        long inN = 0, outN = 0;
        var shm = source as ShmFrameSource;
        var pipelineSw = Stopwatch.StartNew();

        AVFrame* last = null;

        // A zero or negative rate gives a ratio of 1.0, so every frame is kept.
        double targetPtsPerSrc = sourceFps > 0 && targetFps > 0 ? (double)targetFps / sourceFps : 1.0;
        long lastTargetPts = 0;

        while (true)
        {
            AVFrame* f;
            if (!source.TryPullFrame(out f))
                break;
            // Checked after the pull, so the loop stops before pushing the pulled frame.
            if (ct.IsCancellationRequested)
            {
                Log.Info($"pipeline: cancellation requested, breaking at pushed={inN}");
                break;
            }
            string kind = shm?.LastFrameKind ?? "fresh";
            long tPts = (long)(inN * targetPtsPerSrc);
            // The inN > 0 test lets frame 0 through even though its pts equals the initial
            // lastTargetPts of 0.
            if (tPts == lastTargetPts && inN > 0)
            {
                inN++;
                continue;
            }
            lastTargetPts = tPts;
            f->pts = tPts;
            long t0 = pipelineSw.ElapsedMilliseconds;
            graph.PushMainFrame(f);
            long t1 = pipelineSw.ElapsedMilliseconds;
            // Drains only what the graph has ready right now, so encoding keeps pace with pushing.
            long written = DrainGraphToEncoder(graph, sink, kind: kind);
            long t2 = pipelineSw.ElapsedMilliseconds;
            // Only one retained clone exists at a time: the previous one is freed before the new
            // clone is kept.
            if (last != null) ffmpeg.av_frame_free(&last);
            last = ffmpeg.av_frame_clone(f);
            inN++;
            outN += written;
            // Logs timing once every 30 pulled frames.
            if (inN % 30 == 0)
            {
                Log.Info($"pipeline: pushed={inN} (out={tPts}) PushMainFrame={t1 - t0}ms DrainGraph={t2 - t1}ms");
            }
        }

        long actualNew = shm?.ActualNewFrameCount ?? inN;
        Log.Info($"pipeline: source EOS, pushed={inN} (actualNewFrames={actualNew}) written={outN} (targetFps={targetFps})");
        return last;
    }

    /// <summary>
    /// Signals end of stream and writes every remaining frame. A false pull without eof means no
    /// frame is ready yet, so it retries. It stops only when eof is reported.
    /// </summary>
    private static unsafe void FinalizePipeline(FilterGraph graph, EncoderSink sink)
    {
        graph.EndOfStream();
        long n = 0;
        bool eof = false;
        while (!eof)
        {
            AVFrame* outFrame;
            if (!graph.TryPull(out outFrame, out eof))
            {
                if (eof) break;
                continue;
            }
            sink.WriteFrame(outFrame);
            ffmpeg.av_frame_free(&outFrame);
            n++;
        }
        Log.Info($"pipeline: graph drained, tail frames={n}");
    }

    /// <summary>
    /// Continues one tick after the last main frame, e.g. pts 149 gives 150. A frame with no pts
    /// gives 0.
    /// </summary>
    private static unsafe long ResolveEndcardStartPts(AVFrame* lastFrame)
    {
        long last = lastFrame->pts;
        return last != ffmpeg.AV_NOPTS_VALUE ? last + 1 : 0;
    }

    /// <summary>
    /// Composes the endcard once by pushing a clone of the last frame, with pts 0, through the
    /// endcard graph and keeping only the first output frame. It then writes that frame n times
    /// with pts startPts to startPts+n-1. n is durationSec*fps with a minimum of 1: 3 s at 30 fps
    /// gives 90, and 0 s gives 1. Throws if the graph yields no frame.
    /// </summary>
    private static unsafe void PushEndcard(AVFrame* lastFrame, FilterGraph endcardGraph, EncoderSink sink,
                                            int fps, int durationSec, long startPts)
    {
        long n = Math.Max(1, durationSec * fps);

        AVFrame* clone = ffmpeg.av_frame_clone(lastFrame);
        clone->pts = 0;
        endcardGraph.PushMainFrame(clone);
        ffmpeg.av_frame_free(&clone);
        endcardGraph.EndOfStream();

        AVFrame* composed = null;
        bool eof = false;
        while (!eof)
        {
            AVFrame* outF;
            if (!endcardGraph.TryPull(out outF, out eof))
            {
                if (eof) break;
                continue;
            }
            if (composed == null)
            {
                composed = ffmpeg.av_frame_clone(outF);
            }
            // Every pulled frame is freed. The first is kept only as its clone.
            ffmpeg.av_frame_free(&outF);
        }
        if (composed == null)
        {
            throw new InvalidOperationException("endcard graph produced no frame");
        }

        // The same frame is written each time with a new pts and freed once after the loop.
        for (long i = 0; i < n; i++)
        {
            composed->pts = startPts + i;
            sink.WriteFrame(composed);
        }
        ffmpeg.av_frame_free(&composed);
        Log.Info($"PushEndcard: {n} frames pushed (composed once, replicated) startPts={startPts}");
    }

    /// <summary>
    /// Returns at the first pull that yields no frame, whether or not eof was set. It suits the
    /// pulls made after each push, where waiting for more output is not wanted. It logs pull and
    /// write times per frame, converting ticks to ms as ticks*1000/Frequency.
    /// </summary>
    private static unsafe long DrainGraphToEncoder(FilterGraph graph, EncoderSink sink, string kind = "fresh")
    {
        long n = 0;
        while (true)
        {
            long t0 = Stopwatch.GetTimestamp();
            AVFrame* outFrame;
            if (!graph.TryPull(out outFrame, out bool eof))
            {
                _ = eof;
                return n;
            }
            long t1 = Stopwatch.GetTimestamp();
            sink.WriteFrame(outFrame);
            long t2 = Stopwatch.GetTimestamp();
            ffmpeg.av_frame_free(&outFrame);

            long msPull = (t1 - t0) * 1000 / Stopwatch.Frequency;
            long msWrite = (t2 - t1) * 1000 / Stopwatch.Frequency;
            Log.Info($"DrainGraph: TryPull={msPull}ms WriteFrame={msWrite}ms kind={kind}");
            n++;
        }
    }

    /// <summary>
    /// Drain everything the graph currently can produce into the encoder.
    /// Used in image mode where the whole pipeline is pull-driven.
    /// </summary>
    private static unsafe long DrainAllToEncoder(FilterGraph graph, EncoderSink sink)
    {
        long n = 0;
        bool eof = false;
        // Unlike DrainGraphToEncoder, a false pull without eof retries instead of returning.
        while (!eof)
        {
            AVFrame* outFrame;
            if (!graph.TryPull(out outFrame, out eof))
            {
                if (eof) break;
                continue;
            }
            sink.WriteFrame(outFrame);
            ffmpeg.av_frame_free(&outFrame);
            n++;
        }
        return n;
    }

    /// <summary>
    /// A missing file is ignored. Delete errors are logged and not rethrown.
    /// </summary>
    private static void TryDelete(string path)
    {
        try { if (File.Exists(path)) File.Delete(path); }
        catch (Exception ex) { Log.Warn($"failed to delete temp file '{path}': {ex.Message}"); }
    }

    /// <summary>
    /// The size is reported as -1 if the file cannot be read. The full path is the only line this
    /// method writes to stdout.
    /// </summary>
    private static void EmitOutputPath(string outPath, Stopwatch sw)
    {
        string full = Path.GetFullPath(outPath);
        long size = -1;
        try { size = new FileInfo(full).Length; }
        catch (Exception ex) { Log.Warn($"failed to stat output '{full}': {ex.Message}"); }
        Log.Info($"done: out='{full}' size={size} bytes elapsed={sw.Elapsed.TotalSeconds:F2}s");
        Console.Out.WriteLine(full);
    }

    /// <summary>
    /// If <paramref name="cancelEventName"/> is non-empty, spawn a background thread
    /// that blocks on the named Win32 event. When the parent process signals it,
    /// the child cancels its CancellationTokenSource -> pipeline breaks -> Run returns
    /// -> deletes incomplete output -> exit 130.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static void HookCancelEvent(string cancelEventName, System.Threading.CancellationTokenSource cts)
    {
        // With no name given, or an event that cannot be opened, the run continues with Ctrl+C as
        // its only cancel trigger.
        if (string.IsNullOrEmpty(cancelEventName)) return;
        System.Threading.EventWaitHandle handle;
        try
        {
            handle = System.Threading.EventWaitHandle.OpenExisting(cancelEventName);
        }
        catch (Exception ex)
        {
            Log.Warn($"cancel-event '{cancelEventName}' open failed: {ex.Message}");
            return;
        }

        // The thread is a background thread, so a wait that never returns does not keep the
        // process alive. The thread disposes the handle when it ends.
        var listener = new System.Threading.Thread(() =>
        {
            try
            {
                handle.WaitOne();
                Log.Info($"cancel-event signaled by parent, requesting cancellation");
                cts.Cancel();
            }
            catch (Exception ex)
            {
                Log.Warn($"cancel-event listener error: {ex.Message}");
            }
            finally
            {
                handle.Dispose();
            }
        })
        {
            Name = "CancelEventListener",
            IsBackground = true
        };
        listener.Start();
    }

    /// <summary>
    /// Checked after the pipeline has stopped and the try block has disposed its objects.
    /// </summary>
    private static int FinishOutput(Options o, CancellationToken ct, Stopwatch sw)
    {
        if (ct.IsCancellationRequested)
        {
            TryDelete(o.OutputPath);
            Log.Info($"cancelled: deleted incomplete output '{Path.GetFullPath(o.OutputPath)}', exit 130");
            return 130;
        }
        EmitOutputPath(o.OutputPath, sw);
        return 0;
    }

    /// <summary>
    /// Resolve the canvas according to the user's CLI flags.
    /// <list type="bullet">
    /// <item><b>both W and H</b>: use them verbatim (even-rounded).</item>
    /// <item><b>H only</b>: keep source aspect, derive W = srcW / srcH * H.</item>
    /// <item><b>W only</b>: keep source aspect, derive H = srcH / srcW * W.</item>
    /// <item><b>neither</b>: use source dims verbatim (even-rounded).</item>
    /// </list>
    /// All output dims are rounded down to the nearest even number because libx264 / h264_mf
    /// reject odd dimensions, and so does our YUV420 SWS scaler.
    /// </summary>
    private static (int Width, int Height) ResolveCanvas(int? cliW, int? cliH, int srcW, int srcH,
                                                         int sarNum = 1, int sarDen = 1)
    {
        // Both given: the SAR is not applied and the size is not validated. Only the two values
        // are rounded to even.
        if (cliW.HasValue && cliH.HasValue)
            return (RoundEven(cliW.Value), RoundEven(cliH.Value));

        // A non-positive SAR part is treated as 1. Example: 720x576 with SAR 16:15 gives a display
        // width of 768. With --height 720 the width is 768*720/576 = 960, so 960x720. With neither
        // flag set, the result is 768x576.
        long dispW = (long)srcW * Math.Max(1, sarNum) / Math.Max(1, sarDen);
        long dispH = srcH;
        if (dispW <= 0 || dispH <= 0)
            throw new InvalidOperationException($"invalid source size {srcW}x{srcH} sar={sarNum}:{sarDen}");

        if (cliH.HasValue)
        {
            int h = RoundEven(cliH.Value);
            int w = RoundEven((int)(dispW * h / dispH));
            // Enforces a minimum of 2 so a tiny derived size never rounds to 0.
            return (Math.Max(2, w), Math.Max(2, h));
        }

        if (cliW.HasValue)
        {
            int w = RoundEven(cliW.Value);
            int h = RoundEven((int)(dispH * w / dispW));
            return (Math.Max(2, w), Math.Max(2, h));
        }

        return (RoundEven((int)dispW), RoundEven((int)dispH));
    }

    /// <summary>
    /// Scale (srcW, srcH) to <= maxW x maxH while preserving aspect ratio.
    /// Result is rounded down to even dims for libx264 / MF yuv420p. Never upscales.
    /// </summary>
    private static (int Width, int Height) CapToBox(int srcW, int srcH, int maxW, int maxH)
    {
        // A source already inside the box is only rounded down to even, e.g. 1281x721 gives
        // 1280x720.
        if (srcW <= maxW && srcH <= maxH)
            return (RoundEven(srcW), RoundEven(srcH));

        double scale = Math.Min((double)maxW / srcW, (double)maxH / srcH);
        int w = RoundEven((int)Math.Floor(srcW * scale));
        int h = RoundEven((int)Math.Floor(srcH * scale));
        return (Math.Max(2, w), Math.Max(2, h));
    }

    /// <summary>
    /// Clears the lowest bit, e.g. 1081 gives 1080 and 1 gives 0.
    /// </summary>
    private static int RoundEven(int v) => v & ~1;

    /// <summary>
    /// Returns a newly allocated frame of the given size in the source's pixel format, scaled with
    /// Lanczos and carrying the source pts. The source frame is left as it is, and the caller owns
    /// and must free the result. Alignment 0 lets FFmpeg choose the buffer alignment. The scaler
    /// context is created and freed on every call.
    /// </summary>
    private static unsafe AVFrame* ScaleFrameTo(AVFrame* src, int dstW, int dstH)
    {
        AVFrame* dst = ffmpeg.av_frame_alloc();
        if (dst == null)
            throw new InvalidOperationException("av_frame_alloc for scale dst failed");
        dst->width = dstW;
        dst->height = dstH;
        dst->format = src->format;
        int ret = ffmpeg.av_frame_get_buffer(dst, 0);
        if (ret < 0)
        {
            ffmpeg.av_frame_free(&dst);
            throw new InvalidOperationException($"av_frame_get_buffer for scale dst failed: {ret}");
        }
        SwsContext* sws = ffmpeg.sws_getContext(
            src->width, src->height, (AVPixelFormat)src->format,
            dstW, dstH, (AVPixelFormat)src->format,
            ffmpeg.SWS_LANCZOS, null, null, null);
        if (sws == null)
        {
            ffmpeg.av_frame_free(&dst);
            throw new InvalidOperationException("sws_getContext for ScaleFrameTo failed");
        }
        ffmpeg.sws_scale(sws,
            src->data, src->linesize, 0, src->height,
            dst->data, dst->linesize);
        ffmpeg.sws_freeContext(sws);
        dst->pts = src->pts;
        return dst;
    }
}
