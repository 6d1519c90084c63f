/*
 * Holds frame size, rate and format text, and maps that text to bytes per pixel and an FFmpeg
 * pixel format.
 */
using FFmpeg.AutoGen;

namespace ClipBuilder;

internal sealed record ShmHeader(int Bpp, int Width, int Height, string Format, int Stride, int Fps, ulong FrameSeq = 0)
{
    /// <summary>
    /// Any unrecognised format counts as 4 bytes, matching the RGBA fallback below.
    /// </summary>
    public int BytesPerPixel => Format switch
    {
        "RGBA8" or "rgba8" => 4,
        "RGB8" or "rgb8" => 3,
        "BGRA8" or "bgra8" => 4,
        _ => 4
    };

    /// <summary>
    /// Matching is exact, so mixed case such as "Rgb8" falls through to RGBA.
    /// </summary>
    public AVPixelFormat AvPixelFormat => Format switch
    {
        "RGB8" or "rgb8" => AVPixelFormat.AV_PIX_FMT_RGB24,
        "BGRA8" or "bgra8" => AVPixelFormat.AV_PIX_FMT_BGRA,
        _ => AVPixelFormat.AV_PIX_FMT_RGBA
    };
}
