namespace Common.Utils;

/// <summary>
/// Timeout for a task without a result (the generic forms are in <see cref="TaskExtensions"/>).
/// </summary>
public static class TaskTimeoutExtensions
{
    /// <summary>Waits for the task at most <paramref name="timeout"/>; throws TimeoutException after.</summary>
    public static Task WithTimeoutAsync(this Task task, TimeSpan timeout)
    {
        return task.WaitAsync(timeout);
    }
}
