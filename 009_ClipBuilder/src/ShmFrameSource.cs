/*
 * Supplies yuv420p frames at a fixed frame rate from a shared-memory reader. A background thread
 * polls the reader every 1 ms until the first frame arrives, then reads once per frame interval,
 * scaling each new frame and adding one to _expectedPts on every tick, whether or not a new frame
 * came. The consumer calls TryPullFrame, which waits for the first frame, copies the front buffer
 * into one reused AVFrame and stamps consecutive pts, so ticks without a new frame repeat the last
 * picture. The two threads share volatile flags, interlocked counters and the pixel buffers.
 * Output ends after maxDurationSec × fps frames, on cancellation, or once the reader thread has
 * finished and the consumer has caught up.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace ClipBuilder;

// 基于 ShmReader 的帧源 —— 实现 IFrameSource，生命周期与 ShmReader 绑定（Dispose 时一并释放）。
//
// 【实现】
//   1. reader 独立后台线程按固定节拍读 SHM，读到新帧即 ScaleIntoBackBuf 缩放为 yuv420p
//   2. emission 线程回调 TryPullFrame → 把 _bufs[_frontIdx] 拷贝到复用的 AVFrame，pts 连续递增
//   3. 到达 maxDurationSec × fps 帧、reader 结束或取消时停止输出

internal sealed partial class ShmFrameSource : IFrameSource, IDisposable
{
    private readonly ShmReader _reader;
    private readonly int _maxDurationSec;
    private readonly CancellationToken _ct;
    private readonly Stopwatch _stopwatch;
    /// <summary>
    /// Integer division drops the remainder, so each tick is slightly short: a 10 MHz frequency at
    /// 30 fps gives 333,333 ticks. An fps of zero throws DivideByZeroException in the constructor.
    /// </summary>
    private readonly long _frameIntervalTicks;

    // 目标（输出）分辨率
    private readonly int _dstWidth;
    private readonly int _dstHeight;

    // yuv420p 输出帧（reusable，在构造时预分配）
    private readonly unsafe AVFrame* _frame;
    /// <summary>
    /// Plane pointers and strides from av_image_alloc; _frame's data and linesize point into this
    /// single block.
    /// </summary>
    private readonly byte_ptrArray4 _data;
    private readonly int_array4 _linesize;
    private readonly int _bufSize;

    // 双缓冲 yuv420p 预分配
    // _bufs[_frontIdx] 是给 emission 线程读的 front
    private readonly byte[][] _bufs;  // [0]/[1]，前后台交换
    private volatile int _frontIdx;    // 0 或 1，emission 线程读这个
    private volatile bool _scaledBufValid; // true 表示首帧已经缩放完成，可以输出

    private readonly unsafe SwsContext* _swsCtx;

    // _expectedPts：reader 线程每个节拍递增一次（首帧时置为 1）
    // _currentPts：emission 已输出的帧数，也是下一帧的 pts
    private long _expectedPts;
    /// <summary>
    /// Read and written only on the consumer thread, so it needs no Interlocked access, unlike
    /// _expectedPts.
    /// </summary>
    private long _currentPts;
    // 首帧到达的时间记录（Stopwatch ms 单位，用于 reader 侧墙钟超时与日志）
    private long _firstFrameElapsedMs;

    // reader 线程是否已结束
    private volatile bool _readerThreadDone;
    // 外部停止信号（Dispose 的路径）
    private volatile bool _stopRequested;
    // 后台 reader 线程引用
    private Thread? _readerThread;
    // 首帧到达信号
    private readonly ManualResetEventSlim _firstFrameReady = new(initialState: false);
    private bool _disposed;

    /// <summary>
    /// Updated with Interlocked because ActualNewFrameCount reads it from another thread; the first
    /// frame is not counted.
    /// </summary>
    private long _actualNewFrameCount;   // reader 线程实际读到的新帧数
    private ulong _firstFrameSeq;         // 用于日志诊断
    /// <summary>
    /// Example: prevSeq 10 followed by rSeq 14 adds 3.
    /// </summary>
    private long _seqJumpCount;           // rSeq > prevSeq+1 时累计跳过的帧数
    // 最近一个节拍的 SHM 帧类型（"new" / "hold"）。
    // reader 线程按 TryReadFrameToBuffer 的结果写入，
    // emission 线程在 TryPullFrame 时读出来写入 LastFrameKind。
    private volatile string _lastShmKind = "hold";

    public int Width => _dstWidth;

    public int Height => _dstHeight;

    public int Fps { get; }

    public AVPixelFormat PixelFormat => AVPixelFormat.AV_PIX_FMT_YUV420P;

    // 分析元数据
    public long ActualNewFrameCount => Interlocked.Read(ref _actualNewFrameCount);

    /// <summary>
    /// Copied from _lastShmKind on each successful pull, so it describes the tick behind the frame
    /// just returned.
    /// </summary>
    public string LastFrameKind { get; private set; } = "?";

    public unsafe ShmFrameSource(ShmReader reader, int fps, int maxDurationSec, CancellationToken ct,
                          int dstWidth, int dstHeight)
    {
        _reader = reader;
        Fps = fps;
        _maxDurationSec = maxDurationSec;
        _ct = ct;
        _stopwatch = Stopwatch.StartNew();
        _frameIntervalTicks = Stopwatch.Frequency / fps;
        _dstWidth = dstWidth;
        _dstHeight = dstHeight;

        var srcWidth = reader.Header.Width;
        var srcHeight = reader.Header.Height;

        // 目标 yuv420p 缓冲区大小（宽高都是输出分辨率），
        // 用 av_image_get_buffer_size 精确计算，不手写公式。
        _bufSize = ffmpeg.av_image_get_buffer_size(
            AVPixelFormat.AV_PIX_FMT_YUV420P, dstWidth, dstHeight, 1);
        // A non-positive size would make the buffers and the size check below meaningless, so
        // construction stops here.
        if (_bufSize <= 0)
            throw new InvalidOperationException(
                $"av_image_get_buffer_size(yuv420p, {dstWidth}x{dstHeight}) failed");
        // 预分配双缓冲，扔到 _bufs[0] / [1]，前后台交换
        _bufs = [new byte[_bufSize], new byte[_bufSize]];
        _frontIdx = 0; // emission 初始读 _bufs[0]

        // 创建色彩转换上下文：srcWidth × srcHeight → dstWidth × dstHeight yuv420p
        _swsCtx = ffmpeg.sws_getContext(
            srcWidth, srcHeight, reader.Header.AvPixelFormat,
            dstWidth, dstHeight, AVPixelFormat.AV_PIX_FMT_YUV420P,
            ffmpeg.SWS_BILINEAR, null, null, null);
        if (_swsCtx == null)
            throw new InvalidOperationException(
                $"sws_getContext failed: {srcWidth}x{srcHeight}({reader.Header.Format})→{dstWidth}x{dstHeight}(yuv420p)");

        Log.Info($"ShmFrameSource: src={srcWidth}x{srcHeight}({reader.Header.Format}) " +
                 $"dst={dstWidth}x{dstHeight}(yuv420p) bufSize={_bufSize}B");

        // 用 av_image_alloc 分配一整块连续的帧数据，大小必须与 _bufSize 一致
        // （TryPullFrame 把整个 front 缓冲一次拷贝到 data[0]）。
        _data = default;
        _linesize = default;
        // Alignment 1 packs the three planes with no padding, so the total should equal _bufSize;
        // the checks below guarantee that a single copy into data[0] fills Y, U and V.
        var allocResult = ffmpeg.av_image_alloc(ref _data, ref _linesize, dstWidth, dstHeight,
            AVPixelFormat.AV_PIX_FMT_YUV420P, 1);
        if (allocResult < 0)
            throw new InvalidOperationException("av_image_alloc(yuv420p) failed for SHM frame buffer");
        if (allocResult != _bufSize)
            throw new InvalidOperationException($"av_image_alloc size mismatch: got={allocResult} expected={_bufSize}");

        _frame = ffmpeg.av_frame_alloc();
        if (_frame == null)
            throw new InvalidOperationException("av_frame_alloc failed");

        _frame->format = (int)AVPixelFormat.AV_PIX_FMT_YUV420P;
        _frame->width = dstWidth;
        _frame->height = dstHeight;
        // yuv420p uses three planes; the fourth entry from av_image_alloc is copied as it stands.
        for (uint i = 0; i < 4; i++)
        {
            _frame->data[i] = _data[i];
            _frame->linesize[i] = _linesize[i];
        }

        // 启动后台线程读 SHM
        _readerThread = new Thread(ReaderThreadProc)
        {
            Name = "ShmReader",
            IsBackground = true,
        };
        // The thread starts last because it uses the scaler and buffers as soon as the first frame
        // is read.
        _readerThread.Start();
    }

    // reader 线程主循环：按固定节拍读 SHM，
    //   每拿到新帧就在后台 ScaleIntoBackBuf
    private unsafe void ReaderThreadProc()
    {
        // 上一帧已成功读出的 seq（0 = 无）
        ulong prevSeq = 0;
        // ── 首帧专用 fast-poll 循环：每 1ms 尝试一次 ──
        while (!_stopRequested && !_ct.IsCancellationRequested && !_reader.IsEos())
        {
            // With prevSeq 0, any available frame is accepted; its sequence number becomes the
            // baseline for detecting new frames.
            if (_reader.TryReadFrameToBuffer(0, out var rApply, out _))
            {
                ScaleIntoBackBuf(_reader.GetBuffer());
                // Both the flag and the event are set before the consumer may leave its wait, so
                // after waking it sees a valid buffer.
                _scaledBufValid = true;
                prevSeq = rApply;
                _firstFrameSeq = rApply;
                _firstFrameElapsedMs = _stopwatch.ElapsedMilliseconds;
                // A value of 1 means one frame, pts 0, is ready to be emitted.
                Interlocked.Exchange(ref _expectedPts, 1);
                _firstFrameReady.Set();
                Log.Info($"ShmReaderThread: first frame at elapsed={_firstFrameElapsedMs}ms " +
                         $"fps={Fps} firstSeq={rApply}");
                break;
            }
            Thread.Sleep(1);
        }

        // Stop, cancellation or end of stream came before any frame, so phase 2 is skipped and the
        // thread is marked done.
        if (!_firstFrameReady.IsSet)
        {
            _readerThreadDone = true;
            return;
        }

        // ═══════════════════════════════════════════════════════════════════
        // Phase 2：固定节拍读 SHM
        // ═══════════════════════════════════════════════════════════════════
        long nextReaderTicks = _stopwatch.ElapsedTicks + _frameIntervalTicks;

        while (!_stopRequested && !_ct.IsCancellationRequested && !_reader.IsEos())
        {
            // The reader's limit is 1.5 × maxDurationSec, counted from the first frame: 10 s stops
            // it after 15,000 ms. The consumer's frame-count limit of 10 × fps frames normally
            // ends output sooner.
            if (_maxDurationSec > 0 && _stopwatch.ElapsedMilliseconds - _firstFrameElapsedMs >= _maxDurationSec * 1500L)
            {
                Log.Info($"ShmReaderThread: wall-clock timeout, stopping");
                break;
            }

            // 节拍：剩余时间按每段最多 10ms 的 Thread.Sleep 等待，
            // 期间持续响应停止 / 取消。
            {
                // Time left until this tick's deadline, in ms, floored at 0 when the tick is
                // already late.
                var remainTicks = nextReaderTicks - _stopwatch.ElapsedTicks;
                var remainingMs = remainTicks > 0 ? remainTicks * 1000L / Stopwatch.Frequency : 0;
                if (remainingMs > 0)
                {
                    const int longWindowMs = 10; // 单次 Sleep 上限
                    int slept = 0;
                    // Sleeps in pieces of at most 10 ms so stop and cancel are seen quickly; for
                    // example, 33 ms becomes 10, 10, 10 and 3.
                    while (slept < remainingMs && !_stopRequested && !_ct.IsCancellationRequested)
                    {
                        var sleepMs = (int)Math.Min(remainingMs - slept, longWindowMs);
                        Thread.Sleep(sleepMs);
                        slept += sleepMs;
                    }
                    if (_stopRequested || _ct.IsCancellationRequested) break;
                }
            }

            // The deadline moves by a fixed step, not from the current time, so scaling time does
            // not cause drift; if the thread falls behind, ticks run back to back until it catches
            // up.
            nextReaderTicks += _frameIntervalTicks;
            var tMarker = _stopwatch.ElapsedTicks;

            // Only when both results are true is the tick a new frame; otherwise the previous
            // scaled picture is kept as a hold.
            var gotNew = _reader.TryReadFrameToBuffer(prevSeq, out var rSeq, out var gotNewFlag);
            if (gotNew && gotNewFlag)
            {
                ScaleIntoBackBuf(_reader.GetBuffer());

                // 统计跳过的 seq 与实际读到的新帧数
                var jump = rSeq - prevSeq;
                if (jump > 1) Interlocked.Add(ref _seqJumpCount, (long)jump - 1);
                prevSeq = rSeq;

                Interlocked.Increment(ref _actualNewFrameCount);
                _lastShmKind = "new";
            }
            else
            {
                // 没读到新帧：沿用上一份缩放结果
                _lastShmKind = "hold";
            }

            // 每 30 拍记一次日志
            Interlocked.Increment(ref _expectedPts);
            // Every tick, new or hold, adds one pts that the consumer may emit; logging happens on
            // multiples of 30.
            var printedCount = Interlocked.Read(ref _expectedPts);
            if (printedCount % 30 == 0)
            {
                var durMs = (_stopwatch.ElapsedTicks - tMarker) * 1000 / Stopwatch.Frequency;
                var sinceFirstMs = _stopwatch.ElapsedMilliseconds - _firstFrameElapsedMs;
                // "timeout" means the read call itself returned false, as opposed to succeeding
                // with no new frame.
                var kind = gotNew ? (gotNewFlag ? "new" : "hold") : "timeout";
                Log.Info($"ShmReaderThread: expectedPts={printedCount} sinceFirst={sinceFirstMs}ms " +
                         $"lockAndScale={durMs}ms kind={kind}");
            }
        }

        // reader thread 退出
        _readerThreadDone = true;
        var producedFrames = Interlocked.Read(ref _actualNewFrameCount);
        var skippedSeq = Interlocked.Read(ref _seqJumpCount);
        // Sequence numbers from the first frame to the last one read, inclusive: first 5 and last
        // 104 give 100.
        var godotProducedTotal = prevSeq >= _firstFrameSeq ? (long)(prevSeq - _firstFrameSeq) + 1 : 0;
        Log.Info($"ShmReaderThread: done, expectedPts={Interlocked.Read(ref _expectedPts)} " +
                 $"actualNewFrames={producedFrames} firstSeq={_firstFrameSeq} lastSeq={prevSeq} " +
                 $"godotProduced={godotProducedTotal} consumerSkippedSeq={skippedSeq}");
    }

    public unsafe bool TryPullFrame(out AVFrame* frame)
    {
        frame = null;

        if (_ct.IsCancellationRequested) return false;

        // 等第一帧就绪（reader 线程负责，最多阻塞 30 秒，兜底防止参数错误/SHM 缺失时永久挂起）
        if (!_firstFrameReady.IsSet)
        {
            // If the token is cancelled during this wait, Wait throws OperationCanceledException
            // instead of returning.
            if (!_firstFrameReady.Wait(TimeSpan.FromSeconds(30), _ct) || _ct.IsCancellationRequested)
                return false;
        }
        if (!_scaledBufValid) return false;

        // Hard timeout：到达 maxDurationSec 即终止
        if (_maxDurationSec > 0)
        {
            // Example: 10 s at 30 fps gives 300 frames, pts 0 to 299.
            var maxPts = (long)_maxDurationSec * Fps;
            if (_currentPts >= maxPts) return false;
        }

        var curExpectedPts = Interlocked.Read(ref _expectedPts);

        // reader 还没推进到新的一拍：最多等两个帧间隔，
        // 期间每次 Sleep(1) 让出 CPU；reader 已结束且仍无进展则停止输出。
        if (_currentPts >= curExpectedPts)
        {
            // A deadline two intervals ahead, about 66 ms at 30 fps.
            var waitLoopStart = _stopwatch.ElapsedTicks + _frameIntervalTicks * 2;
            while (Interlocked.Read(ref _expectedPts) <= _currentPts
                && _stopwatch.ElapsedTicks < waitLoopStart
                && !_ct.IsCancellationRequested && !_readerThreadDone && !_stopRequested)
            {
                Thread.Sleep(1);
            }
            curExpectedPts = Interlocked.Read(ref _expectedPts);
            // If the window expires while the reader is still running, execution continues and the
            // current front buffer is emitted again, keeping pts continuous.
            if (_currentPts >= curExpectedPts && (_readerThreadDone || _stopRequested)) return false;
        }

        // front 缓冲拷贝到复用的输出帧，pts 连续递增
        Marshal.Copy(_bufs[_frontIdx], 0, (IntPtr)_frame->data[0], _bufSize);
        LastFrameKind = _lastShmKind;

        _frame->pts = _currentPts++;
        // The same AVFrame is returned on every call; the next pull overwrites its pixels and pts,
        // so the caller must finish with it first.
        frame = _frame;
        return true;
    }

    public unsafe void Dispose()
    {
        // A repeated call does nothing.
        if (_disposed) return;
        _disposed = true;
        _stopRequested = true; // 通知 reader 线程退出
        // The reader thread sleeps at most 10 ms at a time between checks of _stopRequested, so it
        // normally exits well within this wait.
        _readerThread?.Join(TimeSpan.FromSeconds(5));
        if (_swsCtx != null) ffmpeg.sws_freeContext(_swsCtx);
        // av_frame_free needs the address of a pointer variable, and _frame is readonly, so a
        // local copy is passed.
        if (_frame != null) { var f = _frame; ffmpeg.av_frame_free(&f); }
        // av_image_alloc 分配的是 1 个连续 buffer，只释放基指针 data[0]。
        if (_data[0] != null) ffmpeg.av_free(_data[0]);
        _firstFrameReady.Dispose();
        // The reader is disposed last because this source owns it and the thread above no longer
        // uses it.
        _reader.Dispose();
    }
}
