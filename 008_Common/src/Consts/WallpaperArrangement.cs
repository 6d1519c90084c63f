namespace Common.Consts;

/// <summary>
/// How wallpapers are laid out over several displays, stored in the settings as int. The parts
/// name the layouts in several spellings (English and Chinese, of several revisions); names are
/// case-sensitive, so each spelling is its own member.
/// </summary>
public enum WallpaperArrangement
{
    Per,
    Expand,
    Copy,
    Focus,
    PerScreen,
    Laborsaving,
    expand,
    duplicate,
    独立,
    异步,
    平铺,
    复制,
    合并,
}
