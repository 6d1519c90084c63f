/*
 * Keeps one tracked media session's identifier, optional transport controls session, priority and
 * revision in plain mutable fields, read and written through paired get and set methods that do no
 * checks.
 */
using Windows.Media.Control;

namespace App.Media;

internal sealed class SessionState
{
    /// <summary>
    /// Reads as empty, not null, until SetSessionId runs.
    /// </summary>
    private string _sessionId = string.Empty;

    private GlobalSystemMediaTransportControlsSession? _session;

    private int _priority;

    private int _revision;

    public string GetSessionId() => _sessionId;

    public void SetSessionId(string sessionId) => _sessionId = sessionId;

    public GlobalSystemMediaTransportControlsSession? GetSession() => _session;

    public void SetSession(GlobalSystemMediaTransportControlsSession? session) => _session = session;

    public int GetPriority() => _priority;

    public void SetPriority(int priority) => _priority = priority;

    public int GetRevision() => _revision;

    public void SetRevision(int revision) => _revision = revision;
}
