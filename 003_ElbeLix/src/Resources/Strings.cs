/*
 * Supplies the Strings table's named texts through properties that each fill their own slot of
 * StringCache on first read and return the stored string after that.
 */
namespace ElbeLix;

/// <summary>
/// Hidden-string table Strings. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class Strings
{
    /// <summary>
    /// Twenty slots for indexes 0 to 19; an accessor added past VECTOR_SPLITCHAR's index 19 needs
    /// this length raised to match, or its first read throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] StringCache = new string[20];

    public static string CONFIGKEY_VULKAN_API_VER => StringCache[0] ?? LoadString(0, "CONFIGKEY_VULKAN_API_VER");

    public static string EMPTY => StringCache[1] ?? LoadString(1, "EMPTY");

    public static string ERR_CHECK_GPU_UNSUPPORT => StringCache[2] ?? LoadString(2, "ERR_CHECK_GPU_UNSUPPORT");

    public static string ERR_CURRENT_GPU_NOT_SUPPORT_VULKAN => StringCache[3] ?? LoadString(3, "ERR_CURRENT_GPU_NOT_SUPPORT_VULKAN");

    public static string ERR_DRIVE_VULKAN_VER_LESS_FORMAT => StringCache[4] ?? LoadString(4, "ERR_DRIVE_VULKAN_VER_LESS_FORMAT");

    public static string ERR_EXCEP_DEL_USERLESS_FILE => StringCache[5] ?? LoadString(5, "ERR_EXCEP_DEL_USERLESS_FILE");

    public static string ERR_EXCEP_ENABLE_WP_AUDIO => StringCache[6] ?? LoadString(6, "ERR_EXCEP_ENABLE_WP_AUDIO");

    public static string ERR_EXCEP_SAVE_USERPROPERTIES => StringCache[7] ?? LoadString(7, "ERR_EXCEP_SAVE_USERPROPERTIES");

    public static string ERR_GET_ENCRYPT_KEY => StringCache[8] ?? LoadString(8, "ERR_GET_ENCRYPT_KEY");

    public static string ERR_MSG => StringCache[9] ?? LoadString(9, "ERR_MSG");

    public static string ERR_OBTAIN_SUPPORT_VULKAN_VERSION_FAILED => StringCache[10] ?? LoadString(10, "ERR_OBTAIN_SUPPORT_VULKAN_VERSION_FAILED");

    public static string ERR_UNSUPPORT_GPU => StringCache[11] ?? LoadString(11, "ERR_UNSUPPORT_GPU");

    public static string ERR_VULKAN_VER_LESS => StringCache[12] ?? LoadString(12, "ERR_VULKAN_VER_LESS");

    /// <summary>
    /// ISUNSUPPORT reads slot 13. On its first read, LoadString(13, "ISUNSUPPORT") stores
    /// "Strings.ISUNSUPPORT" there, and later reads return that stored string.
    /// </summary>
    public static string ISUNSUPPORT => StringCache[13] ?? LoadString(13, "ISUNSUPPORT");

    public static string MSG_CLOSE_WALLPAPERPLAYER => StringCache[14] ?? LoadString(14, "MSG_CLOSE_WALLPAPERPLAYER");

    public static string MSG_WALLPAPERCOUNT_IGNORE_CLOSE => StringCache[15] ?? LoadString(15, "MSG_WALLPAPERCOUNT_IGNORE_CLOSE");

    public static string SENSORS_CHECKGPUSUPPORT => StringCache[16] ?? LoadString(16, "SENSORS_CHECKGPUSUPPORT");

    public static string SETTINGS_ENGINE_KEY => StringCache[17] ?? LoadString(17, "SETTINGS_ENGINE_KEY");

    public static string SETTINGS_ENGINE_VULKAN_VERSION => StringCache[18] ?? LoadString(18, "SETTINGS_ENGINE_VULKAN_VERSION");

    /// <summary>
    /// VECTOR_SPLITCHAR holds slot 19, the last one the array provides.
    /// </summary>
    public static string VECTOR_SPLITCHAR => StringCache[19] ?? LoadString(19, "VECTOR_SPLITCHAR");

    private static string LoadString(int index, string name)
    {
        string value = "Strings." + name;
        StringCache[index] = value;
        // Writing the slot before returning means the next read of the same accessor finds it
        // non-null and skips LoadString. Because the prefix names this table, an accessor with the
        // same name in another table, such as Sr, still gets a different text.
        return value;
    }
}
