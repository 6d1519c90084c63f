/*
 * Stores the launcher's version list and per-version records under the current-user registry hive.
 * The list is one string value holding a JSON array of version numbers. Each record is a subkey
 * named after its version number and holds that version's fields. RemoveVersionInformation deletes
 * a record's subkey and then rewrites the list without that number. Every method logs exceptions
 * instead of throwing, so a reader gets an empty list or null on failure.
 */
using Microsoft.Win32;
using Serilog;
using Common.Extensions;

namespace Common.Helpers
{
    public static class LauncherRepository
    {
        private const string CurrentUserRegPath = "SOFTWARE\\Zenvalor\\ElbeLix\\launcher";
        private const string VersionsFolderRegPath = "SOFTWARE\\Zenvalor\\ElbeLix\\launcher\\versions";
        /// <summary>
        /// CreateSubKey makes the key if it is absent, even for a read. A missing or empty value
        /// leaves the list empty.
        /// </summary>
        public static List<int> LauncherVersions()
        {
            var versions = new List<int>();
            try 
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(LG.Log("common_launchercurverreg"))) 
                {
                    if (subKey != null) 
                    {
                        if (subKey.GetValue(LG.Log("common_versionfilepath")) is string value &&
                            value.IsNullOrEmpty() == false)
                        {
                            versions = value.JsonToObject<List<int>>();
                        }
                    }
                }
            }
            catch (Exception e) 
            {
                Log.Error(e, LG.Log("common_errreadcurverreg"));
            }
            return versions;
        }

        public static void SetLauncherVersions(List<int> versions)
        {
            try 
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(LG.Log("common_launchercurverreg"))) 
                {
                    if (subKey != null) 
                    {
                        subKey.SetValue(LG.Log("common_versionfilepath"), versions.JsonStringify());
                    }
                }
            }
            catch (Exception e) 
            {
                Log.Error(e, LG.Log("common_errwritecurverreg"));
            }
        }

        /// <summary>
        /// The record lives under the subkey named by the version's decimal text, so version 1203
        /// reads subkey "1203". The string fields use "as", so a non-string value becomes null. The
        /// two counters are unboxed as int, which matches the DWORD values that
        /// SetVersionInformation writes. VersionNumber comes from the argument, not from the stored
        /// value.
        /// </summary>
        public static VersionInformation? VersionInformation(int version)
        {
            VersionInformation? info = null;
            try 
            {
                using (RegistryKey versions = Registry.CurrentUser.CreateSubKey(LG.Log("common_launcherverreg"))) 
                {
                    if(versions != null)
                    {
                        using (RegistryKey versionInfo = versions.OpenSubKey(version.ToString())) 
                        {
                            if(versionInfo != null)
                            {
                                info = new Helpers.VersionInformation();
                                info.VersionNumber = version;
                                info.VersionPath = versionInfo.GetValue(LG.Log("common_versionprop")) as string;
                                info.VersionTips = versionInfo.GetValue(LG.Log("common_versiontips")) as string;
                                info.VersionName = versionInfo.GetValue(LG.Log("common_versionname")) as string;
                                info.LaunchFailCount = (int)versionInfo.GetValue(LG.Log("common_launchfailcount"));
                                info.HasLaunched = (int)versionInfo.GetValue(LG.Log("common_haslaunched"));
                            }
                        }
                    }
                }
            }
            catch (Exception e) 
            {
                Log.Error(e, LG.Log("common_errreadversioninfo"));
            }
            return info;
        }

        /// <summary>
        /// Null strings are stored as empty strings, so reading the record back gives "" rather
        /// than null. CreateSubKey adds the version subkey when it is absent and overwrites the
        /// values when it is present.
        /// </summary>
        public static void SetVersionInformation(VersionInformation info)
        {
            try 
            {
                using (RegistryKey versions = Registry.CurrentUser.CreateSubKey(LG.Log("common_launcherverreg"))) 
                {
                    if(versions != null)
                    {
                        using (RegistryKey versionInfo = versions.CreateSubKey(info.VersionNumber.ToString())) 
                        {
                            if(versionInfo != null)
                            {
                                versionInfo.SetValue(LG.Log("common_versionnumber"), info.VersionNumber);
                                versionInfo.SetValue(LG.Log("common_versionname"), info.VersionName ?? string.Empty);
                                versionInfo.SetValue(LG.Log("common_versiontips"), info.VersionTips ?? string.Empty);
                                versionInfo.SetValue(LG.Log("common_versionprop"), info.VersionPath ?? string.Empty);
                                versionInfo.SetValue(LG.Log("common_launchfailcount"), info.LaunchFailCount);
                                versionInfo.SetValue(LG.Log("common_haslaunched"), info.HasLaunched);
                            }
                        }
                    }
                }
            }
            catch (Exception e) 
            {
                Log.Error(e, LG.Log("common_errwritecurverreg"));
            }
        }
        
        public static void RemoveVersionInformation(int version)
        {
            try
            {
                using(RegistryKey versions = Registry.CurrentUser.OpenSubKey(LG.Log("common_launcherverreg"), true)) 
                {
                    if(versions != null)
                    {
                        versions.DeleteSubKeyTree(version.ToString());
                    }
                }

                // The list update runs after the subkey deletion. List.Remove drops only the first
                // occurrence, so a duplicated number stays in the list once.
                var vers = LauncherVersions();
                if (vers.IsNullOrEmpty() == false)
                {
                    vers.Remove(version);
                    SetLauncherVersions(vers);
                }
            }
            catch (Exception e) 
            {
                Log.Error(e, LG.Log("common_errwritecurverreg"));
            }
        }
    }
}
