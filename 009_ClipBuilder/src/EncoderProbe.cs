/*
 * Tests whether this machine can encode H.264 with the h264_mf encoder in hardware mode, and
 * reports the result as an integer exit code. RunProbeChild first tries to create and release a
 * hardware Direct3D 11 device, and returns 2 if that fails. Only after that does it call
 * FFmpegBootstrap.Initialize and RunMftProbe. RunMftProbe opens the encoder with hardware encoding
 * requested, encodes one black 1920x1080 NV12 frame and drains it. It returns 0 only if at least
 * one packet came out, and 1 for any other outcome; its native objects are freed in a finally
 * block whichever step stops it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using FFmpeg.AutoGen;
using static FFmpeg.AutoGen.ffmpeg;

namespace ClipBuilder;

internal static class EncoderProbe
{
    /// <summary>
    /// The probe uses the same NV12 format, two-second GOP, two B-frames, u_vbr and archive
    /// settings that EncoderSink applies, here at a fixed 1080p, 30 fps and 8000 kbps.
    /// </summary>
    private const int ProbeWidth = 1920;
    private const int ProbeHeight = 1080;
    private const int ProbeFps = 30;
    private const int ProbeKbps = 8000;
    /// <summary>
    /// 30 * 2 = 60 frames, so one key frame every two seconds.
    /// </summary>
    private const int ProbeGop = ProbeFps * 2;
    private const int ProbeMaxBFrames = 2;

    /// <summary>
    /// Exit codes: 0 means the hardware encode produced output, 1 means a D3D11 device exists but
    /// some encoder step failed, and 2 means no hardware D3D11 device could be created.
    /// </summary>
    private const int ExitHwOk = 0;
    private const int ExitMftFailed = 1;
    private const int ExitNoD3D11 = 2;

    /// <summary>
    /// Values of the Direct3D constants of these names, passed unchanged to D3D11CreateDevice.
    /// </summary>
    private const int D3D_DRIVER_TYPE_HARDWARE = 1;
    private const uint D3D11_SDK_VERSION = 7;

    /// <summary>
    /// Returns an HRESULT, and any negative value is a failure; the out pointers are COM interfaces
    /// that the caller must release.
    /// </summary>
    [DllImport("d3d11.dll", ExactSpelling = true)]
    private static extern int D3D11CreateDevice(
        IntPtr pAdapter,
        int DriverType,
        IntPtr Software,
        uint Flags,
        IntPtr pFeatureLevels,
        uint FeatureLevels,
        uint SDKVersion,
        out IntPtr ppDevice,
        out int pFeatureLevel,
        out IntPtr ppImmediateContext);

    [DllImport("ole32.dll", ExactSpelling = true)]
    private static extern int CoCreateInstance(
        ref Guid rclsid,
        IntPtr pUnkOuter,
        uint dwClsContext,
        ref Guid riid,
        out IntPtr ppv);

    /// <summary>
    /// Runs the two checks in order and returns their exit code. The cheap D3D11 check comes first,
    /// so a machine without a hardware device gets exit 2 before any FFmpeg call is made.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static int RunProbeChild()
    {
        Log.Info("EncoderProbe: starting (--probe-encoder child)");

        if (!TryCreateD3D11Device())
        {
            Log.Warn($"EncoderProbe: D3D11CreateDevice failed → exit {ExitNoD3D11}");
            return ExitNoD3D11;
        }
        Log.Info("EncoderProbe: D3D11 hardware device available");

        FFmpegBootstrap.Initialize();
        // Sets the global FFmpeg log level to info so the encoder's own messages are emitted
        // during the probe; the level is not put back afterwards.
        av_log_set_level(ffmpeg.AV_LOG_INFO);

        var rc = RunMftProbe();
        Log.Info($"EncoderProbe: exit {rc}");
        return rc;
    }

    /// <summary>
    /// Each early return passes through the finally block, which frees whatever was allocated up to
    /// that point. Failures are reported only as exit 1, with the reason in the log.
    /// </summary>
    private static unsafe int RunMftProbe()
    {
        var codec = avcodec_find_encoder_by_name("h264_mf");
        if (codec == null)
        {
            Log.Error("EncoderProbe: h264_mf encoder not registered");
            return ExitMftFailed;
        }

        var codecCtx = avcodec_alloc_context3(codec);
        if (codecCtx == null)
        {
            Log.Error("EncoderProbe: avcodec_alloc_context3 failed");
            return ExitMftFailed;
        }

        // These start as null so the finally block frees only the objects that were actually
        // allocated.
        AVFrame* frame = null;
        AVPacket* packet = null;
        AVDictionary* dict = null;

        try
        {
            codecCtx->width = ProbeWidth;
            codecCtx->height = ProbeHeight;
            codecCtx->bit_rate = ProbeKbps * 1000L;
            codecCtx->time_base = new AVRational { num = 1, den = ProbeFps };
            codecCtx->framerate = new AVRational { num = ProbeFps, den = 1 };
            codecCtx->gop_size = ProbeGop;
            codecCtx->pix_fmt = AVPixelFormat.AV_PIX_FMT_NV12;
            codecCtx->max_b_frames = ProbeMaxBFrames;

            // The dictionary options are h264_mf private options. Unlike EncoderSink, the probe
            // always requests hw_encoding, so success here means the hardware path itself opened.
            av_dict_set(&dict, "hw_encoding", "true", 0);
            av_dict_set(&dict, "rate_control", "u_vbr", 0);
            av_dict_set(&dict, "scenario", "archive", 0);

            // avcodec_open2 removes from the dictionary each option it accepts, so any entries
            // left over are freed in the finally block.
            var ret = avcodec_open2(codecCtx, codec, &dict);
            if (ret < 0)
            {
                Log.Warn("EncoderProbe: avcodec_open2(hw_encoding=true) failed: " + FfErr(ret));
                return ExitMftFailed;
            }

            frame = AllocBlackNv12(ProbeWidth, ProbeHeight);
            if (frame == null)
            {
                Log.Error("EncoderProbe: AllocBlackNv12 failed");
                return ExitMftFailed;
            }
            // pts 0 in the 1/30 time base, the first and only frame.
            frame->pts = 0;

            ret = avcodec_send_frame(codecCtx, frame);
            if (ret < 0)
            {
                Log.Warn("EncoderProbe: avcodec_send_frame failed: " + FfErr(ret));
                return ExitMftFailed;
            }
            // Sending null puts the encoder into draining mode, so frames held back for B-frame
            // reordering must be emitted, and the receive loop can end with EOF instead of waiting
            // for more input. Its return value is not checked.
            avcodec_send_frame(codecCtx, null);

            packet = av_packet_alloc();
            if (packet == null)
            {
                Log.Error("EncoderProbe: av_packet_alloc failed");
                return ExitMftFailed;
            }

            // Every received packet is unreferenced at once so the same AVPacket can be reused;
            // only the fact that one arrived matters.
            var sawPacket = false;
            while (true)
            {
                ret = avcodec_receive_packet(codecCtx, packet);
                if (ret != 0) break;
                sawPacket = true;
                av_packet_unref(packet);
            }

            // After draining, EOF is the normal end and EAGAIN is also accepted; any other
            // negative code means the encoder failed while producing output.
            if (ret != AVERROR(EAGAIN) && ret != AVERROR_EOF)
            {
                Log.Warn("EncoderProbe: avcodec_receive_packet failed: " + FfErr(ret));
                return ExitMftFailed;
            }

            // Opening and sending can both succeed while the encoder still emits nothing, so an
            // empty output is also counted as failure.
            if (!sawPacket)
            {
                Log.Warn("EncoderProbe: encoder produced no packet → treat as failure");
                return ExitMftFailed;
            }

            Log.Info($"EncoderProbe: h264_mf hardware path OK ({ProbeWidth}x{ProbeHeight}@{ProbeFps})");
            return ExitHwOk;
        }
        finally
        {
            // 先释放字典（open2 失败可能仍残留项）
            if (dict != null) av_dict_free(&dict);
            if (frame != null) av_frame_free(&frame);
            if (packet != null) av_packet_free(&packet);
            // The context is freed last and unconditionally, because it is non-null whenever the
            // try block was entered.
            avcodec_free_context(&codecCtx);
        }
    }

    /// <summary>
    /// av_frame_alloc + av_frame_get_buffer + NativeMemory.Fill 生成黑色 NV12 帧。
    /// </summary>
    private static unsafe AVFrame* AllocBlackNv12(int width, int height)
    {
        // Returns null if either allocation fails, freeing the frame itself in the second case.
        // Luma bytes are set to 0 and both interleaved chroma planes to 128, the midpoint, so the
        // frame carries no colour.
        var f = av_frame_alloc();
        if (f == null) return null;

        f->width = width;
        f->height = height;
        f->format = (int)AVPixelFormat.AV_PIX_FMT_NV12;
        // 32-byte alignment means linesize may be wider than width, so the fills below cover whole
        // padded rows.
        if (av_frame_get_buffer(f, 32) < 0)
        {
            av_frame_free(&f);
            return null;
        }

        // Example at 1920x1080: at least 1920 * 1080 = 2,073,600 luma bytes, and linesize[1] * 540
        // bytes of chroma, since NV12 chroma has half the rows.
        var yBytes = (long)f->linesize[0] * height;
        var uvBytes = (long)f->linesize[1] * (height / 2);
        NativeMemory.Fill(f->data[0], (nuint)yBytes, 0);
        NativeMemory.Fill(f->data[1], (nuint)uvBytes, 128);
        return f;
    }

    /// <summary>
    /// Uses the default adapter, the hardware driver type, no flags and a null feature-level list
    /// with count 0. Only whether creation succeeds is kept, and both returned interfaces are
    /// released at once. Any exception from the native call, such as the DLL failing to load, is
    /// logged and gives false.
    /// </summary>
    private static bool TryCreateD3D11Device()
    {
        try
        {
            var hr = D3D11CreateDevice(
                IntPtr.Zero,
                D3D_DRIVER_TYPE_HARDWARE,
                IntPtr.Zero,
                0,
                IntPtr.Zero,
                0,
                D3D11_SDK_VERSION,
                out var device,
                out _,
                out var ctx);

            if (hr < 0) return false;

            // Marshal.Release drops the COM reference that D3D11CreateDevice handed back for each
            // pointer.
            if (ctx != IntPtr.Zero) Marshal.Release(ctx);
            if (device != IntPtr.Zero) Marshal.Release(device);
            return true;
        }
        catch (Exception ex)
        {
            Log.Warn("EncoderProbe: D3D11CreateDevice threw: " + ex.GetType().Name + " " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// av_strerror writes a NUL-terminated message into the 256-byte stack buffer; the numeric code
    /// is the fallback if the conversion yields null.
    /// </summary>
    private static unsafe string FfErr(int ret)
    {
        var buf = stackalloc byte[256];
        av_strerror(ret, buf, 256);
        return Marshal.PtrToStringAnsi((IntPtr)buf) ?? ret.ToString();
    }
}
