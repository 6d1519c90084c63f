/*
 * Immutable diagnostic record of one WorkerW discovery run, serialized by Json.NET under the
 * snake_case names given in the JsonProperty attributes. The constructor flattens the optional
 * restore context into separate restore_attempt_id, restore_trigger and source_event_id fields,
 * and freezes the per-attempt entries into a read-only list.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace WallpaperRender.Models;

public sealed class WorkerWDiagnosticSnapshot
{
    public WorkerWDiagnosticSnapshot(
        string? workerWUpdateId,
        string? trigger,
        WallpaperRestoreDiagnosticContext? restoreContext,
        DateTime startedAtUtc,
        long elapsedMs,
        string? result,
        string? failureStage,
        string? sourceEventId,
        long progmanHandle,
        bool? explorerRunning,
        string? startFrom,
        IEnumerable<WorkerWDiscoveryAttempt> attempts)
    {
        WorkerWUpdateId = workerWUpdateId;
        Trigger = trigger;
        // When restoreContext is null, RestoreAttemptId and RestoreTrigger are both null.
        RestoreAttemptId = restoreContext?.RestoreAttemptId;
        RestoreTrigger = restoreContext?.Trigger;
        // An explicit sourceEventId wins; the context's value is used only when the argument is
        // null, and the result is null if both are null.
        SourceEventId = sourceEventId ?? restoreContext?.SourceEventId;
        StartedAtUtc = startedAtUtc;
        ElapsedMs = elapsedMs;
        Result = result;
        FailureStage = failureStage;
        ProgmanHandle = progmanHandle;
        ExplorerRunning = explorerRunning;
        StartFrom = startFrom;
        // ToArray copies the attempts now, so later changes to the source sequence don't show
        // here. Enumerable.ToArray throws ArgumentNullException if attempts is null. The
        // ReadOnlyCollection wrapper stops callers from adding or removing entries.
        Attempts = new ReadOnlyCollection<WorkerWDiscoveryAttempt>(attempts.ToArray());
    }

    [JsonProperty("workerw_update_id")]
    public string? WorkerWUpdateId { get; }

    [JsonProperty("trigger")]
    public string? Trigger { get; }

    [JsonProperty("restore_attempt_id")]
    public string? RestoreAttemptId { get; }

    [JsonProperty("restore_trigger")]
    public string? RestoreTrigger { get; }

    [JsonProperty("source_event_id")]
    public string? SourceEventId { get; }

    /// <summary>
    /// The window handle is held as a long, which Json.NET writes as a plain JSON number.
    /// </summary>
    [JsonProperty("progman_hwnd")]
    public long ProgmanHandle { get; }

    /// <summary>
    /// Nullable, so "not recorded" stays distinct from false.
    /// </summary>
    [JsonProperty("explorer_running")]
    public bool? ExplorerRunning { get; }

    [JsonProperty("start_from")]
    public string? StartFrom { get; }

    [JsonProperty("started_at_utc")]
    public DateTime StartedAtUtc { get; }

    [JsonProperty("elapsed_ms")]
    public long ElapsedMs { get; }

    [JsonProperty("result")]
    public string? Result { get; }

    [JsonProperty("failure_stage")]
    public string? FailureStage { get; }

    [JsonProperty("attempts")]
    public IReadOnlyList<WorkerWDiscoveryAttempt> Attempts { get; }
}
