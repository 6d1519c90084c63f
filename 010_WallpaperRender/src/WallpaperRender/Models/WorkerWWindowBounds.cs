/*
 * Immutable window rectangle made of left, top, width and height, serialized with lowercase JSON
 * keys. The constructor does no checks, so zero or negative sizes are stored as given.
 */
using Newtonsoft.Json;

namespace WallpaperRender.Models;

public sealed class WorkerWWindowBounds
{
    public WorkerWWindowBounds(int left, int top, int width, int height)
    {
        Left = left;
        Top = top;
        Width = width;
        Height = height;
    }

    [JsonProperty("left")]
    public int Left { get; }

    [JsonProperty("top")]
    public int Top { get; }

    [JsonProperty("width")]
    public int Width { get; }

    [JsonProperty("height")]
    public int Height { get; }
}
