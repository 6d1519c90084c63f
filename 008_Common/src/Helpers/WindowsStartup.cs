/*
 * Reads and changes Windows start-up settings. It writes, deletes and checks this client's value
 * under the current user's Run registry key, queries a service's start mode through WMI, and
 * gathers start-up entries from both Run keys and both Startup folders. Each registry entry takes
 * its enabled or disabled state from the StartupApproved\Run key under the same root, while folder
 * shortcuts are always listed as enabled. Most readers catch and log their own failures, so
 * callers get empty lists, false or default states instead of exceptions; GetServiceStartMode is
 * the exception and rethrows.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using Microsoft.Win32;
using System.Reflection;
using System.Threading.Tasks;
using Common.Extensions;
using System.Linq;

namespace Common.Helpers
{
    public static class WindowsStartup
    {
        /// <summary>
        /// The Run value this client registers under (see SetAutoStartInTaskScheduler).
        /// </summary>
        public const string REG_NAME_START_UP = "SCRCPYTool";
        /// <summary>
        /// The client's service name; the real name is not in the repository.
        /// </summary>
        public const string REG_NAME_SERVICE = "REG_NAME_SERVICE";

        /// <summary>
        /// Only touches the Run registry value, and nothing is awaited, so the write finishes
        /// before the returned task is handed back.
        /// </summary>
        public static async Task SetAutoStart(bool autoStart)
        {
            SetAutoStartInTaskScheduler(autoStart);
        }

        public static bool IsAutoStart()
        {
            return IsAutoStartInTaskScheduler();
        }

        /// <summary>
        /// The Run key is opened writable so SetValue and DeleteValue can act on it, and a missing
        /// key is logged with nothing changed. Errors while writing, such as lacking access, are
        /// logged and swallowed, so callers can only learn whether the change took effect by
        /// calling IsAutoStart.
        /// </summary>
        private static void SetAutoStartInTaskScheduler(bool autoStart = false)
        {
            // 打开注册表
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            var assembly = Assembly.GetExecutingAssembly();
            if (key == null)
            {
                Log.Warning("Warning Registry");
                return;
            }

            try
            {
                // The stored command quotes the executable path so spaces survive, then appends
                // the minimize argument. If RootLauncherPath returned C:\Apps\, the value would
                // read "C:\Apps\SCRCPYTool.exe" minimize. The literal value name equals
                // REG_NAME_START_UP.
                if (autoStart)
                {
                    // this grole may be careful, means when you copy this software in otherf folder, such as upgrade, the start will be broken,
                    // so change the string to LauncherHelper.RootLauncherPath()
                    key.SetValue("SCRCPYTool", "\"" + LauncherHelper.RootLauncherPath() + "SCRCPYTool.exe" + "\" minimize");
                }
                else
                {
                    // Passing false means that deleting a value that is not there does not throw,
                    // so disabling twice is harmless.
                    key.DeleteValue("SCRCPYTool", false);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error Set Start Up");
            }
            finally
            {
                // Releases the opened key on every path, including after a logged error.
                key?.Close();
            }
        }

        /// <summary>
        /// Opens the Run key read-only and reports whether this client's value is present.
        /// </summary>
        private static bool IsAutoStartInTaskScheduler()
        {
            // 打开注册表
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false);

            var assembly = Assembly.GetExecutingAssembly();
            if (key == null)
            {
                Log.Warning("Warning Registry");
                return false;
            }

            try
            {
                // The as cast yields null when the value is missing or is not a string, and that
                // result counts as not registered.
                var name = key.GetValue("SCRCPYTool") as string;
                Log.Information("Start Up: {Name}", name);
                return !name.IsNullOrEmpty();
            }
            catch
            {
                Log.Error("Error: name of Key not found");
                return false;
            }
            finally
            {
                key?.Close();
            }
        }

        /// <summary>
        /// Because AutomaticDelayed and Automatic share the value 2, equality checks cannot tell
        /// them apart.
        /// </summary>
        public enum ServiceStartMode
        {
            Automatic = 2,
            Manual = 3,
            Disabled = 4,
            AutomaticDelayed = 2 // Use Auto mode temporarily to represent AutoDelayed Start mode
        }

        /// <summary>
        /// Get the start-up mode of the service
        /// </summary>
        /// <param name="serviceName">The name of the service object</param>
        /// <returns>The start-up mode of the service</returns>
        public static ServiceStartMode GetServiceStartMode(string serviceName)
        {
            try
            {
                // Backslashes and single quotes are escaped so the name can sit inside the quoted
                // WQL string. For example, O'Brien becomes O\'Brien and a\b becomes a\\b.
                var escapedName = serviceName?.Replace(@"\", @"\\").Replace("'", @"\'");
                using (var searcher = new ManagementObjectSearcher(
                           @"SELECT * FROM Win32_Service WHERE Name = '" + escapedName + @"'"))
                {
                    // Only the first returned service is examined, because every branch of the
                    // switch either returns or throws.
                    foreach (var o in searcher.Get())
                    {
                        var service = (ManagementObject)o;
                        var value = service["StartMode"]?.ToString();
                        // WMI reports the mode as text, which is lowered before matching, so Auto
                        // maps to Automatic. Any other text, such as a boot or system mode,
                        // throws.
                        switch (value?.ToLower())
                        {
                            case "auto":
                                return ServiceStartMode.Automatic;
                            case "manual":
                                return ServiceStartMode.Manual;
                            case "disabled":
                                return ServiceStartMode.Disabled;
                            default:
                                throw new Exception(@"Unrecognized start-up mode" + value);
                        }
                    }
                }

                // Reached only when the query returned no rows.
                throw new Exception(@"No matching service object found" + serviceName);
            }
            catch (Exception)
            {
                // Every failure, including the two thrown just above, is replaced by this single
                // exception. Callers therefore see only this message, and the original exception
                // is not attached.
                throw new Exception(@"Retrieve the start-up mode of service objects failed" + serviceName);
            }
        }

        /// <summary>
        /// Determine whether the service is started manually
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>Whether it is started manually</returns>
        public static bool IsServiceManual(string serviceName)
        {
            try
            {
                // Any failure from the lookup is logged and turned into false, so false covers
                // both services that are not manual and services whose mode is unknown.
                return GetServiceStartMode(serviceName) == ServiceStartMode.Manual;
            }
            catch (Exception e)
            {
                Log.Error("{Message}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Get all boot-up items
        /// </summary>
        /// <returns>Start-up item list</returns>
        public static List<StartupItem> GetAllStartupItems()
        {
            // Sources are appended in a fixed order: current-user Run, local-machine Run, the user
            // Startup folder, then the all-users Startup folder. The same name may appear more
            // than once, and a lookup that takes the first match sees the earlier source.
            var startupItems = new List<StartupItem>();

            // Get start-up items from multiple sources
            startupItems.AddRange(GetRegistryStartupItems(Registry.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "Current User Register Start Up"));

            try
            {
                startupItems.AddRange(GetRegistryStartupItems(Registry.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "Local Machine Start Up"));
            }
            catch (Exception e)
            {
                // GetRegistryStartupItems already catches its own errors, so this outer catch only
                // logs anything that escapes it.
                Log.Error(e, "Registry Have no Permission Run Start Up");
            }

            startupItems.AddRange(GetStartupFolderItems());

            return startupItems;
        }

        private static List<StartupItem> GetRegistryStartupItems(RegistryKey rootKey, string subKey, string location)
        {
            var startupItems = new List<StartupItem>();

            try
            {
                using (var key = rootKey.OpenSubKey(subKey, false))
                {
                    // A missing Run key gives an empty list rather than an error.
                    if (key == null) return startupItems;

                    foreach (var valueName in key.GetValueNames())
                    {
                        var valueData = key.GetValue(valueName)?.ToString();
                        // Values whose data is null or empty are skipped and never appear in the
                        // list.
                        if (!string.IsNullOrEmpty(valueData))
                        {
                            var item = new StartupItem
                            {
                                Name = valueName,
                                Path = valueData,
                                Location = location,
                                // Default to Enabled, will be overridden by GetStartupStatus
                                Status = StartupStatus.Enabled
                            };

                            // Status is looked up under the same root the entry was read from.
                            GetStartupStatus(item, rootKey);
                            startupItems.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Get Registry" + location + "Startup item error" + ex.Message);
            }

            return startupItems;
        }

        private static void GetStartupStatus(StartupItem item, RegistryKey rootKey)
        {
            try
            {
                // Every root, including CurrentUser and LocalMachine, reads StartupApproved\Run,
                // so entries are matched against the approval key for the Run key they came from.
                var approvedSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\Run";

                using (var approvedKey = rootKey.OpenSubKey(approvedSubKey, false))
                {
                    if (approvedKey == null) return;

                    // The approval value is read as raw bytes. A missing value, or one of another
                    // type, leaves Status unchanged.
                    var approvedValue = approvedKey.GetValue(item.Name) as byte[];
                    if (approvedValue != null && approvedValue.Length >= 1)
                    {
                        // The whole byte array is kept on the item whenever it has at least one
                        // byte, even when its first byte matches none of the cases below.
                        item.DisabledData = approvedValue;

                        // Only the first byte decides the state: 3 sets Disabled, 1 or 2 sets
                        // Enabled, and any other value keeps the status that was set before the
                        // call.
                        if (approvedValue[0] == 3)
                        {
                            item.Status = StartupStatus.Disabled;
                        }
                        else if (approvedValue[0] == 1 || approvedValue[0] == 2)
                        {
                            item.Status = StartupStatus.Enabled;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Get" + item.Name + "State error: " + ex.Message);
            }
        }

        /// <summary>
        /// The user folder is read outside a try because GetShortcutsFromFolder catches its own
        /// errors. The all-users path lookup is wrapped separately.
        /// </summary>
        private static List<StartupItem> GetStartupFolderItems()
        {
            var startupItems = new List<StartupItem>();

            // User's Startup folder
            var userStartupPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            startupItems.AddRange(GetShortcutsFromFolder(userStartupPath, "User's Startup folder"));

            // All User's Startup folder (Common)
            try
            {
                var commonStartupPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
                startupItems.AddRange(GetShortcutsFromFolder(commonStartupPath, "All User's Startup folder"));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Get All user Startup folder error: ");
            }

            return startupItems;
        }

        private static List<StartupItem> GetShortcutsFromFolder(string folderPath, string location)
        {
            var startupItems = new List<StartupItem>();

            try
            {
                if (Directory.Exists(folderPath))
                {
                    // Only .lnk files directly in the folder are listed; subfolders and other file
                    // types are ignored.
                    var files = Directory.GetFiles(folderPath, "*.lnk");
                    foreach (var file in files)
                    {
                        // Name is the file name without its extension, so Tool.lnk gives Tool.
                        // Folder items get no approval lookup, so they are always Enabled and
                        // their DisabledData stays null.
                        startupItems.Add(new StartupItem
                        {
                            Name = Path.GetFileNameWithoutExtension(file),
                            Path = file,
                            Location = location,
                            Status = StartupStatus.Enabled
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Get shortcuts fromfolder error: " + ex.Message);
            }

            return startupItems;
        }

        /// <summary>
        /// Check whether the specified boot-up item is disabled
        /// </summary>
        /// <param name="itemName">Start-up item name</param>
        /// <returns></returns>
        public static bool IsStartupItemDisabled(string itemName)
        {
            // Builds the full list on every call, then takes the first entry whose name matches
            // ignoring case. If nothing matches, the method returns false.
            var startupItems = GetAllStartupItems().Find(item =>
                item.Name.Equals(itemName, StringComparison.OrdinalIgnoreCase));
            return startupItems != null && startupItems.Status == StartupStatus.Disabled;
        }

        /// <summary>
        /// Check the disable status of startup items
        /// </summary>
        /// <param name="itemName">Startup item name</param>
        /// <returns>Whether it is disabled</returns>
        public static bool IsStartupItemTaskMgnDisabled(string itemName)
        {
            // Unlike IsStartupItemDisabled, this checks only the current user's approval key and
            // does not require the name to exist in any Run key. A new item starts as Enabled, the
            // enum's first member, so a name with no approval data reports false.
            var startupItem = new StartupItem { Name = itemName };
            GetStartupStatus(startupItem, Registry.CurrentUser);

            if (startupItem == null)
                return false;

            return startupItem.Status == StartupStatus.Disabled;
        }

        /// <summary>
        /// Enabled is the first member and therefore the default Status of a newly created
        /// StartupItem.
        /// </summary>
        public enum StartupStatus
        {
            Enabled,
            Disabled,
            NotFound
        }

        public class StartupItem
        {
            public string Name { get; set; }
            public string Path { get; set; }
            public string Location { get; set; }
            public StartupStatus Status { get; set; }

            /// <summary>
            /// Raw approval bytes from StartupApproved\Run, or null when none were found or the
            /// item came from a Startup folder.
            /// </summary>
            public byte[] DisabledData { get; set; }
        }
    }
}
