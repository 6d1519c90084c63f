/*
 * Cleans up and recreates Windows shortcuts for two programs whose names start with the constants
 * appNameGame and appNameApp. ManageShortcuts is the main entry point. It deletes old appNameGame
 * items from the common desktop and the common Start Menu. It recreates desktop and Start Menu
 * shortcuts only when that deletion actually removed something, and then removes pinned taskbar
 * links and matching MuiCache registry values. RefreshPinToTaskbar separately repoints pinned
 * taskbar links for either name at a new executable. Shortcut files are read and written through
 * the WSH COM shortcut object, and most steps log through Serilog and catch their own errors.
 */
using Common.Helpers;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace ElbeLix.Utils;

/// <summary>
/// All members are static, and the only state is constants and folder paths read once when the type
/// is initialized.
/// </summary>
public class ShortcutHelper
{

    /// <summary>
    /// Prefix that marks old items to delete and names created shortcuts. The taskbar scans match
    /// it case-sensitively, while the desktop, Start Menu and MuiCache checks ignore case.
    /// </summary>
    private const string appNameGame = "网易多多壁纸";

    /// <summary>
    /// Second prefix, used by the CandidatePinLink filter, the Start Menu existence check and the
    /// sibling executable name. Desktop, Start Menu and taskbar items with only this prefix are
    /// never deleted.
    /// </summary>
    private const string appNameApp = "网易千千壁纸";


    // 用于读取痕迹的 Registry 路径
    private const string MuiCacheRegistryPath = @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache";

    /// <summary>
    /// 刷新pin到任务栏的图标快捷方式
    /// </summary>
    /// <param name="targetPath"></param>
    public static void RefreshPinToTaskbar(string targetPath)
    {
        // A null or empty target gives nothing to point the links at, so no shortcut is touched.
        if (string.IsNullOrEmpty(targetPath))
        {
            return;
        }

        // The target must already exist on disk, otherwise pinned links would be pointed at a
        // missing file.
        if (!File.Exists(targetPath))
        {
            return;
        }

        // CandidatePinLink throws if the pinned taskbar folder is missing, and nothing here
        // catches it, so the exception reaches the caller.
        var list = CandidatePinLink();
        if (list == null || list.Count == 0)
        {
            return;
        }

        // UpdateTaskbarRedirection catches its own errors, so one bad link does not stop the
        // remaining ones.
        foreach (var pinlink in list)
        {
            UpdateTaskbarRedirection(targetPath, pinlink);
        }
    }

    /// <summary>
    /// Rewrites one existing shortcut so that it launches target from target's folder; no other
    /// property is set here.
    /// </summary>
    public static void UpdateTaskbarRedirection(string target, string pinlink)
    {
        try
        {
            // 读取现有快捷方式
            var shell = new IWshRuntimeLibrary.WshShell();
            // Calling CreateShortcut on an existing path loads that link's current properties;
            // nothing is written until Save.
            IWshRuntimeLibrary.IWshShortcut shortcut =
                (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(pinlink);

            // Only links whose current target ends in lowercase .exe are changed, because the
            // comparison is case-sensitive; any other link is left as it is.
            if (!shortcut.TargetPath.EndsWith(".exe"))
            {
                return;
            }

            // 覆盖目标路径和工作目录
            shortcut.TargetPath = target;
            // The working directory follows the new target, so for C:\A\b.exe it becomes C:\A.
            shortcut.WorkingDirectory = Path.GetDirectoryName(target);

            // 保存修改
            shortcut.Save();
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// 获取可以固定到任务栏的快捷方式列表
    /// </summary>
    /// <returns></returns>
    public static List<string>? CandidatePinLink()
    {
        // Lists every file in the per-user pinned taskbar folder under roaming application data,
        // and throws if that folder does not exist.
        var shortcuts = Directory.GetFiles(
   Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
      , "Microsoft\\Internet Explorer\\Quick Launch\\User Pinned\\TaskBar"));
        var chosen = new List<string>();
        foreach (var shortcut in shortcuts)
        {
            // The extension comparison is exact, so a file ending in .LNK is skipped.
            if (Path.GetExtension(shortcut).Equals(".lnk"))
            {
                var name = Path.GetFileNameWithoutExtension(shortcut);
                // Either prefix qualifies, so a name made of appNameApp plus any suffix is picked
                // up as well.
                if (name.StartsWith(appNameGame) || name.StartsWith(appNameApp))
                {
                    chosen.Add(shortcut);
                }
            }
        }

        // Returns an empty list when nothing matches; this path never returns null.
        return chosen;
    }

    /// <summary>
    /// Runs the same scan as CandidatePinLink but keeps only appNameGame links, which are the ones
    /// RemoveTaskbarShortcut deletes.
    /// </summary>
    public static List<string>? GetTaskBarOldShortcuts()
    {
        var shortcuts = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
              , "Microsoft\\Internet Explorer\\Quick Launch\\User Pinned\\TaskBar"));
        var chosen = new List<string>();
        foreach (var shortcut in shortcuts)
        {
            if (Path.GetExtension(shortcut).Equals(".lnk") && Path.GetFileNameWithoutExtension(shortcut).StartsWith(appNameGame))
            {
                chosen.Add(shortcut);
            }
        }

        return chosen;
    }
    /// <summary>
    /// 删除任务栏快捷方式
    /// </summary>
    public static void RemoveTaskbarShortcut()
    {
        // The folder scan sits outside the per-file try, so a missing taskbar folder throws out of
        // this method and into ManageShortcuts' catch.
        var shortCuts = GetTaskBarOldShortcuts();
        if (shortCuts == null || shortCuts.Count == 0)
        {
            return;
        }
        foreach (var shortcut in shortCuts)
        {
            // Each file has its own try, so a locked file only logs an error and the loop moves on
            // to the next one.
            try
            {
                var shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcutFile = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcut);
                File.Delete(shortcut);
                Serilog.Log.Information("清除任务栏快捷方式成功" + shortcut);
            }
            catch (Exception e)
            {
                Serilog.Log.Error("清除任务栏快捷方式失败", e);
            }
        }


    }


    /// <summary>
    /// Common all-users desktop. DesktopManage deletes from this folder only, while
    /// CreateDesktopShortcut checks both desktops.
    /// </summary>
    private static readonly string DesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
    /// <summary>
    /// Current user's desktop, where a new desktop shortcut is written.
    /// </summary>
    private static readonly string UserDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

    // 获取开始菜单路径
    private static readonly string StartMenuProgramsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
    /// <summary>
    /// Per-user Start Menu Programs folder, where new shortcuts go into an appNameGame subfolder;
    /// deletions only touch the common folder above.
    /// </summary>
    private static readonly string UserStartMenuProgramsPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);

    /// <summary>
    /// The two deletion passes run first, and their results decide whether shortcuts are recreated,
    /// so a machine with no old common items gets no new ones. Taskbar and MuiCache cleanup run
    /// either way. An exception that escapes a step, such as a missing taskbar folder, skips the
    /// steps after it and is only logged.
    /// </summary>
    public static void ManageShortcuts()
    {
        try
        {
            Serilog.Log.Information("开始清除历史快捷方式");
            var exePath = LauncherHelper.RootLauncherPath(); 
            // The second program is expected next to the launcher: for D:\X\launcher.exe this
            // gives D:\X\ followed by appNameApp and .exe.
            var appPath = Path.Combine(Path.GetDirectoryName(exePath), appNameApp + ".exe");

            // Each flag is true only if at least one old item was actually deleted.
            var isDesktopDeleManage = DesktopManage();
            var isStartMenuCreate = StartMenuManage();
            if (isDesktopDeleManage)
            {
                CreateDesktopShortcut(exePath);
            }
            if (isStartMenuCreate)
                CreateStartMenuShortcut(exePath, appPath);

            RemoveTaskbarShortcut();
            // Filters by the root directory rather than the launcher file, so any cached value
            // name containing that directory path can match.
            ClearMuiCache(LauncherHelper.RootPath());

            Serilog.Log.Information("清除历史快捷方式成功");

        }
        catch (Exception ex)
        {
            Serilog.Log.Error("管理快捷方式时出错: " + ex.Message);
        }
    }


    /// <summary>
    /// 删除桌面快捷方式
    /// </summary>
    private static bool DesktopManage()
    {
        // Stays false unless a delete succeeds; a failed delete only logs.
        var isDelete = false;
        try
        {
            if (!Directory.Exists(DesktopPath))
                return isDelete;

            // Matches the full file name case-insensitively and scans only the common desktop,
            // never the user desktop.
            foreach (var file in Directory.GetFiles(DesktopPath, "*.lnk").Where(f => Path.GetFileName(f).StartsWith(appNameGame, StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    File.Delete(file);
                    Serilog.Log.Information("已删除旧桌面快捷方式: " + Path.GetFileName(file));
                    isDelete = true;

                }
                catch (Exception ex)
                {
                    Serilog.Log.Error("删除桌面快捷方式失败: " + file + ". 错误: " + ex.Message);
                }
            }
        }

        catch (Exception ex)
        {
            Serilog.Log.Error("桌面快捷方式管理出错: " + ex.Message);
        }
        return isDelete;
    }

    /// <summary>
    /// 删除开始菜单的快捷方式
    /// </summary>
    private static bool StartMenuManage()
    {
        var isDelete = false;
        try
        {
            if (!Directory.Exists(StartMenuProgramsPath))
                return isDelete;

            // Deletes whole prefix-named folders recursively, along with any shortcuts inside
            // them; loose .lnk files directly in Programs are not touched.
            foreach (var dir in Directory.GetDirectories(StartMenuProgramsPath).Where(d => Path.GetFileName(d).StartsWith(appNameGame, StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    Directory.Delete(dir, true);
                    Serilog.Log.Information("已删除旧开始菜单文件夹: " + Path.GetFileName(dir));
                    isDelete = true;
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error("删除开始菜单文件夹失败: " + dir + ". 错误: " + ex.Message);
                }
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error("开始菜单文件夹管理出错: " + ex.Message);
        }
        return isDelete;
    }

    /// <summary>
    /// 检查并创建相关的快捷方式
    /// </summary>
    /// <param name="targetPath"></param>
    private static void CreateDesktopShortcut(string targetPath)
    {
        try
        {
            // 检查是否已存在符合条件的快捷方式
            bool commonDesktopShortcutExists = ShortcutExists(DesktopPath, appNameGame);
            bool userDesktopShortcutExists = ShortcutExists(UserDesktopPath, appNameGame);
            // A matching link on either desktop, including a renamed copy that keeps the prefix,
            // skips creation so no duplicate is made.
            if (commonDesktopShortcutExists || userDesktopShortcutExists)
            {
                Serilog.Log.Information("已在公共桌面或用户桌面上检测到游戏快捷方式，跳过创建桌面快捷方式。");
                return;
            }

            // The new link always goes to the user desktop and is named appNameGame.lnk.
            string shortcutPath = Path.Combine(UserDesktopPath, $"{appNameGame}.lnk");
            CreateShortcut(shortcutPath, targetPath, Path.GetDirectoryName(targetPath), appNameGame);
            Serilog.Log.Information("已创建桌面快捷方式: " + shortcutPath);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error("创建桌面快捷方式出错: " + ex.Message);
        }
    }

    /// <summary>
    /// 创建开始菜单快捷方式
    /// </summary>
    /// <param name="targetPath"></param>
    /// <param name="appPath"></param>
    private static void CreateStartMenuShortcut(string targetPath, string appPath)
    {
        try
        {
            //检查用户文件夹和共有文件夹中所有相关的子文件夹
            List<string> validShortcuts = GetAllFlodersShortcutPaths();
            // Existence is judged only inside prefix-named subfolders of the two Programs trees,
            // so a matching link anywhere else does not count.
            bool existsGame = DirectoryShortcutIsExists(validShortcuts, appNameGame);
            bool existsApp = DirectoryShortcutIsExists(validShortcuts, appNameApp);
            // Links for both programs share this single per-user folder.
            string defalultGameFolder = Path.Combine(UserStartMenuProgramsPath, appNameGame);

            if (!existsGame)
            {
                // A failure to create the folder is only logged; CreateShortcut then throws, and
                // the outer catch skips the appNameApp link as well.
                CheckFolderExitsAndCreate(defalultGameFolder);
                string shortcutPath = Path.Combine(defalultGameFolder, $"{appNameGame}.lnk");
                CreateShortcut(shortcutPath, targetPath, Path.GetDirectoryName(targetPath), appNameGame);
                Serilog.Log.Information("已创建开始菜单快捷方式: " + shortcutPath);
            }
            else
            {
                Serilog.Log.Information("文件夹中已存在游戏快捷方式，跳过创建开始菜单快捷方式。");
            }
            if (!existsApp)
            {
                // The second link is made only when its executable exists beside the launcher.
                if (File.Exists(appPath))
                {
                    CheckFolderExitsAndCreate(defalultGameFolder);
                    string shortcutPath = Path.Combine(defalultGameFolder, $"{appNameApp}.lnk");
                    CreateShortcut(shortcutPath, appPath, Path.GetDirectoryName(appPath), appNameApp);
                    Serilog.Log.Information("已创建开始菜单快捷方式: " + shortcutPath);
                }
                else
                {
                    Serilog.Log.Information("不存在壁纸相关快捷方法" + appPath);
                }
            }
            else
            {
                Serilog.Log.Information("文件夹中已存在千千壁纸相关快捷方式，跳过创建开始菜单快捷方式。");
            }
        }

        catch (Exception ex)
        {
            Serilog.Log.Information($"创建开始菜单快捷方式过程中出划错：{ex.Message}");
        }


    }

    /// <summary>
    /// 获取所有的快捷方式路径
    /// </summary>
    /// <returns></returns>
    private static List<string> GetAllFlodersShortcutPaths()
    {
        // Holds folder paths, not .lnk files: each entry is a prefix-named subfolder of the common
        // or per-user Programs folder.
        List<string> allDirectoriesLnk = new List<string>();
        try
        {
            // The Where filter is lazy, so Any and Count below run it again over the same array;
            // AddRange has already copied the matches into the list.
            var allUserValidShortcuts = Directory.Exists(StartMenuProgramsPath) ? Directory.GetDirectories(StartMenuProgramsPath).Where(d => Path.GetFileName(d).StartsWith(appNameGame, StringComparison.OrdinalIgnoreCase)) : new List<string>();
            allDirectoriesLnk.AddRange(allUserValidShortcuts);
            if (allUserValidShortcuts.Any())
                Serilog.Log.Information($"检测到{allUserValidShortcuts.Count()}个开始菜单文件夹和相关快捷方式。");

            var userValidShortcuts = Directory.Exists(UserStartMenuProgramsPath) ? Directory.GetDirectories(UserStartMenuProgramsPath).Where(d => Path.GetFileName(d).StartsWith(appNameGame, StringComparison.OrdinalIgnoreCase)) : new List<string>();
            allDirectoriesLnk.AddRange(userValidShortcuts);
            if (userValidShortcuts.Any())
                Serilog.Log.Information($"检测到{userValidShortcuts.Count()}个开始菜单文件夹和相关快捷方式。");

            if (!allUserValidShortcuts.Any() && !userValidShortcuts.Any())
            {
                Serilog.Log.Information("未检测到有效开始菜单和快捷方式");
            }

        }
        catch (Exception ex)
        {
            Serilog.Log.Information($"检查开始菜单文件夹和快捷方式出错：{ex.Message}");
        }
        // After an exception, the returned list holds only what was added before it, possibly
        // nothing.
        return allDirectoriesLnk;
    }

    /// <summary>
    /// 检查文件夹是否存在快捷方式
    /// </summary>
    /// <param name="list"></param>
    /// <param name="folderName"></param>
    /// <returns></returns>
    private static bool DirectoryShortcutIsExists(List<string> list, string folderName)
    {
        // Returns true at the first folder holding a .lnk whose name without extension starts with
        // folderName, and skips folders that no longer exist. An error counts as false, which
        // leads the caller to create a link.
        try
        {
            foreach (var folder in list)
            {
                if (Directory.Exists(folder))
                {
                    var validShortcuts = Directory.GetFiles(folder, "*.lnk").Where(f => Path.GetFileNameWithoutExtension(f).StartsWith(folderName, StringComparison.OrdinalIgnoreCase));
                    if (validShortcuts.Any())
                    {
                        string firstShortcut = validShortcuts.First();
                        Serilog.Log.Information("已创建所有文件夹下存在所需的快捷方式:  " + firstShortcut);
                        return true;
                    }
                }
            }
            Serilog.Log.Information($"未检查到所有文件夹下存在与{folderName}开头的快捷方式。");
            return false;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error("创建开始菜单快捷方式过程中出错: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// A failure is only logged here, so the caller's next write into the folder is what fails.
    /// </summary>
    private static void CheckFolderExitsAndCreate(string startMenuFolder)
    {
        try
        {
            if (!Directory.Exists(startMenuFolder))
            {
                Directory.CreateDirectory(startMenuFolder);
                Serilog.Log.Information("已创建开始菜单文件夹: " + startMenuFolder);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error("创建开始菜单文件夹失败: " + startMenuFolder + ". 错误: " + ex.Message);
        }
    }

    /// <summary>
    /// 检查有没有快捷方式
    /// </summary>
    /// <param name="directory"></param>
    /// <param name="startName"></param>
    /// <returns></returns>
    private static bool ShortcutExists(string directory, string startName)
    {
        try
        {
            // A missing directory, or any error caught below, reads as no shortcut.
            if (!Directory.Exists(directory))
                return false;
            var fileNames = Directory.GetFiles(directory, "*.lnk")
                              .Where(f => Path.GetFileNameWithoutExtension(f).StartsWith(startName, StringComparison.OrdinalIgnoreCase));

            // Names are compared without the extension and ignoring case, so a file named with the
            // prefix plus " - copy.lnk" counts.
            if (fileNames.Count() > 0)
            {
                Serilog.Log.Information("已检测到:  " + fileNames.FirstOrDefault());
            }
            return fileNames.Count() > 0;
        }
        catch
        {
            return false;
        }

    }


    /// <summary>
    /// 使用 WshShell 创建快捷方式
    /// </summary>
    /// <param name="shortcutPath"></param>
    /// <param name="targetPath"></param>
    /// <param name="shortcutDescription"></param>
    private static void CreateShortcut(string shortcutPath, string targetPath, string workingDirectory, string shortcutDescription)
    {
        // Unlike the other helpers, this one rethrows its error wrapped around the original, so
        // each caller's catch decides how it is logged.
        try
        {
            var shell = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);

            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = workingDirectory;
            shortcut.Description = shortcutDescription;
            // Uses icon index 0 of the target executable, e.g. C:\A\b.exe,0.
            shortcut.IconLocation = targetPath + ",0";
            shortcut.Save();
        }
        catch (Exception ex)
        {
            throw new Exception("创建快捷方式时出错:" + ex.Message, ex);
        }
    }


    /// <summary>
    /// 清除 MuiCache 中特定应用程序路径的痕迹
    /// </summary>
    /// <param name="appPath"></param>
    public static void ClearMuiCache(string appPath)
    {
        try
        {
            // The key is opened writable because values are deleted below; a missing key gives
            // null and nothing happens.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MuiCacheRegistryPath, true))
            {
                if (key != null)
                {
                    int count = 0;
                    // Matches are gathered first and then removed in a separate pass, each with
                    // its own try, so one failed delete does not stop the others.
                    var deleteList = new List<string>();
                    // 按应用程序路径筛选
                    foreach (string valueName in key.GetValueNames())
                    {
                        string value = key.GetValue(valueName)?.ToString();
                        // Both tests must pass, each ignoring case: the value name contains
                        // appPath and the stored text starts with appNameGame.
                        if (valueName.Contains(appPath, StringComparison.OrdinalIgnoreCase) && value.StartsWith(appNameGame, StringComparison.OrdinalIgnoreCase))
                        {
                            deleteList.Add(valueName);
                            Serilog.Log.Information("准备清除MuiCache的" + valueName + "开头的快捷方式。" + value);
                        }
                    }

                    foreach (var f in deleteList)
                    {
                        try
                        {
                            key.DeleteValue(f);
                            count++;
                            Serilog.Log.Information("已清除MuiCache中的" + f);
                        }
                        catch (Exception deleteEx)
                        {
                            Serilog.Log.Information("清除MuiCache失败" + deleteEx.Message);
                        }
                    }


                }
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error("清除MuiCache发送错误", ex);
        }
    }

    /// <summary>
    /// Shell notification import that RefreshMuiCache uses to announce an association change,
    /// together with the two constants below.
    /// </summary>
    [DllImport("shell32.dll")]
    private static extern int SHChangeNotify(int EventId, uint Flag, IntPtr Item1, IntPtr Item2);
    private const int SHCNE_ASSOCCHANGED = 0x8000000;
    private const uint SHCNF_IDLIST = 0x0000;
    /// <summary>
    /// 刷新 MuiCache 使其生效
    /// </summary>
    public static void RefreshMuiCache()
    {
        // Any exception raised while notifying is logged and not rethrown.
        try
        {
            // 调用系统函数刷新
            Marshal.ThrowExceptionForHR(SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero));
            Serilog.Log.Information("MuiCache 刷新成功");
        }
        catch (Exception ex)
        {
            Serilog.Log.Error("刷新 MuiCache 时出错:", ex);
        }
    }
}
