using System;
using SQLite;

namespace PrideNo.Models
{
    /// <summary>
    /// A wallpaper imported from a local file (DatabaseService, table LOCAL_WALLPAPER). DDBZId and
    /// DDBZType name the online wallpaper a local package stands for, when it has one.
    /// </summary>
    [Table("LOCAL_WALLPAPER")]
    public class LocalWallpaperInfo
    {
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>Owner; empty for imports made while not logged in, which every user sees.</summary>
        public string UserId { get; set; }

        public string Name { get; set; }

        /// <summary>WallpaperType name of the file.</summary>
        public string Type { get; set; }

        public string FilePath { get; set; }

        public string Cover { get; set; }

        public string DDBZId { get; set; }

        public string DDBZType { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
