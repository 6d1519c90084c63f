namespace Common.Consts;

/// <summary>
/// How wallpapers are laid out over several displays, stored in the settings as int. The parts
/// name the layouts in several spellings (English and Chinese, of several revisions); each spelling
/// is the value of the layout it names, so every switch meets what the settings hold: each display
/// on its own (Per), one wallpaper over all displays (Expand), the same on every display (Copy).
/// </summary>
public enum WallpaperArrangement
{
    Per,
    Expand,
    Copy,
    Laborsaving,
    Focus = Per,
    PerScreen = Per,
    expand = Expand,
    duplicate = Copy,
    独立 = Per,
    异步 = Per,
    平铺 = Expand,
    复制 = Copy,
    合并 = Expand,
}
