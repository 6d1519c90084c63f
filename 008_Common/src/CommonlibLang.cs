namespace Common;

/// <summary>
/// Hidden strings: the local wallpaper item's messages (used by 005's LocalWallpaperItemViewModel). The table's data is not in the repository: each entry reads its cache
/// slot and otherwise loads itself, which, with no data present, is a placeholder made from the
/// entry's own name (distinct and stable).
/// </summary>
public static class CommonlibLang
{
    private static readonly string[] cell = new string[14];

    private static string Load(int index, string key)
    {
        string value = "CommonlibLang." + key;
        cell[index] = value;
        return value;
    }

    public static string 启动壁纸失败错误类型 => cell[0] ?? Load(0, nameof(启动壁纸失败错误类型));
    public static string 启动旁观再看看 => cell[1] ?? Load(1, nameof(启动旁观再看看));
    public static string 启动旁观已经为您发送按单屏指令 => cell[2] ?? Load(2, nameof(启动旁观已经为您发送按单屏指令));
    public static string 启动旁观我知道了 => cell[3] ?? Load(3, nameof(启动旁观我知道了));
    public static string 启动旁观提示标题 => cell[4] ?? Load(4, nameof(启动旁观提示标题));
    public static string 启动旁观提示消息 => cell[5] ?? Load(5, nameof(启动旁观提示消息));
    public static string 启动旁观用户知晓多屏展示 => cell[6] ?? Load(6, nameof(启动旁观用户知晓多屏展示));
    public static string 壁纸操作过于频繁请稍后再试 => cell[7] ?? Load(7, nameof(壁纸操作过于频繁请稍后再试));
    public static string 应用壁纸失败请重试 => cell[8] ?? Load(8, nameof(应用壁纸失败请重试));
    public static string 显示壁纸属性失败 => cell[9] ?? Load(9, nameof(显示壁纸属性失败));
    public static string 本地壁纸路径不存在 => cell[10] ?? Load(10, nameof(本地壁纸路径不存在));
    public static string 用户开启了日志上报直接上报启动壁纸时的日志 => cell[11] ?? Load(11, nameof(用户开启了日志上报直接上报启动壁纸时的日志));
    public static string 用户没有开启了日志上报 => cell[12] ?? Load(12, nameof(用户没有开启了日志上报));
    public static string 该本地壁纸不支持设置属性 => cell[13] ?? Load(13, nameof(该本地壁纸不支持设置属性));
}
