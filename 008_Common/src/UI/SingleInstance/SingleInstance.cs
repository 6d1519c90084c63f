using System.IO.Pipes;
using Newtonsoft.Json;
using Serilog;

namespace Common.UI.SingleInstance;

/// <summary>
/// A program that keeps one running instance; a later launch hands its command line to it.
/// </summary>
public interface ISingleInstance
{
    void OnInstanceInvoked(string[] args);
}

/// <summary>
/// One instance per key: the first launch owns a named mutex and listens on a pipe of the same
/// name; a later launch sends its command line over that pipe to the first.
/// </summary>
public static class SingleInstance
{
    private static Mutex? _mutex;
    private static CancellationTokenSource? _cts;

    /// <summary>
    /// True when this process is now the first instance. Otherwise the command line has been sent
    /// to the running instance; with <paramref name="restart"/> this process then waits up to five
    /// seconds for that instance to end and takes over as first instance.
    /// </summary>
    public static bool InitializeAsFirstInstance<T>(T app, string key, bool restart) where T : ISingleInstance
    {
        var mutex = new Mutex(true, key, out var createdNew);
        if (!createdNew)
        {
            SendArgs(key, Environment.GetCommandLineArgs());
            if (!restart || !WaitOwnership(mutex))
            {
                mutex.Dispose();
                return false;
            }
        }

        _mutex = mutex;
        _cts = new CancellationTokenSource();
        _ = ListenAsync(app, key, _cts.Token);
        return true;
    }

    /// <summary>
    /// Whether some process owns the instance named <paramref name="key"/>.
    /// </summary>
    public static bool CheckExistInstance(string key)
    {
        if (!Mutex.TryOpenExisting(key, out var mutex))
        {
            return false;
        }
        using (mutex)
        {
            try
            {
                if (mutex.WaitOne(0))
                {
                    mutex.ReleaseMutex();
                    return false;
                }
                return true;
            }
            catch (AbandonedMutexException)
            {
                mutex.ReleaseMutex();
                return false;
            }
        }
    }

    public static void Cleanup()
    {
        _cts?.Cancel();
        _cts = null;
        if (_mutex != null)
        {
            try
            {
                _mutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
            }
            _mutex.Dispose();
            _mutex = null;
        }
    }

    private static bool WaitOwnership(Mutex mutex)
    {
        try
        {
            return mutex.WaitOne(TimeSpan.FromSeconds(5));
        }
        catch (AbandonedMutexException)
        {
            return true;
        }
    }

    private static void SendArgs(string key, string[] args)
    {
        try
        {
            using var client = new NamedPipeClientStream(".", key, PipeDirection.Out);
            client.Connect(2000);
            using var writer = new StreamWriter(client);
            writer.WriteLine(JsonConvert.SerializeObject(args));
            writer.Flush();
        }
        catch (Exception e)
        {
            Log.Warning(e, "Failed to hand the command line to the first instance {Key}", key);
        }
    }

    private static async Task ListenAsync(ISingleInstance app, string key, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                using var server = new NamedPipeServerStream(key, PipeDirection.In, 1,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await server.WaitForConnectionAsync(token);
                using var reader = new StreamReader(server);
                var line = await reader.ReadLineAsync(token);
                var args = line == null ? null : JsonConvert.DeserializeObject<string[]>(line);
                if (args != null)
                {
                    app.OnInstanceInvoked(args);
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception e)
            {
                Log.Warning(e, "Single instance listener {Key} failed", key);
            }
        }
    }
}
