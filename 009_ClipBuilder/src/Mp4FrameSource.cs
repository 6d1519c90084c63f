/*
 * Decodes the best video stream of an existing file into a sequence of frames for the encoder
 * pipeline. The constructor opens the container, picks the stream and its decoder, copies the
 * stream parameters into a codec context, and records size, rate and aspect ratio. TryPullFrame
 * drives libavcodec's send/receive loop: it asks for a frame, feeds packets of the chosen stream
 * on EAGAIN, and switches the decoder into drain mode once reading ends. One packet and one frame
 * are reused throughout, and Dispose frees them along with the codec and format contexts.
 */
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace ClipBuilder;

/// <summary>
/// 用 LibAV 把现成 mp4 解码出帧序列给下游的编码器管线。
///
/// 输出帧的 pixel_format 保持源文件原生格式（通常 YUV420P），尺寸也和源文件一致；
/// 不做缩放或色彩域转换。
/// pts 从 0 开始由本类重写一遍（按解码顺序编号），
/// 让 pts 不连续的源 mp4 也能产出连续编号的帧序列。
/// </summary>
internal sealed class Mp4FrameSource : IFrameSource
{
    /// <summary>
    /// Native objects owned by this instance; _packet and _frame are reused for every read and
    /// decode.
    /// </summary>
    private readonly unsafe AVFormatContext* _fmtCtx;
    private readonly unsafe AVCodecContext* _codecCtx;
    private readonly unsafe AVPacket* _packet;
    private readonly unsafe AVFrame* _frame;
    /// <summary>
    /// Index of the chosen video stream; packets from any other stream are dropped.
    /// </summary>
    private readonly int _streamIdx;

    private long _outPts;        // 输出帧的 pts（递增）
    private bool _flushed;       // 已对 decoder 发 EOF，进入 drain 模式
    /// <summary>
    /// Set once the decoder reports end of stream; every later pull then returns false at once.
    /// </summary>
    private bool _eof;
    private bool _disposed;

    public int Width { get; }
    public int Height { get; }
    public int Fps { get; }
    /// <summary>SAR 分子（来自源 codec context 的 sample_aspect_ratio）；0 / 未设时为 1。</summary>
    public int SarNum { get; }
    /// <summary>SAR 分母；0 / 未设时为 1。</summary>
    public int SarDen { get; }
    /// <summary>
    /// Native format of the decoder output, passed through without conversion and read from the
    /// codec context on each access.
    /// </summary>
    public unsafe AVPixelFormat PixelFormat => _codecCtx->pix_fmt;

    public unsafe Mp4FrameSource(string path)
    {
        // A missing path fails here with the path in the message, before any native allocation.
        if (!File.Exists(path)) throw new InvalidOperationException($"input file not found: {path}");

        AVFormatContext* pFmt = null;
        int ret = ffmpeg.avformat_open_input(&pFmt, path, null, null);
        if (ret < 0) throw new InvalidOperationException($"avformat_open_input failed for '{path}': {FfErr(ret)}");
        _fmtCtx = pFmt;

        // Probes packets so that stream rates and codec parameters are filled in before a stream
        // is chosen.
        ret = ffmpeg.avformat_find_stream_info(_fmtCtx, null);
        if (ret < 0) throw new InvalidOperationException($"avformat_find_stream_info failed: {FfErr(ret)}");

        AVCodec* pDecoder = null;
        // Also hands back the decoder for the chosen stream; passing -1 for both the wanted and
        // the related stream lets libavformat choose.
        _streamIdx = ffmpeg.av_find_best_stream(_fmtCtx, AVMediaType.AVMEDIA_TYPE_VIDEO,
            -1, -1, &pDecoder, 0);
        if (_streamIdx < 0 || pDecoder == null)
            throw new InvalidOperationException("no video stream in input");

        AVStream* pStream = (AVStream*)_fmtCtx->streams[_streamIdx];

        _codecCtx = ffmpeg.avcodec_alloc_context3(pDecoder);
        if (_codecCtx == null) throw new InvalidOperationException("avcodec_alloc_context3 failed");

        // Copies width, height, pixel format and the other codec parameters from the stream into
        // the decoder context.
        ret = ffmpeg.avcodec_parameters_to_context(_codecCtx, pStream->codecpar);
        if (ret < 0) throw new InvalidOperationException($"avcodec_parameters_to_context failed: {FfErr(ret)}");

        ret = ffmpeg.avcodec_open2(_codecCtx, pDecoder, null);
        if (ret < 0) throw new InvalidOperationException($"avcodec_open2 failed: {FfErr(ret)}");

        _packet = ffmpeg.av_packet_alloc();
        _frame = ffmpeg.av_frame_alloc();
        if (_packet == null || _frame == null) throw new InvalidOperationException("av_packet_alloc / av_frame_alloc failed");

        Width = _codecCtx->width;
        Height = _codecCtx->height;
        // Example: an avg_frame_rate of 30000/1001 ≈ 29.97 rounds to 30.
        Fps = ResolveFps(pStream);
        AVRational src_sar = _codecCtx->sample_aspect_ratio;
        if (src_sar.num <= 0 || src_sar.den <= 0) { SarNum = 1; SarDen = 1; }
        else { SarNum = src_sar.num; SarDen = src_sar.den; }

        string codecName = Marshal.PtrToStringAnsi((nint)pDecoder->name) ?? "?";
        Log.Info($"Mp4FrameSource: opened '{path}' -> {Width}x{Height}@{Fps}fps " +
                 $"decoder={codecName} pix_fmt={_codecCtx->pix_fmt} sar={SarNum}:{SarDen} " +
                 $"color_range={_codecCtx->color_range} colorspace={_codecCtx->colorspace} " +
                 $"primaries={_codecCtx->color_primaries} trc={_codecCtx->color_trc}");
    }

    /// <summary>
    /// The returned frame is always the shared _frame, which is overwritten on the next call, so
    /// the caller must finish with it first.
    /// </summary>
    public unsafe bool TryPullFrame(out AVFrame* frame)
    {
        frame = null;
        if (_disposed || _eof) return false;

        while (true)
        {
            // Frames already held by the decoder are received before any new packet is read.
            int ret = ffmpeg.avcodec_receive_frame(_codecCtx, _frame);
            if (ret == 0)
            {
                _frame->pts = _outPts++;
                frame = _frame;
                return true;
            }
            if (ret == ffmpeg.AVERROR_EOF) { _eof = true; return false; }
            // Any error other than EAGAIN, which means more input is needed, is fatal.
            if (ret != ffmpeg.AVERROR(ffmpeg.EAGAIN))
                throw new InvalidOperationException($"avcodec_receive_frame failed: {FfErr(ret)}");

            // EAGAIN：要么有更多 packet 待送、要么 flush 完毕。
            if (_flushed) { _eof = true; return false; }

            // Reads the next packet, from any stream, into the shared _packet.
            int read = ffmpeg.av_read_frame(_fmtCtx, _packet);
            // A null packet puts the decoder into drain mode; the loop continues so the frames
            // still buffered are received.
            if (read < 0)
            {
                // 读到文件尾或出错；告诉 decoder 进入 flush 模式
                ffmpeg.avcodec_send_packet(_codecCtx, null);
                _flushed = true;
                continue;
            }
            if (_packet->stream_index != _streamIdx)
            {
                ffmpeg.av_packet_unref(_packet);
                continue;
            }
            int send = ffmpeg.avcodec_send_packet(_codecCtx, _packet);
            // The packet is unreferenced right after sending, since the decoder keeps its own
            // reference to the data it needs.
            ffmpeg.av_packet_unref(_packet);
            if (send < 0 && send != ffmpeg.AVERROR(ffmpeg.EAGAIN))
                throw new InvalidOperationException($"avcodec_send_packet failed: {FfErr(send)}");
        }
    }

    public unsafe void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        // Frees in reverse order of allocation, passing local copies because the fields are
        // readonly and the libav free calls take pointer-to-pointer arguments.
        if (_frame != null) { AVFrame* f = _frame; ffmpeg.av_frame_free(&f); }
        if (_packet != null) { AVPacket* p = _packet; ffmpeg.av_packet_free(&p); }
        if (_codecCtx != null) { AVCodecContext* c = _codecCtx; ffmpeg.avcodec_free_context(&c); }
        if (_fmtCtx != null) { AVFormatContext* f = _fmtCtx; ffmpeg.avformat_close_input(&f); }
    }

    private static unsafe int ResolveFps(AVStream* stream)
    {
        AVRational avg = stream->avg_frame_rate;
        // Tries the average rate first, then r_frame_rate, then falls back to 30 when neither has
        // positive parts.
        if (avg.num > 0 && avg.den > 0) return (int)Math.Round(avg.num / (double)avg.den);
        AVRational rfr = stream->r_frame_rate;
        if (rfr.num > 0 && rfr.den > 0) return (int)Math.Round(rfr.num / (double)rfr.den);
        return 30;
    }

    private static unsafe string FfErr(int ret)
    {
        // A 256-byte stack buffer holds the message text, which is copied into a managed string
        // before returning.
        byte* buf = stackalloc byte[256];
        ffmpeg.av_strerror(ret, buf, 256);
        return Marshal.PtrToStringAnsi((nint)buf) ?? ret.ToString();
    }
}
