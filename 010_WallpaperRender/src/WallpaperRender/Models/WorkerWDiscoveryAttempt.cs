/*
 * Immutable record of a single WorkerW discovery attempt, kept in the Attempts list of
 * WorkerWDiagnosticSnapshot and serialized by Json.NET with snake_case keys. It captures the
 * handle, process id and session id of the shell tray, Progman and explorer, and the outcome of
 * the Send052c message. It also holds the DefView host, the WorkerW candidates and the one
 * selected with its state and bounds, and whether the session is remote and the OS build. The
 * constructor copies each argument into the matching property without validation.
 */
using Newtonsoft.Json;

namespace WallpaperRender.Models;

public sealed class WorkerWDiscoveryAttempt
{
    /// <summary>
    /// Arguments are positional, and many neighbours share a type (runs of long handles and int
    /// ids), so swapped arguments still compile and silently store values under the wrong JSON
    /// keys. Nulls are stored as given.
    /// </summary>
    public WorkerWDiscoveryAttempt(
        string? workerWUpdateId,
        string? restoreAttemptId,
        int attempt,
        long elapsedMs,
        string? trigger,
        long shellTrayHandle,
        int shellTrayProcessId,
        int shellTraySessionId,
        long progmanHandle,
        int progmanProcessId,
        int progmanSessionId,
        int explorerProcessId,
        int explorerSessionId,
        bool send052cSuccess,
        long send052cResult,
        int send052cWin32Error,
        long defViewHostHandle,
        int defViewHostProcessId,
        long siblingWorkerWHandle,
        long progmanChildWorkerWHandle,
        int candidateCount,
        long selectedWorkerWHandle,
        int selectedWorkerWProcessId,
        int selectedWorkerWSessionId,
        string? selectionStrategy,
        bool selectedWorkerWValid,
        bool selectedWorkerWVisible,
        WorkerWWindowBounds? selectedWorkerWBounds,
        bool remoteSession,
        string? osBuild,
        string? failureStage)
    {
        WorkerWUpdateId = workerWUpdateId;
        RestoreAttemptId = restoreAttemptId;
        Attempt = attempt;
        ElapsedMs = elapsedMs;
        Trigger = trigger;
        ShellTrayHandle = shellTrayHandle;
        ShellTrayProcessId = shellTrayProcessId;
        ShellTraySessionId = shellTraySessionId;
        ProgmanHandle = progmanHandle;
        ProgmanProcessId = progmanProcessId;
        ProgmanSessionId = progmanSessionId;
        ExplorerProcessId = explorerProcessId;
        ExplorerSessionId = explorerSessionId;
        Send052cSuccess = send052cSuccess;
        Send052cResult = send052cResult;
        Send052cWin32Error = send052cWin32Error;
        DefViewHostHandle = defViewHostHandle;
        DefViewHostProcessId = defViewHostProcessId;
        SiblingWorkerWHandle = siblingWorkerWHandle;
        ProgmanChildWorkerWHandle = progmanChildWorkerWHandle;
        CandidateCount = candidateCount;
        SelectedWorkerWHandle = selectedWorkerWHandle;
        SelectedWorkerWProcessId = selectedWorkerWProcessId;
        SelectedWorkerWSessionId = selectedWorkerWSessionId;
        SelectionStrategy = selectionStrategy;
        SelectedWorkerWValid = selectedWorkerWValid;
        SelectedWorkerWVisible = selectedWorkerWVisible;
        SelectedWorkerWBounds = selectedWorkerWBounds;
        RemoteSession = remoteSession;
        OsBuild = osBuild;
        FailureStage = failureStage;
    }

    /// <summary>
    /// These keys match the snapshot's workerw_update_id and restore_attempt_id, so each nested
    /// attempt repeats the identifiers of its run.
    /// </summary>
    [JsonProperty("workerw_update_id")]
    public string? WorkerWUpdateId { get; }

    [JsonProperty("restore_attempt_id")]
    public string? RestoreAttemptId { get; }

    /// <summary>
    /// This attempt's number within the run, stored as given with no check on its range or order.
    /// </summary>
    [JsonProperty("attempt")]
    public int Attempt { get; }

    [JsonProperty("elapsed_ms")]
    public long ElapsedMs { get; }

    [JsonProperty("trigger")]
    public string? Trigger { get; }

    /// <summary>
    /// Window handles in this record are longs, so they serialize as JSON numbers; process and
    /// session ids are ints.
    /// </summary>
    [JsonProperty("shell_tray_hwnd")]
    public long ShellTrayHandle { get; }

    [JsonProperty("shell_tray_pid")]
    public int ShellTrayProcessId { get; }

    [JsonProperty("shell_tray_session_id")]
    public int ShellTraySessionId { get; }

    [JsonProperty("progman_hwnd")]
    public long ProgmanHandle { get; }

    [JsonProperty("progman_pid")]
    public int ProgmanProcessId { get; }

    [JsonProperty("progman_session_id")]
    public int ProgmanSessionId { get; }

    [JsonProperty("explorer_pid")]
    public int ExplorerProcessId { get; }

    [JsonProperty("explorer_session_id")]
    public int ExplorerSessionId { get; }

    /// <summary>
    /// Success flag, raw result and Win32 error code of the send are kept as three separate fields,
    /// so a failed send still records both what came back and the error code.
    /// </summary>
    [JsonProperty("send_052c_success")]
    public bool Send052cSuccess { get; }

    [JsonProperty("send_052c_result")]
    public long Send052cResult { get; }

    [JsonProperty("send_052c_win32_error")]
    public int Send052cWin32Error { get; }

    [JsonProperty("defview_host_hwnd")]
    public long DefViewHostHandle { get; }

    [JsonProperty("defview_host_pid")]
    public int DefViewHostProcessId { get; }

    /// <summary>
    /// The sibling WorkerW handle and the Progman child WorkerW handle are stored apart from
    /// SelectedWorkerWHandle, so the selected window can be compared with each candidate source.
    /// </summary>
    [JsonProperty("sibling_workerw_hwnd")]
    public long SiblingWorkerWHandle { get; }

    [JsonProperty("progman_child_workerw_hwnd")]
    public long ProgmanChildWorkerWHandle { get; }

    /// <summary>
    /// Number of candidate windows seen; nothing ties it to the two candidate handles above.
    /// </summary>
    [JsonProperty("candidate_count")]
    public int CandidateCount { get; }

    [JsonProperty("selected_workerw_hwnd")]
    public long SelectedWorkerWHandle { get; }

    [JsonProperty("selected_workerw_pid")]
    public int SelectedWorkerWProcessId { get; }

    [JsonProperty("selected_workerw_session_id")]
    public int SelectedWorkerWSessionId { get; }

    [JsonProperty("selection_strategy")]
    public string? SelectionStrategy { get; }

    /// <summary>
    /// Validity and visibility of the selected window are recorded independently, so a valid but
    /// hidden window can be told apart.
    /// </summary>
    [JsonProperty("selected_workerw_valid")]
    public bool SelectedWorkerWValid { get; }

    [JsonProperty("selected_workerw_visible")]
    public bool SelectedWorkerWVisible { get; }

    /// <summary>
    /// Null when no bounds were passed in.
    /// </summary>
    [JsonProperty("selected_workerw_bounds")]
    public WorkerWWindowBounds? SelectedWorkerWBounds { get; }

    [JsonProperty("remote_session")]
    public bool RemoteSession { get; }

    [JsonProperty("os_build")]
    public string? OsBuild { get; }

    /// <summary>
    /// Failure stage for this attempt alone, separate from the snapshot-level FailureStage.
    /// </summary>
    [JsonProperty("failure_stage")]
    public string? FailureStage { get; }
}
