// Hidden-string table Strings. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace Common;

/// <summary>
/// Each property reads its own slot of StringCache. While that slot is null, it calls LoadString
/// with the same index and the property's own name as the key. After the first read the slot is
/// set, so later reads return the stored string without building it again. The index read and the
/// index passed to LoadString must be equal. Otherwise the property would rebuild its text on every
/// read and fill a different slot instead.
/// </summary>
internal static class Strings
{
    /// <summary>
    /// The length of 92 covers indices 0 to 91, and each index is used by exactly one property, in
    /// declaration order. A new entry needs the next index and a larger array, because reading
    /// index 92 here throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] StringCache = new string[92];

    /// <summary>
    /// On the first read, slot 0 is null, so LoadString(0, "SystemMonitoringInitialized") stores
    /// and returns "Strings.SystemMonitoringInitialized". A second read finds slot 0 set and
    /// returns that same string instance.
    /// </summary>
    public static string SystemMonitoringInitialized => StringCache[0] ?? LoadString(0, "SystemMonitoringInitialized");
    public static string InitializationFailed => StringCache[1] ?? LoadString(1, "InitializationFailed");
    /// <summary>
    /// After the first read, each access is only a null check on an array slot. There is no lock
    /// and no lookup by key.
    /// </summary>
    public static string SystemMonitorInitializationFailed => StringCache[2] ?? LoadString(2, "SystemMonitorInitializationFailed");
    public static string Win32ProcessorQuery => StringCache[3] ?? LoadString(3, "Win32ProcessorQuery");
    public static string Name => StringCache[4] ?? LoadString(4, "Name");
    public static string UnknownDevice => StringCache[5] ?? LoadString(5, "UnknownDevice");
    public static string Manufacturer => StringCache[6] ?? LoadString(6, "Manufacturer");
    public static string Architecture => StringCache[7] ?? LoadString(7, "Architecture");
    public static string NumberOfCores => StringCache[8] ?? LoadString(8, "NumberOfCores");
    public static string NumberOfLogicalProcessors => StringCache[9] ?? LoadString(9, "NumberOfLogicalProcessors");
    public static string MaxClockSpeed => StringCache[10] ?? LoadString(10, "MaxClockSpeed");
    public static string CurrentClockSpeed => StringCache[11] ?? LoadString(11, "CurrentClockSpeed");
    public static string ProcessorId => StringCache[12] ?? LoadString(12, "ProcessorId");
    /// <summary>
    /// Like every entry, Empty gives the non-empty text "Strings.Empty" while the table holds no
    /// data, so it differs from string.Empty.
    /// </summary>
    public static string Empty => StringCache[13] ?? LoadString(13, "Empty");
    public static string L2CacheSize => StringCache[14] ?? LoadString(14, "L2CacheSize");
    public static string L3CacheSize => StringCache[15] ?? LoadString(15, "L3CacheSize");
    public static string SocketDesignation => StringCache[16] ?? LoadString(16, "SocketDesignation");
    public static string CpuInfoRetrievalFailed => StringCache[17] ?? LoadString(17, "CpuInfoRetrievalFailed");
    public static string X86 => StringCache[18] ?? LoadString(18, "X86");
    public static string MIPS => StringCache[19] ?? LoadString(19, "MIPS");
    public static string Alpha => StringCache[20] ?? LoadString(20, "Alpha");
    public static string PowerPC => StringCache[21] ?? LoadString(21, "PowerPC");
    public static string ArmArch => StringCache[22] ?? LoadString(22, "ArmArch");
    public static string Itanium => StringCache[23] ?? LoadString(23, "Itanium");
    public static string X64 => StringCache[24] ?? LoadString(24, "X64");
    public static string ArmArchitecture64 => StringCache[25] ?? LoadString(25, "ArmArchitecture64");
    /// <summary>
    /// The key is used exactly as written, double underscore included, so this returns
    /// "Strings.Select__from_Win32_ComputerSystem".
    /// </summary>
    public static string Select__from_Win32_ComputerSystem => StringCache[26] ?? LoadString(26, "Select__from_Win32_ComputerSystem");
    public static string TotalPhysicalMemory => StringCache[27] ?? LoadString(27, "TotalPhysicalMemory");
    public static string Select__from_Win32_PhysicalMemory => StringCache[28] ?? LoadString(28, "Select__from_Win32_PhysicalMemory");
    public static string DeviceLocator => StringCache[29] ?? LoadString(29, "DeviceLocator");
    public static string Capacity => StringCache[30] ?? LoadString(30, "Capacity");
    public static string Speed => StringCache[31] ?? LoadString(31, "Speed");
    public static string PartNumber => StringCache[32] ?? LoadString(32, "PartNumber");
    public static string FormFactor => StringCache[33] ?? LoadString(33, "FormFactor");
    public static string DataWidth => StringCache[34] ?? LoadString(34, "DataWidth");
    public static string MemoryInfoRetrievalFailed => StringCache[35] ?? LoadString(35, "MemoryInfoRetrievalFailed");
    public static string RowOfChips => StringCache[36] ?? LoadString(36, "RowOfChips");
    public static string SODIMM => StringCache[37] ?? LoadString(37, "SODIMM");
    public static string RIMM => StringCache[38] ?? LoadString(38, "RIMM");
    public static string DDR3 => StringCache[39] ?? LoadString(39, "DDR3");
    public static string DDR4 => StringCache[40] ?? LoadString(40, "DDR4");
    public static string DDR5 => StringCache[41] ?? LoadString(41, "DDR5");
    public static string GpuMonitoringInitFailed => StringCache[42] ?? LoadString(42, "GpuMonitoringInitFailed");
    public static string GpuEngineKey => StringCache[43] ?? LoadString(43, "GpuEngineKey");
    public static string Memory => StringCache[44] ?? LoadString(44, "Memory");
    public static string GpuInstanceGroupingFailed => StringCache[45] ?? LoadString(45, "GpuInstanceGroupingFailed");
    public static string FailedToOpenPdh3DQuery => StringCache[46] ?? LoadString(46, "FailedToOpenPdh3DQuery");
    /// <summary>
    /// While the table holds no data this is "Strings.NumberFormat", which has no format
    /// placeholders. Passed to string.Format, it comes back unchanged, and the same holds for
    /// VendorIdFormat.
    /// </summary>
    public static string NumberFormat => StringCache[47] ?? LoadString(47, "NumberFormat");
    public static string NoGpuEngineCountersFound => StringCache[48] ?? LoadString(48, "NoGpuEngineCountersFound");
    public static string FailedToAdd3DCounter => StringCache[49] ?? LoadString(49, "FailedToAdd3DCounter");
    public static string Status => StringCache[50] ?? LoadString(50, "Status");
    public static string ErrorInitializingGpuMonitoring => StringCache[51] ?? LoadString(51, "ErrorInitializingGpuMonitoring");
    public static string NoGpuMemoryCountersFound => StringCache[52] ?? LoadString(52, "NoGpuMemoryCountersFound");
    public static string GpuEngine3D => StringCache[53] ?? LoadString(53, "GpuEngine3D");
    public static string FailedToExpandPatternAnd => StringCache[54] ?? LoadString(54, "FailedToExpandPatternAnd");
    public static string Error3DInstancesAnd => StringCache[55] ?? LoadString(55, "Error3DInstancesAnd");
    public static string GpuProcessMemory => StringCache[56] ?? LoadString(56, "GpuProcessMemory");
    public static string GpuAdapterMemory => StringCache[57] ?? LoadString(57, "GpuAdapterMemory");
    public static string ErrorGettingGpuMemoryCounters => StringCache[58] ?? LoadString(58, "ErrorGettingGpuMemoryCounters");
    public static string Failed3DAdaptersFetch => StringCache[59] ?? LoadString(59, "Failed3DAdaptersFetch");
    public static string TypeKey => StringCache[60] ?? LoadString(60, "TypeKey");
    public static string Dedicated => StringCache[61] ?? LoadString(61, "Dedicated");
    /// <summary>
    /// Separator-named entries give multi-character strings such as "Strings.KeySeparator" while
    /// the table holds no data.
    /// </summary>
    public static string KeySeparator => StringCache[62] ?? LoadString(62, "KeySeparator");
    public static string Shared => StringCache[63] ?? LoadString(63, "Shared");
    public static string LuidPattern => StringCache[64] ?? LoadString(64, "LuidPattern");
    public static string LuidPrefix => StringCache[65] ?? LoadString(65, "LuidPrefix");
    public static string LuidSeparator => StringCache[66] ?? LoadString(66, "LuidSeparator");
    public static string TYPE => StringCache[67] ?? LoadString(67, "TYPE");
    public static string VendorIdFormat => StringCache[68] ?? LoadString(68, "VendorIdFormat");
    public static string NVIDIA => StringCache[69] ?? LoadString(69, "NVIDIA");
    public static string AMD => StringCache[70] ?? LoadString(70, "AMD");
    public static string Intel => StringCache[71] ?? LoadString(71, "Intel");
    public static string UnknownVendor => StringCache[72] ?? LoadString(72, "UnknownVendor");
    public static string RightParenthesis => StringCache[73] ?? LoadString(73, "RightParenthesis");
    public static string ProcessorInformation => StringCache[74] ?? LoadString(74, "ProcessorInformation");
    public static string AvailableMBytes => StringCache[75] ?? LoadString(75, "AvailableMBytes");
    public static string CommittedBytes => StringCache[76] ?? LoadString(76, "CommittedBytes");
    public static string PerformanceCountersInitializationWarning => StringCache[77] ?? LoadString(77, "PerformanceCountersInitializationWarning");
    public static string UtilityPrivilegedTime => StringCache[78] ?? LoadString(78, "UtilityPrivilegedTime");
    /// <summary>
    /// A leading underscore is kept as well, so the result is "Strings._Total".
    /// </summary>
    public static string _Total => StringCache[79] ?? LoadString(79, "_Total");
    public static string UtilityClockSpeed => StringCache[80] ?? LoadString(80, "UtilityClockSpeed");
    public static string Performance3DCountersWarning => StringCache[81] ?? LoadString(81, "Performance3DCountersWarning");
    public static string PerformanceDataUpdateFailed => StringCache[82] ?? LoadString(82, "PerformanceDataUpdateFailed");
    public static string FailedToCollectQueryData => StringCache[83] ?? LoadString(83, "FailedToCollectQueryData");
    public static string FailedToGetCounterValue => StringCache[84] ?? LoadString(84, "FailedToGetCounterValue");
    public static string CounterStatus => StringCache[85] ?? LoadString(85, "CounterStatus");
    public static string ErrorGettingGpuEngineUtilization => StringCache[86] ?? LoadString(86, "ErrorGettingGpuEngineUtilization");
    public static string ErrorGettingGpuMemoryUsage => StringCache[87] ?? LoadString(87, "ErrorGettingGpuMemoryUsage");
    public static string KeyGraphic => StringCache[88] ?? LoadString(88, "KeyGraphic");
    public static string Video => StringCache[89] ?? LoadString(89, "Video");
    public static string Encode => StringCache[90] ?? LoadString(90, "Encode");
    /// <summary>
    /// Index 91 is the last slot of the 92-element cache.
    /// </summary>
    public static string Decode => StringCache[91] ?? LoadString(91, "Decode");

    /// <summary>
    /// Stores the built string in StringCache[index] and returns it in one assignment expression,
    /// so the ?? result and the cache hold the same reference. If two threads race on a first read,
    /// both build equal text, and the later write replaces the earlier one with the same value.
    /// </summary>
    private static string LoadString(int index, string key)
    {
        // The value depends only on the key, so it is the same on every call and every run. For
        // example, the key "DDR4" gives "Strings.DDR4".
        return StringCache[index] = "Strings." + key;
    }
}
