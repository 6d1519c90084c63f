using FFmpeg.AutoGen;

namespace ClipBuilder;

internal sealed partial class ShmFrameSource
{
    // reader 线程：把 ShmReader 的紧凑帧（Header.Width × Height，行宽 Width × BytesPerPixel）
    // 用 _swsCtx 缩放为 yuv420p，写入后台缓冲 _bufs[1 - _frontIdx]，再交换前后台。
    private unsafe void ScaleIntoBackBuf(byte[] src)
    {
        int backIdx = 1 - _frontIdx;
        var header = _reader.Header;
        fixed (byte* srcPtr = src)
        fixed (byte* dstPtr = _bufs[backIdx])
        {
            byte_ptrArray4 srcData = new(); srcData[0] = srcPtr;
            int_array4 srcLs = new(); srcLs[0] = header.Width * header.BytesPerPixel;
            byte_ptrArray4 dstData = new();
            int_array4 dstLs = new();
            // 与 _bufSize 相同的 align=1 连续布局，TryPullFrame 才能整块拷贝到 data[0]。
            ffmpeg.av_image_fill_arrays(ref dstData, ref dstLs, dstPtr, AVPixelFormat.AV_PIX_FMT_YUV420P, _dstWidth, _dstHeight, 1);
            ffmpeg.sws_scale(_swsCtx, srcData, srcLs, 0, header.Height, dstData, dstLs);
        }
        _frontIdx = backIdx;
    }
}
