using System;
using FFmpeg.AutoGen;

namespace ClipBuilder
{
    /// <summary>
    /// Abstract video frame source that can be pulled with pts control.
    /// </summary>
    internal interface IFrameSource : IDisposable
    {
        /// <summary>Frame width in pixels.</summary>
        int Width { get; }

        /// <summary>Frame height in pixels.</summary>
        int Height { get; }

        /// <summary>Declared frame rate (frames per second).</summary>
        int Fps { get; }

        /// <summary>Pixel format of the decoded output.</summary>
        AVPixelFormat PixelFormat { get; }

        /// <summary>
        /// Try to pull the next decoded frame.
        /// Returns false when the source is exhausted.
        /// </summary>
        unsafe bool TryPullFrame(out AVFrame* frame);
    }
}
