/*
 * Reads video frames that another process publishes through two named memory-mapped files. The
 * "stat" file is a 4096-byte block: a pipe-separated text header followed by an EOS marker in its
 * last bytes. The "data" file holds Height rows of Stride bytes each. Open polls WaitForHeader
 * until a header parses, then OpenWithHeader maps both files and the constructor sizes one
 * reusable frame buffer and tries to open the named mutex "Local\<name>/rw_lock". Every read
 * copies into that single buffer, so a later read overwrites the array an earlier one returned.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ClipBuilder
{
    internal sealed class ShmReader : IDisposable
    {
        /// <summary>
        /// The first 4092 bytes hold the header text and the last 4 hold the EOS marker.
        /// </summary>
        private const int StatSize = 4096;
        /// <summary>
        /// WaitForHeader logs on the first attempt and then every 25th, which at this interval is
        /// about once every 5 seconds.
        /// </summary>
        private const int PollIntervalMs = 200;

        // Win32 常量
        private const uint LockTimeoutMs = 100;  // 获取锁的最大等待时间（毫秒）
        /// <summary>
        /// OpenMutex asks for both rights: SYNCHRONIZE so the handle can be waited on,
        /// MUTEX_MODIFY_STATE so it can be released.
        /// </summary>
        private const uint SYNCHRONIZE = 0x00100000;
        private const uint MUTEX_MODIFY_STATE = 0x00000001;
        /// <summary>
        /// WaitForSingleObject results: both WAIT_OBJECT_0 and WAIT_ABANDONED grant ownership,
        /// while WAIT_TIMEOUT does not.
        /// </summary>
        private const uint WAIT_OBJECT_0 = 0;
        private const uint WAIT_ABANDONED = 128;
        private const uint WAIT_TIMEOUT = 258;

        private readonly ShmHeader _header;
        private readonly bool _isCompact;
        /// <summary>
        /// Pixel bytes per row without padding; for example 1920 pixels at 4 bytes gives 7680.
        /// </summary>
        private readonly int _rowBytes;
        /// <summary>
        /// Unpadded frame size and the size of _buf; 7680 × 1080 gives 8,294,400.
        /// </summary>
        private readonly int _frameBytes;

        // 共享帧 buffer（每个 ShmReader 实例只维护一份）
        // 构造时分配，后续复用，不再每帧 new byte[]
        private readonly byte[] _buf;

        private readonly MemoryMappedFile _statMmf;
        private readonly MemoryMappedViewAccessor _statView;
        private readonly MemoryMappedFile _dataMmf;
        private readonly MemoryMappedViewAccessor _dataView; // 整个文件视图
        private readonly IntPtr _hMutex;                     // Named mutex 句柄（IntPtr.Zero = unsafe 模式）

        /// <summary>
        /// Makes a second Dispose call return without releasing anything again.
        /// </summary>
        private bool _disposed;

        public ShmHeader Header => _header;
        public int FrameBytes => _frameBytes;
        public bool IsCompact => _isCompact;

        /// <summary>是否持有 named mutex（安全读取模式）。</summary>
        public bool HasMutex => _hMutex != IntPtr.Zero;

        /// <summary>
        /// Only OpenWithHeader calls this, passing files and views it has already opened; from then
        /// on this instance owns them and releases them in Dispose.
        /// </summary>
        private ShmReader(string shmName, ShmHeader header, MemoryMappedFile statMmf, MemoryMappedViewAccessor statView, MemoryMappedFile dataMmf, MemoryMappedViewAccessor dataView)
        {
            _header = header;
            _statMmf = statMmf;
            _statView = statView;
            _dataMmf = dataMmf;
            _dataView = dataView;

            _rowBytes = header.Width * header.BytesPerPixel;
            _frameBytes = _rowBytes * header.Height;
            // Compact means rows have no trailing padding, so the whole frame can be copied in one
            // block.
            _isCompact = header.Stride == _rowBytes;

            // 为这个 Reader 实例分配一块共享 buffer
            _buf = new byte[_frameBytes];

            // 尝试打开 named mutex（C++ s_mutex 对应此对象）
            string mutexName = "Local\\" + shmName + "/rw_lock";
            // A failure here is not fatal: the handle stays zero and TryReadFrameToBuffer falls
            // back to unlocked copies.
            _hMutex = OpenMutex(SYNCHRONIZE | MUTEX_MODIFY_STATE, false, mutexName);
            if (_hMutex == IntPtr.Zero)
            {
                // This error code is available because the import declares SetLastError = true.
                int err = Marshal.GetLastWin32Error();
                Log.Warn($"ShmReader: OpenMutex failed for '{mutexName}' (err={err}), running without lock (may cause tearing)");
            }
            else
            {
                Log.Info($"ShmReader: mutex acquired handle for '{mutexName}'");
            }

            // This check only logs a warning; frame sizes come from header.BytesPerPixel, so an
            // unexpected format is still read.
            if (!string.Equals(header.Format, "RGBA8", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(header.Format, "RGB8", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(header.Format, "BGRA8", StringComparison.OrdinalIgnoreCase))
            {
                Log.Warn($"SHM format='{header.Format}' is not RGBA8/RGB8, treating as RGBA8 (4 bpp).");
            }

            Log.Info($"ShmReader ready: format={header.Format} bpp={header.BytesPerPixel} " +
                     $"frameBytes={_frameBytes} stride={header.Stride} " +
                     $"path={(_isCompact ? "compact (fast)" : "padded (per-row copy)")} mutex={HasMutex}");
        }

        /// <summary>
        /// 打开共享内存 + 等待 feeder 就绪。
        /// 最多等到 ct 取消。
        /// </summary>
        public static ShmReader Open(string shmName, CancellationToken ct = default)
        {
            // Blocks until a header parses or ct is cancelled, in which case
            // OperationCanceledException is thrown before any file is mapped.
            var header = WaitForHeader(shmName, ct);
            return OpenWithHeader(shmName, header);
        }

        /// <summary>
        /// 使用已获得的 header 直接打开 data 文件（不再等待 stat 文件就绪）。
        /// </summary>
        public static ShmReader OpenWithHeader(string shmName, ShmHeader header)
        {
            // The data view covers the padded rows, for example a stride of 7936 and a height of
            // 1080 map 8,570,880 bytes.
            int dataSize = header.Stride * header.Height;
            Log.Info($"ShmReader.Open: opening '{shmName}/stat' + '{shmName}/data' (data size {dataSize} bytes)");

            // Unlike WaitForHeader, nothing is retried here, so a mapping that does not exist yet
            // makes OpenExisting throw FileNotFoundException to the caller.
            var statFile = MemoryMappedFile.OpenExisting(shmName + "/stat", MemoryMappedFileRights.Read);
            var statView = statFile.CreateViewAccessor(0, StatSize, MemoryMappedFileAccess.Read);

            var dataFile = MemoryMappedFile.OpenExisting(shmName + "/data", MemoryMappedFileRights.Read);
            // 用到 stride*height 大小的整体视图，简化跨行 copy
            var dataView = dataFile.CreateViewAccessor(0, dataSize, MemoryMappedFileAccess.Read);

            return new ShmReader(shmName, header, statFile, statView, dataFile, dataView);
        }

        // === Blocking-wait API：用于 feeder 启动顺序不确定的场景 ===
        /// <summary>
        /// 阻塞等待 feeder 把 stat 块写好，一旦读到非空 header 立刻返回。
        /// 不会读 data 文件，因此即使 data 文件不存在也会成功。
        /// </summary>
        public static ShmHeader WaitForHeader(string shmName, CancellationToken ct = default)
        {
            string statName = shmName + "/stat";
            var buf = new byte[StatSize];
            int attempt = 0;
            Log.Info($"WaitForHeader: opening '{statName}' (poll every {PollIntervalMs}ms)");
            while (true)
            {
                // Cancellation is checked once per attempt, so it is noticed within about one poll
                // interval; Thread.Sleep itself does not wake early.
                ct.ThrowIfCancellationRequested();
                attempt++;
                try
                {
                    // Each attempt opens the mapping fresh and disposes it, so a mapping the
                    // feeder creates later is picked up; only FileNotFoundException is caught, and
                    // other errors propagate.
                    using var mmf = MemoryMappedFile.OpenExisting(statName, MemoryMappedFileRights.Read);
                    using var view = mmf.CreateViewAccessor(0, StatSize, MemoryMappedFileAccess.Read);
                    view.ReadArray(0, buf, 0, StatSize);
                    var hdr = ParseHeader(buf);
                    if (hdr != null)
                    {
                        Log.Info($"WaitForHeader: got header after {attempt} attempts -> {hdr.Width}x{hdr.Height}@{hdr.Fps}fps " +
                                 $"bpp={hdr.Bpp} format={hdr.Format} stride={hdr.Stride}");
                        return hdr;
                    }
                    // A null header is treated as "not ready yet", and the loop keeps polling.
                    if (attempt == 1 || attempt % 25 == 0)
                    {
                        Log.Info($"WaitForHeader: stat mapping found but header not ready (attempt {attempt})");
                    }
                }
                catch (FileNotFoundException)
                {
                    if (attempt == 1 || attempt % 25 == 0)
                    {
                        Log.Info($"WaitForHeader: '{statName}' not yet created (attempt {attempt})");
                    }
                }
                Thread.Sleep(PollIntervalMs);
            }
        }

        internal static ShmHeader? ParseHeader(byte[] buf)
        {
            // The header text ends at the first zero byte, or spans the whole buffer when there is
            // none.
            int end = Array.IndexOf(buf, (byte)0);
            int len = end < 0 ? buf.Length : end;
            if (len == 0)
            {
                return null;
            }
            string s = Encoding.ASCII.GetString(buf, 0, len).Trim();
            // Expected form is version|width|height|format|stride|fps with an optional frameSeq,
            // e.g. "1|1920|1080|RGBA8|7680|30|42".
            var parts = s.Split('|');
            if (parts.Length < 6)
            {
                return null;
            }
            // Any non-numeric field makes the whole header count as not ready.
            if (!int.TryParse(parts[0], out int ver)) return null;
            if (!int.TryParse(parts[1], out int w)) return null;
            if (!int.TryParse(parts[2], out int h)) return null;
            string fmt = parts[3].Trim();
            if (!int.TryParse(parts[4], out int stride)) return null;
            if (!int.TryParse(parts[5], out int fps)) return null;
            if (w <= 0 || h <= 0 || stride <= 0 || fps <= 0)
            {
                return null;
            }
            // RGB8, in any letter case, uses 3 bytes per pixel; every other format, including
            // unknown ones, uses 4.
            int bpp = string.Equals(fmt, "RGB8", StringComparison.OrdinalIgnoreCase) ? 3 : 4;
            // A row must fit in the stride: a 1920-wide RGB8 frame needs a stride of at least
            // 5760.
            if (stride < w * bpp)
            {
                return null;
            }
            // The sequence field is optional, and a missing or unparsable value leaves it at 0.
            ulong frameSeq = 0;
            if (parts.Length >= 7)
            {
                ulong.TryParse(parts[6].Trim(), out frameSeq);
            }
            return new ShmHeader(ver, w, h, fmt, stride, fps, frameSeq);
        }

        public bool IsEos()
        {
            // 仅 peek EOS 标志，不需要上 mutex（只读 1-4 字节，原子性足够）
            return IsEosUnsafe();
        }

        private bool IsEosUnsafe()
        {
            // Reads the last four bytes of the stat block; only the first three are compared
            // against "EOS", and the fourth is ignored.
            Span<byte> eos = stackalloc byte[4];
            for (int i = 0; i < 4; i++)
            {
                eos[i] = _statView.ReadByte(StatSize - 4 + i);
            }
            return eos[0] == (byte)'E' && eos[1] == (byte)'O' && eos[2] == (byte)'S';
        }

        // =====================================================================
        // 安全帧读取（C++ s_mutex 保护）
        //   返回 false = 锁超时或错误，frameSeq 保持 lastFrameSeq
        //   返回 true  = frameSeq 为本次读到的帧序号，与 lastFrameSeq 不同即为新帧
        // =====================================================================
        public bool TryReadFrameToBuffer(ulong lastFrameSeq, out ulong frameSeq, out bool isNewFrame)
        {
            // Without a mutex, every call copies and reports a new frame with sequence 0, so the
            // caller cannot tell repeated frames apart.
            if (_hMutex == IntPtr.Zero)
            {
                // 没有 mutex：退化到不安全读取（仅做调试降级，保留兼容性）
                CopyFrameToBuffer();
                frameSeq = 0;
                isNewFrame = true;
                return true;
            }

            // Waits at most LockTimeoutMs, which is 100 ms.
            uint wait = WaitForSingleObject(_hMutex, LockTimeoutMs);
            // On a timeout or failure the buffer keeps whatever frame was last copied.
            if (wait != WAIT_OBJECT_0 && wait != WAIT_ABANDONED)
            {
                // 超时或错误：走最后一次已知的进度，不读帧
                frameSeq = lastFrameSeq;
                isNewFrame = false;
                return false;
            }

            try
            {
                // === 在锁内读帧序号 ===
                frameSeq = ReadFrameSeqUnsafe();
                // For example, if lastFrameSeq is 41 and the stat block now says 42, the frame is
                // copied; if it still says 41, no copy is made. A header without a sequence field
                // reads as 0 every time.
                isNewFrame = (frameSeq != lastFrameSeq);

                if (isNewFrame)
                {
                    CopyFrameToBuffer();
                }
                return true;
            }
            finally
            {
                // Releasing in finally keeps the mutex from staying owned by this thread if the
                // copy throws.
                ReleaseMutex(_hMutex);
            }
        }

        /// <summary>
        /// 读 stat 文本段中的 frameSeq（4092 字节整体读取，字段解析）
        /// </summary>
        private ulong ReadFrameSeqUnsafe()
        {
            // 一次读全部 4092 bytes（legacy 文本段），减少 MMF 访问次数
            byte[] legacy = new byte[4092];
            // Covers bytes 0 through 4091, leaving out the EOS bytes, and allocates a new array on
            // every call.
            _statView.ReadArray(0, legacy, 0, legacy.Length);

            // Uses the same text rules as ParseHeader but validates nothing except the seventh
            // field, returning 0 when the text is empty or that field is missing or not a number.
            int end = Array.IndexOf(legacy, (byte)0);
            int len = end < 0 ? legacy.Length : end;
            if (len == 0)
            {
                return 0;
            }
            string s = Encoding.ASCII.GetString(legacy, 0, len).Trim();
            var parts = s.Split('|');
            // 格式：version|width|height|format|stride|fps|frameSeq
            if (parts.Length >= 7 && ulong.TryParse(parts[6].Trim(), out ulong seq))
            {
                return seq;
            }
            return 0;
        }

        /// <summary>
        /// 拷贝一帧到外部 Stream（Show 用）。内部先调用 CopyFrameToBuffer 再复制。
        /// </summary>
        public void CopyFrameTo(Stream dst)
        {
            // No mutex is taken here; only TryReadFrameToBuffer locks around the copy.
            CopyFrameToBuffer();
            // Writes exactly _frameBytes, which is the frame with row padding already removed.
            dst.Write(_buf, 0, _frameBytes);
        }

        /// <summary>
        /// 拷贝一帧到内部共享 buffer，返回 buffer（供 ShmFrameSource 直接送解码）。
        /// 跨帧 buffer 复用，不额外分配。
        /// </summary>
        public byte[] ReadFrameToBuffer()
        {
            // The returned array is the instance's only buffer, so the caller must finish with it
            // before the next read replaces its contents.
            CopyFrameToBuffer();
            return _buf;
        }

        /// <summary>
        /// 返回内部共享 buffer 的引用（不拷贝）。内容由上一次 ReadFrameToBuffer() 保证最新。
        /// </summary>
        public byte[] GetBuffer() => _buf;

        /// <summary>
        /// 把 SHM data 文件的当前帧拷贝到内部共享 buffer。
        /// </summary>
        private unsafe void CopyFrameToBuffer()
        {
            byte* src = null;
            // Points at the start of the view, which was created at offset 0; every acquire is
            // paired with the ReleasePointer in finally.
            _dataView.SafeMemoryMappedViewHandle.AcquirePointer(ref src);
            try
            {
                // Pins _buf so the garbage collector cannot move it during the raw copy.
                fixed (byte* dst = _buf)
                {
                    if (_isCompact)
                    {
                        // Fast path: single memcpy
                        Buffer.MemoryCopy(src, dst, _frameBytes, _frameBytes);
                    }
                    else
                    {
                        // 逐行拷贝（丢弃末尾 padding）
                        for (int y = 0; y < _header.Height; y++)
                        {
                            // Row y is read from y × Stride and written to y × rowBytes, with long
                            // offsets so large frames cannot overflow int; for example, with
                            // stride 7936 and 7680 row bytes, row 2 moves from 15872 to 15360, and
                            // 256 padding bytes are dropped per row.
                            Buffer.MemoryCopy(
                                src + (long)y * _header.Stride,
                                dst + (long)y * _rowBytes,
                                _rowBytes,
                                _rowBytes);
                        }
                    }
                }
            }
            finally
            {
                _dataView.SafeMemoryMappedViewHandle.ReleasePointer();
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            // Each view is disposed before the file it was created from.
            _dataView.Dispose();
            _dataMmf.Dispose();
            _statView.Dispose();
            _statMmf.Dispose();
            // A zero handle means OpenMutex failed, so there is nothing to close.
            if (_hMutex != IntPtr.Zero)
            {
                CloseHandle(_hMutex);
            }
        }

        // === Win32 API ===
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenMutex(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        /// <summary>
        /// The result is compared against WAIT_OBJECT_0, WAIT_ABANDONED and the timeout codes
        /// defined above.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReleaseMutex(IntPtr hMutex);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
    }
}
