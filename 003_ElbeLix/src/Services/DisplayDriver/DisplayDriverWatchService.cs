/*
 * Watches the Windows System event log for a fixed set of Display provider event IDs and posts
 * each one to EngineClient with code 20139, deduplicated per event ID over 30 seconds. Start reads
 * the GraphicsDrivers TDR registry values once into _hardwareInfo, then creates an
 * EventLogWatcher. Its callback logs each record and hands it to ReportDisplayDeviceFailed.
 * _syncRoot guards _isStarted, _isDisposed, _eventLogWatcher and the dedup map, because callbacks
 * may run on a different thread than Start and Dispose.
 */
using Common.Extensions;
using ElbeLix.Net;
using Microsoft.Win32;
using Serilog;
using System.Diagnostics.Eventing.Reader;

namespace ElbeLix.Services.DisplayDriver;

/// <summary>
/// 监听 Windows System log 中 Display provider 的显示驱动 TDR 相关事件，并上报 20139。
/// 同一事件 ID 在 30 秒内只上报一次。
/// </summary>
public sealed class DisplayDriverWatchService : IDisposable
{
    /// <summary>
    /// Windows System 日志通道名，显示驱动事件默认落在该日志中。
    /// </summary>
    private const string SystemLogChannel = "System";

    /// <summary>
    /// 显示驱动 GraphicsDrivers 注册表子路径，用于在诊断元信息里携带 TdrDelay 和 TdrDdiDelay。
    /// </summary>
    private const string GraphicsDriversRegistrySubKey = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers";

    /// <summary>
    /// 只订阅 Display provider 的 TDR 家族事件，避免捞取其他驱动或 GPU 子系统的无关记录。
    /// </summary>
    private const string XPathQuery = "*[System[Provider[@Name='Display'] and (EventID=4097 or EventID=4101 or EventID=4109 or EventID=4113 or EventID=4115)]]";

    /// <summary>
    /// 合并高频 TDR 事件，避免显示驱动连续抖动时刷出重复 20139。
    /// </summary>
    private const int DedupWindowMilliseconds = 30000;

    /// <summary>
    /// Maps an event ID to the Environment.TickCount64 value of its last accepted report. There is
    /// one entry per ID, and it is overwritten on each accepted report.
    /// </summary>
    private readonly Dictionary<int, long> _recentEventTimestamps = new();

    /// <summary>
    /// 保护启动、释放中的共享状态，防止重复订阅或状态竞争。
    /// </summary>
    private readonly object _syncRoot = new();

    /// <summary>
    /// 当前已成功创建且尚未释放的 EventLogWatcher。
    /// </summary>
    private EventLogWatcher? _eventLogWatcher;

    /// <summary>
    /// 标记当前实例是否已被 Dispose。
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// 缓存启动时生成的硬件元信息，避免事件回调里反复读取注册表。
    /// </summary>
    private string _hardwareInfo = "n/a";

    /// <summary>
    /// 标记是否已经进入监听流程。
    /// </summary>
    private bool _isStarted;

    /// <summary>
    /// 开始订阅显示驱动 TDR 事件，重复调用或释放后调用将被忽略。
    /// </summary>
    public void Start()
    {
        lock (_syncRoot)
        {
            // _isStarted is set once and never cleared, so a later call does not retry a Start
            // whose watcher creation failed.
            if (_isDisposed || _isStarted)
            {
                return;
            }

            _isStarted = true;
        }

        // This is computed before the watcher exists, so callbacks report the registry values
        // rather than the initial n/a.
        _hardwareInfo = BuildHardwareInfo();
        Log.Information("显示驱动硬件信息：{HardwareInfo}", _hardwareInfo);

        EventLogWatcher? watcher = null;

        try
        {
            watcher = new EventLogWatcher(new EventLogQuery(SystemLogChannel, PathType.LogName, XPathQuery));
            watcher.EventRecordWritten += OnEventRecordWritten;
            watcher.Enabled = true;

            // The watcher is built outside the lock. If Dispose ran meanwhile, it found no watcher
            // to free, so this branch frees the new watcher instead of storing it.
            lock (_syncRoot)
            {
                if (_isDisposed)
                {
                    DisposeWatcher(watcher);

                    return;
                }

                _eventLogWatcher = watcher;
            }

            Log.Information("已开始监听显示驱动 TDR 事件。");
        }
        catch (Exception ex)
        {
            // watcher is null if construction threw, or already enabled if a later step failed;
            // DisposeWatcher handles both cases.
            DisposeWatcher(watcher);
            Log.Warning(ex, "启动显示驱动 TDR 事件监听失败。");
        }
    }

    /// <summary>
    /// 处理显示驱动 TDR 事件并上报。
    /// </summary>
    private void OnEventRecordWritten(object? sender, EventRecordWrittenEventArgs e)
    {
        try
        {
            if (e.EventException is not null)
            {
                Log.Warning(e.EventException, "Visual Studio 无法读取显示驱动 TDR 事件记录。");

                return;
            }

            if (e.EventRecord is not EventRecord record)
            {
                return;
            }

            // The EventRecord is disposable and is released once logging and reporting finish.
            using (record)
            {
                var deviceIdPath = ExtractFirstPropertyAsString(record);

                Log.Warning("捕获到显示驱动 TDR 事件（EventId={EventId}, DeviceIdPath={DeviceIdPath}, TimeCreated={TimeCreated}, HardwareInfo={HardwareInfo}, Description={Description}）。",
                    record.Id, deviceIdPath, record.TimeCreated, _hardwareInfo, FormatDescription(record));

                // Any exception from reporting is caught below, so it does not escape into the
                // watcher's callback thread.
                ReportDisplayDeviceFailed(record.Id, deviceIdPath);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "处理显示驱动 TDR 事件失败。");
        }
    }

    /// <summary>
    /// 从 EventRecord.Properties 读取第一个字符串属性，TDR 类事件 payload 第一项通常为显示设备路径。
    /// </summary>
    private static string ExtractFirstPropertyAsString(EventRecord record)
    {
        try
        {
            var properties = record.Properties;

            // Returns empty when there is no payload or the first value is null, so the desc field
            // of the report is always a string.
            if (properties is null || properties.Count == 0)
            {
                return string.Empty;
            }

            var first = properties[0];

            return first?.Value?.ToString() ?? string.Empty;
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "读取显示驱动事件属性失败。");

            return string.Empty;
        }
    }

    /// <summary>
    /// 通过 FormatDescription 拿到与 Event Viewer 展示一致的事件描述。
    /// </summary>
    private static string FormatDescription(EventRecord record)
    {
        try
        {
            return record.FormatDescription() ?? string.Empty;
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "格式化显示驱动事件描述失败。");

            return string.Empty;
        }
    }

    /// <summary>
    /// 组合当前显示驱动 TDR 配置信息，用于诊断字段回传。
    /// </summary>
    private static string BuildHardwareInfo()
    {
        try
        {
            // A missing key gives n/a. Otherwise each value is formatted on its own: for example,
            // TdrDelay=8;TdrDdiDelay=n/a when only TdrDelay is set to 8.
            using var baseKey = Registry.LocalMachine.OpenSubKey(GraphicsDriversRegistrySubKey);

            if (baseKey is null)
            {
                return "n/a";
            }

            var tdrDelay = ReadDwordAsString(baseKey, "TdrDelay");
            var tdrDdiDelay = ReadDwordAsString(baseKey, "TdrDdiDelay");

            return $"TdrDelay={tdrDelay};TdrDdiDelay={tdrDdiDelay}";
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "读取显示驱动 TDR 父键信息失败。");

            return "n/a";
        }
    }

    /// <summary>
    /// 从注册表读取 DWORD 值并转为字符串，非 DWORD 值返回 n/a。
    /// </summary>
    internal static string ReadDwordAsString(RegistryKey key, string name)
    {
        object? raw = key.GetValue(name);

        // GetValue returns a REG_DWORD as int, so only that type yields digits. A missing value
        // (null) or another type, such as a QWORD (long) or a string, gives n/a.
        return raw is int value ? value.ToString() : "n/a";
    }

    /// <summary>
    /// 回调中先执行短间隔去重，再上报到后端。
    /// </summary>
    private void ReportDisplayDeviceFailed(int eventId, string deviceIdPath)
    {
        lock (_syncRoot)
        {
            if (_isDisposed)
            {
                return;
            }

            // TickCount64 is monotonic, so wall-clock changes do not stretch or shrink the window.
            // Example: ID 4101 is reported at 10000 ms. A repeat at 25000 is dropped because 15000
            // < 30000; one at 41000 is sent and becomes the new baseline. Dropped repeats do not
            // move the baseline.
            var now = Environment.TickCount64;

            if (_recentEventTimestamps.TryGetValue(eventId, out var lastReportAt) && now - lastReportAt < DedupWindowMilliseconds)
            {
                return;
            }

            _recentEventTimestamps[eventId] = now;
        }

        var title = $"显示驱动故障事件 Id={eventId}";
        var metaJsonString = new Dictionary<string, object>
        {
            { "event_id", eventId },
            { "desc", deviceIdPath ?? string.Empty },
            { "hw", _hardwareInfo }
        }.JsonStringify();

        // The post is not awaited, so the callback thread does not wait on the network, and a
        // failed post goes unseen here.
        _ = App.GetService<EngineClient>().PostClientErrorAsync(20139, title, metaJsonString, "VisualStudioVer2" + '_' + nameof(DisplayDriverWatchService), "DisplayDriverWatch");
    }

    /// <summary>
    /// 停止监听并释放 EventLogWatcher。
    /// </summary>
    public void Dispose()
    {
        EventLogWatcher? watcher;

        lock (_syncRoot)
        {
            if (_isDisposed)
            {
                return;
            }

            // Setting _isDisposed under the lock stops later reports and makes Start free any
            // watcher it is still creating. The stored watcher is released after the lock is left.
            _isDisposed = true;
            watcher = _eventLogWatcher;
            _eventLogWatcher = null;
        }

        DisposeWatcher(watcher);
    }

    /// <summary>
    /// 关闭订阅并释放指定的 EventLogWatcher。
    /// </summary>
    private void DisposeWatcher(EventLogWatcher? watcher)
    {
        if (watcher is null)
        {
            return;
        }

        try
        {
            // Disabling first stops new callbacks before the handler is removed. Failures are
            // logged and swallowed, so neither Dispose nor Start's error path throws from here.
            watcher.Enabled = false;
            watcher.EventRecordWritten -= OnEventRecordWritten;
            watcher.Dispose();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "释放显示驱动 TDR 事件监听失败。");
        }
    }
}
