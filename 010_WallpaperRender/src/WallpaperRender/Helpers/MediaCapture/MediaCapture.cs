/*
 * Keeps one shared, versioned snapshot of the system's current media session (playback state,
 * track metadata, thumbnail colours and timeline) and publishes each new snapshot to registered
 * listeners. Consumers share it through a reference count: the first StartAsync creates a job
 * channel, a single background reader and a MediaSessionMonitor whose events feed the handlers,
 * and the last StopAsync (or Dispose) tears them down and resets the snapshot. Playback and
 * timeline events patch the snapshot straight away. Metadata changes are queued as jobs, and the
 * reader processes them one at a time with a delay and a bounded number of retries. Every change
 * is made by building a new immutable snapshot under _snapshotLock, so readers just read the
 * reference.
 */
#nullable enable

using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using App.Media;
using WallpaperRender.Models;
using Serilog;
using Windows.Media.Control;

namespace WallpaperRender.Helpers.MediaCapture;

/// <summary>
/// Aggregates the system's current media session into a single snapshot.
/// Metadata reads are serialized through one channel reader; playback and
/// timeline updates are applied only for the monitor's current session.
/// </summary>
public sealed class MediaCapture : IDisposable
{
    /// <summary>
    /// Delay, in milliseconds, before a retried metadata job reads the session again.
    /// </summary>
    private const int RetryDelayMs = 250;
    /// <summary>
    /// Delay, in milliseconds, before the first read for a metadata-changed job, so that several
    /// quick property events settle before metadata is read.
    /// </summary>
    private const int PropertiesChangedDelayMs = 300;
    /// <summary>
    /// Highest attempt number a job may reach; a job at this attempt skips the stale-position check
    /// and schedules no further retry.
    /// </summary>
    private const int MaxAttempts = 4;
    /// <summary>
    /// A stored timeline position above this many seconds, seen while the incoming title differs
    /// from the stored one, is taken to belong to the previous track.
    /// </summary>
    private const double StalePositionThresholdSeconds = 3d;

    /// <summary>
    /// Single process-wide instance; the constructor is private, so all consumers share one monitor
    /// and snapshot through StartAsync/StopAsync reference counting.
    /// </summary>
    private static readonly MediaCapture _instance = new();

    public static MediaCapture Instance => _instance;

    /// <summary>
    /// Serializes StartAsync, StopAsync and Dispose, so that the per-run fields below are created
    /// and torn down by one caller at a time.
    /// </summary>
    private readonly SemaphoreSlim _startStopLock = new(1, 1);
    /// <summary>
    /// Guards the read-transform-publish sequence in ApplyOwnerSnapshot and ApplySnapshotPatch, so
    /// that two patches cannot both start from the same base and lose one update.
    /// </summary>
    private readonly object _snapshotLock = new();

    /// <summary>
    /// Replaced as a whole, never mutated here; it is published with Volatile.Write so lock-free
    /// readers see a fully built object.
    /// </summary>
    private MediaSnapshot _snapshot = new();
    /// <summary>
    /// Monotonic counter stamped on each published snapshot; it is reset to 0 on start and stop, so
    /// the first patch after a start carries Version 1.
    /// </summary>
    private long _version;
    /// <summary>
    /// Number of StartAsync calls not yet balanced by StopAsync; only the transition to zero stops
    /// the monitor.
    /// </summary>
    private int _refCount;
    private bool _started;
    /// <summary>
    /// Set before Dispose takes the lock, so a StartAsync or StopAsync that is already waiting sees
    /// it once it acquires the lock.
    /// </summary>
    private volatile bool _disposed;

    private MediaSessionMonitor? _monitor;
    /// <summary>
    /// Unbounded job queue feeding JobReaderAsync; it is recreated on each start because a
    /// completed writer cannot be reopened.
    /// </summary>
    private Channel<SessionState>? _jobChannel;
    private Task? _parserTask;
    private CancellationTokenSource? _parserCts;

    /// <summary>
    /// Last session|position|duration key logged for a timeline update; used only to suppress
    /// repeated identical debug lines.
    /// </summary>
    private string? _lastTimelineDebugLogKey;

    /// <summary>
    /// Last session|duration key logged for a timeline with no duration; it is cleared once a
    /// usable duration arrives, so the next empty one is logged again.
    /// </summary>
    private string? _lastEmptyTimelineLogKey;

    private MediaCapture()
    {
    }

    /// <summary>
    /// Private event; outside code subscribes only through the two methods below.
    /// </summary>
    private event Action<MediaSnapshot>? SnapshotChanged;

    internal void AddSnapshotListener(Action<MediaSnapshot> value)
    {
        SnapshotChanged += value;
    }

    internal void RemoveSnapshotListener(Action<MediaSnapshot> value)
    {
        SnapshotChanged -= value;
    }

    /// <summary>
    /// Lock-free read of the latest published snapshot; callers may keep the returned object
    /// because later updates replace it rather than change it.
    /// </summary>
    public MediaSnapshot Snapshot => Volatile.Read(ref _snapshot);

    public MediaSnapshot GetCurrentSnapshot()
    {
        return Volatile.Read(ref _snapshot);
    }

    /// <summary>Diagnostic: current consumer refcount.</summary>
    public int RefCount => Volatile.Read(ref _refCount);

    public bool IsDisposed => _disposed;

    public bool IsRunning
    {
        get
        {
            lock (_snapshotLock)
            {
                return _started;
            }
        }
    }

    // ---------------------------------------------------------------
    // Public API
    // ---------------------------------------------------------------

    public async Task<bool> StartAsync(CancellationToken ct = default)
    {
        // Early exit without touching the semaphore, which Dispose disposes.
        if (_disposed)
        {
            return false;
        }

        await _startStopLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            try
            {
                // Checked again under the lock because Dispose may have run while this call was
                // waiting.
                if (_disposed)
                {
                    return false;
                }

                // Counted before the running check, so every successful StartAsync, including one
                // that only joins a running instance, needs a matching StopAsync.
                _refCount++;

                if (_started)
                {
                    Log.Information("MediaCapture start ignored: already running (refCount={Ref})", _refCount);
                    return true;
                }

                // Recreate per-run resources (CTS cannot be reused after Cancel()).
                _jobChannel = Channel.CreateUnbounded<SessionState>(new UnboundedChannelOptions
                {
                    SingleReader = true,
                    SingleWriter = false
                });

                // The reader is started after _jobChannel is assigned because JobReaderAsync reads
                // that field once on entry and exits if it is null.
                _parserCts = new CancellationTokenSource();
                var parserToken = _parserCts.Token;
                _parserTask = Task.Run(() => JobReaderAsync(parserToken));

                Interlocked.Exchange(ref _version, 0);
                // Starting state: no active session, stopped playback and an empty timeline,
                // published before any monitor event can patch it.
                var initial = new MediaSnapshot
                {
                    IsSessionActive = false,
                    Status = new MediaStatusData { Enabled = true },
                    Playback = new MediaPlaybackData { State = (int)PlaybackStatus.Stopped },
                    Timeline = new MediaTimelineData(),
                    Version = 0,
                    LastUpdatedUtc = DateTime.UtcNow
                };
                Volatile.Write(ref _snapshot, initial);

                var monitor = new MediaSessionMonitor();
                // The monitor reports the new current session by id; a session it has not connected
                // yet has no subscription to read.
                monitor.CurrentSessionChanged += sessionId =>
                {
                    var subscription = sessionId == null ? null : monitor.GetSession(sessionId);
                    if (subscription != null) HandleCurrentSessionChanged(subscription);
                };
                // Handlers are attached before monitor.StartAsync so that events raised while the
                // monitor starts are not missed.
                monitor.SessionRemoved += HandleSessionRemoved;
                monitor.PlaybackInfoChanged += HandlePlaybackInfoChanged;
                monitor.SessionUpdated += HandleSessionUpdated;
                monitor.TimelinePropertiesChanged += HandleTimelinePropertiesChanged;
                monitor.MonitorError += HandleMonitorError;

                _monitor = monitor;
                // Set before the monitor starts because every handler returns early while _started
                // is false.
                _started = true;

                try
                {
                    await monitor.StartAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "MediaCapture monitor start failed");
                    // The monitor is detached and disposed here; ShutdownAfterFailedStartAsync
                    // then undoes the reference count, the channel and the reader task.
                    _monitor = null;
                    _started = false;
                    monitor.Dispose();
                    // Runs while the start/stop lock is still held, so no other start or stop can
                    // see the half-built state.
                    await ShutdownAfterFailedStartAsync().ConfigureAwait(false);
                    return false;
                }

                Log.Information("MediaCapture monitor started (refCount={Ref})", _refCount);
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure while building per-run state is undone the same way, and the
                // caller gets false.
                Log.Error(ex, "MediaCapture start failed");
                await ShutdownAfterFailedStartAsync().ConfigureAwait(false);
                return false;
            }
        }
        finally
        {
            _startStopLock.Release();
        }
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        if (_disposed)
        {
            return;
        }

        await _startStopLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // A stop with no running instance, or with no outstanding starts, changes nothing, so
            // extra StopAsync calls cannot drive the count below zero.
            if (!_started)
            {
                return;
            }

            if (_refCount <= 0)
            {
                return;
            }

            _refCount--;
            // Example: two consumers started, so refCount is 2; the first stop leaves 1 and
            // returns, and only the second stop tears down.
            if (_refCount > 0)
            {
                Log.Information("MediaCapture stop deferred: {Ref} consumer(s) remain", _refCount);
                return;
            }

            var monitor = _monitor;
            var channel = _jobChannel;
            var parserTask = _parserTask;
            var parserCts = _parserCts;

            // Fields are cleared and _started is reset before teardown, so handlers firing during
            // the disposal below return early and queue no new jobs.
            _monitor = null;
            _jobChannel = null;
            _parserTask = null;
            _parserCts = null;
            _started = false;

            if (monitor != null)
            {
                try
                {
                    // The monitor is disposed first to stop new events, then the writer is
                    // completed so the reader drains the jobs already queued and leaves its loop.
                    monitor.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "MediaCapture monitor dispose failed");
                }
            }

            if (channel != null)
            {
                try
                {
                    channel.Writer.Complete();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "MediaCapture channel complete failed");
                }
            }

            if (parserTask != null)
            {
                var timedOut = false;
                // Gives the reader up to 5 seconds to finish naturally; if ct is cancelled, the
                // resulting exception is logged by the general catch instead of forcing
                // cancellation.
                try { await parserTask.WaitAsync(TimeSpan.FromSeconds(5), ct).ConfigureAwait(false); }
                catch (TimeoutException) { timedOut = true; }
                catch (Exception ex) { Log.Warning(ex, "MediaCapture parser wait threw"); }

                if (timedOut)
                {
                    Log.Warning("MediaCapture parser did not exit within 5s.");
                    // On timeout the reader's token is cancelled, which aborts a pending debounce
                    // delay or ReadAllAsync, and the task is then awaited until it ends.
                    try { parserCts?.Cancel(); } catch { }
                    try { await parserTask.ConfigureAwait(false); } catch { }
                }
            }

            try { parserCts?.Dispose(); } catch { }

            // Reset snapshot to a clean Idle so subsequent starts produce fresh data.
            Volatile.Write(ref _snapshot, new MediaSnapshot());
            Interlocked.Exchange(ref _version, 0);

            Log.Information("MediaCapture monitor disposed");
        }
        finally
        {
            _startStopLock.Release();
        }
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        // Set first so that a second Dispose call, or a later start or stop, returns at once.
        _disposed = true;

        // Blocking wait for any running start or stop to finish; if the wait throws, Dispose
        // returns without tearing down.
        try { _startStopLock.Wait(); }
        catch (Exception ex) { Log.Warning(ex, "MediaCapture Dispose: lock wait failed"); return; }

        try
        {
            var monitor = _monitor;
            var channel = _jobChannel;
            var parserTask = _parserTask;
            var parserCts = _parserCts;

            _monitor = null;
            _jobChannel = null;
            _parserTask = null;
            _parserCts = null;
            // Outstanding consumers are ignored: Dispose stops everything whatever the reference
            // count.
            _refCount = 0;
            _started = false;

            if (monitor != null)
            {
                try { monitor.Dispose(); }
                catch (Exception ex) { Log.Warning(ex, "MediaCapture Dispose: monitor.Dispose failed"); }
            }

            if (channel != null)
            {
                try { channel.Writer.Complete(); } catch { }
            }

            if (parserTask != null)
            {
                // Blocks for up to 5 seconds for the reader to drain; unlike StopAsync, the token
                // is then cancelled whether the wait succeeded or not.
                try { parserTask.Wait(TimeSpan.FromSeconds(5)); }
                catch (Exception ex) { Log.Warning(ex, "MediaCapture Dispose: parser wait failed"); }
            }

            try { parserCts?.Cancel(); } catch { }
            try { parserCts?.Dispose(); } catch { }

            Volatile.Write(ref _snapshot, new MediaSnapshot());
            Interlocked.Exchange(ref _version, 0);

            Log.Information("MediaCapture monitor disposed");
        }
        finally
        {
            _startStopLock.Release();
            // The semaphore is disposed inside the finally, after its release; the _disposed
            // checks at the top of StartAsync and StopAsync keep later callers away from it.
            _startStopLock.Dispose();
        }
    }

    /// <summary>
    /// Undoes a StartAsync that incremented the reference count and created per-run resources but
    /// did not finish starting; callers must hold _startStopLock.
    /// </summary>
    private async Task ShutdownAfterFailedStartAsync()
    {
        // Reverses the increment made by the failing StartAsync, so a failed start needs no
        // StopAsync.
        _refCount--;

        var channel = _jobChannel;
        var parserTask = _parserTask;
        var parserCts = _parserCts;

        _monitor = null;
        _jobChannel = null;
        _parserTask = null;
        _parserCts = null;
        _started = false;

        if (channel != null)
        {
            try { channel.Writer.Complete(); } catch { }
        }

        if (parserTask != null)
        {
            var waitFailed = false;
            // Allows only 2 seconds here; a timeout or a fault both lead to cancelling the token
            // and waiting for the task to end.
            try { await parserTask.WaitAsync(TimeSpan.FromSeconds(2)).ConfigureAwait(false); }
            catch { waitFailed = true; }

            if (waitFailed)
            {
                try { parserCts?.Cancel(); } catch { }
                try { await parserTask.ConfigureAwait(false); } catch { }
            }
        }

        try { parserCts?.Dispose(); } catch { }

        Volatile.Write(ref _snapshot, new MediaSnapshot());
        Interlocked.Exchange(ref _version, 0);
    }

    // ---------------------------------------------------------------
    // Parser - serialized, one job in flight at a time
    // ---------------------------------------------------------------

    private async Task JobReaderAsync(CancellationToken ct)
    {
        // The channel is captured once, so clearing _jobChannel during shutdown does not affect
        // this loop; completing the writer ends ReadAllAsync after the queued jobs.
        var channel = _jobChannel;
        if (channel == null)
        {
            return;
        }

        try
        {
            await foreach (var job in channel.Reader.ReadAllAsync(ct).ConfigureAwait(false))
            {
                try
                {
                    await ProcessJobAsync(job, ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation during a job ends the whole reader instead of moving on to the
                    // next job.
                    return;
                }
                catch (Exception ex)
                {
                    // Any other job failure is logged and the loop continues with the next job.
                    Log.Error(ex, "MediaCapture job {Job} failed", job.GetSessionId());
                }
            }
        }
        catch (OperationCanceledException)
        {
            // expected on shutdown
        }
        catch (Exception ex)
        {
            Log.Error(ex, "MediaCapture reader loop crashed");
        }
    }

    /// <summary>
    /// Reads a session's media properties after the job's delay, retries while the metadata looks
    /// incomplete or stale, adds thumbnail colours and the timeline, then publishes through
    /// ApplyOwnerSnapshot, which checks ownership again.
    /// </summary>
    private async Task ProcessJobAsync(SessionState job, CancellationToken ct)
    {
        var session = job.GetSession();
        if (session == null)
        {
            return;
        }

        var sessionId = job.GetSessionId();
        var currentAppId = _monitor?.GetCurrentAppId();
        // Jobs for a session that is no longer the monitor's current one, or queued when there is
        // no current session, are dropped before the slower properties read.
        if (!IsSameOwner(sessionId, currentAppId))
        {
            Log.Information("MediaCapture job {Session} no longer active (current={Current}); rejecting before media-properties read",
                sessionId, currentAppId ?? "(none)");
            return;
        }

        var switchStart = Environment.TickCount64;
        // The job's revision is used as its delay in milliseconds: 300 for a job queued by
        // HandleSessionUpdated, 250 for a retry.
        var debounceMs = job.GetRevision();

        if (debounceMs > 0)
        {
            try
            {
                await Task.Delay(debounceMs, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that JobReaderAsync exits instead of logging this as a job failure.
                throw;
            }
        }

        // The job's priority is the attempt number that is logged and compared against
        // MaxAttempts.
        Log.Information("MediaCapture debounce delay: sessionId={Session} attempt={Attempt} delayMs={DelayMs}",
            sessionId, job.GetPriority(), debounceMs);

        GlobalSystemMediaTransportControlsSessionMediaProperties? mediaProperties;
        try
        {
            mediaProperties = await session.TryGetMediaPropertiesAsync();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "MediaCapture media read failed sid={Session} attempt={Attempt}",
                sessionId, job.GetPriority());
            // A failed read is retried with a higher attempt number until MaxAttempts; after that
            // the job is dropped and the snapshot is left unchanged.
            ScheduleRetry(job, MediaConstants.SnapshotReasonSessionReadFailed);
            return;
        }

        if (mediaProperties == null)
        {
            Log.Warning("MediaCapture returned null media properties sid={Session} attempt={Attempt}",
                sessionId, job.GetPriority());
            ScheduleRetry(job, MediaConstants.SnapshotReasonSessionUnavailable);
            return;
        }

        // Missing fields become MediaConstants.EmptyValue; the playback type becomes its
        // lower-cased enum name, and genres are joined with the configured separator.
        var properties = new MediaPropertiesData
        {
            Title = mediaProperties.Title ?? MediaConstants.EmptyValue,
            Artist = mediaProperties.Artist ?? MediaConstants.EmptyValue,
            SubTitle = mediaProperties.Subtitle ?? MediaConstants.EmptyValue,
            AlbumTitle = mediaProperties.AlbumTitle ?? MediaConstants.EmptyValue,
            AlbumArtist = mediaProperties.AlbumArtist ?? MediaConstants.EmptyValue,
            ContentType = mediaProperties.PlaybackType?.ToString().ToLowerInvariant() ?? MediaConstants.EmptyValue,
            Genres = mediaProperties.Genres != null
                ? string.Join(MediaConstants.GenreListSeparator, mediaProperties.Genres)
                : MediaConstants.EmptyValue
        };

        // Empty metadata or a track change whose position still belongs to the
        // previous track: the session is not ready yet, so retry shortly.
        var metadataEmpty = string.IsNullOrWhiteSpace(properties.Title) && string.IsNullOrWhiteSpace(properties.AlbumTitle);
        // Example: the stored snapshot shows title A at 95 s and the incoming title is B, so the
        // position is stale and a retry is queued; at attempt MaxAttempts this check is skipped
        // and B is published.
        var stalePosition = job.GetPriority() < MaxAttempts && IsTrackChangeWithStalePosition(properties);
        if (metadataEmpty | stalePosition)
        {
            Log.Information("MediaCapture metadata not ready sid={Session} attempt={Attempt} title={Title} album={Album}",
                sessionId, job.GetPriority(), properties.Title, properties.AlbumTitle);
            // Retries with empty metadata continue only until MaxAttempts; after that
            // ScheduleRetry queues nothing and the empty result is never published.
            ScheduleRetry(job, metadataEmpty
                ? MediaConstants.SnapshotReasonMetadataEmpty
                : MediaConstants.SnapshotReasonMetadataEmptyAlbumOnly);
            return;
        }

        MediaThumbnailData? thumbnail = null;
        if (mediaProperties.Thumbnail != null)
        {
            System.Drawing.Bitmap? bitmap = null;
            try
            {
                // The encoder returns both the base64 text and the bitmap it decoded, so the
                // palette is taken from the same image without decoding it again.
                var (thumbnailBase64, thumbnailBitmap) =
                    await ThumbnailEncoder.EncodeThumbnailAsync(mediaProperties.Thumbnail).ConfigureAwait(false);
                bitmap = thumbnailBitmap;
                if (thumbnailBase64 != null && thumbnailBitmap != null)
                {
                    // Five palette entries are mapped, in order, to the primary, secondary,
                    // tertiary, text and high-contrast colours as hex strings.
                    var colors = WallpaperColorAnalyzer.ExtractPalette(thumbnailBitmap);
                    thumbnail = new MediaThumbnailData
                    {
                        Thumbnail = thumbnailBase64,
                        PrimaryColor = WallpaperColorAnalyzer.ToHexString(colors.GetFirst()),
                        SecondaryColor = WallpaperColorAnalyzer.ToHexString(colors.GetSecond()),
                        TertiaryColor = WallpaperColorAnalyzer.ToHexString(colors.GetThird()),
                        TextColor = WallpaperColorAnalyzer.ToHexString(colors.GetFourth()),
                        HighContrastColor = WallpaperColorAnalyzer.ToHexString(colors.GetFifth())
                    };
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "MediaCapture thumbnail render failed sid={Session}", sessionId);
            }
            finally
            {
                // The bitmap is disposed on every path, including when encoding only partly
                // succeeds or the palette extraction throws.
                bitmap?.Dispose();
            }
        }

        // ----- Compose the new snapshot -----

        var current = Snapshot;
        // False on the first metadata for a session that does not yet own the snapshot; the
        // timeline is then not read here and is left to timeline events or reset below.
        var sameOwner = current.OwnerSessionId == sessionId;
        // Titles match only when both normalized titles are equal and not empty, so two empty
        // titles never count as the same track.
        var sameMetadata = current.Properties != null
                           && GetNormalizedTitle(current.Properties) == GetNormalizedTitle(properties)
                           && !string.IsNullOrEmpty(GetNormalizedTitle(properties));

        // Prefer fresh thumbnail; only inherit prior thumbnail if still same owner AND same metadata.
        var keepThumbnail = thumbnail ?? (sameOwner && sameMetadata ? current.Thumbnail : null);

        MediaTimelineData? timeline = null;
        if (sameOwner)
        {
            try
            {
                var tp = session.GetTimelineProperties();
                if (tp != null)
                {
                    // A timeline is taken only when its duration is positive; otherwise timeline
                    // stays null and the fallback below applies.
                    var dur = ComputeDurationForTimeline(tp);
                    if (dur > 0)
                    {
                        // The playback state is read from the current snapshot because only a
                        // playing session has its position extrapolated.
                        var pos = ComputePositionForTimeline(tp, Snapshot.Playback.State);
                        timeline = new MediaTimelineData { Position = pos, Duration = dur };
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "MediaCapture timeline snapshot read failed sid={Session}", sessionId);
            }
        }
        else
        {
            Log.Information("MediaCapture job {Session} skipped: owner-strict guard rejected timeline snapshot",
                sessionId);
        }

        // Ownership is checked again here, so a result for a session that stopped being current
        // during the delay or the reads is discarded.
        ApplyOwnerSnapshot(sessionId, previous => new MediaSnapshot
        {
            IsSessionActive = true,
            Status = previous.Status,
            Properties = properties,
            Thumbnail = keepThumbnail,
            Playback = previous.Playback,
            Timeline = timeline ?? (sameMetadata ? previous.Timeline : new MediaTimelineData())
        });

        var tl = Snapshot.Timeline;
        // Elapsed time covers the delay, the properties read and the thumbnail work.
        var elapsedMs = Environment.TickCount64 - switchStart;
        Log.Information(
            "MediaCapture snapshot: sid={Session} title={Title} artist={Artist} album={Album} thumb={Thumb} timelinePos={Pos} timelineDur={Dur} durMs={Elapsed}",
            sessionId,
            properties.Title,
            properties.Artist,
            properties.AlbumTitle,
            thumbnail != null,
            tl.Position,
            tl.Duration,
            elapsedMs);
    }

    // ---------------------------------------------------------------
    // Media session monitor
    // ---------------------------------------------------------------

    private void HandleCurrentSessionChanged(SessionSubscription subscription)
    {
        if (!_started)
        {
            return;
        }

        var currentAppId = _monitor?.GetCurrentAppId();
        // Ignores a change when the monitor has no current app or reports a different one from
        // this subscription.
        if (currentAppId == null || subscription.SourceAppId() != currentAppId)
        {
            Log.Information("MediaCapture current-session change ignored: not owner sid={Session} owner={Owner}",
                subscription.SourceAppId(), currentAppId ?? "(none)");
            return;
        }

        Log.Information("MediaCapture current session changed: sid={Session}", subscription.SourceAppId());

        var session = subscription.Session;
        if (session == null)
        {
            return;
        }

        GlobalSystemMediaTransportControlsSessionPlaybackInfo? info = null;
        try
        {
            info = session.GetPlaybackInfo();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "MediaCapture playback-info read failed sid={Session}", subscription.SourceAppId());
        }

        if (info == null)
        {
            return;
        }

        // Playing and Paused map directly; every other platform status, such as Changing or
        // Closed, becomes Stopped.
        var status = ToPlaybackStatus(info.PlaybackStatus);
        ApplyOwnerSnapshot(subscription.SourceAppId(), previous => new MediaSnapshot
        {
            IsSessionActive = true,
            Status = previous.Status,
            Properties = previous.Properties,
            Thumbnail = previous.Thumbnail,
            Playback = new MediaPlaybackData { State = (int)status },
            Timeline = previous.Timeline
        });
    }

    private void HandleSessionRemoved(SessionSubscription subscription)
    {
        if (!_started)
        {
            return;
        }

        var currentAppId = _monitor?.GetCurrentAppId();
        // A removal also counts as the owner's when the monitor reports no current app, so
        // removing the last session still marks the snapshot inactive.
        var isOwner = currentAppId == null || currentAppId == subscription.SourceAppId();
        Log.Information("MediaCapture session removed: sid={Session} owner={Owner} isOwner={IsOwner}",
            subscription.SourceAppId(), currentAppId ?? "(none)", isOwner);
        if (!isOwner)
        {
            return;
        }

        // Uses the unchecked patch path because ownership was decided above; properties, thumbnail
        // and timeline are carried over, and playback becomes Stopped.
        ApplySnapshotPatch(previous => new MediaSnapshot
        {
            IsSessionActive = false,
            Status = previous.Status,
            Properties = previous.Properties,
            Thumbnail = previous.Thumbnail,
            Playback = new MediaPlaybackData { State = (int)PlaybackStatus.Stopped },
            Timeline = previous.Timeline
        });
    }

    /// <summary>
    /// Applies a playback state change directly; ApplyOwnerSnapshot drops it unless the
    /// subscription belongs to the current session.
    /// </summary>
    private void HandlePlaybackInfoChanged(SessionSubscription subscription, GlobalSystemMediaTransportControlsSessionPlaybackInfo info)
    {
        if (!_started)
        {
            return;
        }

        var status = ToPlaybackStatus(info.PlaybackStatus);
        Log.Information("MediaCapture playback-info update: sid={Session} state={State}",
            subscription.SourceAppId(), status);

        ApplyOwnerSnapshot(subscription.SourceAppId(), previous => new MediaSnapshot
        {
            IsSessionActive = true,
            Status = previous.Status,
            Properties = previous.Properties,
            Thumbnail = previous.Thumbnail,
            Playback = new MediaPlaybackData { State = (int)status },
            Timeline = previous.Timeline
        });
    }

    private void HandleSessionUpdated(SessionSubscription subscription)
    {
        if (!_started)
        {
            return;
        }

        // The channel is read once into a local so that a concurrent stop clearing the field
        // cannot cause a null dereference between the check and the write.
        var channel = _jobChannel;
        var session = subscription.Session;
        if (channel == null || session == null)
        {
            return;
        }

        var writer = channel.Writer;
        var job = new SessionState();
        job.SetSessionId(subscription.SourceAppId());
        job.SetSession(session);
        job.SetRevision(PropertiesChangedDelayMs);

        // TryWrite returns false once the writer has been completed during shutdown; the job is
        // then just dropped and the result logged.
        var written = writer.TryWrite(job);
        Log.Information("MediaCapture media-properties job queued: sid={Session} written={Written}",
            subscription.SourceAppId(), written);
    }

    private void HandleTimelinePropertiesChanged(SessionSubscription subscription, GlobalSystemMediaTransportControlsSessionTimelineProperties tp)
    {
        if (!_started)
        {
            return;
        }

        var sessionId = subscription.SourceAppId();
        var playback = Snapshot.Playback;
        // Position and duration are computed from the event's properties, and the position is
        // extrapolated only when the stored state is Playing.
        var pos = ComputePositionForTimeline(tp, playback.State);
        var dur = ComputeDurationForTimeline(tp);

        // A timeline without a positive duration is never published, so the previous position and
        // duration stay in the snapshot.
        if (dur <= 0)
        {
            // Logs once per session and duration until a usable duration arrives, rather than on
            // every event.
            var emptyKey = $"{sessionId}|{dur}";
            if (emptyKey != _lastEmptyTimelineLogKey)
            {
                _lastEmptyTimelineLogKey = emptyKey;
                Log.Debug("MediaCapture timeline ignored: no duration sid={Session} pos={Pos} dur={Dur}",
                    sessionId, pos, dur);
            }
            return;
        }

        _lastEmptyTimelineLogKey = null;

        var key = $"{sessionId}|{pos}|{dur}";
        if (key != _lastTimelineDebugLogKey)
        {
            _lastTimelineDebugLogKey = key;
            Log.Debug("MediaCapture timeline update: sid={Session} pos={Pos} dur={Dur}",
                sessionId, pos, dur);
        }

        ApplyOwnerSnapshot(sessionId, previous => new MediaSnapshot
        {
            IsSessionActive = true,
            Status = previous.Status,
            Properties = previous.Properties,
            Thumbnail = previous.Thumbnail,
            Playback = previous.Playback,
            Timeline = new MediaTimelineData { Position = pos, Duration = dur }
        });
    }

    private void HandleMonitorError(string? sessionId)
    {
        if (!_started)
        {
            return;
        }

        Log.Information("MediaCapture monitor reported session error: sid={Session}",
            sessionId ?? "(none)");
    }

    /// <summary>
    /// Applies a transform only when ownerId matches the monitor's current app, then stamps the
    /// owner, a new version and the UTC time, publishes the result and notifies listeners after the
    /// lock is released.
    /// </summary>
    private void ApplyOwnerSnapshot(string ownerId, Func<MediaSnapshot, MediaSnapshot> transform)
    {
        var currentAppId = _monitor?.GetCurrentAppId();
        if (currentAppId == null || ownerId != currentAppId)
        {
            Log.Information("MediaCapture snapshot patch ignored: sid={Session} owner={Owner}",
                ownerId, currentAppId ?? "(none)");
            return;
        }

        MediaSnapshot newSnap;
        lock (_snapshotLock)
        {
            var base_ = _snapshot;

            // Drop another owner's media data before applying the patch.
            if (base_.OwnerSessionId != null &&
                base_.OwnerSessionId != ownerId)
            {
                base_ = new MediaSnapshot
                {
                    IsSessionActive = base_.IsSessionActive,
                    OwnerSessionId = base_.OwnerSessionId,
                    Status = base_.Status,
                    Properties = null,
                    Thumbnail = null,
                    Playback = base_.Playback,
                    Timeline = new MediaTimelineData()
                };
            }

            // The transform runs under the lock on the latest base, so concurrent patches are
            // applied one after another without losing updates.
            var transformed = transform(base_);
            newSnap = new MediaSnapshot
            {
                IsSessionActive = transformed.IsSessionActive,
                OwnerSessionId = ownerId,
                Status = transformed.Status,
                Properties = transformed.Properties,
                Thumbnail = transformed.Thumbnail,
                Playback = transformed.Playback,
                Timeline = transformed.Timeline,
                Version = Interlocked.Increment(ref _version),
                LastUpdatedUtc = DateTime.UtcNow
            };

            Volatile.Write(ref _snapshot, newSnap);
        }

        // Listeners run after the lock is released, so a listener that reads the snapshot or
        // IsRunning does not block other patches.
        EmitChanged(newSnap);
    }

    /// <summary>
    /// Like ApplyOwnerSnapshot but without an ownership check and without clearing another owner's
    /// data; the transform's OwnerSessionId is kept as it comes back.
    /// </summary>
    private void ApplySnapshotPatch(Func<MediaSnapshot, MediaSnapshot> transform)
    {
        MediaSnapshot newSnap;
        lock (_snapshotLock)
        {
            var prev = _snapshot;
            var transformed = transform(prev);
            newSnap = new MediaSnapshot
            {
                IsSessionActive = transformed.IsSessionActive,
                OwnerSessionId = transformed.OwnerSessionId,
                Status = transformed.Status,
                Properties = transformed.Properties,
                Thumbnail = transformed.Thumbnail,
                Playback = transformed.Playback,
                Timeline = transformed.Timeline,
                Version = Interlocked.Increment(ref _version),
                LastUpdatedUtc = DateTime.UtcNow
            };
            Volatile.Write(ref _snapshot, newSnap);
        }

        EmitChanged(newSnap);
    }

    private void EmitChanged(MediaSnapshot snapshot)
    {
        try
        {
            // Runs on whatever thread produced the change; an exception from a listener is logged,
            // and delegates later in the invocation list are then not called.
            SnapshotChanged?.Invoke(snapshot);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "MediaCapture SnapshotChanged subscriber threw");
        }
    }

    /// <summary>
    /// Queues a copy of the job with the attempt number raised by one and a 250 ms delay; jobs
    /// already at MaxAttempts and jobs after shutdown are dropped.
    /// </summary>
    private void ScheduleRetry(SessionState job, string reason)
    {
        if (job.GetPriority() >= MaxAttempts)
        {
            return;
        }

        var channel = _jobChannel;
        if (channel == null)
        {
            return;
        }

        var writer = channel.Writer;
        var retry = new SessionState();
        retry.SetSessionId(job.GetSessionId());
        // The same session object is reused, so the retry reads from the same source rather than
        // looking the session up again.
        retry.SetSession(job.GetSession());
        retry.SetPriority(job.GetPriority() + 1);
        retry.SetRevision(RetryDelayMs);

        var written = writer.TryWrite(retry);
        Log.Information("MediaCapture retry scheduled sid={Session} attempt={Attempt} reason={Reason} written={Written}",
            job.GetSessionId(), job.GetPriority() + 1, reason, written);
    }

    // ---------------------------------------------------------------
    // Helpers
    // ---------------------------------------------------------------

    private bool IsTrackChangeWithStalePosition(MediaPropertiesData incoming)
    {
        var currentProperties = Snapshot.Properties;
        if (currentProperties == null)
        {
            return false;
        }

        var currentTitle = GetNormalizedTitle(currentProperties);
        var incomingTitle = GetNormalizedTitle(incoming);
        if (string.IsNullOrEmpty(currentTitle) || string.IsNullOrEmpty(incomingTitle) || currentTitle == incomingTitle)
        {
            return false;
        }

        // The stored position is used rather than the incoming one: timeline events that reset it
        // near zero for the new track end the retries.
        return Snapshot.Timeline.Position > StalePositionThresholdSeconds;
    }

    /// <summary>
    /// Falls back to the trimmed album title when the title is empty or whitespace, so sessions
    /// that report only an album still compare by name.
    /// </summary>
    private static string GetNormalizedTitle(MediaPropertiesData p)
    {
        if (!string.IsNullOrWhiteSpace(p.Title))
        {
            return p.Title.Trim();
        }
        return p.AlbumTitle?.Trim() ?? MediaConstants.EmptyValue;
    }

    private static double ComputePositionForTimeline(
        GlobalSystemMediaTransportControlsSessionTimelineProperties tp,
        int state)
    {
        // Position relative to StartTime, advanced by the time since LastUpdatedTime while playing.
        var pos = tp.Position.TotalSeconds - tp.StartTime.TotalSeconds;
        if (state == (int)PlaybackStatus.Playing)
        {
            var delta = (DateTimeOffset.UtcNow - tp.LastUpdatedTime).TotalSeconds;
            // A LastUpdatedTime in the future would give a negative delta, so the position is not
            // moved backwards.
            if (delta > 0)
            {
                pos += delta;
            }
        }

        // Clamped so that a Position before StartTime reports 0 rather than a negative value.
        return Math.Max(0, pos);
    }

    private static double ComputeDurationForTimeline(
        GlobalSystemMediaTransportControlsSessionTimelineProperties tp)
    {
        // Example: StartTime 0 s and EndTime 215 s give 215; an EndTime at or before StartTime
        // gives 0, which callers treat as no timeline.
        return Math.Max(0, tp.EndTime.TotalSeconds - tp.StartTime.TotalSeconds);
    }

    /// <summary>
    /// False whenever there is no current session, so a job never passes the check for a
    /// session-less monitor.
    /// </summary>
    private static bool IsSameOwner(string sessionId, string? currentSessionId)
        => currentSessionId != null && sessionId == currentSessionId;

    private static PlaybackStatus ToPlaybackStatus(
        GlobalSystemMediaTransportControlsSessionPlaybackStatus status)
    {
        return status switch
        {
            GlobalSystemMediaTransportControlsSessionPlaybackStatus.Playing => PlaybackStatus.Playing,
            GlobalSystemMediaTransportControlsSessionPlaybackStatus.Paused => PlaybackStatus.Paused,
            _ => PlaybackStatus.Stopped
        };
    }
}
