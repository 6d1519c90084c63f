using Common.Consts;

namespace PrideNo.Models
{
    /// <summary>
    /// An apply parked while the engine player is upgraded (WallpaperSetHelper fills it,
    /// EnginePlayerUpgradeViewModel repeats the apply from it).
    /// </summary>
    public class NativeWallpaperInfo
    {
        public string WallpaperId { get; set; }
        public string FilePath { get; set; }
        public bool IsPreview { get; set; }
        public bool IsNative { get; set; }
        public WallpaperType Format { get; set; }
        public bool FromEditor { get; set; }
    }
}
