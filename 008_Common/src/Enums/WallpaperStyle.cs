namespace Common.Enums;

/// <summary>
/// How Windows fits a desktop wallpaper (the registry's WallpaperStyle value). Only the member the
/// callers name (005's SubProductionViewModel) is declared.
/// </summary>
public enum WallpaperStyle
{
    Fill = 10,
}
