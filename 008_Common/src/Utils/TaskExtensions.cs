namespace Common.Utils;

public static class TaskExtensions
{
    /// <summary>
    /// Completes with the task, or with a TimeoutException when it takes longer than the timeout.
    /// </summary>
    public static Task WithTimeoutAsync(this Task task, TimeSpan timeout)
    {
        return task.WaitAsync(timeout);
    }

    /// <summary>
    /// The task's result, or a TimeoutException when it takes longer than the timeout.
    /// </summary>
    public static Task<T> WithTimeoutAsync<T>(this Task<T> task, TimeSpan timeout)
    {
        return task.WaitAsync(timeout);
    }

    /// <summary>
    /// The task's result, or fallback when it takes longer than the timeout.
    /// </summary>
    public static async Task<T> WithTimeoutAsync<T>(this Task<T> task, TimeSpan timeout, T fallback)
    {
        try
        {
            return await task.WaitAsync(timeout);
        }
        catch (TimeoutException)
        {
            return fallback;
        }
    }
}
