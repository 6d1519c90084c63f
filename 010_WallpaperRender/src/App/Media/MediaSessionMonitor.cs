using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Serilog;
using Windows.Media.Control;
using Windows.Storage.Streams;
using GlobalSystemMediaTransportControlsSessionPlaybackStatus = Windows.Media.Control.GlobalSystemMediaTransportControlsSessionPlaybackStatus;

namespace App.Media;

/// <summary>
/// Tracks the SMTC sessions of the shared
/// <see cref="GlobalSystemMediaTransportControlsSessionManager"/> and decides which one is current:
/// the session that most recently started playing, or else the one the OS reports as current.
/// </summary>
internal sealed class MediaSessionMonitor : IDisposable {
    // Tracks every connected session, keyed by AppUserModelId.
    private readonly ConcurrentDictionary<string, SessionSubscription> sessions = new ConcurrentDictionary<string, SessionSubscription>();

    // Guards the play timestamps and the pick of the current session.
    private readonly object activeSessionLock = new object();
    /// <summary>
    /// Play order uses a counter rather than a clock, and a higher value means playback started
    /// more recently. For example, A starts (1), then B starts (2), so B is current. If B then
    /// pauses, its entry is removed and A becomes current again.
    /// </summary>
    private readonly Dictionary<string, long> playTimestamps = new Dictionary<string, long>();
    private long nextPlayTimestamp;

    // Shared manager. Owns the SessionsChanged / CurrentSessionChanged subscriptions.
    private GlobalSystemMediaTransportControlsSessionManager sessionManager;

    private volatile bool disposed;
    private volatile string currentSessionId;

    /// <summary>Fired when a new session appears, after its play timestamp has been seeded.</summary>
    internal event Action<SessionSubscription> SessionAdded;

    /// <summary>Fired when a session is removed.</summary>
    internal event Action<SessionSubscription> SessionRemoved;

    /// <summary>Fired with the playback info of the current session.</summary>
    internal event Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo> PlaybackInfoChanged;

    /// <summary>Fired when the media properties of the current session change.</summary>
    internal event Action<SessionSubscription> SessionUpdated;

    /// <summary>Fired with the timeline properties of the current session.</summary>
    internal event Action<SessionSubscription, GlobalSystemMediaTransportControlsSessionTimelineProperties> TimelinePropertiesChanged;

    // Fired with the new current session ID whenever it changes (including → null).
    internal event Action<string> CurrentSessionChanged;

    /// <summary>Fired with the session ID when a listener failed on one of its events.</summary>
    internal event Action<string> MonitorError;

    /// <summary>True once <see cref="StartAsync"/> has completed successfully.</summary>
    public bool IsStarted { get; private set; }

    /// <returns>Current session AUMID, or null if none.</returns>
    internal string GetCurrentAppId() => currentSessionId;

    /// <summary>Returns the session for the given AUMID, or null if not connected.</summary>
    internal SessionSubscription GetSession(string aumid) {
        if (disposed) {
            return null;
        }

        if (!sessions.TryGetValue(aumid, out var component)) {
            return null;
        }

        return component;
    }

    // Returns true if the given component is the active session.
    private bool IsSessionActive(SessionSubscription component) {
        var activeId = currentSessionId;
        return activeId != null && component.SourceAppId() == activeId;
    }

    // Records (or clears) the play timestamp of a session and re-picks the current session.
    private void SetPlayTimestamp(string sessionId, bool playing) {
        string newCurrent;
        string oldCurrent;

        lock (activeSessionLock) {
            oldCurrent = currentSessionId;

            if (playing) {
                // Only the first Playing report sets a timestamp. Repeated Playing events from the
                // same session keep its original place in the order, so they don't move it ahead
                // of a session that started later.
                if (!playTimestamps.ContainsKey(sessionId)) {
                    playTimestamps[sessionId] = ++nextPlayTimestamp;
                }
            }
            else {
                // Any status other than Playing, such as paused or stopped, drops the entry. The
                // session then only wins through the OS fallback.
                playTimestamps.Remove(sessionId);
            }

            // This runs under activeSessionLock, which makes the read of currentSessionId, the
            // timestamp update and the re-pick a single step.
            newCurrent = PickMostRecentlyActiveSession();
            currentSessionId = newCurrent;
        }

        // Listeners are notified outside the lock, so a handler can call back into this class
        // without blocking other updates. They are notified only when the pick actually changes.
        if (newCurrent != oldCurrent) {
            Log.Information("MediaSessionMonitor: active session changed on playback '{Old}' → '{New}'",
                oldCurrent ?? "(none)", newCurrent ?? "(none)");

            FireSessionChanged(newCurrent);
        }
    }

    // Drops the play timestamp of a removed session and re-picks the current session.
    private void RemovePlayTimestamp(string sessionId) {
        string newCurrent;
        string oldCurrent;

        lock (activeSessionLock) {
            oldCurrent = currentSessionId;
            // The caller has already taken the session out of sessions, so it cannot be picked
            // even if this runs late.
            playTimestamps.Remove(sessionId);
            newCurrent = PickMostRecentlyActiveSession();
            currentSessionId = newCurrent;
        }

        if (newCurrent != oldCurrent) {
            Log.Information("MediaSessionMonitor: active session changed on removal '{Old}' → '{New}'",
                oldCurrent ?? "(none)", newCurrent ?? "(none)");

            FireSessionChanged(newCurrent);
        }
    }

    // Picks the connected session that started playing most recently; falls back to the OS's current session.
    private string PickMostRecentlyActiveSession() {
        string best = null;
        long bestTimestamp = long.MinValue;

        foreach (var kvp in playTimestamps) {
            // Timestamps of sessions that are no longer connected are skipped, so leftover entries
            // are never picked.
            if (sessions.ContainsKey(kvp.Key) && kvp.Value > bestTimestamp) {
                bestTimestamp = kvp.Value;
                best = kvp.Key;
            }
        }

        if (best != null) {
            return best;
        }

        // With no playing session, the OS current session is used. After Dispose the manager is
        // null, so this yields null.
        var mgr = sessionManager;

        if (mgr == null) {
            return null;
        }

        try {
            // The OS session may be absent or have a null AUMID, and both give null here.
            return mgr.GetCurrentSession()?.SourceAppUserModelId;
        }
        catch (Exception ex) {
            Log.Warning(ex, "MediaSessionMonitor: could not fetch current session while picking the active session.");
            return null;
        }
    }

    // Notifies listeners of a new current session and pushes its present state.
    private void FireSessionChanged(string sessionId) {
        // Each push is wrapped separately, so a failing handler or SMTC call does not stop the
        // remaining state from reaching listeners.
        try {
            CurrentSessionChanged?.Invoke(sessionId);
        }
        catch (Exception ex) {
            Log.Error(ex, "MediaSessionMonitor: CurrentSessionChanged handler threw; continuing.");
        }

        if (sessionId == null) {
            return;
        }

        // The pick can name the OS session before OnSessionsChanged has connected it. In that case
        // only CurrentSessionChanged fires.
        if (!sessions.TryGetValue(sessionId, out var component)) {
            Log.Warning("MediaSessionMonitor: current session '{AppUserModelId}' is not connected.", sessionId);
            return;
        }

        var session = component.Session;

        if (session == null) {
            return;
        }

        try {
            var playbackInfo = session.GetPlaybackInfo();

            if (playbackInfo != null) {
                PlaybackInfoChanged?.Invoke(component, playbackInfo);
            }
        }
        catch (Exception ex) {
            Log.Warning(ex, "MediaSessionMonitor: could not push playback info of the new current session; continuing.");
        }

        try {
            var timeline = session.GetTimelineProperties();

            if (timeline != null) {
                TimelinePropertiesChanged?.Invoke(component, timeline);
            }
        }
        catch (Exception ex) {
            Log.Warning(ex, "MediaSessionMonitor: could not push timeline of the new current session; continuing.");
        }

        try {
            SessionUpdated?.Invoke(component);
        }
        catch (Exception ex) {
            Log.Error(ex, "MediaSessionMonitor: SessionUpdated handler threw for the new current session; continuing.");
        }
    }

    /// <summary>
    /// Requests the shared SMTC manager and wires up session-level event handlers.
    /// </summary>
    public async Task StartAsync() {
        if (disposed) {
            throw new ObjectDisposedException(nameof(MediaSessionMonitor));
        }

        if (IsStarted) {
            throw new InvalidOperationException("Already initialized.");
        }

        sessionManager = await GlobalSystemMediaTransportControlsSessionManager.RequestAsync();

        if (sessionManager == null) {
            throw new InvalidOperationException("Failed to request SMTC session manager.");
        }

        sessionManager.SessionsChanged += this.OnSessionsChanged;
        sessionManager.CurrentSessionChanged += this.OnCurrentSessionChanged;
        IsStarted = true;

        // Populate sessions that were already active before we connected,
        // and pick up the current session in case the OS already has one active.
        OnSessionsChanged(sessionManager, null);
        // Called once at start so the initial pick uses the OS current session when nothing was
        // seen playing.
        OnCurrentSessionChanged(sessionManager, null);

        Log.Information("MediaSessionMonitor: initialised; {SessionCount} session(s) found, current='{CurrentSession}'",
            sessions.Count, this.currentSessionId ?? "(none)");
    }

    public void Dispose() {
        if (disposed) {
            return;
        }

        disposed = true;

        var mgr = sessionManager;
        // Handlers check disposed first. A null manager also makes the pick's OS fallback return
        // null.
        sessionManager = null; // Prevent further event dispatch from our handlers.

        if (mgr != null) {
            try {
                mgr.SessionsChanged -= this.OnSessionsChanged;
            }
            catch (Exception ex) {
                Log.Warning(ex, "MediaSessionMonitor: error unsubscribing from SessionsChanged; continuing.");
            }

            try {
                mgr.CurrentSessionChanged -= this.OnCurrentSessionChanged;
            }
            catch (Exception ex) {
                Log.Warning(ex, "MediaSessionMonitor: error unsubscribing from CurrentSessionChanged; continuing.");
            }
        }

        // Handlers are detached before each subscription is disposed, so callbacks that arrive
        // late do not reach this monitor.
        foreach (var kvp in sessions) {
            try {
                this.DetachSessionEvents(kvp.Value);
                kvp.Value.Dispose();
            }
            catch (Exception ex) {
                Log.Warning(ex, "MediaSessionMonitor: error disposing session '{AppUserModelId}'; continuing.", kvp.Key);
            }
        }

        sessions.Clear();
        currentSessionId = null;

        // The counter restarts at 0, which is valid because every timestamp is cleared with it.
        lock (activeSessionLock) {
            playTimestamps.Clear();
            nextPlayTimestamp = 0;
        }

        // Drop all listeners so none survive a Dispose/StartAsync lifecycle.
        SessionAdded = null;
        SessionRemoved = null;
        PlaybackInfoChanged = null;
        SessionUpdated = null;
        TimelinePropertiesChanged = null;
        CurrentSessionChanged = null;
        MonitorError = null;
        IsStarted = false;

        Log.Information("MediaSessionMonitor: disposed.");
    }

    /// <summary>
    /// The OS session ID is only logged here. The actual choice still favours the most recently
    /// played session and only falls back to the OS pick when nothing is playing.
    /// </summary>
    private void OnCurrentSessionChanged(GlobalSystemMediaTransportControlsSessionManager mgr,
        CurrentSessionChangedEventArgs _) {
        if (disposed) {
            return;
        }

        string sessionId;

        try {
            sessionId = mgr.GetCurrentSession()?.SourceAppUserModelId;
        }
        catch (Exception ex) {
            Log.Warning(ex, "MediaSessionMonitor: could not fetch current session on CurrentSessionChanged; skipping.");
            return;
        }

        Log.Information("MediaSessionMonitor: current session changed → '{SessionId}'", sessionId ?? "(none)");

        string newCurrent;
        string oldCurrent;

        lock (activeSessionLock) {
            oldCurrent = currentSessionId;
            // No timestamps change here. The result can only differ through the OS fallback.
            newCurrent = PickMostRecentlyActiveSession();
            currentSessionId = newCurrent;
        }

        if (newCurrent != oldCurrent) {
            Log.Information("MediaSessionMonitor: active session changed '{Old}' → '{New}'",
                oldCurrent ?? "(none)", newCurrent ?? "(none)");

            FireSessionChanged(newCurrent);
        }
    }

    private void OnSessionsChanged(GlobalSystemMediaTransportControlsSessionManager mgr,
        SessionsChangedEventArgs args = null) {
        if (disposed) {
            return;
        }

        IReadOnlyList<GlobalSystemMediaTransportControlsSession> allSessions;

        try {
            allSessions = mgr.GetSessions();
        }
        catch (Exception ex) {
            Log.Error(ex, "MediaSessionMonitor: could not enumerate sessions; skipping this event.");
            return;
        }

        var currentIds = new HashSet<string>();

        // Collected during the scan; connections that already had events subscribed are left
        // undisturbed; new connections are returned for initial-state re-fetch afterward.
        var newlyAddedSessions = new List<(string id, SessionSubscription component, GlobalSystemMediaTransportControlsSession session)>();

        foreach (var session in allSessions) {
            // Sessions without an AUMID share the UnknownSession key, so only the first such
            // session is tracked.
            var sessionId = session.SourceAppUserModelId ?? Constants.UnknownSession;
            currentIds.Add(sessionId);

            // Existing sessions are left alone. Their event wiring and timestamps stay as they
            // are.
            if (!sessions.ContainsKey(sessionId)) {
                var component = new SessionSubscription(session);

                // A failed TryAdd means the key was added in the meantime. The extra subscription
                // is disposed so it holds no SMTC handlers.
                if (!sessions.TryAdd(sessionId, component)) {
                    component.Dispose();
                    continue;
                }

                // Handlers are attached before Subscribe is called on the subscription.
                AttachSessionEvents(component);
                component.Subscribe();

                newlyAddedSessions.Add((sessionId, component, session));
            }
        }

        // Synchronously seed the play timestamp of each newly added session
        // before invoking SessionAdded.
        foreach (var (id, component, session) in newlyAddedSessions) {
            try {
                var playbackInfo = session.GetPlaybackInfo();
                // A null playback info counts as not playing.
                bool playing = playbackInfo != null && playbackInfo.PlaybackStatus == GlobalSystemMediaTransportControlsSessionPlaybackStatus.Playing;
                SetPlayTimestamp(id, playing);
            }
            catch (Exception ex) {
                Log.Warning(ex, "MediaSessionMonitor: could not seed play timestamp for new session '{AppUserModelId}'; continuing.", id);
            }

            // Fire SessionAdded after timestamps are seeded so listeners see an accurate current session.
            try {
                SessionAdded?.Invoke(component);
            }
            catch (Exception ex) {
                Log.Error(ex, "MediaSessionMonitor: SessionAdded handler threw for session '{AppUserModelId}'; continuing.", id);
            }
        }

        // Remove sessions that are no longer present.
        var removedIds = new List<string>();
        // Entries added by this same call are in currentIds, so they are never removed here.
        foreach (var kvp in sessions) {
            if (!currentIds.Contains(kvp.Key)) {
                removedIds.Add(kvp.Key);
            }
        }

        foreach (var id in removedIds) {
            // TryRemove guards against a concurrent call that has already removed and disposed
            // this entry.
            if (sessions.TryRemove(id, out var component)) {
                DetachSessionEvents(component);
                // The entry is already out of sessions, so the re-pick cannot select it and moves
                // to the next most recent session.
                RemovePlayTimestamp(id);

                try {
                    SessionRemoved?.Invoke(component);
                }
                catch (Exception ex) {
                    Log.Error(ex, "MediaSessionMonitor: SessionRemoved handler threw for session '{AppUserModelId}'; continuing.", id);
                }

                // Listeners receive the subscription before it is disposed, so they can still read
                // from it in SessionRemoved.
                component.Dispose();
            }
        }
    }

    // -------------------------------------------------------------------------
    // Per-session event wiring
    // -------------------------------------------------------------------------

    private void AttachSessionEvents(SessionSubscription component) {
        component.AddPlaybackChanged(this.OnPlaybackInfoChanged);
        component.AddMediaPropertiesChanged(this.OnMediaPropertiesChanged);
        component.AddTimelineChanged(this.OnTimelinePropertiesChanged);
    }

    private void DetachSessionEvents(SessionSubscription component) {
        component.RemovePlaybackChanged(this.OnPlaybackInfoChanged);
        component.RemoveMediaPropertiesChanged(this.OnMediaPropertiesChanged);
        component.RemoveTimelineChanged(this.OnTimelinePropertiesChanged);
    }

    // -------------------------------------------------------------------------
    // Per-session event handlers
    // -------------------------------------------------------------------------

    private void OnPlaybackInfoChanged(SessionSubscription component,
        GlobalSystemMediaTransportControlsSessionPlaybackInfo args) {
        if (disposed) {
            return;
        }

        // Only Playing counts as active. Paused, stopped and other states remove the play
        // timestamp.
        bool contextActive = args.PlaybackStatus == GlobalSystemMediaTransportControlsSessionPlaybackStatus.Playing;
        SetPlayTimestamp(component.SourceAppId(), contextActive);

        // Only the active session is forwarded to listeners.
        if (IsSessionActive(component)) {
            try {
                PlaybackInfoChanged?.Invoke(component, args);
            }
            catch (Exception ex) {
                Log.Error(ex, "MediaSessionMonitor: OnPlaybackInfoChanged handler threw for active session '{AppUserModelId}'; continuing.",
                    component.SourceAppId());
                MonitorError?.Invoke(component.SourceAppId());
            }
        }
    }

    private void OnMediaPropertiesChanged(SessionSubscription component) {
        // Events from sessions that are not current are dropped, not queued.
        if (disposed || !IsSessionActive(component)) {
            return;
        }

        try {
            SessionUpdated?.Invoke(component);
        }
        catch (Exception ex) {
            Log.Error(ex, "MediaSessionMonitor: OnMediaPropertiesChanged handler threw for session '{AppUserModelId}'; continuing.",
                component.SourceAppId());
            MonitorError?.Invoke(component.SourceAppId());
        }
    }

    private void OnTimelinePropertiesChanged(SessionSubscription component,
        GlobalSystemMediaTransportControlsSessionTimelineProperties args) {
        if (disposed || !IsSessionActive(component)) {
            return;
        }

        try {
            TimelinePropertiesChanged?.Invoke(component, args);
        }
        catch (Exception ex) {
            Log.Error(ex, "MediaSessionMonitor: OnTimelinePropertiesChanged handler threw for session '{AppUserModelId}'; continuing.",
                component.SourceAppId());
            MonitorError?.Invoke(component.SourceAppId());
        }
    }
}

/// <summary>Static helpers for SMTC thumbnail encoding.</summary>
internal static class ThumbnailEncoder {
    // Prefix of the returned PNG data URI.
    private const string DataUriPrefix = "data:image/png;base64,";

    /// <summary>
    /// Opens <paramref name="thumbnailRef"/>, encodes its pixels as a base64 PNG data URI,
    /// and decodes a reference copy as a <see cref="System.Drawing.Bitmap"/>.
    /// Returns a (url, bitmap) tuple; both values are null when no reference is given.
    /// </summary>
    internal static async Task<(string url, System.Drawing.Bitmap bmp)> EncodeThumbnailAsync(IRandomAccessStreamReference thumbnailRef) {
        if (thumbnailRef == null) {
            return (null, null);
        }

        using var stream = await thumbnailRef.OpenReadAsync();
        // The whole thumbnail is read into memory. LoadAsync takes a uint, so the size is cast to
        // uint.
        var buffer = new byte[stream.Size];

        using (var reader = new DataReader(stream)) {
            await reader.LoadAsync((uint)stream.Size);
            reader.ReadBytes(buffer);
        }

        // Convert to PNG unless the source already is one, and decode a reference Bitmap.
        using var ms = new MemoryStream(buffer);

        // The source bytes are decoded once to learn their format.
        using var img = new System.Drawing.Bitmap(ms);
        byte[] pngBytes;

        // A source that is already PNG keeps its original bytes. Any other format is re-encoded as
        // PNG, so the data URI is always PNG.
        pngBytes = img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid
            ? buffer
            : PngBytes(img);

        // The returned Bitmap belongs to the caller, who must dispose it. GDI+ needs its source
        // stream to stay open for the bitmap's lifetime, so that MemoryStream is deliberately not
        // disposed here.
        var bmp = new System.Drawing.Bitmap(new MemoryStream(pngBytes));

        // The base64 URI is about four thirds the size of the PNG bytes, for example 3,000 bytes
        // become a 4,000-character payload plus the prefix.
        return (DataUriPrefix + Convert.ToBase64String(pngBytes), bmp);

        static byte[] PngBytes(System.Drawing.Image img) {
            using var temp = new MemoryStream();
            img.Save(temp, System.Drawing.Imaging.ImageFormat.Png);
            return temp.ToArray();
        }
    }
}
