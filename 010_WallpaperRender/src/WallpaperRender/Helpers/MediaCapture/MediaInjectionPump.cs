/*
 * A process-wide singleton that turns MediaCapture snapshots into named events on MediaEvent:
 * MediaStatus, MediaProperties, MediaThumbnail, PlayState and MediaTimeline, each with a
 * dictionary payload. StartAsync seeds a baseline snapshot, registers OnSnapshot, starts
 * MediaCapture and replays its current snapshot. StopAsync and Dispose undo these steps. A
 * semaphore serializes start, stop and dispose. A separate lock guards the last snapshot, so each
 * incoming snapshot is compared with the previous one and its events are raised in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WallpaperRender.Models;
using Serilog;

namespace WallpaperRender.Helpers.MediaCapture;

/// <summary>
/// 媒体数据注入管道（纯事件驱动）
/// 订阅 MediaCapture 的快照回调，将变更通过 MediaEvent 推送给上层。
/// Service 启动时调用 StartAsync() 开始；Service 退出时调用 StopAsync()。
/// </summary>
public sealed class MediaInjectionPump : IDisposable
{
    #region 单例

    /// <summary>
    /// Created eagerly; the constructor is private, so Instance is the only object.
    /// </summary>
    private static readonly MediaInjectionPump _instance = new();
    public static MediaInjectionPump Instance => _instance;

    #endregion

    #region 私有字段

    /// <summary>
    /// A SemaphoreSlim is used instead of lock because StartAsync and StopAsync await while holding
    /// it.
    /// </summary>
    private readonly System.Threading.SemaphoreSlim _sem = new(1, 1);
    /// <summary>
    /// Kept apart from _sem because OnSnapshot runs inside StartAsync while _sem is held.
    /// SemaphoreSlim is not reentrant, so waiting on it there would deadlock.
    /// </summary>
    private readonly object _lastSnapshotLock = new();
    /// <summary>
    /// The baseline each new snapshot is compared against. Null after a stop, so the next snapshot
    /// counts as entirely new.
    /// </summary>
    private MediaSnapshot? _lastSnapshot;
    private bool _started;
    /// <summary>
    /// Volatile so that OnSnapshot on a capture thread sees Dispose without taking any lock.
    /// </summary>
    private volatile bool _disposed;

    #endregion

    #region 事件

    /// <summary>
    /// The first argument is the event name; the payload is always a Dictionary&lt;string,
    /// object&gt;.
    /// </summary>
    public event Action<string, object>? MediaEvent;

    #endregion

    #region 属性

    /// <summary>
    /// Read without the semaphore, so during a running Start or Stop it may show the state from
    /// before that call.
    /// </summary>
    public bool IsRunning => _started;

    #endregion

    #region 生命周期

    private MediaInjectionPump() { }

    /// <summary>
    /// 启动管道：订阅 MediaCapture 快照回调，推送启动状态。
    /// </summary>
    public async Task StartAsync(CancellationToken ct = default)
    {
        // Returns before touching the semaphore, which Dispose also disposes. The check is
        // repeated after the wait because Dispose may run while this call is waiting.
        if (_disposed) { return; }
        await _sem.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (_disposed) { return; }
            if (_started) { return; }

            lock (_lastSnapshotLock)
            {
                // The baseline starts with status enabled, play state 2 and no properties or
                // thumbnail. A first snapshot with the same enabled flag and state therefore emits
                // no MediaStatus or PlayState event.
                _lastSnapshot = new MediaSnapshot
                {
                    IsSessionActive = false,
                    Status = new MediaStatusData { Enabled = true },
                    Playback = new MediaPlaybackData { State = 2 },
                    Timeline = new MediaTimelineData()
                };
            }

            // Sent directly because the baseline already says enabled, so DispatchStatusEvent
            // would not report it.
            ApiReport("MediaStatus", new Dictionary<string, object> { ["enabled"] = true });

            // The listener is registered before MediaCapture starts so that snapshots raised
            // during start are not missed. It is removed again if start throws or returns false.
            MediaCapture.Instance.AddSnapshotListener(OnSnapshot);
            bool captured;
            try { captured = await MediaCapture.Instance.StartAsync(ct).ConfigureAwait(false); }
            catch
            {
                MediaCapture.Instance.RemoveSnapshotListener(OnSnapshot);
                throw;
            }
            // On failure _started stays false, but the baseline snapshot and the enabled
            // MediaStatus event are already in place.
            if (!captured)
            {
                MediaCapture.Instance.RemoveSnapshotListener(OnSnapshot);
                Log.Warning($"[{nameof(MediaInjectionPump)}] MediaCapture 订阅失败");
                return;
            }

            _started = true;
            // Replays the current capture state so subscribers get it without waiting for the next
            // change; it is compared against the baseline.
            var snap = MediaCapture.Instance.Snapshot;
            if (snap != null) { OnSnapshot(snap); }
            Log.Information($"[{nameof(MediaInjectionPump)}] 已启动（事件驱动）");
        }
        finally
        {
            _sem.Release();
        }
    }

    /// <summary>
    /// 停止管道：取消订阅并清空状态。
    /// </summary>
    public async Task StopAsync(CancellationToken ct = default)
    {
        if (_disposed) { return; }
        await _sem.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (!_started) { return; }

            // The listener is unhooked before the baseline is cleared, so no later snapshot is
            // compared against null.
            MediaCapture.Instance.RemoveSnapshotListener(OnSnapshot);
            _started = false;

            lock (_lastSnapshotLock) { _lastSnapshot = null; }

            // Failures are only logged; the pump is already marked stopped.
            try { await MediaCapture.Instance.StopAsync(ct).ConfigureAwait(false); }
            catch (Exception ex) { Log.Warning(ex, $"[{nameof(MediaInjectionPump)}] MediaCapture.StopAsync 异常"); }

            Log.Information($"[{nameof(MediaInjectionPump)}] 已停止");
        }
        finally
        {
            _sem.Release();
        }
    }

    /// <summary>
    /// 同步 Dispose。
    /// </summary>
    public void Dispose()
    {
        // The flag is set before waiting, so concurrent OnSnapshot calls and later Start or Stop
        // calls return early.
        if (_disposed) { return; }
        _disposed = true;

        // Blocks until a running Start or Stop releases the semaphore.
        try { _sem.Wait(); }
        catch (Exception ex)
        {
            Log.Warning(ex, nameof(MediaInjectionPump));
            return;
        }

        try
        {
            if (_started)
            {
                try { MediaCapture.Instance.RemoveSnapshotListener(OnSnapshot); } catch {}

                _started = false;
                lock (_lastSnapshotLock) { _lastSnapshot = null; }

                // Waits synchronously on the async stop because Dispose cannot await.
                try { MediaCapture.Instance.StopAsync().GetAwaiter().GetResult(); }
                catch (Exception ex) { Log.Warning(ex, $"[{nameof(MediaInjectionPump)}] Dispose 同步中 MediaCapture.StopAsync 异常"); }
            }
        }
        finally
        {
            _sem.Release();
            // After this, Start and Stop rely on the _disposed check and never reach the disposed
            // semaphore.
            _sem.Dispose();
        }
    }

    #endregion

    #region MediaSnapshot 事件处理

    /// <summary>
    /// Events are raised in the order status, properties and cover, play state, then timeline. All
    /// of them run under the lock and before _lastSnapshot is updated.
    /// </summary>
    private void OnSnapshot(MediaSnapshot snap)
    {
        if (_disposed) { return; }

        lock (_lastSnapshotLock)
        {
            var prev = _lastSnapshot;

            // ===== 所有事件都在 lock 内连续 emit，避免异步调度导致顺序错乱 =====
            DispatchStatusEvent(prev, snap);

            var p = prev?.Properties;
            var c = snap.Properties;

            // Properties count as changed when they appear, disappear, or their GetTitle value
            // differs. For example, a new artist under the same title emits no MediaProperties
            // event.
            bool changedNull = p == null && c != null;
            bool changedTitle = p != null && c != null && GetTitle(p) != GetTitle(c);
            bool clearedProperties = p != null && c == null;
            bool propertiesChanged = changedNull | changedTitle | clearedProperties;
            // A cover change alone also resends the properties, because both payloads are emitted
            // together below.
            bool thumbChanged = DataChanged(prev, snap);
            bool changed = propertiesChanged | thumbChanged;

            if (changed)
            {
                Log.Information("[MediaInjectionPump] Properties/Cover 变更推送 | isNew={IsNew}, isChanged={IsChanged}, coverChanged={CoverChanged}, Title={Title}, HasCover={HasCover}",
                    changedNull, changedTitle, thumbChanged, GetTitle(snap.Properties), snap.Thumbnail != null && !string.IsNullOrEmpty(snap.Thumbnail.Thumbnail));
                // Null properties or thumbnail are sent as empty strings, so subscribers see the
                // entry cleared.
                EmitMediaProperties(snap.Properties);
                EmitMediaThumbnail(snap.Thumbnail);
            }

            DispatchPlaybackEvent(prev, snap);

            // After a track or cover change, the timeline is sent even if position and duration
            // equal the previous ones. Otherwise it goes through the normal diff.
            if (changed && snap.Timeline.Duration > 0)
            {
                EmitMediaTimeline(snap.Timeline.Position, snap.Timeline.Duration);
            }
            else
            {
                DispatchTimelineEvent(prev, snap);
            }

            // 更新快照
            _lastSnapshot = snap;
        }
    }

    /// <summary>
    /// Falls back to AlbumTitle when Title is null or empty. For example, Title "" with AlbumTitle
    /// "X" gives "X"; null properties give "".
    /// </summary>
    private static string GetTitle(MediaPropertiesData? p)
    {
        if (p == null) { return string.Empty; }
        var t = p.Title ?? string.Empty;
        return string.IsNullOrEmpty(t) ? (p.AlbumTitle ?? string.Empty) : t;
    }

    /// <summary>
    /// A thumbnail appearing or disappearing counts as a change. When both exist, the image string
    /// and all five colors are compared by value.
    /// </summary>
    private static bool DataChanged(MediaSnapshot? prev, MediaSnapshot cur)
    {
        var ptThumb = prev?.Thumbnail;
        var ctThumb = cur.Thumbnail;
        if (ptThumb == null && ctThumb == null) { return false; }
        if (ptThumb == null || ctThumb == null) { return true; }
        return ptThumb.Thumbnail != ctThumb.Thumbnail ||
               ptThumb.PrimaryColor != ctThumb.PrimaryColor ||
               ptThumb.SecondaryColor != ctThumb.SecondaryColor ||
               ptThumb.TertiaryColor != ctThumb.TertiaryColor ||
               ptThumb.TextColor != ctThumb.TextColor ||
               ptThumb.HighContrastColor != ctThumb.HighContrastColor;
    }

    // ===== Emit 工具方法 =====

    private void EmitMediaProperties(MediaPropertiesData? p)
    {
        // Every key is always present, with missing values as empty strings.
        var data = new Dictionary<string, object>
        {
            ["title"] = p?.Title ?? string.Empty,
            ["artist"] = p?.Artist ?? string.Empty,
            ["subTitle"] = p?.SubTitle ?? string.Empty,
            ["albumTitle"] = p?.AlbumTitle ?? string.Empty,
            ["albumArtist"] = p?.AlbumArtist ?? string.Empty,
            ["genres"] = p?.Genres ?? string.Empty,
            ["contentType"] = p?.ContentType ?? string.Empty,
        };
        ApiReport("MediaProperties", data);
    }

    private void EmitMediaThumbnail(MediaThumbnailData? thumb)
    {
        var data = new Dictionary<string, object>
        {
            ["thumbnail"] = thumb?.Thumbnail ?? string.Empty,
            ["primaryColor"] = thumb?.PrimaryColor ?? string.Empty,
            ["secondaryColor"] = thumb?.SecondaryColor ?? string.Empty,
            ["tertiaryColor"] = thumb?.TertiaryColor ?? string.Empty,
            ["textColor"] = thumb?.TextColor ?? string.Empty,
            ["highContrastColor"] = thumb?.HighContrastColor ?? string.Empty,
        };
        ApiReport("MediaThumbnail", data);
    }

/// <summary>
/// With no previous snapshot the status is always sent; otherwise only when the enabled flag flips.
/// </summary>
private void DispatchStatusEvent(MediaSnapshot? prev, MediaSnapshot cur)
        {
            bool pe = prev?.Status.Enabled ?? false;
            bool ce = cur.Status.Enabled;
            if (prev != null && pe == ce) { return; }

            var data = new Dictionary<string, object> { ["enabled"] = ce };
            ApiReport("MediaStatus", data);
        }

        private void DispatchPlaybackEvent(MediaSnapshot? prev, MediaSnapshot cur)
        {
            // A null previous snapshot leaves ps empty, so the current state is always sent.
            int? ps = prev?.Playback.State;
            int cs = cur.Playback.State;

            if (ps.HasValue && ps.Value == cs) { return; }

            Log.Information("[MediaInjectionPump] PlayState 变更 | {State}", cs);

            var data = new Dictionary<string, object> { ["state"] = cs };
            ApiReport("PlayState", data);
        }

        private void DispatchTimelineEvent(MediaSnapshot? prev, MediaSnapshot cur)
        {
            double? pp = prev?.Timeline.Position;
            double? pd = prev?.Timeline.Duration;
            double cp = cur.Timeline.Position;
            double cd = cur.Timeline.Duration;

            // A duration of zero or less suppresses the event. Otherwise position and duration are
            // compared by exact double equality, so any position change is sent.
            if (cd <= 0) { return; }
            if (pp.HasValue && pd.HasValue && pp.Value == cp && pd.Value == cd) { return; }

            EmitMediaTimeline(cp, cd);
        }

        private void EmitMediaTimeline(double pos, double dur)
        {
            Log.Information("[MediaInjectionPump] Timeline 变更 | pos={Pos}, dur={Dur}", pos, dur);

            var data = new Dictionary<string, object> { ["position"] = pos, ["duration"] = dur };
            ApiReport("MediaTimeline", data);
        }

    #endregion

    #region 事件向上派发

    /// <summary>
    /// A throwing subscriber is logged and not rethrown, so the snapshot comparison still
    /// completes. Subscribers after it in the invocation list miss that event.
    /// </summary>
    private void ApiReport(string eventName, object data)
    {
        try
        {
            MediaEvent?.Invoke(eventName, data);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "[MediaInjectionPump] MediaEvent 回调异常 | 事件={E}", eventName);
        }
    }

    #endregion
}
