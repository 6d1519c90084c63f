/*
 * Wraps one GSMTC session and forwards its playback, media-properties and timeline change events
 * to callback lists that callers attach and detach through the Add/Remove methods. Subscribe hooks
 * the three WinRT events once. Dispose unhooks them only if they were hooked, drops the session
 * and clears every callback list. The playback and timeline handlers read fresh data from the
 * sender and pass it on with this wrapper, while the media handler passes only the wrapper, so its
 * subscribers must query the session themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Windows.Foundation;
using Windows.Media.Control;
using Serilog;
namespace App.Media;

/// <summary>
/// GSMTC 会话：监听指定应用的播放状态/属性/时间轴变化，透传到上层回调
/// 仅在 WallpaperRender 内部使用
/// </summary>
internal sealed class SessionSubscription : IDisposable
{
    #region 私有字段

    // 会话标识：来源应用的 SourceAppUserModelId
    private readonly string _ymlTag;
    /// <summary>
    /// Set to null by Dispose, after which the Session property returns null.
    /// </summary>
    private GlobalSystemMediaTransportControlsSession? _session;
    /// <summary>
    /// Stops Subscribe from hooking the WinRT events twice, and tells Dispose whether there is
    /// anything to unhook.
    /// </summary>
    private Boolean _listenersRegistered;
    /// <summary>
    /// Checked first by each WinRT handler, so events that arrive after Dispose are dropped.
    /// </summary>
    private Boolean _disposed;
    /// <summary>
    /// Multicast callback lists, swapped atomically by the Add/Remove methods below; null means no
    /// subscriber.
    /// </summary>
    private Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>? _onPlaybackChanged;
    private Action<SessionSubscription>? _onMediaChanged;
    private Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>? _onTimelineChanged;

    #endregion

    #region 公开属性

    /// <summary>
    /// 来源应用的 SourceAppUserModelId
    /// </summary>
    public string SourceAppId() => _ymlTag;
    /// <summary>
    /// 获取底层 WinRT 会话
    /// </summary>
    public GlobalSystemMediaTransportControlsSession? Session => _session;

    /// <summary>
    /// Lock-free add: take a snapshot of the list, build the combined delegate, and publish it only
    /// if the field still holds that snapshot. If two threads add at once, one CompareExchange
    /// fails and that thread retries against the winner's list, so neither callback is lost.
    /// </summary>
    internal void AddPlaybackChanged(Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo> value)
    {
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>? snapshot;
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>? location;
        do
        {
            snapshot = Volatile.Read(ref _onPlaybackChanged);
            var combined = (Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>?)Delegate.Combine(snapshot, value);
            location = Interlocked.CompareExchange(ref _onPlaybackChanged, combined, snapshot);
        } while (!ReferenceEquals(location, snapshot));
    }

    /// <summary>
    /// Same retry loop using Delegate.Remove; removing a callback that is not in the list leaves it
    /// unchanged, and removing the last one leaves null.
    /// </summary>
    internal void RemovePlaybackChanged(Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo> value)
    {
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>? snapshot;
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>? location;
        do
        {
            snapshot = Volatile.Read(ref _onPlaybackChanged);
            var removed = (Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo>?)Delegate.Remove(snapshot, value);
            location = Interlocked.CompareExchange(ref _onPlaybackChanged, removed, snapshot);
        } while (!ReferenceEquals(location, snapshot));
    }

    /// <summary>
    /// Same compare-and-swap add as AddPlaybackChanged, applied to the media-properties list.
    /// </summary>
    internal void AddMediaPropertiesChanged(Action<SessionSubscription> value)
    {
        Action<SessionSubscription>? snapshot;
        Action<SessionSubscription>? location;
        do
        {
            snapshot = Volatile.Read(ref _onMediaChanged);
            var combined = (Action<SessionSubscription>?)Delegate.Combine(snapshot, value);
            location = Interlocked.CompareExchange(ref _onMediaChanged, combined, snapshot);
        } while (!ReferenceEquals(location, snapshot));
    }

    /// <summary>
    /// Compare-and-swap removal for the media-properties list.
    /// </summary>
    internal void RemoveMediaPropertiesChanged(Action<SessionSubscription> value)
    {
        Action<SessionSubscription>? snapshot;
        Action<SessionSubscription>? location;
        do
        {
            snapshot = Volatile.Read(ref _onMediaChanged);
            var removed = (Action<SessionSubscription>?)Delegate.Remove(snapshot, value);
            location = Interlocked.CompareExchange(ref _onMediaChanged, removed, snapshot);
        } while (!ReferenceEquals(location, snapshot));
    }

    /// <summary>
    /// Compare-and-swap add for the timeline list.
    /// </summary>
    internal void AddTimelineChanged(Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties> value)
    {
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>? snapshot;
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>? location;
        do
        {
            snapshot = Volatile.Read(ref _onTimelineChanged);
            var combined = (Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>?)Delegate.Combine(snapshot, value);
            location = Interlocked.CompareExchange(ref _onTimelineChanged, combined, snapshot);
        } while (!ReferenceEquals(location, snapshot));
    }

    /// <summary>
    /// Compare-and-swap removal for the timeline list.
    /// </summary>
    internal void RemoveTimelineChanged(Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties> value)
    {
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>? snapshot;
        Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>? location;
        do
        {
            snapshot = Volatile.Read(ref _onTimelineChanged);
            var removed = (Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties>?)Delegate.Remove(snapshot, value);
            location = Interlocked.CompareExchange(ref _onTimelineChanged, removed, snapshot);
        } while (!ReferenceEquals(location, snapshot));
    }

    #endregion

    #region 构造

    /// <summary>
    /// A null session throws. A null SourceAppUserModelId becomes an empty string, so SourceAppId
    /// never returns null.
    /// </summary>
    public SessionSubscription(GlobalSystemMediaTransportControlsSession session)
    {
        _session = session ?? throw new ArgumentNullException(nameof(session));
        _ymlTag = session.SourceAppUserModelId ?? string.Empty;
    }

    #endregion

    #region 生命周期

    /// <summary>
    /// 注册 WinRT 事件
    /// </summary>
    public void Subscribe()
    {
        // Repeated calls, and calls after Dispose, do nothing, so each handler is attached at most
        // once.
        if (_listenersRegistered || _disposed) { return; }
        var session = _session;
        if (session == null) { return; }

        session.PlaybackInfoChanged += OnPlaybackInfoChanged;
        session.MediaPropertiesChanged += OnMediaPropertiesChanged;
        session.TimelinePropertiesChanged += OnTimelinePropertiesChanged;
        _listenersRegistered = true;
    }

    public void Dispose()
    {
        // Later calls return at once, so Dispose can be called more than once.
        if (_disposed) { return; }
        _disposed = true;

        // 取出并清空引用
        var session = _session;
        // The field is cleared before unhooking, so Session reads null from this point even if
        // unhooking throws.
        _session = null;

        // 仅当事件已注册时才取消订阅
        if (session != null && _listenersRegistered)
        {
            // Unhook failures are logged instead of rethrown, so the callback lists below are
            // still cleared.
            try
            {
                session.PlaybackInfoChanged -= OnPlaybackInfoChanged;
                session.MediaPropertiesChanged -= OnMediaPropertiesChanged;
                session.TimelinePropertiesChanged -= OnTimelinePropertiesChanged;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "[smtc] Dispose 取消 WinRT 事件订阅失败. tag={Tag}",
                    SourceAppId());
            }
        }

        // 清空所有事件回调
        _onPlaybackChanged = null;
        _onMediaChanged = null;
        _onTimelineChanged = null;
    }

    #endregion

    #region 事件处理

    private void OnPlaybackInfoChanged(
        GlobalSystemMediaTransportControlsSession sender,
        PlaybackInfoChangedEventArgs args)
    {
        if (_disposed) { return; }
        try
        {
            // Playback info is fetched from the sender when the event fires, not taken from the
            // args. A null result sends no callback.
            var info = sender.GetPlaybackInfo();
            if (info == null) { return; }
            // The null-conditional invoke reads the field once, so a concurrent Remove cannot null
            // it between the check and the call.
            _onPlaybackChanged?.Invoke(this, info);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[smtc] OnPlaybackInfoChanged 异常. tag={Tag}",
                SourceAppId());
        }
    }

    private void OnMediaPropertiesChanged(
        GlobalSystemMediaTransportControlsSession sender,
        MediaPropertiesChangedEventArgs args)
    {
        if (_disposed) { return; }
        // Unlike the other two handlers, this one has no try/catch, so an exception from a media
        // callback reaches the WinRT event raiser.
        _onMediaChanged?.Invoke(this);
    }

    private void OnTimelinePropertiesChanged(
        GlobalSystemMediaTransportControlsSession sender,
        TimelinePropertiesChangedEventArgs args)
    {
        if (_disposed) { return; }
        try
        {
            // Same pattern as the playback handler: read the current timeline from the sender,
            // skip a null result, and log any exception.
            var info = sender.GetTimelineProperties();
            if (info == null) { return; }
            _onTimelineChanged?.Invoke(this, info);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[smtc] OnTimelinePropertiesChanged 异常. tag={Tag}",
                SourceAppId());
        }
    }

    #endregion
}
