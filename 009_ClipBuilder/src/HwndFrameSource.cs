/*
 * Captures a window's client area as a fixed-rate stream of YUV420P frames. A background thread
 * repeatedly paints the window into a GDI memory bitmap, copies its pixels into the back half of a
 * pair of BGRA buffers, then flips the front index and bumps a version counter. TryPullFrame runs
 * on the consumer's thread and paces itself against the shared stopwatch. It converts the front
 * buffer to YUV only when the version has advanced, and otherwise returns the previous picture
 * under a new pts. Dispose stops the thread before freeing the GDI, sws and frame resources that
 * thread uses.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace ClipBuilder;

/// <summary>
/// Hwnd 窗口截图帧源：实现 IFrameSource。
///   - 背景线程按 fps 做 PrintWindow + GetDIBits，写入双缓冲 BGRA 区
///   - 主线程拉帧时若有新截图则 sws_scale 转为 YUV420P，否则复用上一帧
///   - 严格按 fps 控制：Sleep 补时间
/// </summary>
internal sealed class HwndFrameSource : IFrameSource
{
    private readonly nint _hwnd;
    /// <summary>
    /// Physical pixel size of the client area, computed once in the constructor. The bitmap, both
    /// BGRA buffers and the sws source side are all sized from it, so a later window resize is not
    /// picked up.
    /// </summary>
    private readonly int _srcW, _srcH;
    /// <summary>
    /// Encoder-facing size; sws_scale resizes every captured frame to it.
    /// </summary>
    private readonly int _dstW, _dstH;
    private readonly int _fps;
    /// <summary>
    /// Recording limit in seconds, checked against _sw in TryPullFrame.
    /// </summary>
    private readonly int _maxDuration;
    private readonly CancellationToken _ct;
    /// <summary>
    /// Shared clock started in the constructor; both threads read it for pacing, and it also drives
    /// the duration limit and the stats.
    /// </summary>
    private readonly Stopwatch _sw;

    // GDI 截图资源
    private readonly nint _memDC;
    /// <summary>
    /// Selected into _memDC, so PrintWindow draws into it and GetDIBits reads the pixels back out.
    /// </summary>
    private readonly nint _bitmap;

    // 双缓冲 BGRA 截图区
    // 背景线程写后台 buffer + 版本号，主线程读前台 buffer + 做 sws + 编码
    // 交换是帧级原子操作：主线程永远不会读到半帧数据
    private readonly byte[][] _bgraBufs = new byte[2][];
    private volatile int _bgraFrontIdx;       // 前台 buffer 索引（0 或 1）
    private volatile bool _bgraReady;         // 背景线程已写完至少 1 帧
    private long _bgraVersion;                // 背景线程每完成 1 帧 +1
    private long _mainLastBgraVersion;        // 主线程最后消费的版本号
    // 背景线程写 buffer 与主线程 sws 读 buffer 互斥
    private readonly object _bgraLock = new();

    // sws_scale 上下文
    private readonly unsafe SwsContext* _swsCtx;

    // YUV 输出缓冲区
    private readonly int _bufSize;
    /// <summary>
    /// Pinned through _yuvHandle so the native plane pointers stored in _frame stay valid across
    /// calls; unpinned in Dispose.
    /// </summary>
    private readonly byte[] _yuvBuf;
    private GCHandle _yuvHandle;
    /// <summary>
    /// One frame object reused for every pull, so callers get the same pointer each time. Its
    /// planes are overwritten whenever a newer capture is converted.
    /// </summary>
    private readonly unsafe AVFrame* _frame;
    /// <summary>
    /// Stays false until the first conversion, so TryPullFrame never returns a frame whose planes
    /// are unset.
    /// </summary>
    private volatile bool _yuvReady;
    /// <summary>
    /// Pts of the next returned frame; it also sets the pacing target, pts × interval.
    /// </summary>
    private long _expectedPts;

    // 背景截图线程
    private long _readerExpectedPts;
    private Thread? _readerThread;
    private volatile bool _stop;
    private bool _disposed;

    // 统计信息
    private long _captureCount;
    /// <summary>
    /// -1 means no capture yet; Dispose skips the stats while it stays negative.
    /// </summary>
    private long _captureStartMs = -1;

    /// <summary>
    /// Reports the destination size, since every returned frame has been scaled to it.
    /// </summary>
    public int Width => _dstW;
    public int Height => _dstH;
    public int Fps => _fps;
    public AVPixelFormat PixelFormat => AVPixelFormat.AV_PIX_FMT_YUV420P;

    /// <summary>返回渲染目标的物理像素尺寸（用于日志和预检）</summary>
    public static (int w, int h) GetPhysicalSize(nint hwnd)
    {
        RECT r; GetClientRect(hwnd, out r);
        uint dpi = GetDpiForWindow(hwnd);
        // Example: dpi 144 gives a scale of 1.5, so a 1280x720 client rect becomes 1920x1080; a
        // dpi of 0 falls back to 1.0.
        float dpiScale = dpi > 0 ? (float)dpi / 96.0f : 1.0f;
        int physW = (int)Math.Round((r.R - r.L) * dpiScale);
        int physH = (int)Math.Round((r.B - r.T) * dpiScale);
        return (physW, physH);
    }

    [DllImport("user32.dll")]
    private static extern bool PrintWindow(nint hwnd, nint hdc, uint flags);
    [DllImport("user32.dll")] private static extern bool GetClientRect(nint hwnd, out RECT r);
    [DllImport("user32.dll")] private static extern uint GetDpiForWindow(nint hwnd);
    [DllImport("user32.dll")] private static extern nint GetDC(nint hwnd);
    [DllImport("user32.dll")] private static extern int ReleaseDC(nint hwnd, nint hdc);
    [DllImport("gdi32.dll")] private static extern nint CreateCompatibleDC(nint hdc);
    [DllImport("gdi32.dll")] private static extern nint CreateCompatibleBitmap(nint hdc, int w, int h);
    [DllImport("gdi32.dll")] private static extern nint SelectObject(nint hdc, nint obj);
    [DllImport("gdi32.dll")] private static extern bool DeleteObject(nint obj);
    [DllImport("gdi32.dll")] private static extern bool DeleteDC(nint hdc);
    [DllImport("gdi32.dll")]
    private static extern unsafe int GetDIBits(
        nint hdc, nint hbmp, uint start, uint lines,
        void* bits, BITMAPINFO* bmi, uint usage);

    [StructLayout(LayoutKind.Sequential)]
    private struct BITMAPINFO { public BITMAPINFOHEADER bmiHeader; }
    [StructLayout(LayoutKind.Sequential)]
    private struct BITMAPINFOHEADER
    {
        public uint biSize; public int biWidth, biHeight;
        public ushort biPlanes, biBitCount;
        public uint biCompression, biSizeImage;
        public int biXPPM, biYPPM; public uint biClrUsed, biClrImportant;
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct RECT { public int L, T, R, B; }

    public unsafe HwndFrameSource(nint hwnd, int fps, int maxDuration, CancellationToken ct, int dstWidth, int dstHeight)
    {
        _hwnd = hwnd;
        _fps = fps;
        _maxDuration = maxDuration;
        _ct = ct;
        _dstW = dstWidth;
        _dstH = dstHeight;
        _sw = Stopwatch.StartNew();

        // 读取物理像素大小
        RECT r; GetClientRect(hwnd, out r);
        uint dpi = GetDpiForWindow(hwnd);
        float dpiScale = dpi > 0 ? (float)dpi / 96.0f : 1.0f;
        // Same computation as GetPhysicalSize, so that method's result matches the size used here.
        _srcW = (int)Math.Round((r.R - r.L) * dpiScale);
        _srcH = (int)Math.Round((r.B - r.T) * dpiScale);

        // A zero-area size stops construction here, before any GDI or FFmpeg allocation is made.
        if (_srcW <= 0 || _srcH <= 0)
            throw new InvalidOperationException($"HWND 0x{hwnd:X} size is {_srcW}x{_srcH}");

        Log.Info($"HwndFrameSource DIAG: hwnd=0x{hwnd:X} GetClientRect={r.R-r.L}x{r.B-r.T} dpi={dpi} scale={dpiScale:F2} physical={_srcW}x{_srcH} dst={_dstW}x{_dstH}");

        // 创建 GDI 资源
        nint screenDC = GetDC(nint.Zero);
        _memDC = CreateCompatibleDC(screenDC);
        // The bitmap is created against the screen DC because a freshly created memory DC only
        // holds a 1x1 monochrome bitmap.
        _bitmap = CreateCompatibleBitmap(screenDC, _srcW, _srcH);
        SelectObject(_memDC, _bitmap);
        // The screen DC is only needed to create compatible objects, so it is released
        // immediately.
        ReleaseDC(nint.Zero, screenDC);

        // sws_scale 上下文：BGRA(窗口尺寸) → YUV420P(目标尺寸)
        _swsCtx = ffmpeg.sws_getContext(
            _srcW, _srcH, AVPixelFormat.AV_PIX_FMT_BGRA,
            _dstW, _dstH, AVPixelFormat.AV_PIX_FMT_YUV420P,
            0x0001,
            null, null, null);

        // 双缓冲 BGRA 截图区：两个 buffer 交替写入，确保主线程永远读到完整帧
        int bgraBufSize = _srcW * _srcH * 4;
        // Each buffer holds one 32-bit frame; for example, 1920x1080 needs 8,294,400 bytes.
        _bgraBufs[0] = new byte[bgraBufSize];
        _bgraBufs[1] = new byte[bgraBufSize];

        // Alignment 1 packs the planes tightly; for 1920x1080 that is 1920×1080 + 2 × 960×540 =
        // 3,110,400 bytes.
        _bufSize = ffmpeg.av_image_get_buffer_size(AVPixelFormat.AV_PIX_FMT_YUV420P, _dstW, _dstH, 1);
        _yuvBuf = new byte[_bufSize];
        _yuvHandle = GCHandle.Alloc(_yuvBuf, GCHandleType.Pinned);
        // Only format and size are set here; the plane pointers are filled in on each conversion.
        _frame = ffmpeg.av_frame_alloc();
        (*_frame).format = (int)AVPixelFormat.AV_PIX_FMT_YUV420P;
        (*_frame).width = _dstW;
        (*_frame).height = _dstH;

        Log.Info($"HwndFrameSource: hwnd=0x{hwnd:X} src={_srcW}x{_srcH} dst={_dstW}x{_dstH} " +
                 $"fps={fps} dur={maxDuration}s");

        // 启动背景截图线程：独立线程严格按 fps 截图，不受编码延迟影响
        _readerThread = new Thread(ReaderLoop) { IsBackground = true, Name = "HwndReader" };
        // The thread runs from construction until Dispose sets _stop or the token is cancelled.
        _readerThread.Start();
    }

    /// <summary>
    /// 背景截图循环：严格按 fps 截图，首帧及每 10 帧写一次日志。
    /// </summary>
    private unsafe void ReaderLoop()
    {
        // Integer interval: 30 fps gives 33 ms, so capture runs slightly faster than nominal. _fps
        // must be non-zero, or this throws a DivideByZeroException on the reader thread.
        long intervalMs = 1000L / _fps;
        bool first = true;
        while (!_stop && !_ct.IsCancellationRequested)
        {
            long t0 = _sw.ElapsedMilliseconds;

            // PrintWindow 捕获窗口内容到 _memDC
            PrintWindow(_hwnd, _memDC, 2);

            // PrintWindow time is measured separately from the GetDIBits time for the periodic
            // log.
            long t1 = _sw.ElapsedMilliseconds;
            long printMs = t1 - t0;
            long captureStart = t1;  // 记录第一帧 capture 时间

            // 首次捕获记录开始时间（原子操作，防止跨线程可见性问题）
            if (Interlocked.Read(ref _captureCount) == 0)
                Interlocked.Exchange(ref _captureStartMs, captureStart);

            // The capture is counted before its pixels are copied.
            Interlocked.Increment(ref _captureCount);

            // 32 位 BGRA，负高度 = 自上而下的行顺序
            BITMAPINFO bi = new()
            {
                bmiHeader = new()
                {
                    biSize = (uint)Marshal.SizeOf<BITMAPINFOHEADER>(),
                    biWidth = _srcW,
                    biHeight = -_srcH,  // 负数=自上而下（逐行顺序）
                    biPlanes = 1,
                    biBitCount = 32,
                    biCompression = 0  // BI_RGB
                }
            };

            // 写入后台 buffer（非 front），写完后原子切换 front
            int backIdx = 1 - _bgraFrontIdx;
            // Holding _bgraLock during the copy keeps it from overlapping the sws_scale read in
            // TryPullFrame.
            lock (_bgraLock)
            fixed (byte* bgraPtr = _bgraBufs[backIdx])
            {
                BITMAPINFO local = bi;
                GetDIBits(_memDC, _bitmap, 0, (uint)_srcH, bgraPtr, &local, 0);
            }
            long t2 = _sw.ElapsedMilliseconds;
            long getDIMs = t2 - t1;

            // 原子交换 front/back：写完 + 版本号 +1 → 主线程可安全读
            _bgraFrontIdx = 1 - _bgraFrontIdx;
            // The front index is flipped before the version is bumped, so a pull that sees the new
            // version also sees the new index.
            Interlocked.Increment(ref _bgraVersion);
            _bgraReady = true;

            // 背景线程已产出的帧计数
            Interlocked.Increment(ref _readerExpectedPts);

            // Logs the first pass and every tenth capture, for example captures 1, 10 and 20.
            if (first || Interlocked.Read(ref _captureCount) % 10 == 0)
            {
                Log.Info($"HwndFrameSource reader[{_captureCount}]: PW={printMs}ms DIBits={getDIMs}ms total={printMs+getDIMs}ms");
                first = false;
            }

            // Sleeps only for the rest of the interval: at 33 ms, a 20 ms capture sleeps 13 ms. A
            // capture that takes longer than the interval loops again at once, with no catch-up.
            long elapsed = _sw.ElapsedMilliseconds - t0;
            long remain = intervalMs - elapsed;
            if (remain > 1) Thread.Sleep((int)remain);
        }
    }

    /// <summary>
    /// Returns false on cancellation, when the duration is reached, when no first capture arrives
    /// within about 3 s, or when nothing has been converted yet. Otherwise it returns the shared
    /// _frame with the next pts.
    /// </summary>
    public unsafe bool TryPullFrame(out AVFrame* frame)
    {
        frame = null;
        if (_ct.IsCancellationRequested) { return false; }

        long elapsed = _sw.ElapsedMilliseconds;
        // Example: a 60 s limit ends pulls once 60,000 ms have passed since construction.
        long maxMs = (long)_maxDuration * 1000;
        if (elapsed >= maxMs)
        {
            Log.Info("HwndFrameSource: duration reached");
            return false;
        }

        // 按 fps 严格等待：确保不会早于目标时间编码
        long nextTargetMs = _expectedPts * (1000L / _fps);
        // Example at 30 fps: pts 10 targets 330 ms, so at 300 ms elapsed the call sleeps 30 ms.
        // Each call waits at most one interval, however far ahead of its target it is.
        long wait = nextTargetMs - elapsed;
        if (wait > 1) Thread.Sleep((int)Math.Min(wait, 1000L / _fps));

        // 等待背景线程写入第一帧（最多约 3 秒）
        if (!_bgraReady)
        {
            // Polls every 10 ms, about 300 times, before giving up with false.
            for (int i = 0; !_bgraReady && i < 3000; i += 10)
                Thread.Sleep(10);
            if (!_bgraReady) return false;
        }

        // ── sws_scale：仅当背景线程产出了新帧时才跑 ──
        // 版本号检查：没有新截图时复用上一帧的 YUV 数据。
        long currentBgraVer = Interlocked.Read(ref _bgraVersion);
        // If the version is not above the last one consumed, there is no new capture. The planes
        // from the previous conversion are then reused, and the same picture goes out with a new
        // pts.
        if (currentBgraVer > _mainLastBgraVersion)
        {
            _mainLastBgraVersion = currentBgraVer;

            long t0 = _sw.ElapsedMilliseconds;

            lock (_bgraLock)
            fixed (byte* bgraPtr = _bgraBufs[_bgraFrontIdx])
            {
                // The YUV planes point into the pinned managed buffer, so no native memory is
                // allocated per frame.
                byte* yp = (byte*)_yuvHandle.AddrOfPinnedObject();
                byte_ptrArray4 src = new(); src[0] = bgraPtr;
                // Top-down 32-bit rows have no padding, so the stride is exactly width × 4.
                int_array4 srcLs = new(); srcLs[0] = _srcW * 4;
                byte_ptrArray4 dst = new();
                int_array4 dstLs = new();
                ffmpeg.av_image_fill_arrays(ref dst, ref dstLs, yp, AVPixelFormat.AV_PIX_FMT_YUV420P, _dstW, _dstH, 1);
                // Converts the whole source height in one call, scaling it to the destination
                // size.
                ffmpeg.sws_scale(_swsCtx, src, srcLs, 0, _srcH, dst, dstLs);

                (*_frame).data[0] = dst[0];
                (*_frame).data[1] = dst[1];
                (*_frame).data[2] = dst[2];
                (*_frame).linesize[0] = dstLs[0];
                (*_frame).linesize[1] = dstLs[1];
                (*_frame).linesize[2] = dstLs[2];
            }

            long t1 = _sw.ElapsedMilliseconds;
            // Logs versions 1, 11, 21 and so on.
            if ((_mainLastBgraVersion % 10) == 1)
            {
                long swsMs = t1 - t0;
                Log.Info($"HwndFrameSource main sws[{_mainLastBgraVersion}]: {swsMs}ms (parallel with reader)");
            }
            _yuvReady = true;
        }

        if (!_yuvReady) return false;

        (*_frame).pts = _expectedPts++;
        frame = _frame;
        return true;
    }

    public unsafe void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _stop = true;
        // Waits up to 500 ms for the reader thread to leave its loop before the DC and bitmap it
        // uses are freed.
        _readerThread?.Join(500);

        // 释放前打印统计信息
        long srvFrames = Interlocked.Read(ref _captureCount);
        long startMs = Interlocked.Read(ref _captureStartMs);
        // At least two captures are needed to form an interval: 301 captures over 10.0 s give (301
        // − 1) / 10.0 = 30.0 fps.
        if (srvFrames > 1 && startMs >= 0)
        {
            double timeSpanSec = (_sw.ElapsedMilliseconds - startMs) / 1000.0;
            double actualFps = timeSpanSec > 0 ? (srvFrames - 1) / timeSpanSec : 0;
            Log.Info($"HwndFrameSource stats: captures={srvFrames} duration={timeSpanSec:F1}s " +
                     $"actualFps={actualFps:F1} targetFps={_fps}");
        }

        // A local copy is passed because av_frame_free takes a pointer to the pointer, and the
        // field is readonly.
        if (_frame != null) { AVFrame* f = _frame; ffmpeg.av_frame_free(&f); }
        if (_swsCtx != null) ffmpeg.sws_freeContext(_swsCtx);
        if (_yuvHandle.IsAllocated) _yuvHandle.Free();
        DeleteObject(_bitmap);
        DeleteDC(_memDC);
    }
}
