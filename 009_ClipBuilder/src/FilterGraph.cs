/*
 * Builds and runs a libavfilter graph that turns main-clip frames into NV12 frames, optionally
 * with a scaled watermark overlay and, for a still-image main, an appended endcard. The
 * constructor takes a caller descriptor or builds one with BuildDescriptor, creates a buffer
 * source "in0" (skipped in image-main mode, where a movie source feeds the graph), creates a
 * buffersink "out" limited to NV12, then parses and configures the graph. Callers push frames with
 * PushMainFrame, call EndOfStream once, and drain with TryPull until it reports eof.
 * CreateEndcardGraph reuses the constructor with a descriptor that lays an endcard picture over
 * each incoming frame.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using FFmpeg.AutoGen;
using FFmpegApi = FFmpeg.AutoGen.ffmpeg;

namespace ClipBuilder;

/// <summary>
/// Wraps a libavfilter graph for the main-clip pipeline. Descriptor layout:
///
///   Main input (buffersrc "in0", or a looped still image in image-main mode):
///     [in0]scale=W:H:force_original_aspect_ratio=decrease:flags=lanczos,
///          pad=W:H:(ow-iw)/2:(oh-ih)/2:black,format=yuv420p,setsar=1[v0]
///     ([in0]setsar=1[v0] when the main input is already scaled)
///   Watermark:
///     [v0][wm]overlay=WX:WY:format=auto[vwm]
///   Endcard (image-main mode only):
///     [v0|vwm][ec]concat=n=2:v=1:a=0,format=nv12[out]
///   Otherwise:
///     [v0|vwm]format=nv12[out]
///
/// Watermark / endcard overlays are disabled when the caller provides an empty
/// path or (for the endcard) a zero/negative duration.
/// </summary>
internal sealed class FilterGraph : IDisposable
{
    /// <summary>
    /// The exact filtergraph text that was parsed: either the override passed to the constructor or
    /// the one built by BuildDescriptor. It is logged after a successful build.
    /// </summary>
    public string Descriptor { get; }

    private readonly unsafe AVFilterGraph* _graph;
    private readonly unsafe AVFilterContext* _bufferSrc;
    private readonly unsafe AVFilterContext* _bufferSink;
    private AVRational _timeBase;
    private bool _disposed;
    /// <summary>
    /// Set from imageMainPath != null, so even an empty path selects image mode. In that mode
    /// _bufferSrc stays null, PushMainFrame throws and EndOfStream does nothing.
    /// </summary>
    private bool _imageMain;

    /// <summary>
    /// libavfilter's AV_BUFFERSRC_FLAG_KEEP_REF: the source takes its own reference, so the caller
    /// still owns each pushed frame and must unref or free it.
    /// </summary>
    private const int AV_BUFFERSRC_FLAG_KEEP_REF = 8;

    public unsafe FilterGraph(int width, int height, int fps,
                              AVPixelFormat mainPixFmt,
                              string? endcardPath, int endcardDurationSec,
                              string? watermarkPath,
                              int watermarkX, int watermarkY,
                              int watermarkWidth, int watermarkHeight,
                              string? imageMainPath = null,
                              int imageDurationSec = 0,
                              string? overrideDescriptor = null,
                              bool preScaledMain = false)
    {
        _timeBase = new AVRational { num = 1, den = fps };
        _imageMain = imageMainPath != null;

        // With an override, the watermark, endcard and image arguments do not shape the
        // descriptor. Width, height, fps and mainPixFmt still configure the buffer source.
        Descriptor = overrideDescriptor
            ?? BuildDescriptor(width, height, fps,
                            endcardPath, endcardDurationSec,
                            watermarkPath,
                            watermarkX, watermarkY,
                            watermarkWidth, watermarkHeight,
                            imageMainPath, imageDurationSec,
                            preScaledMain);

        _graph = FFmpegApi.avfilter_graph_alloc();
        if (_graph == null) throw new InvalidOperationException("avfilter_graph_alloc failed");

        AVFilter* buffersinkFilter = FFmpegApi.avfilter_get_by_name("buffersink");
        if (buffersinkFilter == null)
            throw new InvalidOperationException("buffersink filter not registered");

        AVFilterInOut* inputs = null;

        if (!_imageMain)
        {
            AVFilter* bufferFilter = FFmpegApi.avfilter_get_by_name("buffer");
            if (bufferFilter == null) throw new InvalidOperationException("buffer filter not registered");

            // For example, 1920x1080 at 30 fps gives "video_size=1920x1080:pix_fmt=<enum as
            // int>:time_base=1/30:pixel_aspect=1/1". Invariant culture keeps the digits parseable,
            // and the 1/fps time base means pushed pts count frames.
            string bufArgs =
                string.Concat("video_size=", width.ToString(CultureInfo.InvariantCulture), "x",
                              height.ToString(CultureInfo.InvariantCulture),
                              ":pix_fmt=", ((int)mainPixFmt).ToString(CultureInfo.InvariantCulture),
                              ":time_base=1/", fps.ToString(CultureInfo.InvariantCulture),
                              ":pixel_aspect=1/1");

            AVFilterContext* bufSrcCtx = null;
            {
                int ret = FFmpegApi.avfilter_graph_create_filter(
                    &bufSrcCtx, bufferFilter, "in0", bufArgs, null, _graph);
                if (ret < 0)
                    throw new InvalidOperationException($"create buffersrc 'in0' failed: {FfErr(ret)}");
                _bufferSrc = bufSrcCtx;
            }

            // This entry lets the parser connect the descriptor's [in0] label to the buffer
            // source's output pad. The name is av_strdup'ed because the list owns it and frees it
            // in avfilter_inout_free.
            inputs = FFmpegApi.avfilter_inout_alloc();
            inputs->name     = FFmpegApi.av_strdup("in0");
            inputs->filter_ctx = _bufferSrc;
            inputs->pad_idx  = 0;
            inputs->next     = null;
        }

        AVFilterContext* bufSinkCtx = null;
        {
            int ret = FFmpegApi.avfilter_graph_create_filter(
                &bufSinkCtx, buffersinkFilter, "out", null, null, _graph);
            if (ret < 0)
                throw new InvalidOperationException($"create buffersink 'out' failed: {FfErr(ret)}");
            _bufferSink = bufSinkCtx;
        }

        // The buffersink takes pix_fmts as a raw int array, here holding one element. Limiting it
        // to NV12 matches the trailing format=nv12 in every built descriptor.
        int pixFmt = (int)AVPixelFormat.AV_PIX_FMT_NV12;
        {
            int ret = FFmpegApi.av_opt_set_bin(
                _bufferSink, "pix_fmts",
                (byte*)&pixFmt,
                (int)sizeof(int), FFmpegApi.AV_OPT_SEARCH_CHILDREN);
            if (ret < 0)
                throw new InvalidOperationException($"buffersink set pix_fmts=NV12 failed: {FfErr(ret)}");
        }

        // Connects the descriptor's [out] label to the buffersink's input pad.
        AVFilterInOut* outputs = FFmpegApi.avfilter_inout_alloc();
        outputs->name     = FFmpegApi.av_strdup("out");
        outputs->filter_ctx = _bufferSink;
        outputs->pad_idx  = 0;
        outputs->next     = null;

        int parseRet = FFmpegApi.avfilter_graph_parse_ptr(_graph, Descriptor, &outputs, &inputs, null);
        // Both lists are freed before parseRet is checked, so nothing leaks when parsing fails.
        // inputs is null-checked because image-main mode never allocates it.
        FFmpegApi.avfilter_inout_free(&outputs);
        if (inputs != null)
            FFmpegApi.avfilter_inout_free(&inputs);
        if (parseRet < 0)
            throw new InvalidOperationException($"filter graph parse failed: {FfErr(parseRet)}");

        {
            // Configuration negotiates formats and validates every link. The graph is only usable
            // for pushing and pulling after this succeeds.
            int ret = FFmpegApi.avfilter_graph_config(_graph, null);
            if (ret < 0)
                throw new InvalidOperationException($"filter graph config failed: {FfErr(ret)}");
        }

        Log.Info($"FilterGraph: built {width}x{height}@{fps} mode={(_imageMain ? "image" : "buffersrc")} descriptor=\n{Descriptor}");
    }

    /// <summary>
    /// The frame must match the buffer source's size and pixel format, and the caller keeps
    /// ownership because of KEEP_REF.
    /// </summary>
    public unsafe void PushMainFrame(AVFrame* frame)
    {
        if (_imageMain)
            throw new InvalidOperationException("PushMainFrame not allowed in image-main mode");

        int ret = FFmpegApi.av_buffersrc_add_frame_flags(_bufferSrc, frame, AV_BUFFERSRC_FLAG_KEEP_REF);
        if (ret < 0) throw new InvalidOperationException($"buffersrc add_frame failed: {FfErr(ret)}");
    }

    public unsafe void EndOfStream()
    {
        if (_imageMain) return;

        // A null frame marks end of input. After the queued frames drain, TryPull returns eof =
        // true.
        int ret = FFmpegApi.av_buffersrc_add_frame_flags(_bufferSrc, null, 0);
        if (ret < 0) throw new InvalidOperationException($"buffersrc EOS failed: {FfErr(ret)}");
    }

    /// <summary>
    /// Allocates a fresh frame on every call; on success the caller owns outFrame and must free it.
    /// A false return with eof false (EAGAIN) means more input is needed; with eof true the graph
    /// is fully drained. Any other error throws.
    /// </summary>
    public unsafe bool TryPull(out AVFrame* outFrame, out bool eof)
    {
        eof = false;
        var frame = FFmpegApi.av_frame_alloc();
        int ret = FFmpegApi.av_buffersink_get_frame(_bufferSink, frame);
        if (ret == 0)
        {
            outFrame = frame;
            return true;
        }

        FFmpegApi.av_frame_free(&frame);
        outFrame = null;
        if (ret == FFmpegApi.AVERROR_EOF) { eof = true; return false; }
        if (ret == FFmpegApi.AVERROR(FFmpegApi.EAGAIN)) return false;

        throw new InvalidOperationException($"buffersink get_frame failed: {FfErr(ret)}");
    }

    public unsafe void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        if (_graph != null)
        {
            // avfilter_graph_free needs a pointer-to-pointer, and _graph is readonly, so a local
            // copy is passed. The source and sink contexts belong to the graph and are freed with
            // it.
            AVFilterGraph* graph = _graph;
            FFmpegApi.avfilter_graph_free(&graph);
        }
    }

    /// <summary>
    /// Fits the input inside W×H keeping its aspect, then centres it on black. For example, a
    /// 640x480 input into 1280x720 scales by min(2, 1.5) to 960x720 and pads with x offset
    /// (1280-960)/2 = 160.
    /// </summary>
    private static string ScalePadChain(int width, int height) =>
        string.Create(CultureInfo.InvariantCulture,
        $"scale={width}:{height}:force_original_aspect_ratio=decrease:flags=lanczos," +
        $"pad={width}:{height}:(ow-iw)/2:(oh-ih)/2:black," +
        $"format=yuv420p,setsar=1");

    private static string BuildDescriptor(int width, int height, int fps,
                                            string? endcardPath, int endcardDurationSec,
                                            string? watermarkPath,
                                            int watermarkX, int watermarkY,
                                            int watermarkWidth, int watermarkHeight,
                                            string? imageMainPath,
                                            int imageDurationSec,
                                            bool preScaledMain)
    {
        var sb = new StringBuilder();
        string scalePad = ScalePadChain(width, height);

        bool hasEc = !string.IsNullOrEmpty(endcardPath) && endcardDurationSec > 0;
        string videoTail;

        if (imageMainPath != null)
        {
            // loop=N repeats the one-frame buffer N more times, giving N+1 frames in total. For
            // example, 5 s at 30 fps gives loop=149, which is 150 frames. The clamp keeps a zero
            // duration at 0 rather than -1, which the loop filter treats as infinite.
            int mainFrames = Math.Max(0, imageDurationSec * fps - 1);
            string escMain = EscapeMoviePath(imageMainPath);
            sb.Append(CultureInfo.InvariantCulture,
                $"movie='{escMain}',{scalePad},loop=loop={mainFrames}:size=1:start=0[v0];");
        }
        else if (preScaledMain)
        {
            // The input frames are already W×H, so only square-pixel marking is needed.
            sb.Append("[in0]setsar=1[v0];");
        }
        else
        {
            sb.Append(
                $"[in0]{scalePad}[v0];");
        }

        // The watermark is scaled to the requested size and placed with its top-left corner at
        // (watermarkX, watermarkY). videoTail names the label that later stages continue from.
        if (!string.IsNullOrEmpty(watermarkPath))
        {
            string escWm = EscapeMoviePath(watermarkPath);
            sb.Append(CultureInfo.InvariantCulture,
                $"movie='{escWm}',scale={watermarkWidth}:{watermarkHeight}[wm];");
            sb.Append(CultureInfo.InvariantCulture,
                $"[v0][wm]overlay={watermarkX}:{watermarkY}:format=auto[vwm];");
            videoTail = "vwm";
        }
        else
        {
            videoTail = "v0";
        }

        // The endcard is concatenated only in image-main mode; in buffersrc mode hasEc has no
        // effect here. concat needs matching sizes, which scalePad gives both segments.
        if (hasEc && imageMainPath != null)
        {
            string escEc = EscapeMoviePath(endcardPath!);
            int ecFrames = Math.Max(0, endcardDurationSec * fps - 1);
            sb.Append(CultureInfo.InvariantCulture,
                $"movie='{escEc}',{scalePad},loop=loop={ecFrames}:size=1:start=0[ec];");
            sb.Append(
                $"[{videoTail}][ec]concat=n=2:v=1:a=0,format=nv12[out]");
        }
        else
        {
            sb.Append(
                $"[{videoTail}]format=nv12[out]");
        }

        return sb.ToString();
    }

    public static FilterGraph CreateEndcardGraph(int width, int height, int fps,
                                                  AVPixelFormat frameFmt,
                                                  string endcardPath,
                                                  string? watermarkPath,
                                                  int watermarkX, int watermarkY,
                                                  int watermarkWidth, int watermarkHeight)
    {
        string desc = BuildEndcardDescriptor(width, height, endcardPath,
                                             watermarkPath,
                                             watermarkX, watermarkY,
                                             watermarkWidth, watermarkHeight);
        // Duration 0 and a null image path force buffersrc mode. The prebuilt descriptor replaces
        // BuildDescriptor's output.
        return new FilterGraph(width, height, fps, frameFmt,
                                endcardPath, 0,
                                watermarkPath,
                                watermarkX, watermarkY,
                                watermarkWidth, watermarkHeight,
                                null, 0,
                                desc);
    }

    private static string BuildEndcardDescriptor(int width, int height,
                                                   string endcardPath,
                                                   string? watermarkPath,
                                                   int watermarkX, int watermarkY,
                                                   int watermarkWidth, int watermarkHeight)
    {
        var sb = new StringBuilder();
        string escEc = EscapeMoviePath(endcardPath);

        // The incoming frame is the base layer. The endcard is padded with transparent black and
        // kept as rgba, so the base and watermark stay visible outside the picture, and the
        // endcard covers the watermark where they overlap. Overlay's default repeat-at-EOF keeps
        // the single movie frame over every incoming frame.
        sb.Append(
            $"[in0]format=yuv420p[vbase];");

        sb.Append(CultureInfo.InvariantCulture,
            $"movie='{escEc}'," +
            $"scale={width}:{height}:force_original_aspect_ratio=decrease:flags=bilinear," +
            $"pad={width}:{height}:(ow-iw)/2:(oh-ih)/2:color=black@0," +
            $"format=rgba[endcard_layer];");

        if (!string.IsNullOrEmpty(watermarkPath))
        {
            string escWm = EscapeMoviePath(watermarkPath);
            sb.Append(CultureInfo.InvariantCulture,
                $"movie='{escWm}',scale={watermarkWidth}:{watermarkHeight}[wm];");
            sb.Append(CultureInfo.InvariantCulture,
                $"[vbase][wm]overlay={watermarkX}:{watermarkY}:format=auto[vwm];");
            sb.Append(
                $"[vwm][endcard_layer]overlay=0:0:format=auto,format=nv12[out]");
        }
        else
        {
            sb.Append(
                $"[vbase][endcard_layer]overlay=0:0:format=auto,format=nv12[out]");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Backslashes are turned into slashes first, so the later backslash test never matches.
    /// Traced: C:\clips\it's.png becomes C\:/clips/it\'\''s.png, with the colon escaped and the
    /// quote replaced by the five-character sequence. A '%' is doubled.
    /// </summary>
    private static string EscapeMoviePath(string p)
    {
        string normalized = p.Replace('\\', '/');
        var sb = new StringBuilder(normalized.Length + 8);
        foreach (char c in normalized)
        {
            if (c == '%')
            {
                sb.Append("%%");
            }
            else
            {
                if (c == '\'')
                {
                    // A quote cannot sit inside the outer single quotes: close them, add the
                    // option-escaped quote, then reopen.
                    sb.Append("\\'\\''");
                    continue;
                }
                if (c == ':' || c == '\\')
                    sb.Append('\\');
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// av_strerror writes a NUL-terminated message into the 256-byte stack buffer. The raw code is
    /// returned only if marshalling yields null.
    /// </summary>
    private static unsafe string FfErr(int ret)
    {
        byte* buf = stackalloc byte[256];
        FFmpegApi.av_strerror(ret, buf, 256UL);
        return Marshal.PtrToStringAnsi((IntPtr)buf) ?? ret.ToString();
    }
}
