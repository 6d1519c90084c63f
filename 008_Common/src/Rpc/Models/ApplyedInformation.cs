using Common.Consts;

namespace Common.Rpc.Models;

/// <summary>
/// What a wallpaper apply put where: wallpaper id, target window, format and folder. Equal when
/// id, window and format are equal.
/// </summary>
public class ApplyedInformation
{
    public string ApplyedId { get; set; }
    public string Window { get; set; }
    public WallpaperType Format { get; set; }
    public string WallpaperDir { get; set; }

    public override bool Equals(object obj)
    {
        return obj is ApplyedInformation other
            && ApplyedId == other.ApplyedId
            && Window == other.Window
            && Format == other.Format;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(ApplyedId, Window, Format);
    }
}
