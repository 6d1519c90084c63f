/*
 * Encodes a sequence of frames, in the NV12 format the encoder is configured for, with the h264_mf
 * encoder and muxes the packets into an MP4 file. The constructor does all setup in a fixed order:
 * output context, encoder settings, avcodec_open2 with provider options, a stream built from the
 * opened encoder, opening the file and writing the header. After it returns the sink is ready; if
 * any step fails it throws instead. WriteFrame pushes one frame and DrainPackets writes whatever
 * packets are ready. Flush drains the encoder, writes the trailer and logs totals, and Dispose
 * frees the native objects. The expected order is constructor, WriteFrame any number of times,
 * Flush, then Dispose.
 */
using System;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using static FFmpeg.AutoGen.ffmpeg;

namespace ClipBuilder;

/// <summary>
/// 把解码帧喂给 h264_mf 编码器，输出 .mp4。
/// </summary>
internal sealed unsafe class EncoderSink : IDisposable
{
    /// <summary>
    /// Owns the output context and, once avio_open has succeeded, its pb I/O context; both are
    /// released in Dispose.
    /// </summary>
    private AVFormatContext* _fmtCtx;
    private AVCodecContext* _codecCtx;   // 编码器 context（拥有 priv_data）
    private AVStream* _stream;
    private AVPacket* _packet;
    /// <summary>
    /// Kept separately because avformat_write_header may change the stream's time base, so each
    /// packet must be rescaled from this value to the stream's.
    /// </summary>
    private AVRational _encTimeBase;     // = codecCtx.time_base = 1/fps
    /// <summary>
    /// Counts packets written, not frames sent; it is the fallback pts and dts when the encoder
    /// gives none, and the frame count used for duration.
    /// </summary>
    private long _outPacketIdx;          // 整数输出帧计数
    /// <summary>
    /// Sum of the sizes of all written packets, used only for the average bitrate logged by Flush.
    /// </summary>
    private long _totalBytes;
    private readonly int _fps;
    /// <summary>
    /// The header and trailer flags make Flush write the trailer only after a header and only once,
    /// and let Dispose warn when a header was written without a trailer.
    /// </summary>
    private bool _headerWritten;
    private bool _trailerWritten;
    private bool _disposed;
    private readonly string _outPath;

    /// <summary>
    /// When useHardware is false, hw_encoding is left unset and the encoder uses its own default.
    /// </summary>
    public EncoderSink(string outPath, int width, int height, int fps, int bitrateKbps, bool useHardware = false)
    {
        _outPath = outPath;
        _fps = fps;

        // 1. 输出 mp4 容器。
        AVFormatContext* oc = null;
        // The "mp4" format is forced, so the extension of outPath does not choose the container.
        var ret = avformat_alloc_output_context2(&oc, null, "mp4", outPath);
        if (ret < 0 || oc == null)
            throw new InvalidOperationException($"avformat_alloc_output_context2 failed: {FfErr(ret)}");
        _fmtCtx = oc;

        // 2. 找 h264_mf 编码器。
        var codec = avcodec_find_encoder_by_name("h264_mf");
        if (codec == null)
            throw new InvalidOperationException("encoder 'h264_mf' not available");

        _codecCtx = avcodec_alloc_context3(codec);
        if (_codecCtx == null)
            throw new InvalidOperationException("avcodec_alloc_context3 failed");

        // 3. 设置编码参数。
        _codecCtx->width = width;
        _codecCtx->height = height;
        // Multiplying by 1000L does the arithmetic in long; for example, 8000 kbps gives 8,000,000
        // bit/s.
        _codecCtx->bit_rate = bitrateKbps * 1000L;
        _codecCtx->time_base = new AVRational { num = 1, den = fps };
        _codecCtx->framerate = new AVRational { num = fps, den = 1 };
        // Two seconds of frames per GOP; for example, 30 fps gives 60.
        _codecCtx->gop_size = fps * 2;
        _codecCtx->pix_fmt = AVPixelFormat.AV_PIX_FMT_NV12;
        _codecCtx->max_b_frames = 2;

        _encTimeBase = _codecCtx->time_base;

        // mp4 容器需要 GLOBAL_HEADER。
        if ((oc->oformat->flags & ffmpeg.AVFMT_GLOBALHEADER) != 0)
            _codecCtx->flags |= ffmpeg.AV_CODEC_FLAG_GLOBAL_HEADER;

        // 4. 用 AVDictionary 传 MF provider 专属选项（hw_encoding / rate_control / scenario）。
        AVDictionary* dict = null;
        av_dict_set(&dict, "rate_control", "u_vbr", 0);
        av_dict_set(&dict, "scenario", "archive", 0);
        if (useHardware)
            av_dict_set(&dict, "hw_encoding", "true", 0);

        // The log level is raised only around avcodec_open2 and restored in the finally block,
        // even if the open throws.
        var prevLogLevel = av_log_get_level();
        av_log_set_level(ffmpeg.AV_LOG_INFO);
        try
        {
            ret = avcodec_open2(_codecCtx, codec, &dict);
        }
        finally
        {
            av_log_set_level(prevLogLevel);
        }

        // Whatever avcodec_open2 left in the dictionary was not consumed by the encoder. An empty
        // key with AV_DICT_IGNORE_SUFFIX matches every entry, and passing the previous entry walks
        // through them all.
        if (dict != null)
        {
            AVDictionaryEntry* e = null;
            while ((e = av_dict_get(dict, "", e, ffmpeg.AV_DICT_IGNORE_SUFFIX)) != null)
            {
                var k = Marshal.PtrToStringAnsi((IntPtr)e->key) ?? "?";
                var v = Marshal.PtrToStringAnsi((IntPtr)e->value) ?? "?";
                Log.Warn($"EncoderSink: h264_mf rejected option {k}={v}");
            }
            av_dict_free(&dict);
        }

        // The error check comes after the leftover options are logged, so rejected options are
        // reported even when opening fails.
        if (ret < 0)
            throw new InvalidOperationException("avcodec_open2(h264_mf) failed: " + FfErr(ret));

        LogEffectiveEncoderParams();

        // 5. 创建输出 stream + 流参数。
        _stream = avformat_new_stream(_fmtCtx, codec);
        if (_stream == null)
            throw new InvalidOperationException("avformat_new_stream failed");

        // This sets only a starting value; the muxer may replace it during avformat_write_header.
        _stream->time_base = _encTimeBase;

        ret = avcodec_parameters_from_context(_stream->codecpar, _codecCtx);
        if (ret < 0)
            throw new InvalidOperationException("avcodec_parameters_from_context failed: " + FfErr(ret));

        // 6. 打开输出文件。
        if ((oc->oformat->flags & ffmpeg.AVFMT_NOFILE) == 0)
        {
            AVIOContext* io = null;
            ret = avio_open(&io, outPath, AVIO_FLAG_WRITE);
            if (ret < 0)
                throw new InvalidOperationException($"avio_open failed for '{outPath}': {FfErr(ret)}");
            _fmtCtx->pb = io;
        }

        // 7. 写文件头。
        ret = avformat_write_header(_fmtCtx, null);
        if (ret < 0)
            throw new InvalidOperationException("avformat_write_header failed: " + FfErr(ret));
        _headerWritten = true;

        // One packet is allocated once and reused by every DrainPackets call.
        _packet = av_packet_alloc();
        if (_packet == null)
            throw new InvalidOperationException("av_packet_alloc failed");

        Log.Info($"EncoderSink: ready -> {outPath} {width}x{height}@{fps} " +
                 $"bitrate={bitrateKbps}kbps codec=h264_mf");
    }

    /// <summary>
    /// The frame stays owned by the caller. After each send, every packet that is already available
    /// is written, so output is not left in the encoder between calls.
    /// </summary>
    public void WriteFrame(AVFrame* frame)
    {
        var ret = avcodec_send_frame(_codecCtx, frame);
        if (ret < 0)
            throw new InvalidOperationException("avcodec_send_frame failed: " + FfErr(ret));
        DrainPackets();
    }

    /// <summary>
    /// Sending null starts draining, so the buffered B-frames are written before the trailer.
    /// Example for the log: 300 packets at 30 fps gives 10.00 s, and 5,000,000 bytes gives
    /// 5,000,000 * 8 / 10 / 1000 = 4000 kbps.
    /// </summary>
    public void Flush()
    {
        if (_codecCtx != null)
        {
            avcodec_send_frame(_codecCtx, null);
            DrainPackets();
        }

        // 写文件尾（packets 已在 DrainPackets 内通过 av_interleaved_write_frame 写出）。
        if (_fmtCtx != null && _headerWritten && !_trailerWritten)
        {
            var ret = av_write_trailer(_fmtCtx);
            if (ret < 0) Log.Warn("av_write_trailer returned " + FfErr(ret));
            _trailerWritten = true;
        }

        // Duration is computed from the count of packets written, not from timestamps, so it
        // assumes one packet per frame.
        var dur = (_outPacketIdx > 0 && _fps > 0) ? (double)_outPacketIdx / _fps : 0;
        var mbps = dur > 0 ? (long)((_totalBytes * 8.0) / dur / 1000.0) : 0;
        Log.Info($"EncoderSink: flushed packets={_outPacketIdx} bytes={_totalBytes} " +
                 $"duration={dur:F2}s avg_bitrate={mbps}kbps");
    }

    /// <summary>
    /// Loops until the encoder says EAGAIN, meaning it needs more input, or EOF, meaning it is
    /// fully drained; any other error throws.
    /// </summary>
    private void DrainPackets()
    {
        while (true)
        {
            var ret = avcodec_receive_packet(_codecCtx, _packet);
            if (ret == AVERROR(EAGAIN) || ret == AVERROR_EOF) return;
            if (ret < 0) throw new InvalidOperationException("avcodec_receive_packet failed: " + FfErr(ret));

            _packet->stream_index = _stream->index;
            // The encoder's own pts and dts are kept so B-frame reordering survives; packets
            // without a pts are renumbered 0, 1, 2 ... in packet order with pts equal to dts.
            if (_packet->pts == AV_NOPTS_VALUE)
            {
                _packet->pts = _outPacketIdx;
                _packet->dts = _outPacketIdx;
            }
            // A duration of 1 in the 1/fps time base is one frame.
            _packet->duration = 1;
            _outPacketIdx++;
            _totalBytes += _packet->size;

            // Converts pts, dts and duration to the stream's time base; for example, if the muxer
            // chose 1/15360 at 30 fps, pts 3 becomes 1536.
            av_packet_rescale_ts(_packet, _encTimeBase, _stream->time_base);
            ret = av_interleaved_write_frame(_fmtCtx, _packet);
            // The unref runs before the error check, so the reused packet is left empty even when
            // the write fails.
            av_packet_unref(_packet);
            if (ret < 0)
                throw new InvalidOperationException("av_interleaved_write_frame failed: " + FfErr(ret));
        }
    }

    /// <summary>
    /// A second call does nothing. The FFmpeg free functions take the address of the pointer, and
    /// local copies are passed because taking the address of a field of a class instance would need
    /// pinning.
    /// </summary>
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;

        if (_headerWritten && !_trailerWritten)
            Log.Warn("EncoderSink: disposed without writing trailer for " + _outPath);

        if (_packet != null)
        {
            var p = _packet;
            av_packet_free(&p);
            _packet = null;
        }
        if (_codecCtx != null)
        {
            var c = _codecCtx;
            avcodec_free_context(&c);
            _codecCtx = null;
        }
        if (_fmtCtx != null)
        {
            // pb is closed only when this class opened it, which is the case when AVFMT_NOFILE is
            // clear.
            if (_fmtCtx->pb != null && (_fmtCtx->oformat->flags & ffmpeg.AVFMT_NOFILE) == 0)
            {
                var io = _fmtCtx->pb;
                avio_closep(&io);
            }
            avformat_free_context(_fmtCtx);
            _fmtCtx = null;
        }
    }

    private static unsafe string FfErr(int ret)
    {
        var buf = stackalloc byte[256];
        av_strerror(ret, buf, 256);
        return Marshal.PtrToStringAnsi((IntPtr)buf) ?? ret.ToString();
    }

    /// <summary>
    /// Reads the private options back after opening, so the log shows the values the encoder holds
    /// rather than those requested; any option it cannot read shows as "(n/a)".
    /// </summary>
    private unsafe void LogEffectiveEncoderParams()
    {
        var rcRaw = TryGetPrivOptString("rate_control");
        var scRaw = TryGetPrivOptString("scenario");
        var hwRaw = TryGetPrivOptString("hw_encoding");
        var qpRaw = TryGetPrivOptString("quality");

        var rcLabel = DescribeRateControl(rcRaw);
        var scLabel = DescribeScenario(scRaw);

        Log.Info(
            $"EncoderSink: codec=h264_mf opened " +
            $"size={_codecCtx->width}x{_codecCtx->height} " +
            $"pix_fmt={_codecCtx->pix_fmt} " +
            $"bit_rate={_codecCtx->bit_rate} gop={_codecCtx->gop_size} " +
            $"max_b_frames={_codecCtx->max_b_frames} " +
            $"rate_control={rcLabel} scenario={scLabel} " +
            $"hw_encoding={hwRaw} quality={qpRaw}");
    }

    /// <summary>
    /// Maps the integer that av_opt_get returns as text to a readable label; unlisted values are
    /// passed through unchanged.
    /// </summary>
    private static string DescribeRateControl(string raw)
        => raw switch
        {
            "0" => "cbr (0)",
            "1" => "pc_vbr (1)",
            "2" => "u_vbr (2)",
            "3" => "quality (3)",
            "4" => "ld_vbr (4)",
            "5" => "g_vbr (5)",
            "6" => "gld_vbr (6)",
            "-1" => "default (-1)",
            _ => raw
        };

    private static string DescribeScenario(string raw)
        => raw switch
        {
            "1" => "display_remoting (1)",
            "2" => "video_conference (2)",
            "3" => "archive (3)",
            "4" => "live_streaming (4)",
            "5" => "camera_record (5)",
            "6" => "display_remoting_with_feature_map (6)",
            "-1" => "default (-1)",
            _ => raw
        };

    /// <summary>
    /// av_opt_get allocates the result string, which is released with av_free in the finally block.
    /// A failed lookup or a null result gives "(n/a)".
    /// </summary>
    private unsafe string TryGetPrivOptString(string name)
    {
        byte* dst = null;
        var ret = av_opt_get(_codecCtx->priv_data, name, ffmpeg.AV_OPT_SEARCH_CHILDREN, &dst);
        if (ret < 0 || dst == null) return "(n/a)";
        try
        {
            var s = Marshal.PtrToStringAnsi((IntPtr)dst);
            return s ?? "(null)";
        }
        finally
        {
            av_free(dst);
        }
    }
}
