using Common.Helpers;
using Common.Utils;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WallpaperRender.Models;

namespace WallpaperRender.Helpers
{
    public static class WallpaperCapabilityReader
    {
        private const string LogPrefix = "[WallpaperCaps]";
        private static readonly string[] ProjectFileNames = { "project.json.atlas", "project.json" };

        public static WallpaperBrowserCapabilities Read(string wallpaperDir, string wallpaperId)
        {
            // Any failure yields Undeclared, so callers never see an exception from this method.
            try
            {
                if (string.IsNullOrEmpty(wallpaperDir) || !Directory.Exists(wallpaperDir))
                {
                    return WallpaperBrowserCapabilities.Undeclared;
                }

                // The encrypted file is tried before the plain one, and the first file holding a
                // capabilities object wins. A file that is missing, unreadable or has no such
                // block falls through to the next name.
                foreach (string fileName in ProjectFileNames)
                {
                    JObject root = TryReadRoot(Path.Combine(wallpaperDir, fileName), wallpaperId);
                    // A capabilities value that is present but not an object is skipped silently,
                    // the same as an absent one.
                    if (!(root?[ProjectCapabilityNames.JsonBlock] is JObject manifestBlock))
                    {
                        continue;
                    }

                    return ParseBlock(manifestBlock, wallpaperId);
                }

                return WallpaperBrowserCapabilities.Undeclared;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "{Prefix} {WallpaperId} error reading project.json capabilities",
                    LogPrefix, wallpaperId);
                return WallpaperBrowserCapabilities.Undeclared;
            }
        }

        private static JObject TryReadRoot(string filePath, string wallpaperId)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                // A null from the decryptor means the file is taken as plain bytes rather than
                // treated as a failure.
                byte[] bytes = WallpaperHelper.TryDecryptHtmlFile(filePath, wallpaperId) ?? File.ReadAllBytes(filePath);
                string json = Encoding.UTF8.GetString(bytes);
                // A leading byte-order mark survives UTF-8 decoding as U+FEFF and would make
                // JObject.Parse reject the text, so it is stripped first.
                if (!string.IsNullOrEmpty(json) && json[0] == '\uFEFF')
                {
                    json = json.Substring(1);
                }

                return JObject.Parse(json);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "{Prefix} error reading {FilePath}", LogPrefix, filePath);
                return null;
            }
        }

        /// <summary>
        /// Every entry is checked on its own. An invalid or unknown entry is logged and skipped
        /// without stopping the rest, and if a key repeats, the last one wins.
        /// </summary>
        private static WallpaperBrowserCapabilities ParseBlock(JObject block, string wallpaperId)
        {
            var relinquishKeys = new List<string>();
            bool dedicatedProcess = false;
            List<string> dedicatedProcessArgs = null;
            List<string> graphicsArgs = null;
            Dictionary<string, IReadOnlyList<string>> graphicsAdapterProfiles = null;
            List<string> overlayArgs = null;

            foreach (KeyValuePair<string, JToken> prop in block)
            {
                string key = prop.Key;
                if (key == ProjectCapabilityNames.DedicatedProcess)
                {
                    // Only a literal JSON true turns the dedicated process on. The string "true"
                    // or the number 1 is logged and ignored.
                    if (TryReadBool(prop.Value, key, wallpaperId, out bool value) && value)
                    {
                        dedicatedProcess = true;
                    }
                }
                else if (key == ProjectCapabilityNames.DedicatedProcessArgs)
                {
                    if (prop.Value is JObject objBlock)
                    {
                        dedicatedProcessArgs = ParseStringList(objBlock[ProjectCapabilityNames.ArgsProperty],
                            ProjectCapabilityNames.DedicatedProcessCapabilityDotArgs, wallpaperId);
                    }
                    else
                    {
                        WarnInvalidValueForPath(key, prop.Value, wallpaperId);
                    }
                }
                else if (key == ProjectCapabilityNames.Graphics)
                {
                    if (prop.Value is JObject obj)
                    {
                        graphicsArgs = ParseStringList(obj[ProjectCapabilityNames.ArgsProperty],
                            ProjectCapabilityNames.GraphicsCapabilityDotArgs, wallpaperId);
                        graphicsAdapterProfiles = ParseStringListMap(obj[ProjectCapabilityNames.ArgsPerAdapterProperty],
                            wallpaperId);
                    }
                    else
                    {
                        WarnInvalidValueForPath(key, prop.Value, wallpaperId);
                    }
                }
                else if (key == ProjectCapabilityNames.TransparentOverlay)
                {
                    if (prop.Value is JObject overlayObj)
                    {
                        overlayArgs = ParseStringList(overlayObj[ProjectCapabilityNames.ArgsProperty],
                            ProjectCapabilityNames.TransparentOverlayDotArgs, wallpaperId);
                    }
                    else
                    {
                        WarnInvalidValueForPath(key, prop.Value, wallpaperId);
                    }
                }
                else if (WallpaperBrowserCapabilities.IsRelinquishableKey(key))
                {
                    // A relinquishable feature is given up only by an explicit false. A true value
                    // simply keeps the default and adds nothing.
                    if (TryReadBool(prop.Value, key, wallpaperId, out bool value) && !value)
                    {
                        relinquishKeys.Add(key);
                    }
                }
                else
                {
                    Log.Warning("{Prefix} unknown capabilities key '{Key}' wallpaper={WallpaperId}", LogPrefix, key, wallpaperId);
                }
            }

            // Args, graphics and overlay settings alone don't count as a declaration: unless a key
            // is relinquished or a dedicated process is requested, everything parsed is dropped
            // and Undeclared is returned.
            if (relinquishKeys.Count == 0 && !dedicatedProcess)
            {
                return WallpaperBrowserCapabilities.Undeclared;
            }

            return new WallpaperBrowserCapabilities(relinquishKeys, dedicatedProcess, dedicatedProcessArgs,
                graphicsArgs, graphicsAdapterProfiles, overlayArgs);
        }

        /// <summary>
        /// Returns null when the token is absent or not an array. An array whose items are all
        /// invalid gives an empty list, not null, so callers can tell "not declared" from "declared
        /// but empty".
        /// </summary>
        private static List<string> ParseStringList(JToken token, string path, string wallpaperId)
        {
            if (token == null)
            {
                return null;
            }

            if (!(token is JArray array))
            {
                WarnInvalidValueForPath(path, token, wallpaperId);
                return null;
            }

            var result = new List<string>();
            foreach (JToken item in array)
            {
                // Non-string items and strings that are blank after trimming are rejected one by
                // one. For example, ["  --a ", 3, ""] yields ["--a"].
                string value = item is { Type: JTokenType.String } ? item.Value<string>()?.Trim() : null;
                if (string.IsNullOrEmpty(value))
                {
                    WarnInvalidValueForPath($"{path}[]", item, wallpaperId);
                    continue;
                }

                result.Add(value);
            }

            return result;
        }

        private static Dictionary<string, IReadOnlyList<string>> ParseStringListMap(JToken token, string wallpaperId)
        {
            if (token == null)
            {
                return null;
            }

            if (!(token is JObject obj))
            {
                WarnInvalidValueForPath(ProjectCapabilityNames.ArgsPerAdapterCapabilityDot, token, wallpaperId);
                return null;
            }

            // Adapter keywords are compared without regard to case, so "NVIDIA" and "nvidia" share
            // one entry, and the later one replaces the earlier.
            var result = new Dictionary<string, IReadOnlyList<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, JToken> prop in obj)
            {
                string adapterKeyword = prop.Key?.Trim();
                // The path in the warning uses the untrimmed key so the log matches the JSON
                // exactly as written.
                List<string> arguments = ParseStringList(prop.Value,
                    ProjectCapabilityNames.ArgsPerAdapterCapabilityDot + prop.Key, wallpaperId);
                // An adapter entry that gives no usable arguments is dropped entirely rather than
                // stored as an empty list.
                if (string.IsNullOrEmpty(adapterKeyword) || arguments == null || arguments.Count == 0)
                {
                    Log.Warning("{Prefix} invalid graphics.argsPerAdapter entry '{Key}' wallpaper={WallpaperId}",
                        LogPrefix, prop.Key, wallpaperId);
                    continue;
                }

                result[adapterKeyword] = arguments;
            }

            return result;
        }

        private static void WarnInvalidValueForPath(string path, JToken token, string wallpaperId)
        {
            Log.Warning("{Prefix} invalid {Path} kind={Kind} wallpaper={WallpaperId}", LogPrefix,
                path, token?.Type, wallpaperId);
        }

        private static bool TryReadBool(JToken token, string key, string wallpaperId, out bool value)
        {
            value = false;
            if (token is JValue { Type: JTokenType.Boolean } jv)
            {
                value = (bool)jv.Value;
                return true;
            }

            Log.Warning("{Prefix} ignoring non-bool capabilities.{Key} kind={Kind} wallpaper={WallpaperId}", LogPrefix,
                key, token?.Type, wallpaperId);
            return false;
        }
    }
}
