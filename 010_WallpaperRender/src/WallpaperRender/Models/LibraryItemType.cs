namespace WallpaperRender.Models;

/// <summary>
/// Where a <see cref="WallpaperModel"/> comes from: a downloaded item, a gallery entry or a
/// preview.
/// </summary>
public enum LibraryItemType
{
    ready,
    gallery,
    Preview
}
