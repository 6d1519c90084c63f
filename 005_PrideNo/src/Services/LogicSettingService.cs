/*
 * Keeps business settings, addressed by a group name and a key, in an in-memory map that is backed
 * by rows in a local SQLite table and refreshed from a remote settings call. InitAsync fills the
 * map once from every stored row. SyncGroups then fetches the chosen groups, reconciles them with
 * the stored rows by inserting, updating and deleting, and applies the same changes to the map.
 * The typed getters read through Lookup, which returns null when a group or key is absent so each
 * getter can fall back to its default. _settings also serves as the lock object for the map and
 * for the set of synced groups.
 */
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Common.LogExtension;
using Common.Extensions;
using Common.Net;

namespace PrideNo.Services
{
    /// <summary>
    /// Holds one in-memory group→key→value map mirrored from SQLite; writers and the Get methods
    /// all take the lock on _settings.
    /// </summary>
    public class LogicSettingService
    {
        /// <summary>Groups of the remote settings read by the wallpaper-set helper.</summary>
        public const string FIELD_NAME_PUBLIC_INFO = "public_info";
        public const string FIELD_NAME_GENERAL = "general";

        /// <summary>
        /// Volatile so that IsSyncFailed can read it without the lock; only the failure branch of
        /// SyncGroups writes it, and nothing in this class sets it back to false.
        /// </summary>
        private volatile bool _syncFailed = false;

        // group → (key → value)
        private Dictionary<string, Dictionary<string, string>> _settings = new();

        // 已成功同步过的 group 集合，用于懒加载兜底判断
        private readonly HashSet<string> _syncedGroups = new();

        /// <summary>
        /// 判断指定 group 是否已经同步过
        /// </summary>
        public bool IsGroupSynced(string group)
        {
            // HashSet is not safe for concurrent reads and writes, so this read takes the same
            // lock that MarkGroupsSynced takes when it adds.
            lock (_settings)
            {
                return _syncedGroups.Contains(group);
            }
        }

        /// <summary>
        /// 判断上次同步是否失败（网络或服务端异常）
        /// </summary>
        public bool IsSyncFailed() => _syncFailed;

        /// <summary>
        /// 标记指定 group 已同步（全部走独立接口的 group 同样按文档规则标记）
        /// </summary>
        public void MarkGroupsSynced(params string[] groups)
        {
            lock (_settings)
            {
                foreach (var g in groups)
                    _syncedGroups.Add(g);
            }
            // The cast to object stops the string[] from being spread into the params object[]
            // argument list, so the whole array fills {groups} rather than only its first element.
            Log.Information(__LOG_PREFIX + "Marked groups as synced: {groups}", (object)groups);
        }

        /// <summary>
        /// 初始化：从本地 SQLite 加载所有设置并缓存到内存。
        /// 同时清理 EvsaRia 侧视频的动态壁纸设置记录。
        /// </summary>
        public async Task InitAsync()
        {
            // The database read is awaited before the lock is taken, because C# does not allow an
            // await inside a lock block.
            var settings = await App.GetService<DatabaseService>().QueryLogicSettings();

            lock (_settings)
            {
                foreach (var setting in settings)
                {
                    if (!_settings.ContainsKey(setting.Group))
                        _settings[setting.Group] = new Dictionary<string, string>();
                    // Later rows with the same group and key overwrite earlier ones, so the last
                    // row returned wins.
                    _settings[setting.Group][setting.Key] = setting.Value;
                }

                // 清理 EvsaRia 侧视频的动态壁纸设置记录
                foreach (var (group, key) in VideoPaperKeys)
                {
                    if (_settings.TryGetValue(group, out var dict))
                    {
                        dict.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// 将设置写入内存缓存（调用方需持有锁）
        /// </summary>
        private void ApplyToCache(List<LogicSettingInfo> settings)
        {
            foreach (var setting in settings)
            {
                var group = setting.Group;
                var key = setting.Key;
                if (!_settings.ContainsKey(group))
                    _settings[group] = new Dictionary<string, string>();
                _settings[group][key] = setting.Value;
            }
        }

        /// <summary>
        /// Group/key pairs that InitAsync drops from the cache; the tuple set compares both parts,
        /// so each entry names one exact pair.
        /// </summary>
        private static readonly HashSet<(string group, string key)> VideoPaperKeys = new()
        {
            ("setting_wallpaper", "video_paper_setting_new"),
            ("setting_wallpaper", "music_paper_setting_new")
        };

        /// <summary>
        /// 同步指定 group 的设置（增量同步：服务端下发的 Group+Key 全量覆盖本地，本地未下发的删除）。
        /// </summary>
        public async Task SyncGroups(params string[] groups)
        {
            // Fetches all requested groups in one call; on failure, nothing below touches the
            // database or the cache.
            var response = await App.GetService<EngineClient>().GetCustomizeSettings(groups);
            if (response.IsSuccess)
            {
                var serverData = response.Data;

                // ---- 1. 从数据库一次性读出该 groups 下已有的所有行 ----
                var dbAll = await App.GetService<DatabaseService>().QueryLogicSettings(groups);
                // Indexes the stored rows by group and key joined with '@'; for example, group
                // setting_wallpaper and key uu_text give "setting_wallpaper@uu_text".
                var dbMap = new Dictionary<string, LogicSettingInfo>();
                foreach (var item in dbAll)
                    dbMap[item.Group + "@" + item.Key] = item;

                // ---- 2. 分类 ----
                var toInsert = new List<LogicSettingInfo>();
                var toUpdate = new List<LogicSettingInfo>();
                var toAlreadySame = new List<LogicSettingInfo>();

                foreach (var group in groups)
                {
                    var entries = serverData.GetValueOrDefault(group);
                    // A group that the server omits or returns empty is skipped, so none of its
                    // stored rows leave dbAll, and step 4 deletes every one of them.
                    if (entries.IsNullOrEmpty()) continue;

                    foreach (var (key, value) in entries)
                    {
                        var mapKey = group + "@" + key;

                        if (dbMap.ContainsKey(mapKey))
                        {
                            var existing = dbMap[mapKey];
                            if (existing.Value == value)
                            {
                                toAlreadySame.Add(existing);
                            }
                            else
                            {
                                // The same row object read from the database is changed in place
                                // and reused for the update.
                                existing.Value = value;
                                existing.UpdateTime = DateTime.Now;
                                toUpdate.Add(existing);
                            }
                            // Removing matched rows leaves dbAll holding only the stored rows the
                            // server did not send; for example, stored keys a and b with server
                            // keys a and c give a as update or same, c as insert and b as delete.
                            dbAll.Remove(existing);
                        }
                        else
                        {
                            toInsert.Add(new LogicSettingInfo
                            {
                                Group = group,
                                Key = key,
                                Value = value,
                                UpdateTime = DateTime.Now
                            });
                        }
                    }
                }

                // ---- 3. 批量写库 ----
                if (!toInsert.IsNullOrEmpty())
                    await App.GetService<DatabaseService>().InsertLogicSettings(toInsert);
                if (!toUpdate.IsNullOrEmpty())
                    await App.GetService<DatabaseService>().UpdateLogicSettings(toUpdate);
                // toAlreadySame 不写库，只更新内存缓存

                // ---- 4. 清理服务端没有的本地 setting ----
                if (!dbAll.IsNullOrEmpty())
                    await App.GetService<DatabaseService>().DeleteLogicSettings(dbAll);

                // ---- 5. 更新内存缓存（不用先 Clear 整组，增量更新即可）----
                lock (_settings)
                {
                    // The cache is changed only after all three database writes finish; if one of
                    // them throws, the exception leaves SyncGroups and the cache keeps its old
                    // values.
                    ApplyToCache(toInsert);
                    ApplyToCache(toUpdate);
                    // Unchanged rows are applied too, because InitAsync may have removed them from
                    // the cache even though the database still holds them.
                    ApplyToCache(toAlreadySame);

                    // 5.2 删除服务端没有的本地 setting
                    foreach (var localSetting in dbAll)
                    {
                        var g = localSetting.Group;
                        if (_settings.ContainsKey(g) && _settings[g].ContainsKey(localSetting.Key))
                            _settings[g].Remove(localSetting.Key);
                    }
                }
            }
            else
            {
                Log.Warning(__LOG_PREFIX + "Sync failed for groups: {groups}", (object)groups);
                // The database rows and the cache for these groups stay as they were.
                _syncFailed = true;
            }
        }

        /// <summary>
        /// 获取整数类型的业务设置值
        /// </summary>
        /// <param name="group">设置分组</param>
        /// <param name="key">设置键</param>
        /// <param name="def">默认值</param>
        /// <returns>对应的整数值，不存在时返回默认值</returns>
        public int GetInt(string group, string key, int def = 0) => Lookup(group, key).SafeInt(def);

        /// <summary>
        /// 在锁内读取缓存中的原始值，不存在时返回 null
        /// </summary>
        private string Lookup(string group, string key)
        {
            lock (_settings)
            {
                // Returns null when either the group or the key is missing; the inner map is read
                // under the lock, and only the string leaves it.
                return _settings.GetValueOrDefault(group)?.GetValueOrDefault(key);
            }
        }

        /// <summary>
        /// 获取长整数类型的业务设置值
        /// </summary>
        /// <param name="group">设置分组</param>
        /// <param name="key">设置键</param>
        /// <param name="def">默认值</param>
        /// <returns>对应的长整数值，不存在时返回默认值</returns>
        public long GetLong(string group, string key, long def = 0) => Lookup(group, key).SafeLong(def);

        /// <summary>
        /// 获取字符串类型的业务设置值
        /// </summary>
        /// <param name="group">设置分组</param>
        /// <param name="key">设置键</param>
        /// <param name="def">默认值</param>
        /// <returns>对应的字符串值，不存在时返回默认值</returns>
        public string GetString(string group, string key, string def = null) => Lookup(group, key) ?? def;

        /// <summary>
        /// 获取布尔类型的业务设置值
        /// </summary>
        /// <param name="group">设置分组</param>
        /// <param name="key">设置键</param>
        /// <param name="def">默认值</param>
        /// <returns>对应的布尔值，不存在时返回默认值</returns>
        public bool GetBool(string group, string key, bool def = false) => Lookup(group, key).SafeBool(def);
    }
}
