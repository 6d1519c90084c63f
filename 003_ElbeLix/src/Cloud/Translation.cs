namespace ElbeLix.Cloud;

/// <summary>
/// Hidden notification texts (resource-designer style: one property per text). Each property reads
/// its cache slot and, when empty, loads its entry from the table's data. The data is not part of
/// this source, so a load yields a placeholder made from the property's own name.
/// </summary>
internal static class Translation
{
    private static readonly string[] StringCache = new string[22];
    public static string _可升级 => StringCache[0] ?? LoadString(0, nameof(_可升级));

    public static string 关闭按钮 => StringCache[1] ?? LoadString(1, nameof(关闭按钮));

    public static string 升级插件 => StringCache[2] ?? LoadString(2, nameof(升级插件));

    public static string 即将加载的动态壁纸为默认演示内容 => StringCache[3] ?? LoadString(3, nameof(即将加载的动态壁纸为默认演示内容));

    public static string 启动更新制作工具以登录账号和导入资源 => StringCache[4] ?? LoadString(4, nameof(启动更新制作工具以登录账号和导入资源));

    public static string 启动软件即可重新检测并升级 => StringCache[5] ?? LoadString(5, nameof(启动软件即可重新检测并升级));

    public static string 引擎升级遇到问题 => StringCache[6] ?? LoadString(6, nameof(引擎升级遇到问题));

    public static string 当期版本为 => StringCache[7] ?? LoadString(7, nameof(当期版本为));

    public static string 打开异常日志 => StringCache[8] ?? LoadString(8, nameof(打开异常日志));

    public static string 查看引擎升级进度 => StringCache[9] ?? LoadString(9, nameof(查看引擎升级进度));

    public static string 查看进度 => StringCache[10] ?? LoadString(10, nameof(查看进度));

    public static string 点击软件升级通知回包 => StringCache[11] ?? LoadString(11, nameof(点击软件升级通知回包));

    public static string 现在登录 => StringCache[12] ?? LoadString(12, nameof(现在登录));

    public static string 登录提示 => StringCache[13] ?? LoadString(13, nameof(登录提示));

    public static string 立即升级 => StringCache[14] ?? LoadString(14, nameof(立即升级));

    public static string 调起主程序从设置升级界面观看升级日志 => StringCache[15] ?? LoadString(15, nameof(调起主程序从设置升级界面观看升级日志));

    public static string 调起主程序升级插件 => StringCache[16] ?? LoadString(16, nameof(调起主程序升级插件));

    public static string 调起主程序查看异常日志 => StringCache[17] ?? LoadString(17, nameof(调起主程序查看异常日志));

    public static string 调起主程序查看引擎升级 => StringCache[18] ?? LoadString(18, nameof(调起主程序查看引擎升级));

    public static string 软件升级_ => StringCache[19] ?? LoadString(19, nameof(软件升级_));

    public static string 软件升级已完成 => StringCache[20] ?? LoadString(20, nameof(软件升级已完成));

    public static string 软件升级遇到问题 => StringCache[21] ?? LoadString(21, nameof(软件升级遇到问题));

    private static string LoadString(int index, string name)
    {
        string value = "Translation." + name;
        StringCache[index] = value;
        return value;
    }
}
